/*
 * Describes one station setup for one period: where the instrument stood, its height, the
 * backsight, the instrument type, the measurement times, the orientation method and the results of
 * the control-point check. It also carries the meteorological values and the earth-radius and
 * refraction values, all with defaults. The StudyPoint constructor seeds the station from a
 * learned point. The class implements INotifyPropertyChanged, but none of its properties raise the
 * event themselves; notifications happen only when a caller invokes RisPropertyChanged.
 */
using System;
using FreeSql.DataAnnotations;
using TMOS_DAL.MODEL;
using QuariLor;
using System.ComponentModel;
using TsControl.Model;
using FreeSqlEx;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 测站信息表
    /// </summary>
    [Table(Name = "fmos_cyc_info")]
    public class CycInfo : IDentity, ICoordinate, INotifyPropertyChanged, INE
    {
        /// <summary>
        /// Identity primary key, so the value comes from the database when the row is inserted.
        /// </summary>
        [Column(IsIdentity = true, IsPrimary = true)]
        public Int64 ID { get; set; }


        /// <summary>
        /// 周期
        /// </summary>
        public Int32 CYC { get; set; } = 0;

        /// <summary>
        /// N值
        /// </summary>
        [Column(IsNullable = true)]
        public Double N { get; set; } = 0;




        /// <summary>
        /// E值
        /// </summary>
        [Column(IsNullable = true)]
        public Double E { get; set; } = 0;

        /// <summary>
        /// Z值
        /// </summary>
        [Column(IsNullable = true)]
        public Double Z { get; set; } = 0;



        /// <summary>
        /// 仪器高
        /// </summary>
        [Pro(DisplayName = "仪器高")]
        public double STATION_HIGHT { get; set; } = 0;




        /// <summary>
        /// 后视点
        /// </summary>
        [Pro(DisplayName = "后视点名")]
        public String BACKSIGNT_NAME { get; set; } = string.Empty;

        /// <summary>
        /// 后视方位角
        /// </summary>
        [Pro(DisplayName = "后视方位角")]
        public double BACKSIGNT_ANGLE { get; set; } = 0;





        /// <summary>
        /// 测站使用的仪器类型
        /// </summary>
        [Column(IsNullable = true)]
        public InstrumentType InstrumentType { get; set; } = InstrumentType.InstrumentTcra1201plus;

        /// <summary>
        /// 测站名
        /// </summary>
        [Pro(DisplayName = "测站点名")]
        public string STATION_NAME { get; set; } = string.Empty;


        public String Remark { get; set; } = string.Empty;



        public String TsName { get; set; } = "";

        /// <summary>
        /// 此测站的测量时间
        /// </summary>
        [Column(DbType = "datetime")]

        public DateTime Time { get; set; } = DateTime.Now;


        /// <summary>
        /// 测站开始测量时间
        /// </summary>
        [Column(DbType = "datetime")]

        public DateTime StartTime { get; set; } = DateTime.MinValue;

        /// <summary>
        /// 测站结束测量时间
        /// </summary>
        [Column(DbType = "datetime")]

        public DateTime EndTime { get; set; } = DateTime.MinValue;



        public Int64 TaskId { get; set; } = -1;

        /// <summary>
        /// 测站点的ID
        /// </summary>
        [Pro(DisplayName = "测站对应学习点ID")]
        [Column(IsNullable = true)]
        public Int64 PointId { get; set; } = -1;


        /// <summary>
        /// 后视点ID
        /// </summary>
        [Pro(DisplayName = "测站ID")]
        [Column(IsNullable = true)]
        public Int64 BackSightId { get; set; } = -1;


        /// <summary>
        /// DirMethod is copied from the StudyPoint in the constructor below and otherwise stays
        /// None.
        /// </summary>
        [ModifyAtrribute(Tips = "2020/01/10添加后方交会测站详细记录字段，需要修复",ModifyDate ="2020/01/10")]
        /// <summary>
        /// 方法定向测站使用的方法
        /// </summary>
        [Pro(DisplayName = "定向方法")]
        public TsControlor.BLL.DirMethod DirMethod { get; set; } = TsControlor.BLL.DirMethod.None;

        /// <summary>
        /// 不稳定则IsCpUnStable为true， 反之为false
        /// </summary>
        [Description("经过控制点检查， 判断控制点是否不稳定。true为不稳定")]
        public bool IsCpUnStable { get; set; } = false;

        /// <summary>
        /// 是否进行了控制点检查
        /// </summary>
        [Description("是否已经进行过控制点检查，主要是为了IsCpUnStable是否被设置过而搞的")]
        public bool IsCheckedCp { get; set; } = false;

        /// <summary>
        /// 后方交会测站返回结果记录的记录ID
        /// </summary>
        public String ResectionRecordId { get; set; } = string.Empty;



        #region 气象参数
        /// <summary>
        /// 温度（摄氏度）
        /// </summary>
        public Double Temperature { get; set; } = 23;
        /// <summary>
        /// 气压(帕斯卡)
        /// </summary>
        public Double Pressure { get; set; } = 1013;
        /// <summary>
        /// 相对湿度
        /// </summary>
        public double Humidity { get; set; } = 50;
        #endregion

        #region 球气差参数
        /// <summary>
        /// 默认地球半径(千米)
        /// </summary>
        public double EarthR { get; set; } = 6371;
        /// <summary>
        /// 默认大气折射系数
        /// </summary>
        public double AtmosphRfrtIndexK { get; set; } = 0.14;


        /// <summary>
        /// Flag for whether temperature and pressure were written to the instrument; nothing in
        /// this class reads or sets it.
        /// </summary>
        public bool IsSetTempPressInToTs { get; set; } = false;






        #endregion

        public String InstrumentId { get; set; } = string.Empty;


        /// <summary>
        /// Leaves every property at its initializer, including Time, which is set to the moment of
        /// construction.
        /// </summary>
        public CycInfo() { }

        /// <summary>
        /// Copies the station position, height, backsight data, ID and name from the learned point.
        /// CYC, TaskId, InstrumentId and the times keep their defaults, so they must be set
        /// separately. A null studyPoint throws at the first access.
        /// </summary>
        public CycInfo(StudyPoint studyPoint) {

            this.N = studyPoint.N;

            E = studyPoint.E;

            Z = studyPoint.Z;

            STATION_HIGHT = studyPoint.STATION_HIGHT;

            BackSightId = studyPoint.BackSightId;

            // Stores the result of FormatHelper.ParseAngleToDegree rather than the StudyPoint's
            // raw BACKSIGNT_ANGLE value.
            BACKSIGNT_ANGLE = FormatHelper.ParseAngleToDegree(studyPoint.BACKSIGNT_ANGLE);

            BACKSIGNT_NAME = studyPoint.BACKSIGNT_NAME;

            // PointId records the StudyPoint's ID, and STATION_NAME below takes its POINT_NAME,
            // which links the station to the learned point.
            PointId = studyPoint.ID;

            STATION_NAME = studyPoint.POINT_NAME;

            DirMethod = studyPoint.DirMethod;

        }

        /// <summary>
        /// 测站周期耗时
        /// </summary>
        public int PeroidTimeConsume => (int)(EndTime - StartTime).TotalSeconds;

        /// <summary>
        /// 后视目标高
        /// </summary>
        public double BackSightTargetHeight { get; set; }


        /// <summary>
        /// 后视坐标N
        /// </summary>
        public double BackSightN { get; set; }

        /// <summary>
        /// 后视坐标E
        /// </summary>
        public double BackSightE { get; set; }

        /// <summary>
        /// 后视坐标Z
        /// </summary>
        public double BackSightZ { get; set; }


        /// <summary>
        /// 交叉倾斜
        /// </summary>
        public double CrossIncline { get; set; }

        /// <summary>
        /// 长度倾斜
        /// </summary>
        public double LengthIncline { get; set; }

        /// <summary>
        /// Raises PropertyChanged under the given name. With no subscribers, the null-conditional
        /// call does nothing.
        /// </summary>
        public void RisPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A shallow copy that also copies the PropertyChanged delegate, so handlers attached to
        /// the original also receive events the clone raises, with the clone as sender.
        /// </summary>
        public CycInfo Clone()
        {
            return (CycInfo)MemberwiseClone();
        }
    }
}
