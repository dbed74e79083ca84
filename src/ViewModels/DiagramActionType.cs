namespace Tumbleweed.ViewModels
{
    /// <summary>
    /// Вид шага отмены: добавление, удаление или изменение свойств элементов.
    /// </summary>
    internal enum DiagramActionType
    {
        Add,
        Delete,
        Properties
    }
}
