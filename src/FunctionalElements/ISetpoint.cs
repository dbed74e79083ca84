namespace Tumbleweed.FunctionalElements
{
    /// <summary>
    /// Вид уставки, к которой привязан элемент.
    /// </summary>
    internal enum SetpointType
    {
        Binary
    }

    /// <summary>
    /// Элемент, привязанный к уставке по её идентификатору.
    /// </summary>
    internal interface ISetpoint
    {
        uint GetSetpointID();
        void SetSetpointID(uint setpointID);
        SetpointType GetSetpointType();
    }
}
