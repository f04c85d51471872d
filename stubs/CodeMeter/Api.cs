// Stand-in for the CodeMeter licence runtime API, with only the members WupiConmuniation calls.
// There is no CodeMeter runtime and no licence box on this machine: the box list is empty, every
// access is refused and the last error says why. It makes no key and lets no check pass.
using System;

namespace CodeMeter
{
    /// <summary>
    /// Error codes the stand-in reports through CmGetLastErrorCode.
    /// </summary>
    public enum CmError
    {
        NoError = 0,
        NoRuntime = 1,
        InvalidHandle = 2,
        NoSuchEntryData = 209,
    }

    public enum CmAccessOption
    {
        First,
    }

    public enum CmGetInfoOption
    {
        EntryInfo2,
        EntryData,
    }

    [Flags]
    public enum GlobalEntryOption : uint
    {
        UserData = 0x01,
        ProtectedData = 0x02,
        ExtendedProtectedData = 0x04,
        AllContentOptions = UserData | ProtectedData | ExtendedProtectedData,
    }

    [Flags]
    public enum GlobalEntryOption2 : uint
    {
        ActPeriodActStartTime = 0x01,
    }

    /// <summary>
    /// Conversions between the option enums and the raw control words of entries.
    /// </summary>
    public static class CmConvert
    {
        public static uint Cast(GlobalEntryOption option)
        {
            return (uint)option;
        }

        public static uint Cast(GlobalEntryOption2 option)
        {
            return (uint)option;
        }

        public static GlobalEntryOption ToGlobalEntryOption(uint ctrl)
        {
            return (GlobalEntryOption)ctrl;
        }
    }

    /// <summary>
    /// Handle of an opened licence entry.
    /// </summary>
    public class HCMSysEntry
    {
    }

    /// <summary>
    /// A licence box found on a port.
    /// </summary>
    public class CmBoxInfo
    {
        public ushort BoxMask { get; set; }
        public uint SerialNumber { get; set; }
    }

    public class CmAccess
    {
        [Flags]
        public enum Option : uint
        {
            AccessWibuBox = 0x01,
            AccessShared = 0x02,
        }
    }

    /// <summary>
    /// What to open: firm and product code on one box.
    /// </summary>
    public class CmAccess2
    {
        public CmAccess.Option Ctrl { get; set; }
        public uint FirmCode { get; set; }
        public uint ProductCode { get; set; }
        public ushort BoxMask { get; set; }
        public uint SerialNumber { get; set; }
        public uint UsedRuntimeVersion { get; set; }
    }

    /// <summary>
    /// One data entry of a licence (user, protected or extended protected data).
    /// </summary>
    public class CmEntryData
    {
        public uint Ctrl { get; set; }
        public uint DataLen { get; set; }
        public uint Dependency { get; set; }
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// A point in time as the runtime reports it.
    /// </summary>
    public class CmTime
    {
        public uint SecondsSince01_01_2000 { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
        public int Day { get; set; }
        public int Hours { get; set; }
        public int Minutes { get; set; }
        public int Seconds { get; set; }
    }

    /// <summary>
    /// Options of a licence entry: which are set, and its usage period.
    /// </summary>
    public class CmBoxEntry2
    {
        public uint SetPios { get; set; }
        public uint DependencyUP { get; set; }
        public uint UsagePeriodLifeTime { get; set; }
        public CmTime UsagePeriodStartTime { get; set; }
    }

    /// <summary>
    /// The runtime API. Without a runtime every call fails and records why.
    /// </summary>
    public class Api
    {
        private CmError lastError = CmError.NoError;
        private string lastErrorText = string.Empty;

        /// <summary>
        /// Packs a runtime version as major.minor.build into one word.
        /// </summary>
        public static int CmSetVersion(int major, int minor, int build)
        {
            return (major << 24) | (minor << 16) | build;
        }

        private void Fail(CmError error, string text)
        {
            lastError = error;
            lastErrorText = text;
        }

        /// <summary>
        /// Lists the licence boxes attached; null (with the last error set) when none can be read.
        /// </summary>
        public CmBoxInfo[] CmGetBoxes()
        {
            Fail(CmError.NoRuntime, "no CodeMeter runtime on this machine: no licence box found");
            return null;
        }

        /// <summary>
        /// Opens a licence entry; null (with the last error set) when it cannot be opened.
        /// </summary>
        public HCMSysEntry CmAccess2(CmAccessOption option, CmAccess2 access)
        {
            Fail(CmError.NoRuntime, string.Format("no CodeMeter runtime on this machine: no licence for firm code {0}, product code {1}", access.FirmCode, access.ProductCode));
            return null;
        }

        /// <summary>
        /// Reads information of an opened entry; null (with the last error set) for a handle not opened.
        /// </summary>
        public object CmGetInfo(HCMSysEntry entry, CmGetInfoOption option)
        {
            Fail(CmError.InvalidHandle, "the licence entry is not open");
            return null;
        }

        /// <summary>
        /// Closes a handle; false for a handle not opened (null included).
        /// </summary>
        public bool CmRelease(HCMSysEntry entry)
        {
            if (entry == null)
            {
                Fail(CmError.InvalidHandle, "the licence entry is not open");
                return false;
            }
            return true;
        }

        public CmError CmGetLastErrorCode()
        {
            return lastError;
        }

        public string CmGetLastErrorText()
        {
            return lastErrorText;
        }
    }
}
