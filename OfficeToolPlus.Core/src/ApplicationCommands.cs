/*
 * Supplies one lazily created Prism CompositeCommand for going back; passing true makes it
 * consider only the registered commands that are active.
 */
using Prism.Commands;

namespace OfficeToolPlus.Core
{
    public class ApplicationCommands : IApplicationCommands
    {
        private CompositeCommand _goBackCommand;

        public CompositeCommand GoBackCommand => _goBackCommand ?? (_goBackCommand = new CompositeCommand(true));
    }
}
