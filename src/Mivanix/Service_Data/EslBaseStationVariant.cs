namespace Mivanix.Service_Data
{
    /// <summary>
    /// Base station models. BLE is 0, the model of a Zeroconf host that names none.
    /// </summary>
    public enum EslBaseStationVariant
    {
        BLE,
        IBU,
        IBM,
        IBU5,
        BGUnknown,
        EMULATOR,
    }
}
