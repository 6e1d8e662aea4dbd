namespace VelbeMex.Enums
{
    /// <summary>
    /// Kind of DeviceActivityVM entry; no caller names a member yet.
    /// </summary>
    public enum DeviceActivityType
    {
    }
}
