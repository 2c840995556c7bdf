/*
 * Extends the data-binding ICommand with an Index and an IsEnabled flag, both readable and
 * writable by callers.
 */
using Peppermint.DataBinding;

namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding
{
    public interface IAresCommand : ICommand
    {
        int Index { get; set; }
        public bool IsEnabled { get; set; }
    }
}
