namespace Tumbleweed.ViewModels
{
    /// <summary>
    /// Editor operation mode: diagram editing, showing live device values, or simulation.
    /// </summary>
    public enum TypeOfOperationMode
    {
        Editing,
        Execution,
        Simulation
    }
}
