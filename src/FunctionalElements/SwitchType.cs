namespace Tumbleweed.FunctionalElements.SwitchTypes
{
    /// <summary>
    /// Тип включателя; сохраняется в XML по имени.
    /// </summary>
    internal enum SwitchType
    {
        Unknown
    }
}
