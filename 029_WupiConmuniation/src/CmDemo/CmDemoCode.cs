using System;
using System.Text;
using CodeMeter;

namespace CmDemo
{
    /// <summary>
    /// Base of the licence readers: holds the CodeMeter API, the log and the boxes found by
    /// BeforeStart.
    /// </summary>
    public class CmDemoCode
    {
        protected Api cm = new Api();
        protected Logging log;
        /// <summary>
        /// The boxes BeforeStart found; null until a box list has been read.
        /// </summary>
        protected CmBoxInfo[] currentBoxInfo;

        public CmDemoCode(ProcessOutputTextDelegate processOutput, bool writeLogFiles)
        {
            log = new Logging(writeLogFiles);
            if (processOutput != null) log.ProcessOutput(processOutput);
        }

        /// <summary>
        /// Reads the attached boxes into currentBoxInfo and lists them one a line as mask-serial.
        /// False when no box is found.
        /// </summary>
        protected bool BeforeStart(out string boxList)
        {
            boxList = string.Empty;
            CmBoxInfo[] boxes = cm.CmGetBoxes();
            if (boxes == null || boxes.Length == 0)
            {
                log.error("CmGetBoxes: {0}", cm.CmGetLastErrorText());
                return false;
            }
            currentBoxInfo = boxes;
            StringBuilder sb = new StringBuilder();
            foreach (CmBoxInfo box in boxes)
            {
                sb.AppendLine(string.Format("{0}-{1}", box.BoxMask, box.SerialNumber));
            }
            boxList = sb.ToString();
            return true;
        }

        /// <summary>
        /// True when the box at boxIndex holds a licence of the firm.
        /// </summary>
        protected bool ListFirmItem(uint firmCode, int boxIndex)
        {
            CmAccess2 access = new CmAccess2();
            access.Ctrl = CmAccess.Option.AccessWibuBox | CmAccess.Option.AccessShared;
            access.FirmCode = firmCode;
            access.BoxMask = currentBoxInfo[boxIndex].BoxMask;
            access.SerialNumber = currentBoxInfo[boxIndex].SerialNumber;
            HCMSysEntry firmItem = cm.CmAccess2(CmAccessOption.First, access);
            if (firmItem == null)
            {
                log.error("CmAccess2({0}): {1}", firmCode, cm.CmGetLastErrorText());
                return false;
            }
            cm.CmRelease(firmItem);
            return true;
        }

        /// <summary>
        /// The first length bytes of data as two-digit hex values separated by spaces.
        /// </summary>
        public static string ToHexString(byte[] data, uint length)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < length && i < data.Length; i++)
            {
                if (i > 0) sb.Append(' ');
                sb.Append(data[i].ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
