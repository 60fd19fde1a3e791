/*
 * Rebuilds existing pattern devices from the current settings while keeping their dimensions and
 * toggled beams. On each loop pass the user picks a pattern group, and the code records the device
 * location, dimension unit and toggled beam numbers. It then deletes the device with its regions
 * and group, recreates it at the same point through CreateEvent, and restores the dimensions and
 * beam toggles on the new regions. The loop ends when picking fails or is cancelled, or when the
 * picked group has no region marked "1". All passes are merged into one undo step.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using LorneDex.Common.Enums;
using LorneDex.Common.Interfaces;
using Autodesk.Revit.UI.Selection;
using LorneDex.Tools.Helpers;

namespace LorneDex.Tools.ExternalCommands
{
    public class EditEvent : ExternalEventInfo
    {
        #region Public Properties
        public IPattern SelectedPattern { get; set; }

        public ISizeInfo SelectedSize { get; set; }

        public int RefHeight { get; set; }

        public int RotationAngle { get; set; }

        public List<IPattern> Patterns { get; set; }

        #endregion

        #region Public Events
        public event TaskFinishedHandler TaskFinished;
        #endregion

        #region Public Methods
        public override void Execute(Autodesk.Revit.UI.UIApplication app)
        {
            var uiDoc = app.ActiveUIDocument;
            var doc = app.ActiveUIDocument.Document;

            using (var trans =
                new TransactionGroup(doc, "LorneDex_Edit"))
            {
                try
                {
                    trans.Start();
                    while (true)
                    {
                        // Regions are collected again on every pass because the previous pass
                        // deleted and recreated elements, which left the old entries pointing at
                        // removed ids.
                        List<PatternInfo> filledRegions = PatternInfo.CollectRegions(doc);
                        // Only groups that belong to collected pattern regions can be picked.
                        GroupFilter groupFilter = new GroupFilter(filledRegions.Select(grp => grp.GroupId).ToList());
                        ElementId groupId = null;

                        try
                        {
                            var pickedObject = uiDoc.Selection.PickObject(ObjectType.Element, groupFilter, "Please select a pattern.");
                            groupId = pickedObject.ElementId;
                        }
                        catch
                        {
                            // Any exception during picking, including Escape, ends editing instead
                            // of rolling back the group.
                            break;
                        }

                        PatternInfo patternInfo = null;
                        if (filledRegions.Any(p => p.GroupId == groupId.IntegerValue))
                        {
                            patternInfo = filledRegions.FirstOrDefault(p => p.GroupId == groupId.IntegerValue && p.Region.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).AsString() == "1");
                        }
                        // A group without a region marked "1" also ends the loop.
                        if (patternInfo == null)
                        {
                            break;
                        }
                        // BmaId holds the device instance's integer id, so the device is fetched
                        // through it.
                        var device = doc.GetElement(new ElementId(patternInfo.BmaId));

                        XYZ devicePoint = ((LocationPoint)device.Location).Point;
                        CreateDimensionEvent dimensionEvent = new CreateDimensionEvent(doc);
                        dimensionEvent.WholeModel = true;
                        // The unit type and toggled beams are read before RemoveExisting because
                        // they come from regions that the deletion removes. A null unit type means
                        // no dimensions are recreated.
                        var unitType = dimensionEvent.GetUnitType(uiDoc, patternInfo.Region);

                        //To get numbers of beam dimensions visible on family instance
                        ToggleBeamEvent toggleBeamEvent = new ToggleBeamEvent();
                        toggleBeamEvent.Patterns = this.Patterns;
                        var beams = toggleBeamEvent.GetToggledBeam(doc, filledRegions, patternInfo.BmaId);


                        RemoveExisting(doc, filledRegions, device.Id.IntegerValue);

                        CreateEvent create = new CreateEvent();
                        create.SelectedPattern = this.SelectedPattern;
                        create.SelectedSize = this.SelectedSize;
                        create.RefHeight = this.RefHeight;
                        create.RotationAngle = this.RotationAngle;

                        // Recreation uses this event's pattern, size, height and angle at the old
                        // device point; nothing else is carried over from the old pattern.
                        var familyInstance = create.Execute(uiDoc, devicePoint);

                        // Collected again so the dimension and toggle steps see the regions of the
                        // new instance.
                        filledRegions = PatternInfo.CollectRegions(doc);

                        if (unitType != null)
                        {
                            dimensionEvent.UnitType = unitType.Value;
                            dimensionEvent.Execute(uiDoc, new List<FamilyInstance> { familyInstance }, filledRegions);
                        }

                        List<PatternInfo> regions = filledRegions.Where(pi => pi.BmaId == familyInstance.Id.IntegerValue).ToList();

                        // Each new region whose mark appears among the previously toggled beam
                        // numbers is toggled again. This relies on the marks matching between the
                        // old and new pattern.
                        foreach (var region in regions)
                        {
                            string numberValue = region.Region.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).AsString();
                            if (beams.Contains(numberValue))
                            {
                                toggleBeamEvent.Execute(doc, region.Region);
                            }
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


        /// <summary>
        /// Gathers every region tied to the device, the group of the first such region, and the
        /// device itself, then deletes them all in one failure-handled transaction. First throws if
        /// no region carries this id; Execute calls this method only after finding one.
        /// </summary>
        private void RemoveExisting(Document doc, List<PatternInfo> patterns, int bmaInstanceId)
        {

            List<ElementId> elemIds = patterns.Where(pi => pi.BmaId == bmaInstanceId).Select(pi => pi.Region.Id).ToList();
            ElementId groupId = new ElementId(patterns.First(pi => pi.BmaId == bmaInstanceId).GroupId);
            elemIds.Add(groupId);
            elemIds.Add(new ElementId(bmaInstanceId));

            using (var del_trans = new Transaction(doc))
            {
                FailureHandler failureHandler = new FailureHandler();
                var failureHandlingOption = del_trans.GetFailureHandlingOptions();
                failureHandlingOption.SetFailuresPreprocessor(failureHandler);
                del_trans.SetFailureHandlingOptions(failureHandlingOption);
                del_trans.Start("Remove existing");
                doc.Delete(elemIds);
                del_trans.Commit();
            }
        }

        #endregion

    }
}
