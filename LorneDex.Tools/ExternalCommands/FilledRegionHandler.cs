using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LorneDex.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorneDex.Tools.ExternalCommands
{
    /// <summary>
    /// Makes the beam regions of one pattern in the active view and tags them.
    /// </summary>
    public class FilledRegionHandler
    {
        private readonly UIDocument _uiDocument;

        public FilledRegionHandler(UIDocument uiDocument)
        {
            _uiDocument = uiDocument;
        }

        /// <summary>
        /// The tag type of the latest placement, scaled for its ceiling height.
        /// </summary>
        public static FamilySymbol TagSymbol { get; set; }

        public List<ElementId> Regions { get; } = new List<ElementId>();

        public List<DetailCurve> MiddleCurves { get; set; }

        public void CreateRegion(IBeamConfig beam, XYZ tagPosition, int elementId, List<CurveLoop> loops)
        {
            Regions.Add(CreateRegionWithArc(beam, tagPosition, elementId, loops));
        }

        /// <summary>
        /// The region's mark is the beam's index; its type has the beam's colour and carries the
        /// device id after the first space of its name. Tags go on later, at the beam's tag
        /// position (PlaceTagOnRegions).
        /// </summary>
        public ElementId CreateRegionWithArc(IBeamConfig beam, XYZ tagPosition, int elementId, List<CurveLoop> loops)
        {
            Document doc = _uiDocument.Document;
            FilledRegionType regionType = GetRegionType(doc, beam, elementId.ToString());
            FilledRegion region = FilledRegion.Create(doc, regionType.Id, _uiDocument.ActiveGraphicalView.Id, loops);
            region.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).Set(beam.Index.ToString());
            return region.Id;
        }

        /// <summary>
        /// Tags each region with its number at its beam's tag position, turned clockwise about the
        /// centre by the pattern's angle, as the group is turned.
        /// </summary>
        public void PlaceTagOnRegions(List<IBeamConfig> beams, XYZ centerPoint, int rotationAngle)
        {
            Document doc = _uiDocument.Document;
            Transform rotation = Transform.CreateRotationAtPoint(-XYZ.BasisZ, Math.PI * rotationAngle / 180, centerPoint);
            foreach (ElementId regionId in Regions)
            {
                Element region = doc.GetElement(regionId);
                string number = region.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).AsString();
                IBeamConfig beam = beams.First(b => b.Index.ToString() == number);
                IndependentTag.Create(doc, TagSymbol.Id, _uiDocument.ActiveGraphicalView.Id, new Reference(region), false,
                    TagOrientation.Horizontal, rotation.OfPoint(beam.GetTagPosition(centerPoint)));
            }
        }

        public static FilledRegionType GetRegionType(Document doc, IBeamConfig beam, string deviceId)
        {
            return GetRegionType(doc, $"LorneDex_{beam.Index} {deviceId}", beam.GetColor());
        }

        /// <summary>
        /// The region type of that name, duplicated with the colour when the document lacks it.
        /// </summary>
        public static FilledRegionType GetRegionType(Document doc, string name, Color color)
        {
            var regionTypes = new FilteredElementCollector(doc).OfClass(typeof(FilledRegionType)).Cast<FilledRegionType>().ToList();
            FilledRegionType regionType = regionTypes.FirstOrDefault(t => t.Name == name);
            if (regionType == null)
            {
                regionType = (FilledRegionType)regionTypes.First().Duplicate(name);
                regionType.ForegroundPatternColor = color;
            }
            return regionType;
        }
    }
}
