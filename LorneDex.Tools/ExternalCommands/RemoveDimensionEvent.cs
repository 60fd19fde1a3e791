/*
 * Removes dimension-related members from the pattern groups of the selected devices. For each
 * device it looks up the device's filled regions and finds the members of the first region's group
 * that the base class reports as dimensioned. It then ungroups, deletes those members and groups
 * the rest again. Each device gets its own failure-handled transaction, and these are merged into
 * one undo step at the end.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using LorneDex.Common.Interfaces;
using LorneDex.Tools.Helpers;

namespace LorneDex.Tools.ExternalCommands
{
    public class RemoveDimensionEvent : BaseDimensionEvent
    {
        public event TaskFinishedHandler TaskFinished;


        public override void Execute(Autodesk.Revit.UI.UIApplication app)
        {
            var uiDoc = app.ActiveUIDocument;
            var doc = app.ActiveUIDocument.Document;

            using (var trans =
                new TransactionGroup(doc, "LorneDex_Remove Annotations"))
            {
                try
                {
                    trans.Start();
                    List<FamilyInstance> familyInstances = GetFamilyInstances(uiDoc);
                    // Regions are indexed by device id. A selected instance with no regions makes
                    // the indexer throw, which rolls back the whole group.
                    Dictionary<int, List<PatternInfo>> filledRegions = PatternInfo.CollectRegions(doc).GroupBy(pi => pi.BmaId).ToDictionary(grp => grp.Key, grp => grp.ToList());
                    
                    foreach (var familyInstance in familyInstances)
                    {
                        List<FilledRegion> regions = filledRegions[familyInstance.Id.IntegerValue].Select(pi => pi.Region).ToList();
                        
                        // Only the first region's group is inspected. Devices with no matching
                        // members are skipped without opening a transaction.
                        List<ElementId> elementFound = GetElementsWithDimension(uiDoc, regions[0]);

                        if (elementFound.Count == 0)
                        {
                            continue;
                        }

                        using (var t = new Transaction(doc))
                        {

                            FailureHandler failureHandler = new FailureHandler();
                            var failureHandlingOption = t.GetFailureHandlingOptions();
                            failureHandlingOption.SetFailuresPreprocessor(failureHandler);
                            t.SetFailureHandlingOptions(failureHandlingOption);

                            t.Start("Remove");

                            //Retrieve all elements
                            List<ElementId> members = ((Group)doc.GetElement(regions[0].GroupId)).UngroupMembers().ToList();

                            //Exclude the elements to be removed
                            members = members.Where(el => !elementFound.Contains(el)).ToList();

                            //Complete remove the Element
                            doc.Delete(elementFound);

                            //Create the Group again
                            doc.Create.NewGroup(members);
                            t.Commit();
                        }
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


        private List<ElementId> GetElementsWithDimension(UIDocument doc, FilledRegion filledRegion)
        {
            // Intersects the group's members with the ids from the base overload, so only
            // dimensioned elements inside this pattern's group are returned.
            List<ElementId> groupIds = ((Group)doc.Document.GetElement(filledRegion.GroupId)).GetMemberIds().ToList();

            List<ElementId> elementsWithDimension = GetElementsWithDimension(doc);
            return groupIds.Where(ed => elementsWithDimension.Contains(ed)).ToList();
        }
    }
}
