/*
 * Waits to create the EditControlModel until Init supplies the window that hosts the control.
 */
using LorneDex.Windows.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace LorneDex.Windows.UI
{
    public partial class EditControl : UserControl
    {
        public EditControl()
        {
            InitializeComponent();
        }

        public void Init(Window window)
        {
            // The null check keeps repeated Init calls, such as from a second Loaded event, from
            // building another model and subscribing to the window's events again.
            if (this.DataContext == null)
            {
                this.DataContext = new EditControlModel(window);
            }
        }
    }
}
