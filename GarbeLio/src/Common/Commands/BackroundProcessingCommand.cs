using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using GarbeLioCommon.Infrastructure.Model;

namespace GarbeLioCommon.Infrastructure.Commands
{
    /// <summary>
    /// Runs a command off the UI thread while the screen shows an operation in progress. A failure
    /// is traced, and its message becomes the screen's action text with the warning flag set. The
    /// view model must implement IStatusViewModel too.
    /// </summary>
    public class BackroundProcessingCommand : ICommand
    {
        private readonly IScreenViewModel _viewModel;
        private readonly string _processingText;
        private readonly ICommand _command;

        public BackroundProcessingCommand(IScreenViewModel viewModel, string processingText, ICommand command)
        {
            _viewModel = viewModel;
            _processingText = processingText;
            _command = command;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return !_viewModel.IsOperationInProgress && _command.CanExecute(parameter);
        }

        /// <summary>
        /// Returns as soon as the work is started. An empty processing text leaves the action
        /// text as the command set it.
        /// </summary>
        public void Execute(object parameter)
        {
            var status = (IStatusViewModel)_viewModel;
            SetOperationInProgress(true);
            status.ProgressValue = 0;
            status.IsScreenActionWarningStatus = false;
            if (!string.IsNullOrEmpty(_processingText))
            {
                status.ScreenActionText = _processingText;
            }

            Task.Run(() =>
            {
                try
                {
                    _command.Execute(parameter);
                }
                catch (Exception ex)
                {
                    Trace.TraceError(ex.ToString());
                    status.ScreenActionText = ex.Message;
                    status.IsScreenActionWarningStatus = true;
                }
                finally
                {
                    SetOperationInProgress(false);
                }
            });
        }

        protected virtual void SetOperationInProgress(bool value)
        {
            _viewModel.IsOperationInProgress = value;
        }
    }
}
