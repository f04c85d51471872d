// Device stand-in for 32feet.NET (see InTheHand.csproj): this machine has no Bluetooth radio, so
// discovery returns no device and every connection attempt fails as it does without an adapter.
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;
using InTheHand.Net.Sockets;

namespace InTheHand.Net
{
    /// <summary>A 48-bit Bluetooth device address.</summary>
    public sealed class BluetoothAddress : IEquatable<BluetoothAddress>
    {
        private readonly long value;

        /// <summary>Address bytes, low byte first (8 bytes as from BitConverter, or 6).</summary>
        public BluetoothAddress(byte[] address)
        {
            if (address == null) throw new ArgumentNullException(nameof(address));
            if (address.Length != 6 && address.Length != 8) throw new ArgumentException("Bluetooth address must be 6 or 8 bytes", nameof(address));
            byte[] b = new byte[8];
            Array.Copy(address, b, 6);
            value = BitConverter.ToInt64(b, 0);
        }

        public BluetoothAddress(long address)
        {
            value = address & 0xFFFFFFFFFFFFL;
        }

        public long ToInt64() => value;

        /// <summary>Twelve hex digits, most significant first, e.g. 001122334455.</summary>
        public override string ToString() => value.ToString("X12");

        public bool Equals(BluetoothAddress other) => other != null && other.value == value;

        public override bool Equals(object obj) => Equals(obj as BluetoothAddress);

        public override int GetHashCode() => value.GetHashCode();
    }
}

namespace InTheHand.Net.Bluetooth
{
    public static class BluetoothService
    {
        /// <summary>Serial Port Profile service class.</summary>
        public static readonly Guid SerialPort = new Guid("00001101-0000-1000-8000-00805F9B34FB");
    }
}

namespace InTheHand.Net.Sockets
{
    public class BluetoothDeviceInfo
    {
        public BluetoothDeviceInfo(BluetoothAddress address)
        {
            DeviceAddress = address ?? throw new ArgumentNullException(nameof(address));
            DeviceName = address.ToString();
        }

        public BluetoothAddress DeviceAddress { get; }

        public string DeviceName { get; set; }

        /// <summary>Paired with this machine: never, as there is no radio.</summary>
        public bool Remembered => false;

        public bool Authenticated => false;
    }

    public class BluetoothClient : IDisposable
    {
        private bool disposed;

        /// <summary>No radio: no device is in range.</summary>
        public BluetoothDeviceInfo[] DiscoverDevices()
        {
            ThrowIfDisposed();
            return new BluetoothDeviceInfo[0];
        }

        /// <summary>No radio: the PIN cannot be registered.</summary>
        public bool SetPin(BluetoothAddress device, string pin)
        {
            ThrowIfDisposed();
            return false;
        }

        /// <summary>No radio: fails as a connect without an adapter does.</summary>
        public void Connect(BluetoothAddress address, Guid service)
        {
            ThrowIfDisposed();
            if (address == null) throw new ArgumentNullException(nameof(address));
            throw new SocketException((int)SocketError.NetworkDown);
        }

        public bool Connected => false;

        public NetworkStream GetStream()
        {
            ThrowIfDisposed();
            throw new InvalidOperationException("The Bluetooth client is not connected.");
        }

        public void Close()
        {
            Dispose();
        }

        public void Dispose()
        {
            disposed = true;
        }

        private void ThrowIfDisposed()
        {
            if (disposed) throw new ObjectDisposedException(nameof(BluetoothClient));
        }
    }
}

namespace InTheHand.Windows.Forms
{
    /// <summary>Device picker: with no radio there is nothing to pick, so it returns Cancel.</summary>
    public class SelectBluetoothDeviceDialog : IDisposable
    {
        public bool ShowAuthenticated { get; set; }

        public bool ShowRemembered { get; set; }

        public bool ShowUnknown { get; set; }

        public BluetoothDeviceInfo SelectedDevice { get; private set; }

        public DialogResult ShowDialog()
        {
            SelectedDevice = new BluetoothClient().DiscoverDevices().FirstOrDefault();
            return SelectedDevice == null ? DialogResult.Cancel : DialogResult.OK;
        }

        public void Dispose()
        {
        }
    }
}
