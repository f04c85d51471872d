/*
 * Decodes temperature and pressure from a serial byte stream. GetValue scans incoming bytes for
 * the header 0x01 0x03 0x14, copies the next eight bytes into frameBuff and hands them to getValue
 * for conversion. Match progress and copy position live in dataflag and buffflag, so a frame split
 * over several calls is still assembled. frameBuffLocker serialises calls that share that state.
 */
using System;
using System.Text;
using System.Diagnostics;
using AlveTix.GalrerenComunication;
using TsControlor.CMD;
using TsControlor.Model;
using QuariLor;

namespace TsControlor.Manager.TempPressureProvider
{
	public class DajiaTempPresureProtocol : BaseSensorProtocol<TempPressure>, ITempPresureProtocol
    {
        public byte[] ReadCmd => _ReadCmd;

        const int bufferSize = 1024;
        const byte symb1 = 0x01;
        const byte symb2 = 0x03;
        const byte symb3 = 0x14;

        readonly byte[] _ReadCmd= new byte[]{ 0x01, 0x03,0x00, 0x00, 0x00, 0x0A, 0xC5, 0xCD };
        readonly int startSymbolCount = 3;
        readonly int needReadCount = 8;

        object frameBuffLocker = new object();
        byte[] frameBuff = new byte[bufferSize];
        /// <summary>
        /// dataflag counts header bytes matched so far, from 0 to 3. buffflag counts payload bytes
        /// copied once all three have matched.
        /// </summary>
        int dataflag = 0;
        int buffflag = 0;

        public DajiaTempPresureProtocol()
        {
            this.Alias = "大镓";
            this.Name = "dajia";
        }

        /// <summary>
        /// Returns the first frame completed within this call and drops the rest of the bytes up to
        /// count. Returns null when no frame completes, and keeps any partial progress for the next
        /// call.
        /// </summary>
        public override TempPressure GetValue(byte[] bytes, int count)
        {
            lock (frameBuffLocker)
            {
                for (int i = 0; i < count; i++)
                {
                    if (buffflag == needReadCount)
                    {
                        buffflag = 0;
                        dataflag = 0;
                        return getValue(frameBuff, buffflag);
                    }

                    if (buffflag < bufferSize)
                    {
                        // While the header is still being sought, each byte is also written at
                        // index 0, but buffflag does not move, so the first payload byte
                        // overwrites it.
                        frameBuff[buffflag] = bytes[i];
                    }

                    bool isreading = dataflag >= startSymbolCount;
                    if (isreading)
                    {
                        buffflag++;
                        if (buffflag == needReadCount)
                        {
                            buffflag = 0;
                            dataflag = 0;
                            return getValue(frameBuff, buffflag);
                        }
                    }
                    else
                    {
                        // While searching, 0x01 restarts the match. 0x03 and 0x14 advance it only
                        // in order and otherwise reset it to 0. Any other byte leaves it
                        // unchanged, so 01 FF 03 14 also opens a frame.
                        switch (bytes[i])
                        {
                            case symb1:
                                dataflag = 1;
                                break;
                            case symb2:
                                dataflag = dataflag == 1 ? dataflag + 1 : 0;
                                break;
                            case symb3:
                                dataflag = dataflag == 2 ? dataflag + 1 : 0;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reads bytes 0–1 as temperature in hundredths and bytes 6–7 as pressure in tenths, each
        /// high byte first on a little-endian machine. Bytes 2–5 and the count argument are unused.
        /// With the test2 frame, 0A DF gives 2783 × 0.01 = 27.83 and 27 3D gives 10045 × 0.1 =
        /// 1004.5.
        /// </summary>
        protected override TempPressure getValue(byte[] buffers, int buffflag)
        {
            byte[] word = new byte[2];
            word[0] = buffers[1];
            word[1] = buffers[0];

            var temperature = BitConverter.ToUInt16(word, 0) * 0.01;



            word[0] = buffers[7];
            word[1] = buffers[6];

            var pressure = BitConverter.ToUInt16(word, 0) * 0.1;


            return new TempPressure() { Temperature = temperature, Pressure = pressure };
        }

        public static void test2()
        {
            byte[] bytes = new byte[] { 0x01, 0x03, 0x14, 0x0A, 0xDF, 0x18, 0x58, 0x07, 0xC4, 0x27, 0x3D, 0x01, 0x6D, 0x04, 0x7F, 0x00, 0x00, 0x00, 0x00, 0x00,0x00, 0x00, 0x00, 0x07, 0x0D };
            DajiaTempPresureProtocol dajia = new DajiaTempPresureProtocol();
            dajia.GetValue(bytes, bytes.Length);
        }
        public unsafe static void test()
        {
            DajiaTempPresureProtocol dajia = new DajiaTempPresureProtocol();
            string a = "xyzabbaccacbaabaacabcdefghy";
            dajia.GetValue(Encoding.UTF8.GetBytes(a), a.Length);

            fixed (byte* p = dajia.frameBuff)
            {
                string b = new string((sbyte*)p, 0, 6, Encoding.UTF8);
                Debug.Assert(b == "defghy");
            }

            a = "xyzacbabcaabbbacabbcaccabeabcxxooyyd";
            dajia.GetValue(Encoding.UTF8.GetBytes(a), a.Length);

            fixed (byte* p = dajia.frameBuff)
            {
                string b = new string((sbyte*)p, 0, 6, Encoding.UTF8);
                Debug.Assert(b == "aabbba");
            }
            a = "xyzbaccabbbaccaaacccbaababcxxoycy";
            dajia.GetValue(Encoding.UTF8.GetBytes(a), a.Length);

            fixed (byte* p = dajia.frameBuff)
            {
                string b = new string((sbyte*)p, 0, 6, Encoding.UTF8);
                Debug.Assert(b == "xxoycy");
            }

        }
    }
}
