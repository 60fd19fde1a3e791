/*
 * Empty view model; all of its behavior comes from ViewModelBase.
 */
using LorneDex.Common.ViewModels;

namespace LorneDex.Tools.ViewModels
{
    public class MainPageModel : ViewModelBase
    {
        public MainPageModel()
        {
        }
    }
}
