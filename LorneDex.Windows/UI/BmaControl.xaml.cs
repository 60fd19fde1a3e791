using System.Windows;
using System.Windows.Controls;

namespace LorneDex.Windows.UI
{
    /// <summary>
    /// Interaction logic for BmaControl.xaml
    /// </summary>
    public partial class BmaControl : UserControl
    {

        /// <summary>
        /// Hosts only the Create tab. CreateControl sets its own DataContext.
        /// </summary>
        public BmaControl()
        {
            InitializeComponent();
        }
    }
}
