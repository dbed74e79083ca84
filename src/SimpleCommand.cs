/*
 * Wraps an execute delegate and an optional can-execute predicate as an ICommand, forwarding the
 * command parameter to each of them. Changes in availability come from CommandManager's global
 * RequerySuggested event; the command never raises the event itself.
 */
using System;
using System.Windows.Input;

namespace Tumbleweed
{
    /// <summary>
    /// Упрощённая реализация ICommand, позволяющая описывать команды отдельным анонимным методом
    /// </summary>
    public class SimpleCommand : ICommand
    {
        public Predicate<object> CanExecuteDelegate { get; set; } = null;

        public Action<object> ExecuteDelegate { get; set; }

        public SimpleCommand(Predicate<object> canExecuteDelegate, Action<object> executeDelegate)
        {
            CanExecuteDelegate = canExecuteDelegate;
            ExecuteDelegate = executeDelegate;
        }

        public SimpleCommand(Action<object> executeDelegate)
        {
            ExecuteDelegate = executeDelegate;
        }

        public bool CanExecute(object parameter)
        {
            // A null predicate means the command is always enabled.
            return (CanExecuteDelegate == null) || CanExecuteDelegate(parameter);
        }

        /// <summary>
        /// Subscribers are passed straight to CommandManager.RequerySuggested, so WPF re-evaluates
        /// CanExecute whenever the command manager suggests a requery.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add 
            { 
                CommandManager.RequerySuggested += value; 
            }
            
            remove 
            { 
                CommandManager.RequerySuggested -= value; 
            }
        }

        public void Execute(object parameter)
        {
            // With no execute delegate, Execute does nothing.
            if (ExecuteDelegate != null)
                ExecuteDelegate(parameter);
        }
    }
}
