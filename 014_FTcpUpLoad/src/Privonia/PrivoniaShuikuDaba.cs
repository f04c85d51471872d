/*
 * Builds one binary telemetry frame from a collection's result cycles and sends it over the base
 * TCP connection; raw-data uploads report success without sending anything. The station address
 * from user settings becomes five BCD bytes, and each non-control point is mapped to the number at
 * the end of its stored name. Displacements go out in three blocks (E, N, Z) of 7 bytes per point,
 * then trailing bytes and a CRC-16 MODBUS checksum. PrivoniaArgs is shared state: SendResultD
 * reloads it from UserData, the settings view edits it, and validation and the batch entry use
 * whatever is loaded.
 */
using AlveTix.OtherModel;
using AlveTix.Verification;
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TMOS_BLL;
using TMOS_BLL.Model;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using FreeSqlEx;

namespace FTcpUpLoad.Privonia
{
    /// <summary>
    /// 小型水库大坝安全监测数据采集终端通信协议(Q/W JSKX09—2020)
    /// </summary>
    public class PrivoniaShuikuDaba : BaseTcpUpLoad, IUpLoadToPlatformBatch
    {
        /// <summary>
        /// Captures the trailing run of digits of a point name, so "P12" yields "12"; names with no
        /// trailing digits are skipped.
        /// </summary>
        private const string matchPointName = @"(?<PointName>\d+)$";
        public PrivoniaArgs PrivoniaArgs { get; private set; } = new PrivoniaArgs();

        /// <summary>
        /// The host must be entered by the user, while URL, user data, credentials and format
        /// choice are not asked for.
        /// </summary>
        public PrivoniaShuikuDaba()
        {
            PlatformName = "示例市小型水库大坝安全监测";
            IsNeedUrl = false;
            IsNeedInputHost = true;
            IsNeedUserData = false;
            IsNeedUserNameAndPsw = false;
            IsEnableSelectFormat = false;
            IsEnableUpLoadOrglD = false;
            DefaultOrglDFormat = OrglDataSaveToJson.NAME;
            DefaultResultDFormat = ResultDataSaveToJson.NAME;
        }

        public override string GetBase64UserData()
        {
            return PlatFormTool.GetBase64String(PrivoniaArgs);
        }

        /// <summary>
        /// Replaces the current arguments with those decoded from the given string, then hands the
        /// view this instance so it edits that same object.
        /// </summary>
        public override ISetArgsView GetSetArgsView(string userDataBase64String)
        {
            PrivoniaArgs = PlatFormTool.GetUserArgs<PrivoniaArgs>(userDataBase64String);
            return new PrivoniaArgsView(this);
        }

        protected override Task<CommonExecuteResult<string>> SendOrglD(DataCollection DataCollection)
        {
            return CommonExecuteResult<string>.Success.ToResult();
        }

        protected override async Task<CommonExecuteResult<string>> SendResultD(DataCollection DataCollection)
        {
            // Reloads the arguments before every send so that the address comes from the stored
            // user data.
            PrivoniaArgs = PlatFormTool.GetUserArgs<PrivoniaArgs>(UserData);
            return await sendResultData(DataCollection);
        }


        private async Task<CommonExecuteResult<string>> sendResultData(DataCollection DataCollection)
        {
            byte[] address = null;
            // The length check must come first, because getAddress reads fixed 2-character slices
            // up to index 10.
            if (PrivoniaArgs.MonitoringStationAddress.Length != 10 || ((address = getAddress(PrivoniaArgs.MonitoringStationAddress)) == null))
            {
                return new CommonExecuteResult<string>(new Exception("地址必须是10位数字"));
            }

            // maxPnId is the largest point number found and sets the ID offset between the E, N
            // and Z blocks.
            var (pnids, maxPnId) = getPointNameIds(DataCollection.TMOSProject.DBName);

            var now = DateTime.Now;
            List<byte> bytes = new List<byte>(5000);
            bytes.AddRange(new byte[] { 0x7E, 0x7E });//检测起始符
            bytes.AddRange(new byte[] { 0x1 });//协议版本号
            bytes.AddRange(address);//监测站地址（本设备）
            bytes.AddRange(IntToTwoBytes(0));//报文序列号
            bytes.AddRange(new byte[] { 0x32 });//通用的组织网址

            var datas = new List<Cyc>();
            // Control points and station entries are left out, and a cycle whose point has no
            // numeric name is dropped.
            foreach (var cyc in DataCollection.Cycs.Where(t => t.IsControlPoint == false && t.IsStation == false && t.IsStationPoint == false))
            {
                var sp = pnids.FirstOrDefault(p => p.ID == cyc.PointId);

                if (sp != null)
                {
                    var renumbered = cyc.Clone();
                    // The clone's ID becomes the numeric point name, which is later written as the
                    // one-byte point ID.
                    renumbered.ID = Convert.ToInt32(sp.POINT_NAME);
                    datas.Add(renumbered);
                }
            }
            datas = datas.OrderBy(t => t.ID).ToList();
            if (datas.Count < 1) return new CommonExecuteResult<string>("数据个数少于1") { IsSuccess = false };
            // The Z block's IDs must still fit in the single ID byte.
            if (datas.Max(t => Convert.ToInt32(t.ID)) + maxPnId * 2 > 255) return new CommonExecuteResult<string>(new Exception("点号超出范围"));

            // Counts 21 bytes per point (three 7-byte records) plus 27 fixed bytes; for 2 points
            // this is 69, sent as 0x00 0x45, and past 193 points IntToTwoBytes throws.
            bytes.AddRange(IntToTwoBytes(datas.Count * 3 * 7 + 2 + 6 + 2 + 5 + 1 + 2 + 5 + 2 + 2));//后续字节数
            bytes.Add(0x2);//中心站 到 站
            bytes.AddRange(IntToTwoBytes(0x1));//遥测站标识符
            // Each part is below 100 and so becomes one BCD byte, e.g. minute 5 gives 0x05 and
            // year 2024 gives 0x24.
            Array.ForEach(new[] { now.Year - 2000, now.Month, now.Day, now.Hour, now.Minute, now.Second }, t => bytes.AddRange(IntToBCD(t)));//时间日期
            bytes.AddRange(new byte[] { 0xF1, 0xF1 });//用途码
            bytes.AddRange(address);//遥测站地址
            bytes.Add(0x42);//引测间隔时间 两小时
            bytes.AddRange(new byte[] { 0xF0, 0xF0 });//数据性质码
            // The observation time comes only from the first cycle info and carries no seconds.
            Array.ForEach(new[] { DataCollection.CycInfos[0].Time.Year - 2000, DataCollection.CycInfos[0].Time.Month, DataCollection.CycInfos[0].Time.Day, DataCollection.CycInfos[0].Time.Hour, DataCollection.CycInfos[0].Time.Minute },
            t => bytes.AddRange(IntToBCD(t)));//时间日期

            // With maxPnId 10, point 3 is written as ID 3 in the E block, 13 in the N block and 23
            // in the Z block.
            addValue(bytes, datas, 0, t => t.Ac_dE);
            addValue(bytes, datas, maxPnId, t => t.Ac_dN);
            addValue(bytes, datas, maxPnId * 2, t => t.Ac_dZ);


            bytes.AddRange(new byte[] { 0x38, 0x12 });

            bytes.AddRange(new byte[] { 0x24, 0x60 });

            bytes.Add(0x3);
            // The checksum covers every byte from the 0x7E 0x7E start through the 0x3 end marker.
            var crc16 = CRC.CRC_16_MODBUS(bytes.ToArray(), bytes.Count);
            bytes.AddRange(new byte[] { crc16[1], crc16[0] });//crc校验 

            // A failed write is passed back as the result; any reply bytes are returned as
            // space-separated hex.
            var res = await writeData(bytes.ToArray());
            if (!res.IsSuccess)
            {
                return new CommonExecuteResult<string>(res);
            }
            else if (res.Content != null)
            {
                return new CommonExecuteResult<string>("服务器返回：" + string.Join(" ", res.Content.Select(t => t.ToString("X2"))));
            }
            return new CommonExecuteResult<string>(string.Empty);
        }

        /// <summary>
        /// If the table cannot be listed, this returns an empty list and 0, and the caller then
        /// stops with the fewer-than-one error.
        /// </summary>
        private (List<PointNameID> pnids, int maxPnId) getPointNameIds(string dbName)
        {
            List<PointNameID> pnids = new List<PointNameID>();
            TMOSDbManager<PointNameID> pointNameIdManager = new TMOSDbManager<PointNameID>(dbName);
            int maxPnId = 0;
            if (pointNameIdManager.ListAll(out var allPointNames))
            {
                foreach (var item in allPointNames)
                {
                    if (item.IsControlPoint == true)
                    {
                        continue;
                    }

                    var match = Regex.Match(item.POINT_NAME, matchPointName);
                    if (match.Success == false)
                    {
                        continue;
                    }

                    var pointName = match.Groups["PointName"].Value;
                    if (pnids.FirstOrDefault(t => t.POINT_NAME == pointName) != null)
                    {
                        continue;
                    }

                    // Overwrites the loaded record's name with its digits only, so later lookups
                    // compare against the number string.
                    item.POINT_NAME = pointName;
                    pnids.Add(item);
                    var id = Convert.ToInt32(pointName);
                    if (id > maxPnId)
                    {
                        maxPnId = id;
                    }
                }
            }
            return (pnids, maxPnId);
        }

        /// <summary>
        /// 地址
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        private byte[] getAddress(string address)
        {
            // Each pair of digits becomes one BCD byte: "1234567890" gives 0x12 0x34 0x56 0x78
            // 0x90.
            var rq = new byte[5];
            for (int i = 0, j = 0; i < 10; i += 2, j++)
            {
                if (!int.TryParse(address.Substring(i, 2), out var re))
                {
                    return null;
                }
                rq[j] = IntToBCD(re)[0];
            }
            return rq;
        }

        /// <summary>
        /// Each record is 0xFF, the offset ID byte, '#' (0x23), a sign byte (0 or 255) and a 3-byte
        /// BCD magnitude in thousandths.
        /// </summary>
        public void addValue(List<byte> bytes, List<Cyc> datas, int size, Func<Cyc, double> getValue)
        {
            foreach (var p in datas)
            {
                var ID = Convert.ToInt32(p.ID) + size;
                byte[] idBytes = new byte[] { (byte)ID };
                // The magnitude is truncated to thousandths and capped at 999999, so it never
                // needs more than 3 BCD bytes; -1.2345 gives 1234, i.e. 0x12 0x34.
                var bcdValue = IntToBCD(Math.Min((int)Math.Abs(getValue(p) * 1000), 999999));//保证3字节
                // Shorter results are left-padded with zero bytes, so 0x12 0x34 becomes 0x00 0x12
                // 0x34.
                if (bcdValue.Length == 1)
                {
                    bcdValue = new byte[] { 0, 0, bcdValue[0] };
                }
                else if (bcdValue.Length == 2)
                {
                    bcdValue = new byte[] { 0, bcdValue[0], bcdValue[1] };
                }
                else
                {
                    var l = bcdValue.Length;
                    bcdValue = new byte[] { bcdValue[l - 3], bcdValue[l - 2], bcdValue[l - 1] };
                }

                bytes.AddRange(new byte[] { 0xFF, idBytes[idBytes.Length - 1] });//源地址源端口
                bytes.AddRange(new byte[] { Convert.ToByte('#') });//固定控制码
                bytes.AddRange(new byte[] { Math.Sign(getValue(p)) >= 0 ? (byte)0 : (byte)255/*符号位*/, bcdValue[0], bcdValue[1], bcdValue[2] });
            }
        }

        /// <summary>
        /// Digits are taken in pairs from the low end; 2739 gives 0x27 0x39, 123 gives 0x01 0x23,
        /// and a negative number yields an empty array because the loop never runs.
        /// </summary>
        public static byte[] IntToBCD(int number)
        {
            if (number == 0)
            {
                return new byte[1]; // BCD编码为0的1字节表示
            }

            List<byte> bcdBytes = new List<byte>(); // 用于存储BCD编码的字节列表

            while (number > 0)
            {
                // 获取个位和十位的数字
                int units = number % 10;
                number /= 10;
                int tens = number % 10;
                number /= 10;

                // 将BCD编码存储为一个字节，注意位顺序
                byte bcdEncoded = (byte)((tens << 4) | units);
                bcdBytes.Add(bcdEncoded);
            }

            bcdBytes.Reverse(); // 因为最高位在最后，需要反转顺序

            return bcdBytes.ToArray();
        }

        public override CommonExecuteResult IsUserDataStringCorrect(string UserData)
        {
            // This checks the currently loaded PrivoniaArgs rather than the UserData parameter
            // that is passed in.
            if (PrivoniaArgs.MonitoringStationAddress.Length != 10 || null == getAddress(PrivoniaArgs.MonitoringStationAddress))
            {
                return new CommonExecuteResult<string>(new Exception("地址必须是10位数字"));
            }
            return CommonExecuteResult.Success;
        }

        /// <summary>
        /// Prints "0x0A 0xB3" for 2739.
        /// </summary>
        public static void Test()
        {
            // 测试用例
            int number = 2739;
            byte[] result = IntToTwoBytes(number);

            // 打印十六进制表示
            Console.WriteLine(string.Format("0x{0:X2} 0x{1:X2}", result[0], result[1]));

        }

        /// <summary>
        /// Only 12-bit values are accepted, written high byte first, so the high byte is always
        /// 0x00 to 0x0F.
        /// </summary>
        public static byte[] IntToTwoBytes(int value)
        {
            if (value < 0 || value >= (1 << 12))
                throw new ArgumentOutOfRangeException("value must be between 0 and 4095.");

            byte[] twoBytes = new byte[2];
            twoBytes[0] = (byte)((value >> 8) & 0xFF); // 高字节
            twoBytes[1] = (byte)(value & 0xFF);        // 低字节

            return twoBytes;
        }

        /// <summary>
        /// Unlike SendResultD, this does not reload the arguments from UserData and sends with
        /// whatever PrivoniaArgs is loaded.
        /// </summary>
        public async Task<CommonExecuteResult<string>> SendCycAsync(DataCollection collection)
        {
            return await sendResultData(collection);
        }
    }
}
