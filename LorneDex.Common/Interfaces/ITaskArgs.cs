namespace LorneDex.Common.Interfaces
{
    /// <summary>
    /// Marker for the result a task hands to TaskFinished.
    /// </summary>
    public interface ITaskArgs
    {
    }
}
