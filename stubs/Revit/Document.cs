// Stand-in for Revit's database (Autodesk.Revit.DB): a document that keeps elements by id, with
// transactions and transaction groups whose RollBack undoes what was made or deleted since Start,
// and what a new Revit project holds. Revit is the host and is not rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Document
    {
        private readonly Dictionary<int, Element> _elements = new Dictionary<int, Element>();
        private readonly List<KeyValuePair<Element, bool>> _journal = new List<KeyValuePair<Element, bool>>();
        private int _nextId = 100000;

        /// <summary>
        /// A new project: an active plan view, the line styles, a linear dimension type with
        /// parameters and a filled region type to duplicate.
        /// </summary>
        public Document()
        {
            Create = new Creation.Document(this);
            ActiveView = Add(new View { Name = "Level 1" }, false);
            Add(new GraphicsStyle { Name = "<Thin Lines>" }, false);
            Add(new GraphicsStyle { Name = "<Invisible lines>" }, false);
            var dimensionType = Add(new DimensionType { Name = "Linear - 3/32\" Arial", StyleType = DimensionStyleType.Linear }, false);
            dimensionType.LookupParameter("Text Size").Value = 3.0 / 32 / 12;
            Add(new DimensionType { Name = "Angular - 3/32\" Arial", StyleType = DimensionStyleType.Angular }, false);
            Add(new FilledRegionType { Name = "Solid Black", ForegroundPatternColor = new Color(0, 0, 0) }, false);
        }

        public Creation.Document Create { get; }
        public View ActiveView { get; }

        internal Transaction OpenTransaction { get; set; }
        internal int JournalMark => _journal.Count;
        internal IEnumerable<Element> Elements => _elements.Values;

        public Element GetElement(ElementId id) =>
            id != null && _elements.TryGetValue(id.IntegerValue, out Element element) ? element : null;

        public Element GetElement(Reference reference) => GetElement(reference.ElementId);

        public ICollection<ElementId> Delete(ElementId elementId) => Delete(new List<ElementId> { elementId });

        /// <summary>
        /// Deletes the elements with what depends on them: a group's members, a type's instances,
        /// and the dimensions and tags that reference a deleted element.
        /// </summary>
        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds)
        {
            CheckModifiable();
            var deleted = new List<ElementId>();
            foreach (ElementId id in elementIds)
            {
                Remove(GetElement(id), deleted);
            }
            return deleted;
        }

        /// <summary>
        /// Regenerate does nothing in this stub, whereas Revit brings the model's derived data up
        /// to date after changes.
        /// </summary>
        public void Regenerate()
        {
        }

        /// <summary>
        /// Loads the family file as a family named after it, with one type of the same name.
        /// </summary>
        public bool LoadFamily(string filename, out Family family)
        {
            CheckModifiable();
            family = null;
            if (!File.Exists(filename))
            {
                return false;
            }
            // Only the file's existence is checked and its content is never read, so the family
            // always gets one type named after the file, whereas Revit loads the types defined in
            // the family file.
            string name = Path.GetFileNameWithoutExtension(filename);
            family = Add(new Family { Name = name });
            Add(new FamilySymbol { Name = name, Family = family });
            return true;
        }

        internal T Add<T>(T element, bool inTransaction = true) where T : Element
        {
            if (inTransaction)
            {
                CheckModifiable();
            }
            element.Document = this;
            element.Id = new ElementId(_nextId++);
            _elements.Add(element.Id.IntegerValue, element);
            _journal.Add(new KeyValuePair<Element, bool>(element, true));
            return element;
        }

        internal void CheckModifiable()
        {
            if (OpenTransaction == null)
            {
                throw new Exceptions.ModificationOutsideTransactionException("Attempt to modify the model outside of transaction.");
            }
        }

        /// <summary>
        /// Takes away what was made and puts back what was deleted since the mark, newest first.
        /// </summary>
        internal void Undo(int mark)
        {
            for (int i = _journal.Count - 1; i >= mark; i--)
            {
                Element element = _journal[i].Key;
                bool created = _journal[i].Value;
                if (created)
                {
                    _elements.Remove(element.Id.IntegerValue);
                }
                else
                {
                    _elements[element.Id.IntegerValue] = element;
                }
                if (element is Group group)
                {
                    group.SetMembersGroup(created ? ElementId.InvalidElementId : group.Id);
                }
            }
            _journal.RemoveRange(mark, _journal.Count - mark);
        }

        private void Remove(Element element, List<ElementId> deleted)
        {
            if (element == null || !_elements.Remove(element.Id.IntegerValue))
            {
                return;
            }
            _journal.Add(new KeyValuePair<Element, bool>(element, false));
            deleted.Add(element.Id);
            foreach (Element dependent in _elements.Values.Where(e => e.DependsOn(element.Id)).ToList())
            {
                Remove(dependent, deleted);
            }
        }
    }

    public enum TransactionStatus
    {
        Uninitialized,
        Started,
        RolledBack,
        Committed,
        Pending,
        Error
    }

    public class Transaction : IDisposable
    {
        private readonly Document _document;
        private FailureHandlingOptions _options = new FailureHandlingOptions();
        private TransactionStatus _status = TransactionStatus.Uninitialized;
        private int _mark;
        private string _name;

        public Transaction(Document document) : this(document, null)
        {
        }

        public Transaction(Document document, string name)
        {
            _document = document;
            _name = name;
        }

        public TransactionStatus Start(string name)
        {
            _name = name;
            return Start();
        }

        /// <summary>
        /// Only one transaction may be open in a document at a time.
        /// </summary>
        public TransactionStatus Start()
        {
            if (_document.OpenTransaction != null || string.IsNullOrEmpty(_name))
            {
                throw new Exceptions.InvalidOperationException("The transaction has no name, or another one is open.");
            }
            _document.OpenTransaction = this;
            _mark = _document.JournalMark;
            return _status = TransactionStatus.Started;
        }

        /// <summary>
        /// The failures preprocessor sees the failures of the transaction, none in this document,
        /// and may roll it back.
        /// </summary>
        public TransactionStatus Commit()
        {
            CheckStarted();
            IFailuresPreprocessor preprocessor = _options.Preprocessor;
            if (preprocessor != null && preprocessor.PreprocessFailures(new FailuresAccessor()) == FailureProcessingResult.ProceedWithRollBack)
            {
                return RollBack();
            }
            _document.OpenTransaction = null;
            return _status = TransactionStatus.Committed;
        }

        public TransactionStatus RollBack()
        {
            CheckStarted();
            _document.Undo(_mark);
            _document.OpenTransaction = null;
            return _status = TransactionStatus.RolledBack;
        }

        public FailureHandlingOptions GetFailureHandlingOptions() => _options;
        public void SetFailureHandlingOptions(FailureHandlingOptions options) => _options = options;

        public void Dispose()
        {
            if (_status == TransactionStatus.Started)
            {
                RollBack();
            }
        }

        private void CheckStarted()
        {
            if (_status != TransactionStatus.Started)
            {
                throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            }
        }
    }

    /// <summary>
    /// Groups transactions; Assimilate keeps what they did as one step, RollBack undoes it all.
    /// </summary>
    public class TransactionGroup : IDisposable
    {
        private readonly Document _document;
        private TransactionStatus _status = TransactionStatus.Uninitialized;
        private int _mark;

        public TransactionGroup(Document document, string name)
        {
            // The name is ignored in this stub, unlike Revit, which keeps it as the group's name.
            _document = document;
        }

        public TransactionStatus Start()
        {
            if (_document.OpenTransaction != null)
            {
                throw new Exceptions.InvalidOperationException("A transaction is open.");
            }
            _mark = _document.JournalMark;
            return _status = TransactionStatus.Started;
        }

        /// <summary>
        /// Assimilate and Commit do the same here, whereas in Revit, Commit keeps the inner
        /// transactions as separate undo steps and Assimilate merges them into one.
        /// </summary>
        public TransactionStatus Assimilate() => Commit();

        public TransactionStatus Commit()
        {
            CheckStarted();
            return _status = TransactionStatus.Committed;
        }

        public TransactionStatus RollBack()
        {
            CheckStarted();
            if (_document.OpenTransaction != null)
            {
                _document.OpenTransaction.RollBack();
            }
            _document.Undo(_mark);
            return _status = TransactionStatus.RolledBack;
        }

        public void Dispose()
        {
            if (_status == TransactionStatus.Started)
            {
                RollBack();
            }
        }

        private void CheckStarted()
        {
            if (_status != TransactionStatus.Started)
            {
                throw new Exceptions.InvalidOperationException("The transaction group has not been started.");
            }
        }
    }

    public enum FailureSeverity
    {
        None,
        Warning,
        Error,
        DocumentCorruption
    }

    public enum FailureProcessingResult
    {
        Continue,
        ProceedWithRollBack,
        ProceedWithCommit,
        WaitForUserInput
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public class FailureHandlingOptions
    {
        internal IFailuresPreprocessor Preprocessor { get; private set; }

        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor)
        {
            Preprocessor = preprocessor;
            return this;
        }
    }

    public class FailureMessageAccessor
    {
        private readonly FailureSeverity _severity;

        internal FailureMessageAccessor(FailureSeverity severity)
        {
            _severity = severity;
        }

        public FailureSeverity GetSeverity() => _severity;
    }

    public class FailuresAccessor
    {
        private readonly List<FailureMessageAccessor> _messages = new List<FailureMessageAccessor>();

        internal FailuresAccessor()
        {
        }

        public IList<FailureMessageAccessor> GetFailureMessages() => _messages.ToList();
        public void DeleteWarning(FailureMessageAccessor message) => _messages.Remove(message);
    }

    /// <summary>
    /// Collects the document's elements, or those owned by one view, by class.
    /// </summary>
    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> _elements;

        public FilteredElementCollector(Document document)
        {
            _elements = document.Elements.ToList();
        }

        public FilteredElementCollector(Document document, ElementId viewId)
        {
            _elements = document.Elements.Where(e => e.OwnerViewId == viewId).ToList();
        }

        public FilteredElementCollector OfClass(Type type)
        {
            _elements = _elements.Where(type.IsInstanceOfType).ToList();
            return this;
        }

        public IList<Element> ToElements() => _elements.ToList();
        public IEnumerator<Element> GetEnumerator() => _elements.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class ElementTransformUtils
    {
        /// <summary>
        /// Turns the element, a group with all its members, about the axis by the angle in
        /// radians (right-handed about the axis direction).
        /// </summary>
        public static void RotateElement(Document document, ElementId elementId, Line axis, double angle)
        {
            document.CheckModifiable();
            document.GetElement(elementId).Move(Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin));
        }
    }

    public static class DetailElementOrderUtils
    {
        /// <summary>
        /// Draw order is not kept by this document: nothing is drawn.
        /// </summary>
        public static void BringToFront(Document document, View view, ElementId elementId)
        {
            document.CheckModifiable();
        }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public class Document
    {
        private readonly DB.Document _document;

        internal Document(DB.Document document)
        {
            _document = document;
        }

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, View specView)
        {
            if (!symbol.IsActive)
            {
                throw new Exceptions.ArgumentException("The symbol is not active.");
            }
            return _document.Add(new FamilyInstance { Symbol = symbol, TypeId = symbol.Id, Location = new LocationPoint(location), OwnerViewId = specView.Id });
        }

        public DetailCurve NewDetailCurve(View view, Curve geometryCurve)
        {
            var lineStyle = new FilteredElementCollector(_document).OfClass(typeof(GraphicsStyle)).First(s => s.Name == "<Thin Lines>");
            var detailCurve = _document.Add(new DetailCurve { OwnerViewId = view.Id, LineStyle = lineStyle });
            detailCurve.GeometryCurve = geometryCurve.CreateTransformed(Transform.Identity);
            return detailCurve;
        }

        /// <summary>
        /// Makes a group of a new group type from elements that are in no group.
        /// </summary>
        public Group NewGroup(ICollection<ElementId> elementIds)
        {
            var members = elementIds.Select(_document.GetElement).ToList();
            if (members.Count == 0 || members.Any(m => m == null || m.GroupId != ElementId.InvalidElementId))
            {
                throw new Exceptions.ArgumentException("The elements cannot be grouped.");
            }
            var groupType = _document.Add(new GroupType { Name = "Group " + _document.Elements.OfType<GroupType>().Count() });
            var group = _document.Add(new Group(members.Select(m => m.Id).ToList()) { TypeId = groupType.Id });
            group.SetMembersGroup(group.Id);
            return group;
        }

        public Dimension NewDimension(View view, Line line, ReferenceArray references, DimensionType dimensionType) =>
            _document.Add(new Dimension { OwnerViewId = view.Id, References = references, TypeId = dimensionType.Id });
    }
}
