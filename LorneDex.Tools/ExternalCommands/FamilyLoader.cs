using Autodesk.Revit.DB;
using LorneDex.Windows.Helpers;
using System.IO;
using System.Linq;

namespace LorneDex.Tools.ExternalCommands
{
    /// <summary>
    /// Finds or makes the family types that the patterns place, loading the family file from the
    /// add-in's folder when the document lacks the family.
    /// </summary>
    public static class FamilyLoader
    {
        public const string DeviceFamilyName = "BMA360";

        public const string TagFamilyName = "BMA360_Tag";

        /// <summary>
        /// Returns the family's active type of that name. A missing type is duplicated from the
        /// family's first type and given the modifier, when one is passed. Returns null when the
        /// family can't be loaded.
        /// </summary>
        public static FamilySymbol LoadFamilySymbol(Document doc, string typeName, string familyName, TagModifier modifier)
        {
            var symbols = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>()
                .Where(s => s.FamilyName == familyName).ToList();
            FamilySymbol symbol = symbols.FirstOrDefault(s => s.Name == typeName);
            if (symbol != null && symbol.IsActive)
            {
                return symbol;
            }

            using (var trans = new Transaction(doc))
            {
                trans.Start("Loading Family");
                if (symbol == null)
                {
                    if (symbols.Count == 0)
                    {
                        string familyFile = Path.Combine(GenericHelper.GetAssemblyDirectory(), familyName + ".rfa");
                        // Leaving without a commit rolls the transaction back.
                        if (!doc.LoadFamily(familyFile, out Family family))
                        {
                            return null;
                        }
                        symbols.Add((FamilySymbol)doc.GetElement(family.GetFamilySymbolIds().First()));
                    }
                    symbol = (FamilySymbol)symbols[0].Duplicate(typeName);
                    modifier?.Apply(symbol);
                }
                symbol.Activate();
                trans.Commit();
            }
            return symbol;
        }
    }
}
