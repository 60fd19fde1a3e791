using Autodesk.Revit.DB;

namespace LorneDex.Tools.ExternalCommands
{
    /// <summary>
    /// Sizes beam tags by the pattern's scale, so each ceiling height gets its own tag type.
    /// </summary>
    public class TagModifier
    {
        public double ScalerValue { get; set; }

        public string GetTagName()
        {
            return $"LorneDex_{ScalerValue:0.00}";
        }

        /// <summary>
        /// The tag family's label is sized by its Scale type parameter.
        /// </summary>
        public void Apply(FamilySymbol tagType)
        {
            tagType.LookupParameter("Scale").Set(ScalerValue);
        }
    }
}
