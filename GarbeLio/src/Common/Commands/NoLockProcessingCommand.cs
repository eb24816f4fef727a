using System.Windows.Input;
using GarbeLioCommon.Infrastructure.Model;

namespace GarbeLioCommon.Infrastructure.Commands
{
    /// <summary>
    /// Like BackroundProcessingCommand, but the screen is not marked busy, so other work can go on.
    /// </summary>
    public class NoLockProcessingCommand : BackroundProcessingCommand
    {
        public NoLockProcessingCommand(IScreenViewModel viewModel, string processingText, ICommand command)
            : base(viewModel, processingText, command)
        {
        }

        protected override void SetOperationInProgress(bool value)
        {
        }
    }
}
