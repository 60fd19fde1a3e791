/*
 * Base for view models that raise PropertyChanged so that WPF bindings refresh.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace LorneDex.Common.ViewModels
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public Window ModelWindow;
        public event PropertyChangedEventHandler PropertyChanged;
 

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters can call this without
        /// an argument.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string property = "") 
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
    }
}
