/*
 * Two ICommand adapters over delegates, one passing a typed parameter and one ignoring it. With no
 * predicate CanExecute returns true and CanExecuteChanged subscriptions are dropped, so WPF never
 * requeries such a command; with a predicate, handlers go to CommandManager.RequerySuggested,
 * which WPF raises when input or focus may have changed the command's state.
 */
using System;
using System.Windows.Input;

namespace System.Windows
{
    public class RelayCommand<T> : ICommand
    {

        public Action<T> ExecuteCommand { get; private set; }

        public Predicate<T> CanExecuteCommand { get; private set; }


        public RelayCommand(Action<T> executeCommand, Predicate<T> canExecuteCommand)
        {
            ExecuteCommand = executeCommand;
            CanExecuteCommand = canExecuteCommand;
        }


        public RelayCommand(Action<T> executeCommand) : this(executeCommand, null)
        {

        }


        public void Execute(object parameter)
        {
            // The cast throws InvalidCastException for a parameter of another type, and
            // NullReferenceException for null when T is a value type; a null ExecuteCommand makes
            // Execute do nothing.
            ExecuteCommand?.Invoke((T)parameter);
        }


        public bool CanExecute(object parameter)
        {
            if (CanExecuteCommand == null)
            {
                return true;
            }
            else
            {
                return CanExecuteCommand.Invoke((T)parameter);
            }
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                // Add and remove use the same check, and the predicate cannot change after
                // construction, so each removal matches its add.
                if (CanExecuteCommand != null)
                {
                    CommandManager.RequerySuggested += value;
                }
            }
            remove
            {
                if (CanExecuteCommand != null)
                {
                    CommandManager.RequerySuggested -= value;
                }
            }
        }
    }

    public class RelayCommand : ICommand
    {

        public Action ExecuteCommand { get; private set; }

        public Func<bool> CanExecuteCommand { get; private set; }


        public RelayCommand(Action executeCommand, Func<bool> canExecuteCommand)
        {
            ExecuteCommand = executeCommand;
            CanExecuteCommand = canExecuteCommand;
        }


        public RelayCommand(Action executeCommand) : this(executeCommand, null)
        {

        }


        public void Execute(object parameter)
        {
            if (ExecuteCommand != null) ExecuteCommand();
        }


        /// <summary>
        /// Both members ignore the parameter WPF passes from CommandParameter.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            if (CanExecuteCommand == null)
            {
                return true;
            }
            else
            {
                return CanExecuteCommand();
            }
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (CanExecuteCommand != null)
                {
                    CommandManager.RequerySuggested += value;
                }
            }
            remove
            {
                if (CanExecuteCommand != null)
                {
                    CommandManager.RequerySuggested -= value;
                }
            }
        }
    }
}
