namespace Tumbleweed.ViewModels
{
    /// <summary>
    /// Режим работы редактора: правка схемы, показ живых значений устройства или симуляция.
    /// </summary>
    public enum TypeOfOperationMode
    {
        Editing,
        Execution,
        Simulation
    }
}
