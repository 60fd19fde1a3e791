using System.Windows;
using System.Windows.Controls;
using LorneDex.Windows.ViewModels;

namespace LorneDex.Windows.UI.Windows
{
    /// <summary>
    /// Interaction logic for DimensionWindow.xaml
    /// </summary>
    public partial class DimensionWindow : Window
    {
        public DimensionWindow()
        {
            InitializeComponent();
            // Each window gets its own model, with defaults of Feet and active-view scope.
            this.DataContext = new DimensionWindowModel();
        }
    }
}
