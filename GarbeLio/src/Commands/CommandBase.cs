using System;
using System.Windows.Input;

namespace GarbeLio.Commands
{
    /// <summary>
    /// A command that works on one view model and reports its progress through the shared args.
    /// </summary>
    public abstract class CommandBase<T> : ICommand
    {
        protected CommandBasicArgs<T> _basicArgs;

        protected CommandBase(CommandBasicArgs<T> basicArgs)
        {
            _basicArgs = basicArgs;
        }

        /// <summary>
        /// WPF asks again whenever its command manager suggests it.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public T ViewModel
        {
            get { return _basicArgs.ViewModel; }
        }

        protected void UpdateProgress(string text)
        {
            _basicArgs.UpdateProgres(text);
        }

        public virtual bool CanExecute(object parameter)
        {
            return true;
        }

        public abstract void Execute(object parameter);
    }
}
