/*
 * Adapts a parameterless action and an optional predicate to WPF's ICommand, so view models can
 * bind them to controls.
 */
using System;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;

namespace LorneDex.Common.ViewModels
{
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action execute, Predicate<object>  canExecute = null)
        {
            this._execute = execute ?? throw new NullReferenceException("execute");
            // Without a predicate, the command is always enabled.
            _canExecute = canExecute ?? (_ => true);
        }

        /// <summary>
        /// Forwarding to CommandManager.RequerySuggested lets WPF re-evaluate CanExecute on its own
        /// triggers.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
        public bool CanExecute(object parameter = null) => _canExecute(parameter);

        /// <summary>
        /// The command parameter is ignored here, and only CanExecute receives it.
        /// </summary>
        public void Execute(object parameter) => this._execute();
    }
}
