/*
 * When the edit control is loaded, passes this window to editControl.Init. The edit view model can
 * then react to this window being activated and closed.
 */
using System.Windows;
using System.Windows.Controls;
using Autodesk.Windows;
using LorneDex.Common.Enums;
using LorneDex.Common.Interfaces;
using LorneDex.Common.ViewModels;
using LorneDex.Windows.Helpers;
using LorneDex.Windows.Models;
using LorneDex.Windows.ViewModels;

namespace LorneDex.Windows.UI
{
    /// <summary>
    /// Interaction logic for EditWindow.xaml
    /// </summary>
    public partial class EditWindow : Window
    {
        public EditWindow()
        {
            InitializeComponent();
        }

        private void EditControl_Loaded(object sender, RoutedEventArgs e)
        {
            editControl.Init(this);
        }
    }
}
