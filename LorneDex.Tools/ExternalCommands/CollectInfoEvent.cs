/*
 * Measures how a user's filled region relates to the stock pattern without leaving anything in the
 * model. Inside a transaction group it places a throwaway device through CreateEvent at
 * LocationPoint and finds the pattern region generated for it. It then compares the first edge of
 * each boundary to derive a reference height and a rotation. Everything is rolled back afterward,
 * so only RefHeight and ReturnAngle survive. TaskFinished then fires with SelectionInfo, whether
 * or not the measurement succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LorneDex.Common.Enums;
using LorneDex.Common.Interfaces;
using LorneDex.Tools.Helpers;

namespace LorneDex.Tools.ExternalCommands
{
    public class CollectInfoEvent : ExternalEventInfo
    {

        public ISelectionInfo SelectionInfo { get; set; }

        public PatternInfo SelectedPatternInfo { get; set; }

        public XYZ LocationPoint { get; set; }


        public event TaskFinishedHandler TaskFinished;

        public int ReturnAngle { get; set; }

        public int RefHeight { get; set; }

        public override void Execute(Autodesk.Revit.UI.UIApplication app)
        {
            var uiDoc = app.ActiveUIDocument;
            var doc = app.ActiveUIDocument.Document;

            using (var trans =
                new TransactionGroup(doc, "LorneDex_Create"))
            {
                try
                {
                    trans.Start();
                    // Tagging is off because the instance is discarded. SelectionInfo supplies the
                    // pattern, size, height and angle so the trial placement matches the current
                    // settings.
                    CreateEvent ce = new CreateEvent();
                    ce.TagBeams = false;
                    ce.SelectedPattern = SelectionInfo.SelectedPattern;
                    ce.SelectedSize = SelectionInfo.SelectedSize;
                    ce.RefHeight = SelectionInfo.RefHeight;
                    ce.RotationAngle = SelectionInfo.RotationAngle;
                    var familyInstance = ce.Execute(uiDoc, LocationPoint);
                    FilledRegion filled_region_input = SelectedPatternInfo.Region;
                    // Regions are read after placement, so the list includes those just created
                    // for the new instance.
                    List<PatternInfo> filledRegions = PatternInfo.CollectRegions(doc);
                    PatternInfo patternInfo = null;
                    if (filledRegions.Any(p => p.BmaId == familyInstance.Id.IntegerValue))
                    {
                        // Only the region whose mark reads "1" is compared. If none matches,
                        // patternInfo stays null and the next line throws into the catch.
                        patternInfo = filledRegions.FirstOrDefault(p => p.BmaId == familyInstance.Id.IntegerValue && p.Region.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).AsString() == "1");
                    }
                    FilledRegion filled_region_pattern = patternInfo.Region;

                    List<CurveLoop> crvLoops_input = filled_region_input.GetBoundaries().ToList();
                    List<CurveLoop> crvLoops_pattern = filled_region_pattern.GetBoundaries().ToList();

                    // Only the first edge of the first loop is compared. The cast requires that
                    // edge to be a straight line; anything else throws into the catch.
                    Autodesk.Revit.DB.Line line_input = (Autodesk.Revit.DB.Line)crvLoops_input[0].First();
                    Autodesk.Revit.DB.Line line_pattern = (Autodesk.Revit.DB.Line)crvLoops_pattern[0].First();

                    double length = line_input.Length;
                    double length1 = line_pattern.Length;
                    // Height follows linearly from the edge ratio at 6 per unit of ratio. For
                    // example, input 15, pattern 10 and size RefHeight 8 give 15/10*6 - 6 + 8 =
                    // 11, rounded to the nearest whole height.
                    double height = (length / length1 * 6) - 6 + SelectionInfo.SelectedSize.RefHeight;
                    RefHeight = (int)Math.Round(height);


                    // AngleTo returns an unsigned angle between 0 and pi, so the direction of
                    // rotation is worked out below by a trial rotation.
                    double angle = line_input.Direction.AngleTo(line_pattern.Direction);

                    Autodesk.Revit.DB.XYZ loc = (familyInstance.Location as LocationPoint).Point;
                    if (angle != 0)
                    {
                        // The axis runs vertically through the placed instance, so the pattern
                        // group turns in plan about the device.
                        Autodesk.Revit.DB.Line axis = Autodesk.Revit.DB.Line.CreateUnbound(loc, -XYZ.BasisZ);

                        using (var newtrans = new Transaction(doc))
                        {
                            newtrans.Start("Loading Family");

                            // Rotating by the unsigned angle about -Z either aligns the two edges
                            // or leaves them apart. The boundaries are reread afterward because
                            // the earlier loops describe the unrotated geometry.
                            ElementTransformUtils.RotateElement(doc, filled_region_pattern.GroupId, axis, angle);
                            newtrans.Commit();
                        }
                        crvLoops_input = filled_region_input.GetBoundaries().ToList();
                        crvLoops_pattern = filled_region_pattern.GetBoundaries().ToList();

                        line_input = (Autodesk.Revit.DB.Line)crvLoops_input[0].First();
                        line_pattern = (Autodesk.Revit.DB.Line)crvLoops_pattern[0].First();
                        // Rounding to two places absorbs floating-point error. ReturnAngle keeps
                        // the converted angle as positive if the trial rotation aligned the edges,
                        // and negates it otherwise.
                        if (Math.Round(line_input.Direction.AngleTo(line_pattern.Direction), 2) == 0)
                        {

                            ReturnAngle = (int)Util.ConvertRadiansToDegrees(angle);
                        }
                        else
                        {
                            ReturnAngle = -(int)Util.ConvertRadiansToDegrees(angle);
                        }
                    }
                    // Rolling back the group discards the trial instance, its regions and the
                    // rotation. The computed values are kept only in this object's properties.
                    trans.RollBack();
                }
                catch (Exception e)
                {
                    trans.RollBack();
                    MessageBox.Show(e.Message, "LorneDex");
                }
            }
            // Fires after the group is closed, on success or failure, so listeners read RefHeight
            // and ReturnAngle from this object.
            TaskFinished?.Invoke(SelectionInfo);
        }

    }
}
