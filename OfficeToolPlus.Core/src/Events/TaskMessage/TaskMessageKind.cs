namespace OfficeToolPlus.Core.Events.TaskMessage
{
    /// <summary>
    /// Whether a task message announces a new task, an existing one, or completion.
    /// </summary>
    public enum TaskMessageKind
    {
        New,
        Exist,
        Completed
    }
}
