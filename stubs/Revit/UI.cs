// Stand-in for Revit's UI API (Autodesk.Revit.UI, .UI.Selection, .Attributes, .Exceptions) and for
// AdWindows' ComponentManager. The user's picks come from a queue that the host example or a
// test fills; an empty queue is Esc. Ribbon tabs, panels and buttons are recorded. Revit is the
// host and is not rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Autodesk.Revit.Exceptions
{
    public class ApplicationException : System.ApplicationException
    {
        public ApplicationException(string message) : base(message)
        {
        }
    }

    public class OperationCanceledException : ApplicationException
    {
        public OperationCanceledException(string message) : base(message)
        {
        }
    }

    public class InvalidOperationException : ApplicationException
    {
        public InvalidOperationException(string message) : base(message)
        {
        }
    }

    public class ModificationOutsideTransactionException : InvalidOperationException
    {
        public ModificationOutsideTransactionException(string message) : base(message)
        {
        }
    }

    public class InvalidObjectException : InvalidOperationException
    {
        public InvalidObjectException(string message) : base(message)
        {
        }
    }

    public class ArgumentException : System.ArgumentException
    {
        public ArgumentException(string message) : base(message)
        {
        }
    }

    public class ArgumentsInconsistentException : ArgumentException
    {
        public ArgumentsInconsistentException(string message) : base(message)
        {
        }
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode
    {
        Manual,
        ReadOnly
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
            Mode = mode;
        }

        public TransactionMode Mode { get; }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType
    {
        Nothing,
        Element,
        PointOnElement,
        Edge,
        Face
    }

    [Flags]
    public enum ObjectSnapTypes
    {
        None = 0,
        Endpoints = 1,
        Midpoints = 2,
        Nearest = 4
    }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }

    public class Selection
    {
        private readonly UIDocument _uiDocument;
        private ICollection<ElementId> _selected = new List<ElementId>();

        internal Selection(UIDocument uiDocument)
        {
            _uiDocument = uiDocument;
        }

        /// <summary>
        /// What the user will pick, in order: an XYZ for a point, an ElementId for an element.
        /// </summary>
        public Queue<object> Picks { get; } = new Queue<object>();

        public ICollection<ElementId> GetElementIds() => _selected.ToList();
        public void SetElementIds(ICollection<ElementId> elementIds) => _selected = elementIds.ToList();

        /// <summary>
        /// Unlike Revit, which snaps the clicked point by snapSettings and shows the prompt, this
        /// stub ignores both and returns the next queued XYZ as it is; a queued ElementId in that
        /// place throws InvalidCastException.
        /// </summary>
        public XYZ PickPoint(ObjectSnapTypes snapSettings, string statusPrompt) => (XYZ)Next();

        /// <summary>
        /// Elements the filter refuses cannot be picked: the user goes on to the next one.
        /// </summary>
        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            Element element;
            do
            {
                // objectType is ignored, so every pick gives a reference to a whole element; in
                // Revit an Edge, Face or PointOnElement pick gives a reference to that piece of
                // geometry instead.
                element = _uiDocument.Document.GetElement((ElementId)Next());
            }
            while (element == null || !selectionFilter.AllowElement(element));
            return new Reference(element);
        }

        private object Next()
        {
            if (Picks.Count == 0)
            {
                throw new Exceptions.OperationCanceledException("The user aborted the pick operation.");
            }
            return Picks.Dequeue();
        }
    }
}

namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
            Selection = new Selection.Selection(this);
        }

        public Document Document { get; }
        public Selection.Selection Selection { get; }
        public View ActiveView => Document.ActiveView;
        public View ActiveGraphicalView => Document.ActiveView;
        public UIApplication Application { get; internal set; }
    }

    /// <summary>
    /// Revit's session with one new project open.
    /// </summary>
    public class UIApplication
    {
        private readonly Dictionary<Guid, DockablePane> _panes = new Dictionary<Guid, DockablePane>();

        public UIApplication()
        {
            ActiveUIDocument = new UIDocument(new Document()) { Application = this };
            ExternalEvent.LastApplication = this;
        }

        public UIDocument ActiveUIDocument { get; }

        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            var data = new DockablePaneProviderData();
            provider.SetupDockablePane(data);
            _panes.Add(id.Guid, new DockablePane(title));
        }

        public DockablePane GetDockablePane(DockablePaneId id) => _panes[id.Guid];
    }

    public class AddInId
    {
        private readonly string _name;

        public AddInId(string name)
        {
            _name = name;
        }

        public string GetAddInName() => _name;
    }

    /// <summary>
    /// What Revit hands an add-in at startup; keeps its UIApplication in m_uiapplication, as
    /// Revit does.
    /// </summary>
    public class UIControlledApplication
    {
        private readonly UIApplication m_uiapplication;
        private readonly Dictionary<string, List<RibbonPanel>> _tabs = new Dictionary<string, List<RibbonPanel>>();

        public UIControlledApplication(UIApplication application, AddInId addInId)
        {
            m_uiapplication = application;
            ActiveAddInId = addInId;
        }

        public AddInId ActiveAddInId { get; }

        /// <summary>
        /// The tabs made so far, each with its panels.
        /// </summary>
        public IReadOnlyDictionary<string, List<RibbonPanel>> Tabs => _tabs;

        public void CreateRibbonTab(string tabName)
        {
            if (_tabs.ContainsKey(tabName))
            {
                throw new Exceptions.ArgumentException($"Tab {tabName} already exists.");
            }
            _tabs.Add(tabName, new List<RibbonPanel>());
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (GetRibbonPanels(tabName).Any(p => p.Name == panelName))
            {
                throw new Exceptions.ArgumentException($"Panel {panelName} already exists.");
            }
            var panel = new RibbonPanel(panelName);
            _tabs[tabName].Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName)
        {
            if (!_tabs.ContainsKey(tabName))
            {
                throw new Exceptions.ArgumentException($"Tab {tabName} does not exist.");
            }
            return _tabs[tabName].ToList();
        }
    }

    public class RibbonPanel
    {
        private readonly List<RibbonItem> _items = new List<RibbonItem>();

        internal RibbonPanel(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// How many separators the panel holds between its items.
        /// </summary>
        public int Separators { get; private set; }

        public IList<RibbonItem> GetItems() => _items.ToList();

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            if (_items.Any(i => i.Name == itemData.Name))
            {
                throw new Exceptions.ArgumentException($"Item {itemData.Name} already exists.");
            }
            // Only PushButtonData gets through this cast; other RibbonItemData kinds, which
            // Revit's AddItem adds as their own kinds of item, throw InvalidCastException here.
            var button = new PushButton((PushButtonData)itemData);
            _items.Add(button);
            return button;
        }

        /// <summary>
        /// Separators are only counted here, while Revit places each one among the items, so
        /// GetItems gives no sign of where a separator went.
        /// </summary>
        public void AddSeparator() => Separators++;
    }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name)
        {
            Text = text;
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string Text { get; }
        public string AssemblyName { get; }
        public string ClassName { get; }
    }

    public abstract class RibbonItem
    {
        protected RibbonItem(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public string ToolTip { get; set; }
    }

    /// <summary>
    /// The images are WPF ImageSources in Revit; kept as objects here.
    /// </summary>
    public class PushButton : RibbonItem
    {
        internal PushButton(PushButtonData data) : base(data.Name)
        {
            ItemText = data.Text;
            AssemblyName = data.AssemblyName;
            ClassName = data.ClassName;
        }

        public string ItemText { get; set; }
        public string AssemblyName { get; }
        public string ClassName { get; }
        public object Image { get; set; }
        public object LargeImage { get; set; }
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application)
        {
            Application = application;
        }

        public UIApplication Application { get; }
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public enum ExternalEventRequest
    {
        Accepted,
        Pending,
        Denied,
        TimedOut
    }

    /// <summary>
    /// Raising runs the handler at once with the application the event was made for.
    /// </summary>
    public class ExternalEvent
    {
        private readonly IExternalEventHandler _handler;
        private readonly UIApplication _application;

        private ExternalEvent(IExternalEventHandler handler, UIApplication application)
        {
            _handler = handler;
            _application = application;
        }

        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler, LastApplication);

        /// <summary>
        /// The application that Revit runs; the newest one made in this process.
        /// </summary>
        internal static UIApplication LastApplication { get; set; }

        public ExternalEventRequest Raise()
        {
            // In Revit, Raise only queues the request and Revit runs the handler later; here the
            // handler's exceptions reach the caller of Raise, and the result is Accepted every
            // time.
            _handler.Execute(_application);
            return ExternalEventRequest.Accepted;
        }
    }

    public class DockablePaneId
    {
        public DockablePaneId(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }
    }

    public enum DockPosition
    {
        Top,
        Left,
        Right,
        Bottom,
        Tabbed,
        Floating
    }

    public class DockablePaneState
    {
        public DockPosition DockPosition { get; set; }
        public int MinimumWidth { get; set; }
        public int MinimumHeight { get; set; }
    }

    /// <summary>
    /// FrameworkElement is a WPF element in Revit; kept as an object here.
    /// </summary>
    public class DockablePaneProviderData
    {
        public object FrameworkElement { get; set; }
        public DockablePaneState InitialState { get; set; }
    }

    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }

    public class DockablePane
    {
        internal DockablePane(string title)
        {
            Title = title;
        }

        public string Title { get; }

        /// <summary>
        /// There is no window to show the pane in.
        /// </summary>
        public void Show()
        {
        }
    }
}

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        /// <summary>
        /// Revit's main window handle; there is no window here.
        /// </summary>
        public static IntPtr ApplicationWindow => IntPtr.Zero;
    }
}
