/*
 * Holds plain types for the measuring views. ReportingStatus carries one status report: state
 * text, progress, point name, horizontal and vertical angles, and distance. MeasureViewMethod
 * builds empty DataTables with fixed columns for display. The tables differ only in their columns,
 * and no rows are added here.
 */
using AlveTix.OtherModel.APPTool;
using QuariLor;
using System;
using System.Data;
using System.Web.Script.Serialization;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.MsBLL.HandleAfterMsOneCyc;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using TsControlor.BLL.DeformationMonitoring;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// A data holder with no behaviour; every member is a settable property.
    /// </summary>
    public class ReportingStatus
    {
        public string State { get; set; }
        public double Progress { get; set; }
        public string PointName { get; set; }
        public double HAngle { get; set; }
        public double VAngle { get; set; }
        public double Sd { get; set; }
    }
    public class MeasureViewMethod
    {
        /// <summary>
        /// Columns per point and cycle: name, CYC, CH and the double columns dN, dE, dZ, dSD and
        /// _2c. Rows added later must use these names and value types.
        /// </summary>
        public static DataTable CreateDisplayDt()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("POINT_NAME", typeof(string));
            dt.Columns.Add("CYC", typeof(int));
            dt.Columns.Add("CH", typeof(int));
            dt.Columns.Add("dN", typeof(double));
            dt.Columns.Add("dE", typeof(double));
            dt.Columns.Add("dZ", typeof(double));
            dt.Columns.Add("dSD", typeof(double));
            dt.Columns.Add("_2c", typeof(double));
            return dt;
        }
        /// <summary>
        /// Same columns as CreateDisplayDt, plus a StationName string column after POINT_NAME.
        /// </summary>
        public static DataTable CreateDisplayDt_()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("POINT_NAME", typeof(string));
            dt.Columns.Add("StationName", typeof(string));
            dt.Columns.Add("CYC", typeof(int));
            dt.Columns.Add("CH", typeof(int));
            dt.Columns.Add("dN", typeof(double));
            dt.Columns.Add("dE", typeof(double));
            dt.Columns.Add("dZ", typeof(double));
            dt.Columns.Add("dSD", typeof(double));
            dt.Columns.Add("_2c", typeof(double));
            return dt;
        }
        /// <summary>
        /// Holds the angles POINT_HAR and POINT_VAR as strings, while SD is stored as a double.
        /// </summary>
        public static DataTable CreateDisplayDt_2()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("POINT_NAME", typeof(string));
            dt.Columns.Add("CYC", typeof(int));
            dt.Columns.Add("CH", typeof(int));
            dt.Columns.Add("POINT_HAR", typeof(string));
            dt.Columns.Add("POINT_VAR", typeof(string));
            dt.Columns.Add("SD", typeof(double));
            return dt;
        }
    }
}
