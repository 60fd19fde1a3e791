using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using LorneDex.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace LorneDex.Tools.ExternalCommands
{
    /// <summary>
    /// Toggles picked beam regions between their beam's colour and an off look until the user
    /// cancels. All toggles in one run undo together.
    /// </summary>
    public class ToggleBeamEvent : ExternalEventInfo
    {
        private const string OffTypeName = "LorneDex_Off";

        public List<IPattern> Patterns { get; set; }

        public event TaskFinishedHandler TaskFinished;

        public override void Execute(UIApplication app)
        {
            var uiDoc = app.ActiveUIDocument;
            var doc = app.ActiveUIDocument.Document;

            using (var trans = new TransactionGroup(doc, "LorneDex_Toggle"))
            {
                try
                {
                    trans.Start();
                    while (true)
                    {
                        Reference pickedObject;
                        try
                        {
                            pickedObject = uiDoc.Selection.PickObject(ObjectType.Element, new SelectionFilter(), "Please select a beam.");
                        }
                        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                        {
                            // Esc ends picking, and the toggles already made are kept.
                            break;
                        }
                        Execute(doc, (FilledRegion)doc.GetElement(pickedObject));
                    }
                    trans.Assimilate();
                }
                catch (Exception e)
                {
                    trans.RollBack();
                    MessageBox.Show(e.Message, "LorneDex");
                }
            }
            TaskFinished?.Invoke(null);
        }

        /// <summary>
        /// Toggles one region in its own transaction. Its beam is found through Patterns: the
        /// device's type name is "Pattern Size" and the region's mark is the beam's Index.
        /// </summary>
        public void Execute(Document doc, FilledRegion region)
        {
            string[] typeName = doc.GetElement(region.GetTypeId()).Name.Split(new char[] { ' ' }, 2);
            string deviceId = typeName[1];

            using (var trans = new Transaction(doc))
            {
                trans.Start("Toggle beam");
                FilledRegionType regionType;
                if (typeName[0] == OffTypeName)
                {
                    string number = region.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).AsString();
                    string[] patternNameSizeName = doc.GetElement(new ElementId(int.Parse(deviceId))).Name.Split(new char[] { ' ' }, 2);
                    IBeamConfig beam = Patterns.First(p => p.Name == patternNameSizeName[0])
                        .Sizes.First(s => s.Name == patternNameSizeName[1])
                        .Beams.First(b => b.Index.ToString() == number);
                    regionType = FilledRegionHandler.GetRegionType(doc, beam, deviceId);
                }
                else
                {
                    regionType = FilledRegionHandler.GetRegionType(doc, $"{OffTypeName} {deviceId}", new Color(192, 192, 192));
                }
                region.ChangeTypeId(regionType.Id);
                trans.Commit();
            }
        }

        /// <summary>
        /// The numbers of the device's regions that are off.
        /// </summary>
        public List<string> GetToggledBeam(Document doc, List<PatternInfo> regions, int deviceId)
        {
            return regions
                .Where(pi => pi.BmaId == deviceId && doc.GetElement(pi.Region.GetTypeId()).Name.StartsWith(OffTypeName + " "))
                .Select(pi => pi.Region.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).AsString())
                .ToList();
        }
    }
}
