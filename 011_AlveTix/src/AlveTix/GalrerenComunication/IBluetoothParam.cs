/*
 * Holds the remote Bluetooth device address as a settable string.
 */
namespace AlveTix.GalrerenComunication
{
    public interface IBluetoothParam
    {
        string BluetoothAddress { get; set; }
    }
}
