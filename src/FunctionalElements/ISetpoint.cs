namespace Tumbleweed.FunctionalElements
{
    /// <summary>
    /// Kind of setpoint the element is bound to.
    /// </summary>
    internal enum SetpointType
    {
        Binary
    }

    /// <summary>
    /// An element bound to a setpoint by its identifier.
    /// </summary>
    internal interface ISetpoint
    {
        uint GetSetpointID();
        void SetSetpointID(uint setpointID);
        SetpointType GetSetpointType();
    }
}
