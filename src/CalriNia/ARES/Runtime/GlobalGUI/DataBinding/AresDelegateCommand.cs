/*
 * Exposes an AresCommandConfig as a Peppermint command. Index and IsEnabled read and write the
 * config's fields directly, and CanExecute and Execute forward to it, so commands built on one
 * config share that state.
 */
using Peppermint.DataBinding;

namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding
{
    public class AresDelegateCommand : IAresCommand, ICommand {

        public int Index {
            get => this._commandConfig.CurrentIndex;
            set => this._commandConfig.CurrentIndex = value;
        }
    
        public bool IsEnabled {
            get => this._commandConfig.IsEnabled;
            set => this._commandConfig.IsEnabled = value;
        }

        private AresCommandConfig _commandConfig { get; }

        public AresDelegateCommand(AresCommandConfig commandConfig)
        {
            _commandConfig = commandConfig;
        }

        public bool CanExecute()
        {
            return _commandConfig.CanExecute();
        }

        public void Execute()
        {
            _commandConfig.Execute();
        }
    }
}
