/*
 * Keeps one process-wide record per device type, device index and CAN channel, so that several
 * communicator instances can share one physical CAN device. OpenDevice and CloseDevice lock the
 * shared list and go through getDeviceOpenState. The native device is opened only when no channel
 * of it is marked open, and closed only when the last open channel releases it. For example,
 * opening channel 0 and then channel 1 of device type 4, index 0 calls VCI_OpenDevice once.
 * Closing both calls VCI_CloseDevice once, on the second close.
 */
using AlveTix.GalrerenComunication.Interface;

using QuariLor;

using System;
using System.Collections.Generic;
using System.Linq;

namespace AlveTix.GalrerenComunication.CAN
{
    public partial class CANCommunicator
    {
        /// <summary>
        /// Shared by all instances; in the shown code every read and write of it happens inside
        /// lock (deviceLists).
        /// </summary>
        static List<DeviceOpenState> deviceLists = new List<DeviceOpenState>(2);
        private class DeviceOpenState
        {
            public uint DeviceType { get; set; }
            public uint DeviceInd { get; set; }
            public bool IsOpened { get; set; }

            public CANChannel CANChannel { get; set; }
        }
        static CommonExecuteResult OpenDevice(uint deviceType, uint deviceInd, CANChannel cANChannel)
        {
            lock (deviceLists)
            {
                var item = getDeviceOpenState(deviceType, deviceInd, cANChannel);
                if (item.IsOpened)
                {
                    return CommonExecuteResult.Success;
                }

                // On failure the device is closed again before the error is returned, and the
                // entry stays marked unopened.
                if (CPPApi.VCI_OpenDevice(deviceType, deviceInd, 0) == 0)
                {
                    CPPApi.VCI_CloseDevice(deviceType, deviceInd);
                    return new CommonExecuteResult(new Exception("打开设备失败,请检查设备类型和设备索引号是否正确"));
                }
                item.IsOpened = true;
            }

            return CommonExecuteResult.Success;
        }

        /// <summary>
        /// Must run with deviceLists locked, because it may append to the list. Returns the
        /// existing entry for this exact device and channel, or adds a new one.
        /// </summary>
        private static DeviceOpenState getDeviceOpenState(uint deviceType, uint deviceInd, CANChannel cANChannel)
        {
            DeviceOpenState item = null;
            var isUsb = false;
            foreach (var ii in deviceLists)
            {
                if (ii.DeviceType == deviceType && ii.DeviceInd == deviceInd)
                {
                    // Notes whether any channel of the same device scanned so far is open. A newly
                    // added entry inherits this, so OpenDevice then skips the native open for a
                    // second channel.
                    isUsb = isUsb || ii.IsOpened;
                    if (ii.CANChannel == cANChannel)
                    {
                        item = ii;
                        break;
                    }
                }
            }
            if (item == null)
            {
                item = new DeviceOpenState()
                {
                    DeviceInd = deviceInd,
                    DeviceType = deviceType,
                    IsOpened = isUsb,
                    CANChannel = cANChannel
                };
                deviceLists.Add(item);
            }
            return item;
        }

        static void CloseDevice(uint deviceType, uint deviceInd, CANChannel cANChannel)
        {
            lock (deviceLists)
            {
                var item = getDeviceOpenState(deviceType, deviceInd, cANChannel);
                if (!item.IsOpened)
                {
                    return;
                }
                item.IsOpened = false;
                // Another channel of the same device is still open, so the native device stays
                // open.
                if (deviceLists.FirstOrDefault(t => t.DeviceType == deviceType && t.DeviceInd == deviceInd && t.IsOpened) != null)
                {
                    return;
                }
                CPPApi.VCI_CloseDevice(deviceType, deviceInd);
            }
        }
    }
}
