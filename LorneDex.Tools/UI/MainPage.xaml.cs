/*
 * Page hosted as a dockable pane: the page itself becomes the pane content, docked on the right
 * with a minimum size of 210 by 300.
 */
using Autodesk.Revit.UI;
using LorneDex.Windows.Helpers;
using System.Windows.Controls;
using System.Windows.Input;

namespace LorneDex.Tools.UI
{
    public partial class MainPage : Page, IDockablePaneProvider
    {
        public UIApplication uiApp { get; set; }
        public MainPage(UIApplication application)
        {
            InitializeComponent();
            uiApp = application;
        }

        void IDockablePaneProvider.SetupDockablePane(DockablePaneProviderData data)
        {
            data.FrameworkElement = this;
            var state = new DockablePaneState()
            {
                DockPosition = DockPosition.Right,
                MinimumWidth = 210,
                MinimumHeight = 300
            };

            data.InitialState = state;
        }

        private void mainPage_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // A released Escape is replayed as a key down and then, with flag 2 (the Win32
                // key-up flag), a key up, so the keystroke also reaches whichever window has
                // focus.
                WindowHelper.keybd_event((byte)KeyInterop.VirtualKeyFromKey(Key.Escape), 0, 0, 0);
                WindowHelper.keybd_event((byte)KeyInterop.VirtualKeyFromKey(Key.Escape), 0, 2, 0);
            }
        }
    }
}
