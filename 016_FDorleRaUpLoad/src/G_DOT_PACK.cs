/*
 * Builds fixed-length binary packets that carry batches of named points, and turns received
 * replies into status numbers. Each Pack method writes the same kind of header: bytes 0x52 0x53
 * 0x4D, a little-endian total length, a three-character code, a tag byte, IDs and a packet number.
 * It then writes exactly Global.DOT_PACK_PER point slots taken from data[begin] onward, and fills
 * slots past the end of the list with placeholder values. A trailer, the end byte 70 and a
 * checksum from GetCS close the packet, so the checksum must always be the last byte written.
 * Because each call covers only DOT_PACK_PER points from begin, a longer list needs one call per
 * block, with begin stepped by DOT_PACK_PER. JudgePack works in the other direction and maps a
 * received buffer to a status number.
 */
using System;
using System.Collections.Generic;

namespace FDorleRaUpLoad
{
    public class G_DOT_PACK
    {
        /// <summary>
        /// Sums len bytes starting at begin and keeps the low 8 bits, which is the sum modulo 256;
        /// begin + len must not exceed cs.Length. Example: the bytes 82, 83, 77, 70 sum to 312, and
        /// 312 - 256 gives 56. The int accumulator cannot overflow at these packet sizes, since 569
        /// bytes of at most 255 each stay far below int.MaxValue.
        /// </summary>
        static public byte GetCS(byte[] cs, int begin, int len)
        {
            int iSum = 0;
            for (int i = begin; i < begin + len; i++)
                iSum += cs[i];
            return (byte)iSum;
        }

        /// <summary>
        /// Writes one tag-11 packet into a caller-supplied buf, which must hold at least 40 +
        /// DOT_PACK_PER*16 + 18 bytes, and returns that length. buf is not cleared first, so any
        /// byte not written here keeps its earlier value; for example, the tail of a name shorter
        /// than 8 bytes is left as it was.
        /// </summary>
        public static int PackTopDotData(byte[] buf, string m_strLiuShuiID, string m_strYiQiID, int iProType, int iMethord, int iInstType,List<TopDot> data, int begin, int id, string strCheck)
        {
            // Header of 40 bytes, one 16-byte slot per point, 16 trailer bytes, the end byte and
            // the checksum: 40 + 256 + 16 + 2 = 314 for 16 points.
            int iInsLenth = 40 + Global.DOT_PACK_PER * 16 + 16 + 2;
            byte btagDataSort = 11;
            float fSpecialValue = 0;
            string strSpecialValue = "006";



            // These are the same three marker bytes that JudgePack searches for.
            buf[0] = 82; buf[1] = 83; buf[2] = 77;
            byte[] bTmp = G_PUBLIC_FUN.IntToByte(iInsLenth);
            // Bytes 3–6 hold the total length, least significant byte first; for example, 314 is
            // written as 3A 01 00 00.
            Array.Copy(bTmp, 0, buf, 3, 4);
            // Bytes 7–9 hold the three-character code and byte 10 holds the packet tag.
            Array.Copy(strSpecialValue.getBytes(), 0, buf, 7, strSpecialValue.getBytes().Length);
            buf[10] = btagDataSort;
            // The first ID fills bytes 11–26 and must encode to at most 16 UTF-8 bytes, or it runs
            // into the second ID at 27. The second ID must fit in 8 bytes before the sort byte at
            // 35.
            Array.Copy(m_strLiuShuiID.getBytes(), 0, buf, 11, m_strLiuShuiID.getBytes().Length);
            Array.Copy(m_strYiQiID.getBytes(), 0, buf, 27, m_strYiQiID.getBytes().Length);
            byte iSort = 0;
            // Only method 0 with product type 0, 1 or 2 gives a sort value (1, 4 or 7); any other
            // pair leaves the sort byte at 0.
            if (iProType == 0 && iMethord == 0)
                iSort = 1;
            else if (iProType == 1 && iMethord == 0)
                iSort = 4;
            else if (iProType == 2 && iMethord == 0)
                iSort = 7;
            buf[35] = iSort;
            // Bytes 36–39 carry the caller's packet number as a little-endian int.
            bTmp = G_PUBLIC_FUN.IntToByte(id);
            Array.Copy(bTmp, 0, buf, 36, 4);

            string strDotNameToFf = "FFFFFFFF";
            float iDotXYToFF = -6666;
            int i;
            // Slot i starts at 40 + i*16 and holds 8 name bytes, the X float at +8 and the Y float
            // at +12. Example: with begin 32 and a 40-point list, slots 0–7 take points 32–39 and
            // slots 8–15 become placeholders.
            for (i = 0; i < Global.DOT_PACK_PER; i++)
            {
                if (begin + i < data.Count)
                {
                    Array.Copy(data[begin + i].strDotName.getBytes(), 0, buf, 40 + i * 16, data[begin + i].strDotName.getBytes().Length);
                    bTmp = G_PUBLIC_FUN.FloatToByte(data[begin + i].fDotX);
                    Array.Copy(bTmp, 0, buf, 40 + i * 16 + 8, 4);
                    bTmp = G_PUBLIC_FUN.FloatToByte(data[begin + i].fDotY);
                    Array.Copy(bTmp, 0, buf, 40 + i * 16 + 12, 4);
                }
                else
                {

                    // Slots past the end of the list get the name FFFFFFFF and -6666 for both
                    // coordinates.
                    Array.Copy(strDotNameToFf.getBytes(), 0, buf, 40 + i * 16, strDotNameToFf.getBytes().Length);
                    bTmp = G_PUBLIC_FUN.FloatToByte(iDotXYToFF);
                    Array.Copy(bTmp, 0, buf, 40 + i * 16 + 8, 4);
                    bTmp = G_PUBLIC_FUN.FloatToByte(iDotXYToFF);
                    Array.Copy(bTmp, 0, buf, 40 + i * 16 + 12, 4);
                }
            }
            // The trailer holds 12 zero bytes and then strCheck at add2 + 12 (offset 308 for 16
            // points), which leaves room for at most 4 bytes before the end byte.
            int add2 = 40 + Global.DOT_PACK_PER * 16;
            buf[add2] = 0; buf[add2 + 1] = 0; buf[add2 + 2] = 0; buf[add2 + 3] = 0;
            buf[add2 + 4] = 0; buf[add2 + 5] = 0; buf[add2 + 6] = 0; buf[add2 + 7] = 0;
            buf[add2 + 8] = 0; buf[add2 + 9] = 0; buf[add2 + 10] = 0; buf[add2 + 11] = 0;
            Array.Copy(strCheck.getBytes(), 0, buf, add2 + 12, strCheck.getBytes().Length);

            buf[iInsLenth - 2] = 70; //结尾字符F
            // The checksum covers every earlier byte, including the end byte. Any field changed
            // after this line would leave the checksum stale.
            buf[iInsLenth - 1] = GetCS(buf, 0, iInsLenth - 1);


            return iInsLenth;
        }

        /// <summary>
        /// Uses the same header layout as PackTopDotData, but with tag 12 and 24-byte slots. buf is
        /// allocated here at the exact length (442 bytes for 16 points), so every byte not written
        /// below is zero.
        /// </summary>
        public static int PackDotData(out byte[] buf, string m_strLiuShuiID, string m_strYiQiID, int iProType, int iMethord, int iInstType, List<Dot> data, int begin, int id, string strCheck)
        {
            int iInsLenth = 40 + Global.DOT_PACK_PER * 24 + 16 + 2;
            buf = new byte[iInsLenth];
            byte btagDataSort = 12;
            float fSpecialValue = 0;
            string strSpecialValue = "006";

            // Method 1 switches the code at bytes 7–9 to 007.
            if (iMethord == 1)
                strSpecialValue = "007";

            buf[0] = 82; buf[1] = 83; buf[2] = 77;
            byte[] bTmp = G_PUBLIC_FUN.IntToByte(iInsLenth);
            Array.Copy(bTmp, 0, buf, 3, 4);
            Array.Copy(strSpecialValue.getBytes(), 0, buf, 7, strSpecialValue.getBytes().Length);
            buf[10] = btagDataSort;
            Array.Copy(m_strLiuShuiID.getBytes(), 0, buf, 11, m_strLiuShuiID.getBytes().Length);
            Array.Copy(m_strYiQiID.getBytes(), 0, buf, 27, m_strYiQiID.getBytes().Length);
            byte iSort = 0;
            // For the sort byte, method 0 maps product types 0, 1 and 2 to 1, 4 and 7, and method
            // 1 maps them to 39, 40 and 41. Any other combination stays 0.
            if (iProType == 0 && iMethord == 0)
                iSort = 1;
            else if (iProType == 1 && iMethord == 0)
                iSort = 4;
            else if (iProType == 2 && iMethord == 0)
                iSort = 7;
            else if (iProType == 0 && iMethord == 1)
                iSort = 39;
            else if (iProType == 1 && iMethord == 1)
                iSort = 40;
            else if (iProType == 2 && iMethord == 1)
                iSort = 41;
            bTmp = G_PUBLIC_FUN.IntToByte(iSort);
            buf[35] = iSort;
            bTmp = G_PUBLIC_FUN.IntToByte(id);
            Array.Copy(bTmp, 0, buf, 36, 4);

            string strDotNameToFf = "FFFFFFFF";
            float iDotXYToFF = -666666;
            int i;
            // Slot i starts at 40 + i*24 and holds 8 name bytes followed by 16 value bytes, whose
            // layout depends on the method.
            for (i = 0; i < Global.DOT_PACK_PER; i++)
            {
                if (begin + i < data.Count)
                {
                    Array.Copy(data[begin + i].strDotName.getBytes(), 0, buf, 40 + i * 24, data[begin + i].strDotName.getBytes().Length);
                    // With method 1, bytes 8–14 of the slot end up zero and byte 15 holds the
                    // point's iGuiZe. Y goes at +16 and X at +20.
                    if (iMethord == 1)
                    {
                        bTmp = G_PUBLIC_FUN.FloatToByte(data[begin + i].fDotX);
                        Array.Copy(bTmp, 0, buf, 40 + i * 24 + 8, 4);

                        buf[40 + i * 24 + 8] = 0;
                        buf[40 + i * 24 + 9] = 0;
                        buf[40 + i * 24 + 10] = 0;
                        buf[40 + i * 24 + 11] = 0;
                        buf[40 + i * 24 + 12] = 0;
                        buf[40 + i * 24 + 13] = 0;
                        buf[40 + i * 24 + 14] = 0;
                        buf[40 + i * 24 + 15] = data[begin + i].iGuiZe;

                        bTmp = G_PUBLIC_FUN.FloatToByte(data[begin + i].fDotY);
                        Array.Copy(bTmp, 0, buf, 40 + i * 24 + 16, 4);
                        bTmp = G_PUBLIC_FUN.FloatToByte(data[begin + i].fDotX);
                        Array.Copy(bTmp, 0, buf, 40 + i * 24 + 20, 4);

                    }
                    else
                    {
                        // With method 0, X goes at +8 and Y at +12, and the filler -666666 fills
                        // the other two floats.
                        bTmp = G_PUBLIC_FUN.FloatToByte(data[begin + i].fDotX);
                        Array.Copy(bTmp, 0, buf, 40 + i * 24 + 8, 4);
                        bTmp = G_PUBLIC_FUN.FloatToByte(data[begin + i].fDotY);
                        Array.Copy(bTmp, 0, buf, 40 + i * 24 + 12, 4);
                        bTmp = G_PUBLIC_FUN.FloatToByte(iDotXYToFF);
                        Array.Copy(bTmp, 0, buf, 40 + i * 24 + 16, 4);
                        bTmp = G_PUBLIC_FUN.FloatToByte(iDotXYToFF);
                        Array.Copy(bTmp, 0, buf, 40 + i * 24 + 20, 4);
                    }
                }
                else
                {

                    // Placeholder slots get the name FFFFFFFF and -666666 in all four floats,
                    // whatever the method.
                    Array.Copy(strDotNameToFf.getBytes(), 0, buf, 40 + i * 24, strDotNameToFf.getBytes().Length);
                    bTmp = G_PUBLIC_FUN.FloatToByte(iDotXYToFF);
                    Array.Copy(bTmp, 0, buf, 40 + i * 24 + 8, 4);
                    bTmp = G_PUBLIC_FUN.FloatToByte(iDotXYToFF);
                    Array.Copy(bTmp, 0, buf, 40 + i * 24 + 12, 4);
                    bTmp = G_PUBLIC_FUN.FloatToByte(iDotXYToFF);
                    Array.Copy(bTmp, 0, buf, 40 + i * 24 + 16, 4);
                    bTmp = G_PUBLIC_FUN.FloatToByte(iDotXYToFF);
                    Array.Copy(bTmp, 0, buf, 40 + i * 24 + 20, 4);
                }
            }
            // For 16 points the trailer starts at 424: 12 zero bytes, strCheck at 436 with room
            // for 4 bytes, the end byte at 440 and the checksum at 441.
            int add2 = 40 + Global.DOT_PACK_PER * 24;
            buf[add2] = 0; buf[add2 + 1] = 0; buf[add2 + 2] = 0; buf[add2 + 3] = 0;
            buf[add2 + 4] = 0; buf[add2 + 5] = 0; buf[add2 + 6] = 0; buf[add2 + 7] = 0;
            buf[add2 + 8] = 0; buf[add2 + 9] = 0; buf[add2 + 10] = 0; buf[add2 + 11] = 0;
            Array.Copy(strCheck.getBytes(), 0, buf, add2 + 12, strCheck.getBytes().Length);

            buf[iInsLenth - 2] = 70; //结尾字符F
            buf[iInsLenth - 1] = GetCS(buf, 0, iInsLenth - 1);



            return iInsLenth;
        }

        /// <summary>
        /// Writes a tag-14 packet into a caller-supplied buf of at least 39 + DOT_PACK_PER*32 + 18
        /// bytes (569 for 16 points), and buf is not cleared. Bytes 27–34 carry two 4-byte ints
        /// instead of a second ID and a sort byte, so the header is one byte shorter and the slots
        /// start at 39.
        /// </summary>
        public static int PackEndData(byte[] buf, string m_strLiuShuiID, int iProType, int iMethord, int iInstType, List<Dot> data, int begin, int id)
        {
            int iInsLenth = 39 + Global.DOT_PACK_PER * 32 + 16 + 2;
            byte btagDataSort = 14;
            float fSpecialValue = 0;
            string strSpecialValue = "006";

            buf[0] = 82; buf[1] = 83; buf[2] = 77;
            byte[] bTmp = G_PUBLIC_FUN.IntToByte(iInsLenth);
            Array.Copy(bTmp, 0, buf, 3, 4);
            Array.Copy(strSpecialValue.getBytes(), 0, buf, 7, strSpecialValue.getBytes().Length);
            buf[10] = btagDataSort;
            Array.Copy(m_strLiuShuiID.getBytes(), 0, buf, 11, m_strLiuShuiID.getBytes().Length);
            // Bytes 27–30 hold iInstType as a little-endian int.
            bTmp = G_PUBLIC_FUN.IntToByte(iInstType);
            Array.Copy(bTmp, 0, buf, 27, 4);
            int iTyperId = 0;
            // The type ID follows the same 1/4/7 mapping as the sort byte, but is stored as a
            // 4-byte int at 31–34. The packet number follows at 35–38.
            if (iProType == 0 && iMethord == 0)
                iTyperId = 1;
            else if (iProType == 1 && iMethord == 0)
                iTyperId = 4;
            else if (iProType == 2 && iMethord == 0)
                iTyperId = 7;
            bTmp = G_PUBLIC_FUN.IntToByte(iTyperId);
            Array.Copy(bTmp, 0, buf, 31, 4);
            bTmp = G_PUBLIC_FUN.IntToByte(id);
            Array.Copy(bTmp, 0, buf, 35, 4);

            string strDotNameToFf = "FFFFFFFF";
            float iDotXYToFF = 1;
            int i;
            // Slot i starts at 39 + i*32 and holds the name, the fixed text FFFFFFFF at +8, X at
            // +16, Y at +20, and then 1.0 at +24 and +28.
            for (i = 0; i < Global.DOT_PACK_PER; i++)
            {
                if (begin + i < data.Count)
                {
                    Array.Copy(data[begin + i].strDotName.getBytes(), 0, buf, 39 + i * 32, data[begin + i].strDotName.getBytes().Length);
                    Array.Copy(strDotNameToFf.getBytes(), 0, buf, 39 + i * 32 + 8, strDotNameToFf.getBytes().Length);
                    bTmp = G_PUBLIC_FUN.FloatToByte(data[begin + i].fDotX);
                    Array.Copy(bTmp, 0, buf, 39 + i * 32 + 16, 4);
                    bTmp = G_PUBLIC_FUN.FloatToByte(data[begin + i].fDotY);
                    Array.Copy(bTmp, 0, buf, 39 + i * 32 + 20, 4);
                    bTmp = G_PUBLIC_FUN.FloatToByte(iDotXYToFF);
                    Array.Copy(bTmp, 0, buf, 39 + i * 32 + 24, 4);
                    bTmp = G_PUBLIC_FUN.FloatToByte(iDotXYToFF);
                    Array.Copy(bTmp, 0, buf, 39 + i * 32 + 28, 4);
                }
                else
                {
                    // Placeholder slots carry FFFFFFFF in both text fields and 1.0 in all four
                    // floats.
                    Array.Copy(strDotNameToFf.getBytes(), 0, buf, 39 + i * 32, strDotNameToFf.getBytes().Length);
                    Array.Copy(strDotNameToFf.getBytes(), 0, buf, 39 + i * 32 + 8, strDotNameToFf.getBytes().Length);
                    bTmp = G_PUBLIC_FUN.FloatToByte(iDotXYToFF);
                    Array.Copy(bTmp, 0, buf, 39 + i * 32 + 16, 4);
                    bTmp = G_PUBLIC_FUN.FloatToByte(iDotXYToFF);
                    Array.Copy(bTmp, 0, buf, 39 + i * 32 + 20, 4);
                    bTmp = G_PUBLIC_FUN.FloatToByte(iDotXYToFF);
                    Array.Copy(bTmp, 0, buf, 39 + i * 32 + 24, 4);
                    bTmp = G_PUBLIC_FUN.FloatToByte(iDotXYToFF);
                    Array.Copy(bTmp, 0, buf, 39 + i * 32 + 28, 4);
                }
            }
            // The trailer is 16 zero bytes with no check string. For 16 points, the end byte lands
            // at 567 and the checksum at 568.
            int add1 = 39 + Global.DOT_PACK_PER * 32;
            buf[add1] = 0; buf[add1 + 1] = 0; buf[add1 + 2] = 0; buf[add1 + 3] = 0;
            buf[add1 + 4] = 0; buf[add1 + 5] = 0; buf[add1 + 6] = 0; buf[add1 + 7] = 0;
            buf[add1 + 8] = 0; buf[add1 + 9] = 0; buf[add1 + 10] = 0; buf[add1 + 11] = 0;
            buf[add1 + 12] = 0; buf[add1 + 13] = 0; buf[add1 + 14] = 0; buf[add1 + 15] = 0;

            buf[iInsLenth - 2] = 70; //结尾字符F
            buf[iInsLenth - 1] = GetCS(buf, 0, iInsLenth - 1);


            return iInsLenth;
        }

        /// <summary>
        /// Looks in the first length bytes of pBuf for the marker 0x52 0x53 0x4D followed by three
        /// characters, and maps the first match to a status. s, o, k (each in either case), or e09,
        /// gives 1. eNN gives -NN for 01–08, 10–20 and 66, and e00 gives 0. The e may be upper or
        /// lower case, but the digits must match exactly. pBuf must hold at least length bytes.
        /// </summary>
        public static int JudgePack(byte[] pBuf, int length)
        {

            // Only a 7-byte reply or one of 24 bytes or more is scanned. Lengths 0–6 and 8–23
            // return -2, the same value the e02 code gives.
            if (length >= 24 || length == 7)
            {
                // The bound i + 5 < length keeps all six compared bytes within length, so a 7-byte
                // buffer is checked only at offsets 0 and 1. Offsets are tried in order, and the
                // first offset that holds a recognised code decides the result.
                for (int i = 0; i + 5 < length; ++i)
                {
                    // Example: the marker followed by 'S','o','K' returns 1, and so does the
                    // marker followed by 'E','0','9'.
                    if (((pBuf[i] == 0x52 && pBuf[i + 1] == 0x53 && pBuf[i + 2] == 0x4D) &&
                     (pBuf[i + 3] == 's' || pBuf[i + 3] == 'S') &&
                     (pBuf[i + 4] == 'o' || pBuf[i + 4] == 'O') &&
                     (pBuf[i + 5] == 'k' || pBuf[i + 5] == 'K')) ||
                        ((pBuf[i] == 0x52 && pBuf[i + 1] == 0x53 && pBuf[i + 2] == 0x4D) &&
                         (pBuf[i + 3] == 'e' || pBuf[i + 3] == 'E') &&
                         (pBuf[i + 4] == '0' && pBuf[i + 5] == '9')))
                        return 1;
                    // Example: the marker followed by 'e','0','1' returns -1, and 'E','1','5'
                    // reaches the -15 branch further down.
                    if ((pBuf[i] == 0x52 && pBuf[i + 1] == 0x53 && pBuf[i + 2] == 0x4D) &&
                          (pBuf[i + 3] == 'e' || pBuf[i + 3] == 'E') &&
                          (pBuf[i + 4] == '0' && pBuf[i + 5] == '1'))
                        return -1;
                    if ((pBuf[i] == 0x52 && pBuf[i + 1] == 0x53 && pBuf[i + 2] == 0x4D) &&
                         (pBuf[i + 3] == 'e' || pBuf[i + 3] == 'E') &&
                         (pBuf[i + 4] == '0' && pBuf[i + 5] == '2'))
                        return -2;
                    if ((pBuf[i] == 0x52 && pBuf[i + 1] == 0x53 && pBuf[i + 2] == 0x4D) &&
                         (pBuf[i + 3] == 'e' || pBuf[i + 3] == 'E') &&
                         (pBuf[i + 4] == '0' && pBuf[i + 5] == '3'))
                        return -3;
                    if ((pBuf[i] == 0x52 && pBuf[i + 1] == 0x53 && pBuf[i + 2] == 0x4D) &&
                         (pBuf[i + 3] == 'e' || pBuf[i + 3] == 'E') &&
                         (pBuf[i + 4] == '0' && pBuf[i + 5] == '4'))
                        return -4;
                    if ((pBuf[i] == 0x52 && pBuf[i + 1] == 0x53 && pBuf[i + 2] == 0x4D) &&
                         (pBuf[i + 3] == 'e' || pBuf[i + 3] == 'E') &&
                         (pBuf[i + 4] == '0' && pBuf[i + 5] == '5'))
                        return -5;
                    if ((pBuf[i] == 0x52 && pBuf[i + 1] == 0x53 && pBuf[i + 2] == 0x4D) &&
                         (pBuf[i + 3] == 'e' || pBuf[i + 3] == 'E') &&
                         (pBuf[i + 4] == '0' && pBuf[i + 5] == '6'))
                        return -6;
                    if ((pBuf[i] == 0x52 && pBuf[i + 1] == 0x53 && pBuf[i + 2] == 0x4D) &&
                         (pBuf[i + 3] == 'e' || pBuf[i + 3] == 'E') &&
                         (pBuf[i + 4] == '0' && pBuf[i + 5] == '7'))
                        return -7;
                    if ((pBuf[i] == 0x52 && pBuf[i + 1] == 0x53 && pBuf[i + 2] == 0x4D) &&
                         (pBuf[i + 3] == 'e' || pBuf[i + 3] == 'E') &&
                         (pBuf[i + 4] == '0' && pBuf[i + 5] == '8'))
                        return -8;
                    if ((pBuf[i] == 0x52 && pBuf[i + 1] == 0x53 && pBuf[i + 2] == 0x4D) &&
                         (pBuf[i + 3] == 'e' || pBuf[i + 3] == 'E') &&
                         (pBuf[i + 4] == '1' && pBuf[i + 5] == '0'))
                        return -10;
                    if ((pBuf[i] == 0x52 && pBuf[i + 1] == 0x53 && pBuf[i + 2] == 0x4D) &&
                         (pBuf[i + 3] == 'e' || pBuf[i + 3] == 'E') &&
                         (pBuf[i + 4] == '1' && pBuf[i + 5] == '1'))
                        return -11;
                    if ((pBuf[i] == 0x52 && pBuf[i + 1] == 0x53 && pBuf[i + 2] == 0x4D) &&
                         (pBuf[i + 3] == 'e' || pBuf[i + 3] == 'E') &&
                         (pBuf[i + 4] == '1' && pBuf[i + 5] == '2'))
                        return -12;
                    if ((pBuf[i] == 0x52 && pBuf[i + 1] == 0x53 && pBuf[i + 2] == 0x4D) &&
                         (pBuf[i + 3] == 'e' || pBuf[i + 3] == 'E') &&
                         (pBuf[i + 4] == '1' && pBuf[i + 5] == '3'))
                        return -13;
                    if ((pBuf[i] == 0x52 && pBuf[i + 1] == 0x53 && pBuf[i + 2] == 0x4D) &&
                         (pBuf[i + 3] == 'e' || pBuf[i + 3] == 'E') &&
                         (pBuf[i + 4] == '1' && pBuf[i + 5] == '4'))
                        return -14;
                    if ((pBuf[i] == 0x52 && pBuf[i + 1] == 0x53 && pBuf[i + 2] == 0x4D) &&
                         (pBuf[i + 3] == 'e' || pBuf[i + 3] == 'E') &&
                         (pBuf[i + 4] == '1' && pBuf[i + 5] == '5'))
                        return -15;
                    if ((pBuf[i] == 0x52 && pBuf[i + 1] == 0x53 && pBuf[i + 2] == 0x4D) &&
                         (pBuf[i + 3] == 'e' || pBuf[i + 3] == 'E') &&
                         (pBuf[i + 4] == '1' && pBuf[i + 5] == '6'))
                        return -16;
                    if ((pBuf[i] == 0x52 && pBuf[i + 1] == 0x53 && pBuf[i + 2] == 0x4D) &&
                         (pBuf[i + 3] == 'e' || pBuf[i + 3] == 'E') &&
                         (pBuf[i + 4] == '1' && pBuf[i + 5] == '7'))
                        return -17;
                    if ((pBuf[i] == 0x52 && pBuf[i + 1] == 0x53 && pBuf[i + 2] == 0x4D) &&
                         (pBuf[i + 3] == 'e' || pBuf[i + 3] == 'E') &&
                         (pBuf[i + 4] == '1' && pBuf[i + 5] == '8'))
                        return -18;
                    if ((pBuf[i] == 0x52 && pBuf[i + 1] == 0x53 && pBuf[i + 2] == 0x4D) &&
                         (pBuf[i + 3] == 'e' || pBuf[i + 3] == 'E') &&
                         (pBuf[i + 4] == '1' && pBuf[i + 5] == '9'))
                        return -19;
                    if ((pBuf[i] == 0x52 && pBuf[i + 1] == 0x53 && pBuf[i + 2] == 0x4D) &&
                         (pBuf[i + 3] == 'e' || pBuf[i + 3] == 'E') &&
                         (pBuf[i + 4] == '2' && pBuf[i + 5] == '0'))
                        return -20;
                    // e66 returns -66, the same value as finding no code at all, so a caller
                    // cannot tell the two apart from the result alone.
                    if ((pBuf[i] == 0x52 && pBuf[i + 1] == 0x53 && pBuf[i + 2] == 0x4D) &&
                          (pBuf[i + 3] == 'e' || pBuf[i + 3] == 'E') &&
                          (pBuf[i + 4] == '6' && pBuf[i + 5] == '6'))
                        return -66;
                    // e00 returns 0. Digit pairs without a branch, such as e21 or e99, match
                    // nothing, and the scan moves on to the next offset.
                    if ((pBuf[i] == 0x52 && pBuf[i + 1] == 0x53 && pBuf[i + 2] == 0x4D) &&
                         (pBuf[i + 3] == 'e' || pBuf[i + 3] == 'E') &&
                         (pBuf[i + 4] == '0' && pBuf[i + 5] == '0'))
                        return 0;
                }
                // No recognised code was found at any scanned offset.
                return -66;
            }
            else
                return -2;
        }


    }
}
