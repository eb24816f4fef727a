using System;

namespace GarbeLio.Commands
{
    /// <summary>
    /// What every command of a screen shares: the view model and the way to report progress.
    /// </summary>
    public class CommandBasicArgs<T>
    {
        private readonly Action<string> _updateProgress;

        public CommandBasicArgs(T viewModel, Action<string> updateProgress)
        {
            ViewModel = viewModel;
            _updateProgress = updateProgress;
        }

        public T ViewModel { get; }

        public void UpdateProgres(string text)
        {
            _updateProgress(text);
        }
    }
}
