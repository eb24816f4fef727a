using System.Windows.Input;

namespace GarbeLio.Commands
{
    /// <summary>
    /// Runs its commands in order with the same parameter, then reports the completion text. A
    /// command that throws stops the ones after it, and the completion text is not reported.
    /// </summary>
    public class CompoundCommand<T> : CommandBase<T>
    {
        private readonly string _completionText;
        private readonly ICommand[] _commands;

        public CompoundCommand(CommandBasicArgs<T> basicArgs, string completionText, params ICommand[] commands)
            : base(basicArgs)
        {
            _completionText = completionText;
            _commands = commands;
        }

        public override void Execute(object parameter)
        {
            foreach (var command in _commands)
            {
                command.Execute(parameter);
            }
            UpdateProgress(_completionText);
        }
    }
}
