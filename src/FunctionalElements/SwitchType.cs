namespace Tumbleweed.FunctionalElements.SwitchTypes
{
    /// <summary>
    /// Switch type; saved to XML by name.
    /// </summary>
    internal enum SwitchType
    {
        Unknown
    }
}
