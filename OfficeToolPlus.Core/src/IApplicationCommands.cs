using Prism.Commands;

namespace OfficeToolPlus.Core
{
    /// <summary>
    /// Commands shared across modules; views register their handlers into GoBackCommand.
    /// </summary>
    public interface IApplicationCommands
    {
        CompositeCommand GoBackCommand { get; }
    }
}
