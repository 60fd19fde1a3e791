/*
 * Places pattern devices in the active view. The event entry point repeatedly asks the user for a
 * point and passes each one to the point-based Execute. That method loads the device type and a
 * scaled tag type, creates the instance, and has a full or half pattern former draw the beam
 * pattern around it, all inside one failure-handled transaction. Other events call the point-based
 * Execute directly to place a single device. All placements made in one session are merged into a
 * single undo step.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LorneDex.Common.Interfaces;
using System.Windows;
using Autodesk.Revit.UI.Selection;
using LorneDex.Tools.Helpers;

namespace LorneDex.Tools.ExternalCommands
{
    public class CreateEvent : ExternalEventInfo
    {
        #region Public Properties
        public IPattern SelectedPattern { get; set; }

        public ISizeInfo SelectedSize { get; set; }
        public int RefHeight { get; set; }

        public int RotationAngle { get; set; }
        #endregion

        #region Public Constructor
        public CreateEvent()
        { }

        public event TaskFinishedHandler TaskFinished;
        #endregion

        #region Public Methods

        /// <summary>
        /// Defaults to true; CollectInfoEvent turns it off for its throwaway instance.
        /// </summary>
        public bool TagBeams { get; set; } = true;
        public override void Execute(Autodesk.Revit.UI.UIApplication app)
        {
            var uiDoc = app.ActiveUIDocument;
            var doc = app.ActiveUIDocument.Document;
            ObjectSnapTypes snapTypes = ObjectSnapTypes.None;

            using (var trans =
                new TransactionGroup(doc, "LorneDex_Create"))
            {
                try
                {
                    trans.Start();
                    XYZ intersectionPoint;
                    do
                    {
                        intersectionPoint = null;
                        try
                        {
                            intersectionPoint = uiDoc.Selection.PickPoint(snapTypes, "Select a point");
                        }
                        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                        {
                            // Escape ends picking normally, and devices already placed are kept by
                            // the Assimilate below.
                            break;
                        }
                    } while (Execute(uiDoc, intersectionPoint) != null);
                    // Assimilate merges each placement's transaction into one undo entry. Any
                    // other exception rolls them all back.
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

        public FamilyInstance Execute(UIDocument uiDoc, XYZ point)
        {
            FamilyInstance familyInstance = null;
            var doc = uiDoc.Document;

            // A null point places nothing and returns null.
            if (point != null)
            {
                FamilySymbol beamSymbol = FamilyLoader.LoadFamilySymbol(doc, GetTypeName(), FamilyLoader.DeviceFamilyName, null);
                if (beamSymbol == null)
                {
                    return familyInstance;
                }
                TagModifier tagModifier = new TagModifier();
                // The tag type is picked by a scale computed from the size and RefHeight. It is
                // stored in the static FilledRegionHandler.TagSymbol, which is state shared with
                // whatever reads it later.
                tagModifier.ScalerValue = SelectedSize.GetScalerValue(RefHeight);
                FilledRegionHandler.TagSymbol = FamilyLoader.LoadFamilySymbol(doc, tagModifier.GetTagName(), FamilyLoader.TagFamilyName, tagModifier);

                using (var trans = new Transaction(doc))
                {
                    // The failure preprocessor is attached before Start so that failures raised
                    // while forming the pattern pass through FailureHandler.
                    FailureHandler failureHandler = new FailureHandler();
                    var failureHandlingOption = trans.GetFailureHandlingOptions();
                    failureHandlingOption.SetFailuresPreprocessor(failureHandler);
                    trans.SetFailureHandlingOptions(failureHandlingOption);

                    trans.Start("Loading Family");

                    //Create new family instance.
                    familyInstance = doc.Create.NewFamilyInstance(point, beamSymbol, uiDoc.ActiveView);
                    
                    // Regenerating makes the placed location readable. The point is then replaced
                    // by where Revit actually put the instance, so the pattern is formed around
                    // that spot.
                    doc.Regenerate();
                    point = (familyInstance.Location as LocationPoint).Point;

                    var scaledSize = SelectedSize.ScalePattern(RefHeight);

                    
                    // Full and Rectangle use FullPatternFormer, which takes the point as an
                    // argument. Every other name uses HalfPatternFormer, which takes it as
                    // CenterPoint. Both receive the new instance id and the rotation angle.
                    if (SelectedPattern.Name == "Full" || SelectedPattern.Name == "Rectangle")
                    {
                        FullPatternFormer basePattern = new FullPatternFormer() { ActiveUIDocument = uiDoc, TagBeams = TagBeams };
                        basePattern.CreateBeamPatterns(point, scaledSize, familyInstance.Id.IntegerValue, RotationAngle);
                    }
                    else
                    {
                        HalfPatternFormer basePattern = new HalfPatternFormer() { ActiveUIDocument = uiDoc, CenterPoint = point, TagBeams = TagBeams };
                        basePattern.CreateBeamPatterns(scaledSize, familyInstance.Id.IntegerValue, RotationAngle);
                    }

                    trans.Commit();
                }
            }

            return familyInstance;
        }

        #endregion


        #region Private Methods
        private string GetTypeName()
        {
            // The type name is the pattern name, a space, then the size name; for pattern "Full"
            // and size "Large" it is "Full Large".
            return $"{this.SelectedPattern.Name} {this.SelectedSize.Name}";
        }
        #endregion
    }
}
