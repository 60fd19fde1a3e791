/*
 * Loads the XAML and gives the control a new CreateControlModel as its binding source.
 */
using LorneDex.Common.ViewModels;
using LorneDex.Windows.ViewModels;
using System.Windows.Controls;

namespace LorneDex.Windows.UI
{
    public partial class CreateControl : UserControl
    {
        public CreateControl()
        {
            InitializeComponent();
            this.DataContext = new CreateControlModel();
        }
    }
}
