/*
 * Holds one project record. The selection form lists these records in cmb_ProjectList, labels each
 * one by GongChengMC, and stores the chosen one in SendBLL.SelectedXm. Every property is a plain
 * field accessor with no validation, so any value, including null for the strings, is stored
 * unchanged.
 */
using System;

namespace FMOS_COM_INTERFACE
{
    public class XmInfo
    {
        /// <summary>
        /// PKID is a string, so no numeric format is enforced on it.
        /// </summary>
        string pKID;
        string gongChengBM;
        string gongChengMC;
        string gongChengDZ;
        string gongChengLBName;
        string jianDuDW;
        string jianSheDW;
        string sheJiDW;
        string chengJianDW;
        string shiGongDW;
        string jianCeDW;
        string jianLiDW;
        /// <summary>
        /// State is a byte and so holds only 0 to 255. It is 0 until something sets it.
        /// </summary>
        byte state;
        string isFinish;
        /// <summary>
        /// Lat and Lng are kept as strings, so no numeric parsing happens in this class.
        /// </summary>
        string lat;
        string lng;
        string suoShuQY;
        string zhiHuXS;
        /// <summary>
        /// These three dates are nullable, so a missing value stays null rather than becoming a
        /// default date.
        /// </summary>
        DateTime? jiHuaKWRQ;
        DateTime? jiHuaKWWCRQ;
        DateTime? shiJiKWRQ;
        string jiKengSJSD;
        /// <summary>
        /// AnQuanDJ is a byte with the same 0 to 255 range as State, and it defaults to 0.
        /// </summary>
        byte anQuanDJ;
        string jiKengZC;
        /// <summary>
        /// CreateTime is not nullable, so an unset value reads as DateTime.MinValue (0001-01-01)
        /// rather than null.
        /// </summary>
        DateTime createTime;
        string gaiKuangPic;

        public string PKID
        {
            get { return pKID; }
            set { pKID = value; }
        }

        public string GongChengBM
        {
            get { return gongChengBM; }
            set { gongChengBM = value; }
        }

        /// <summary>
        /// This property supplies the item text in the selection form's project combo box, so a
        /// null here shows as an empty entry.
        /// </summary>
        public string GongChengMC
        {
            get { return gongChengMC; }
            set { gongChengMC = value; }
        }

        public string GongChengDZ
        {
            get { return gongChengDZ; }
            set { gongChengDZ = value; }
        }

        public string GongChengLBName
        {
            get { return gongChengLBName; }
            set { gongChengLBName = value; }
        }

        public string JianDuDW
        {
            get { return jianDuDW; }
            set { jianDuDW = value; }
        }

        public string JianSheDW
        {
            get { return jianSheDW; }
            set { jianSheDW = value; }
        }

        public string SheJiDW
        {
            get { return sheJiDW; }
            set { sheJiDW = value; }
        }

        public string ChengJianDW
        {
            get { return chengJianDW; }
            set { chengJianDW = value; }
        }

        public string ShiGongDW
        {
            get { return shiGongDW; }
            set { shiGongDW = value; }
        }

        public string JianCeDW
        {
            get { return jianCeDW; }
            set { jianCeDW = value; }
        }

        public string JianLiDW
        {
            get { return jianLiDW; }
            set { jianLiDW = value; }
        }

        public byte State
        {
            get { return state; }
            set { state = value; }
        }

        public string IsFinish
        {
            get { return isFinish; }
            set { isFinish = value; }
        }

        public string Lat
        {
            get { return lat; }
            set { lat = value; }
        }

        public string Lng
        {
            get { return lng; }
            set { lng = value; }
        }

        public string SuoShuQY
        {
            get { return suoShuQY; }
            set { suoShuQY = value; }
        }

        public string ZhiHuXS
        {
            get { return zhiHuXS; }
            set { zhiHuXS = value; }
        }

        public DateTime? JiHuaKWRQ
        {
            get { return jiHuaKWRQ; }
            set { jiHuaKWRQ = value; }
        }

        public DateTime? JiHuaKWWCRQ
        {
            get { return jiHuaKWWCRQ; }
            set { jiHuaKWWCRQ = value; }
        }

        public DateTime? ShiJiKWRQ
        {
            get { return shiJiKWRQ; }
            set { shiJiKWRQ = value; }
        }

        public string JiKengSJSD
        {
            get { return jiKengSJSD; }
            set { jiKengSJSD = value; }
        }

        public byte AnQuanDJ
        {
            get { return anQuanDJ; }
            set { anQuanDJ = value; }
        }

        public string JiKengZC
        {
            get { return jiKengZC; }
            set { jiKengZC = value; }
        }

        public DateTime CreateTime
        {
            get { return createTime; }
            set { createTime = value; }
        }

        public string GaiKuangPic
        {
            get { return gaiKuangPic; }
            set { gaiKuangPic = value; }
        }




    }
}
