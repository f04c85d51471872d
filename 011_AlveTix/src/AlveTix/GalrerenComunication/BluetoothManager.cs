/*
 * Concrete Bluetooth transport built on the InTheHand BluetoothClient. It supplies the hooks the
 * base class needs: connecting with a PIN over the serial-port service, handing out the client
 * stream, and closing the client. Start runs the base connect routine synchronously, and Stop
 * marks the instance disposed so IsShutDown makes the base read loop, reconnect and write paths
 * stand down. The static helpers let a caller pick a device from a dialog, list remembered
 * devices, or build a device info from a colon-separated hex address before constructing the
 * manager.
 */
using InTheHand.Net;
using InTheHand.Net.Sockets;
using InTheHand.Windows.Forms;
using QuariLor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace AlveTix.GalrerenComunication
{
    public class BluetoothManager : BaseBluetoothManager<BluetoothClient>, IBluetoothManager
    {
        private BluetoothDeviceInfo BluetoothDeviceInfo;

        private string PIN;

        /// <summary>
        /// Only stores the target device and PIN; nothing connects until Start.
        /// </summary>
        public BluetoothManager(BluetoothDeviceInfo BluetoothDeviceInfo, string pin = "0000")
        {
            this.BluetoothDeviceInfo = BluetoothDeviceInfo;
            State = "等待蓝牙设备响应...";
            StateCode = ReceiverState.WaittingForBluetoothDevice;
            this.PIN = pin;
        }

        public ConnectMethod Connect_Mtd
        {
            get
            {
                return ConnectMethod.Bluetooth;
            }
        }
        /// <summary>
        /// haveStarted is checked first, so repeated calls report success without connecting again.
        /// Result blocks the caller until the connection and the first read arming complete.
        /// </summary>
        public override CommonExecuteResult Start()
        {
            CommonExecuteResult comreName = new CommonExecuteResult();
            if (haveStarted)
            {
                comreName.IsSuccess = true;
                return comreName;
            }
            haveStarted = true;
            return   ConnectBlueToothDriveAndStartReceive().Result;
        }
        private object disposdObj = new object();
        private bool haveDisposed = false;
        public override void Stop()
        {
            // TryEnter lets a Stop that races another Stop return at once instead of waiting.
            // haveDisposed makes the stop one-shot, and the lock is released on both paths.
            if (Monitor.TryEnter(disposdObj))
            {
                if (haveDisposed)
                {
                    Monitor.Exit(disposdObj);
                    return;
                }
                haveStarted = false;
                haveDisposed = true;
                // ClientStop swallows its own exceptions, so the Monitor.Exit after it is always
                // reached. The client field is left set, but IsShutDown now returns true.
                ClientStop(client);
                Monitor.Exit(disposdObj);
            }
        }

        
        protected override bool IsShutDown()
        {
            return haveDisposed;
        }

        protected override Stream GetOutputStream(BluetoothClient client)
        {
           return client.GetStream();
        }

        protected override bool IsClientConnected(BluetoothClient client)
        {
            return client.Connected;
        }

        /// <summary>
        /// The PIN is set before Connect so it is in place for pairing. Connect blocks and throws
        /// on failure; the exception reaches ConnectBlueToothDriveAndStartReceive, which records
        /// LastError. InterfaceInfo is updated only after a successful connect.
        /// </summary>
        protected override BluetoothClient GetClient()
        {
            var bluetoothClient = new BluetoothClient();
            SetPin(bluetoothClient, BluetoothDeviceInfo, PIN);
            bluetoothClient.Connect(BluetoothDeviceInfo.DeviceAddress, InTheHand.Net.Bluetooth.BluetoothService.SerialPort);
            InterfaceInfo = string.Format("{0}:{1}", BluetoothDeviceInfo.DeviceName, BluetoothDeviceInfo.DeviceAddress);
            return bluetoothClient;
        }

        /// <summary>
        /// Each close step has its own try so that a failure in one, such as GetStream on an
        /// already closed client, does not skip the rest.
        /// </summary>
        protected override void ClientStop(BluetoothClient client)
        {
            if (client == null)
                return;
            try
            {
                client.GetStream().Close();
            }
            catch { }
            try
            {
                client.GetStream().Dispose();
            }
            catch { }
            try
            {
                client.Close();
            }
            catch { }
            try
            {
                client.Dispose();
            }
            catch { }
        }

        protected override Stream GetInputStream(BluetoothClient client)
        {
         return   this.client.GetStream();
        }
        /// <summary>
        /// 查找蓝牙设备
        /// </summary>
        /// <returns></returns>
        public static BluetoothDeviceInfo FindBluetoothDevice()
        {

            // Opens the library's modal picker listing authenticated, remembered and unknown
            // devices; it returns null when the dialog is not closed with OK.
            SelectBluetoothDeviceDialog selectBluetoothDeviceDialog = new SelectBluetoothDeviceDialog
            {
                ShowAuthenticated = true,
                ShowRemembered = true,
                ShowUnknown = true
            };
            if (selectBluetoothDeviceDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                return selectBluetoothDeviceDialog.SelectedDevice;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Runs a blocking discovery and keeps only devices marked Remembered. Any exception is
        /// swallowed and the list collected so far is returned, so a caller cannot tell an error
        /// from finding no devices.
        /// </summary>
        public static List<BluetoothDeviceInfo> FindBluetoothDevices()
        {
            List<BluetoothDeviceInfo> bluetoothDeviceInfos = new List<BluetoothDeviceInfo>();
       
            try
            {
                using (BluetoothClient bc = new BluetoothClient())
                {
                    IReadOnlyCollection<BluetoothDeviceInfo> res = bc.DiscoverDevices();
                    foreach(var device in res)
                    {
                        if(device.Remembered)
                        bluetoothDeviceInfos.Add(device);
                    }
                    return bluetoothDeviceInfos;
                }
            }
            catch
            {

            }
            return bluetoothDeviceInfos;
        }

        public static void SetPin(BluetoothClient client, BluetoothDeviceInfo BluetoothDeviceInfo, string PIN)
        {
            client.SetPin(BluetoothDeviceInfo.DeviceAddress, PIN);
        }

        /// <summary>
        /// Builds a device info from a hex address with or without colons. For example,
        /// "00:11:22:33:44:55" becomes "001122334455", which is parsed as the 64-bit value
        /// 0x001122334455.
        /// </summary>
        public static CommonExecuteResult<BluetoothDeviceInfo> GetBluetoothDeviceInfo(string address)
        {
            CommonExecuteResult<BluetoothDeviceInfo> comreName = new CommonExecuteResult<BluetoothDeviceInfo>();
            var Address = address.Replace(":","");
           

                try
                {
                // parse the hex string into a single 64bit value 
                var Num =   long.Parse(Address, System.Globalization.NumberStyles.AllowHexSpecifier);
                 // BitConverter gives eight bytes in host byte order; on a little-endian machine
                 // the example yields 55 44 33 22 11 00 00 00.
                 var AddressBytes = BitConverter.GetBytes(Num);
                    return comreName.SetContent(new BluetoothDeviceInfo(new BluetoothAddress(AddressBytes)));
                }
            catch (PlatformNotSupportedException ex)
            {
                // PlatformNotSupportedException is wrapped with a hint to check that Windows
                // Bluetooth is on. Other errors, such as FormatException for non-hex text or
                // OverflowException for more than 16 digits, are returned unchanged.
                return comreName.SetInnerExecption(new Exception("请检查Windows蓝牙是否开启", ex));
            }
            catch (Exception ex)
            {
                return comreName.SetInnerExecption(ex);
            }
        }

    }
}
