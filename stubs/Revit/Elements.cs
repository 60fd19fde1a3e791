// Stand-in for Revit's elements (Autodesk.Revit.DB): ids, parameters, types that duplicate,
// groups with members, families, detail curves, filled regions, dimensions and tags, each
// keeping what the add-in reads back. Revit is the host and is not rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementId : IEquatable<ElementId>
    {
        public static readonly ElementId InvalidElementId = new ElementId(-1);

        public ElementId(int id)
        {
            IntegerValue = id;
        }

        public int IntegerValue { get; }

        public bool Equals(ElementId other) => !(other is null) && other.IntegerValue == IntegerValue;
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => IntegerValue;
        public override string ToString() => IntegerValue.ToString();
        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
    }

    public class Reference
    {
        public Reference(Element element) : this(element.Id)
        {
        }

        internal Reference(ElementId elementId)
        {
            ElementId = elementId;
        }

        public ElementId ElementId { get; }

        /// <summary>
        /// Which end of the element's curve is referenced, or -1 for the element itself.
        /// </summary>
        internal int EndIndex { get; set; } = -1;
    }

    public class ReferenceArray : IEnumerable
    {
        private readonly List<Reference> _references = new List<Reference>();

        public int Size => _references.Count;
        public void Append(Reference reference) => _references.Add(reference);
        public IEnumerator GetEnumerator() => _references.GetEnumerator();
    }

    public enum BuiltInParameter
    {
        ALL_MODEL_MARK = -1001203
    }

    public class Parameter
    {
        private readonly Element _element;

        internal Parameter(Element element)
        {
            _element = element;
        }

        internal object Value { get; set; }

        public string AsString() => Value as string;

        public bool Set(string value) => SetValue(value);
        public bool Set(double value) => SetValue(value);

        /// <summary>
        /// Any value is stored and true is returned, whatever was stored before. Revit refuses a
        /// value of another storage type, or a read-only parameter.
        /// </summary>
        private bool SetValue(object value)
        {
            _element.Document.CheckModifiable();
            Value = value;
            return true;
        }
    }

    public class ParameterMap
    {
        internal ParameterMap(int size)
        {
            Size = size;
        }

        public int Size { get; }
    }

    public class Element
    {
        private Dictionary<string, Parameter> _parameters = new Dictionary<string, Parameter>();

        public Document Document { get; internal set; }
        public ElementId Id { get; internal set; }
        public virtual string Name { get; set; }
        public ElementId OwnerViewId { get; internal set; } = ElementId.InvalidElementId;
        public ElementId GroupId { get; internal set; } = ElementId.InvalidElementId;
        public Location Location { get; internal set; }
        /// <summary>
        /// The count covers only parameters that have been looked up or set so far, since they are
        /// created on demand. Revit's map holds every parameter the element has.
        /// </summary>
        public ParameterMap ParametersMap => new ParameterMap(_parameters.Count);

        internal ElementId TypeId { get; set; } = ElementId.InvalidElementId;

        /// <summary>
        /// The object of a deleted element is no longer valid.
        /// </summary>
        public ElementId GetTypeId() =>
            Document.GetElement(Id) == this ? TypeId : throw new Exceptions.InvalidObjectException("The referenced object is not valid.");

        public ElementId ChangeTypeId(ElementId typeId)
        {
            // Any id is taken as the new type. Revit rejects a type the element cannot take.
            Document.CheckModifiable();
            TypeId = typeId;
            return Id;
        }

        /// <summary>
        /// The enum member's name is used as a parameter name, so this always returns a parameter,
        /// created on first lookup. Revit's get_Parameter returns null when the element lacks that
        /// built-in parameter.
        /// </summary>
        public Parameter get_Parameter(BuiltInParameter parameter) => LookupParameter(parameter.ToString());

        /// <summary>
        /// Every element of this document carries every parameter; one never set has no value.
        /// </summary>
        public Parameter LookupParameter(string name)
        {
            // Unlike Revit, whose LookupParameter returns null for a name the element has no
            // parameter for, this creates a parameter for any name it is asked for.
            if (!_parameters.TryGetValue(name, out Parameter parameter))
            {
                _parameters[name] = parameter = new Parameter(this);
            }
            return parameter;
        }

        /// <summary>
        /// Whether deleting the element with that id deletes this one too: its type or its group.
        /// </summary>
        internal virtual bool DependsOn(ElementId id) => TypeId == id || GroupId == id;

        internal virtual void Move(Transform transform)
        {
            if (Location is LocationPoint point)
            {
                point.Point = transform.OfPoint(point.Point);
            }
        }

        internal Element CopyWithName(string name)
        {
            var copy = (Element)MemberwiseClone();
            copy.Name = name;
            copy._parameters = new Dictionary<string, Parameter>();
            foreach (var pair in _parameters)
            {
                copy._parameters[pair.Key] = new Parameter(copy) { Value = pair.Value.Value };
            }
            return Document.Add(copy);
        }
    }

    public class ElementSet
    {
    }

    public class Location
    {
    }

    public class LocationPoint : Location
    {
        internal LocationPoint(XYZ point)
        {
            Point = point;
        }

        public XYZ Point { get; internal set; }
    }

    public class Color
    {
        public Color(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
    }

    public class View : Element
    {
    }

    public class GraphicsStyle : Element
    {
    }

    public class ElementType : Element
    {
        /// <summary>
        /// The new name is not checked. Revit's Duplicate throws when a type of that kind already
        /// has the name.
        /// </summary>
        public ElementType Duplicate(string name) => (ElementType)CopyWithName(name);
    }

    public class Family : Element
    {
        public ISet<ElementId> GetFamilySymbolIds() =>
            new HashSet<ElementId>(Document.Elements.OfType<FamilySymbol>().Where(s => s.Family == this).Select(s => s.Id));
    }

    public class FamilySymbol : ElementType
    {
        public Family Family { get; internal set; }
        public string FamilyName => Family.Name;
        public bool IsActive { get; private set; }

        public void Activate()
        {
            Document.CheckModifiable();
            IsActive = true;
        }
    }

    public class FamilyInstance : Element
    {
        public FamilySymbol Symbol { get; internal set; }

        /// <summary>
        /// An instance is named by its type.
        /// </summary>
        public override string Name => Symbol.Name;
    }

    public abstract class CurveElement : Element
    {
        private Curve _curve;

        public Curve GeometryCurve
        {
            get => _curve;
            internal set
            {
                _curve = value;
                _curve.OwnerId = Id;
            }
        }

        public Element LineStyle { get; set; }

        internal override void Move(Transform transform) => GeometryCurve = GeometryCurve.CreateTransformed(transform);
    }

    public class DetailCurve : CurveElement
    {
    }

    public class FilledRegionType : ElementType
    {
        public Color ForegroundPatternColor { get; set; }
    }

    public class FilledRegion : Element
    {
        private List<CurveLoop> _boundaries;

        /// <summary>
        /// Every loop must be closed.
        /// </summary>
        public static FilledRegion Create(Document document, ElementId typeId, ElementId viewId, IList<CurveLoop> boundaries)
        {
            // Only an empty list and open loops are refused here. Revit also rejects boundaries
            // that are not planar or that intersect themselves or each other.
            if (boundaries.Count == 0 || boundaries.Any(loop => loop.IsOpen()))
            {
                throw new Exceptions.ArgumentException("The boundaries must be closed loops.");
            }
            return document.Add(new FilledRegion { TypeId = typeId, OwnerViewId = viewId, _boundaries = boundaries.ToList() });
        }

        public IList<CurveLoop> GetBoundaries() => _boundaries.ToList();

        internal override void Move(Transform transform) => _boundaries = _boundaries.Select(loop => loop.Transformed(transform)).ToList();
    }

    public class GroupType : ElementType
    {
    }

    public class Group : Element
    {
        private readonly List<ElementId> _memberIds;

        internal Group(List<ElementId> memberIds)
        {
            _memberIds = memberIds;
        }

        public override string Name => Document.GetElement(TypeId).Name;

        public ICollection<ElementId> GetMemberIds() => _memberIds.Where(id => Document.GetElement(id) != null).ToList();

        /// <summary>
        /// Deletes the group and leaves its members standing on their own.
        /// </summary>
        public ICollection<ElementId> UngroupMembers()
        {
            ICollection<ElementId> members = GetMemberIds();
            SetMembersGroup(ElementId.InvalidElementId);
            Document.Delete(Id);
            return members;
        }

        internal void SetMembersGroup(ElementId groupId)
        {
            foreach (ElementId id in GetMemberIds())
            {
                Document.GetElement(id).GroupId = groupId;
            }
        }

        internal override void Move(Transform transform)
        {
            foreach (ElementId id in GetMemberIds())
            {
                Document.GetElement(id).Move(transform);
            }
        }
    }

    public enum DimensionStyleType
    {
        Linear,
        Angular,
        Radial
    }

    public class ForgeTypeId
    {
        public ForgeTypeId(string typeId)
        {
            TypeId = typeId;
        }

        public string TypeId { get; }
    }

    public static class UnitTypeId
    {
        public static ForgeTypeId Feet { get; } = new ForgeTypeId("autodesk.unit.unit:feet");
        public static ForgeTypeId Meters { get; } = new ForgeTypeId("autodesk.unit.unit:meters");
    }

    public static class SymbolTypeId
    {
        public static ForgeTypeId Ft { get; } = new ForgeTypeId("autodesk.unit.symbol:ft");
        public static ForgeTypeId Meter { get; } = new ForgeTypeId("autodesk.unit.symbol:meter");
    }

    public class FormatOptions
    {
        public bool UseDefault { get; set; } = true;
        public ForgeTypeId GetUnitTypeId() => UnitTypeId;
        public void SetUnitTypeId(ForgeTypeId unitTypeId) => UnitTypeId = unitTypeId;
        public void SetSymbolTypeId(ForgeTypeId symbolTypeId) => SymbolTypeId = symbolTypeId;

        private ForgeTypeId UnitTypeId { get; set; }
        private ForgeTypeId SymbolTypeId { get; set; }
    }

    public class DimensionType : ElementType
    {
        private FormatOptions _formatOptions = new FormatOptions();

        public DimensionStyleType StyleType { get; internal set; }
        public FormatOptions GetUnitsFormatOptions() => _formatOptions;

        public void SetUnitsFormatOptions(FormatOptions formatOptions)
        {
            Document.CheckModifiable();
            _formatOptions = formatOptions;
        }
    }

    /// <summary>
    /// A dimension is named by its type, and goes with the elements it references.
    /// </summary>
    public class Dimension : Element
    {
        public ReferenceArray References { get; internal set; }
        public DimensionType DimensionType => (DimensionType)Document.GetElement(TypeId);
        public override string Name => DimensionType.Name;

        internal override bool DependsOn(ElementId id) => base.DependsOn(id) || References.Cast<Reference>().Any(r => r.ElementId == id);
    }

    public enum TagOrientation
    {
        Horizontal,
        Vertical
    }

    public class IndependentTag : Element
    {
        public XYZ TagHeadPosition { get; private set; }
        public ElementId TaggedLocalElementId { get; private set; }

        /// <summary>
        /// The leader flag and the orientation are ignored, and the tag keeps only its type, view,
        /// tagged element and head point.
        /// </summary>
        public static IndependentTag Create(Document document, ElementId symbolId, ElementId ownerDBViewId, Reference referenceToTag,
            bool addLeader, TagOrientation tagOrientation, XYZ point) =>
            document.Add(new IndependentTag { TypeId = symbolId, OwnerViewId = ownerDBViewId, TaggedLocalElementId = referenceToTag.ElementId, TagHeadPosition = point });

        internal override bool DependsOn(ElementId id) => base.DependsOn(id) || TaggedLocalElementId == id;

        internal override void Move(Transform transform) => TagHeadPosition = transform.OfPoint(TagHeadPosition);
    }
}
