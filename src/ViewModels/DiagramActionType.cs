namespace Tumbleweed.ViewModels
{
    /// <summary>
    /// Kind of undo step: adding, deleting, or changing element properties.
    /// </summary>
    internal enum DiagramActionType
    {
        Add,
        Delete,
        Properties
    }
}
