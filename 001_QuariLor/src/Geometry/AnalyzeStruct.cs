/*
 * Plain data carriers for the geometry analysis: structs with public fields and no validation,
 * plus two enums. Check errors nest as one ThearyCheckError holding a list of per-lever-arm
 * ThearyCheckErrorWithLeverArm entries. IMU limits nest as Fudu inside IMUStruct, and
 * IMUWVDictionary keys those by int. ZITime is the only type with behavior, a digit-string
 * formatter. Because these are structs, a default instance leaves every List, Dictionary, array
 * and string field null until a caller assigns one.
 */
using MathNet.Numerics.LinearAlgebra;
using QuariLor;
using QuariLor.Geometry;
using System;
using System.Collections.Generic;
using static QuariLor.PSINS;

namespace QuariLor.Geometry
{
    /// <summary>
    /// 直接理论计算检验误差综合结果
    /// </summary>
    public struct ThearyCheckError
    {
        public int No;
        public int Identification;
        public List<ThearyCheckErrorWithLeverArm> Errors;
    }
    /// <summary>
    /// 直接理论计算检验误差
    /// </summary>
    public struct ThearyCheckErrorWithLeverArm
    {
        public int No;
        public XYZ XYZAxisFix;
        public double AzimuthErr;
        /// <summary>
        /// 纵摇（Pitch）、横摇（Roll）：度
        /// </summary>
        public double PitchRollErr;
    }
    /// <summary>
    /// GNSS挂件号/组合惯导挂件号 情况
    /// </summary>
    public enum GNSSAndIMUPlugsCondition
    {
        /// <summary>
        /// None has value 0, so it is what an unassigned field of this type holds.
        /// </summary>
        None,
        Different,
        Common,
    }
    /// <summary>
    /// 误差东西北原因
    /// </summary>
    public enum ErrReason
    {
        /// <summary>
        /// None (0) is the default of an unassigned field, and Unknown is a separate value from it.
        /// </summary>
        None,
        GNSSError,
        IMUError,
        Unknown
    }
    /// <summary>
    /// 对静态数据北侧结果
    /// </summary>
    public struct StaticDivisionAnalyzeResut
    {
        public string ErrReasons;
        /// <summary>
        /// 起点时间
        /// </summary>
        public DateTime TimeStart;
        /// <summary>
        /// 起点时间
        /// </summary>
        public string TimeStartString;
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime TimeEnd;
        /// <summary>
        /// 结束时间
        /// </summary>
        public string TimeEndString;
        /// <summary>
        /// 错误原因
        /// </summary>
        public string ErrCondition;
        public double[] Y_Position;
        public double[] R_Position;
        public double[] P_Position;
        public double[] YawMean;
        public double[] YAngle;
        public double[] Rint;
        /// <summary>
        /// An Att value, so the struct holds its own copy of the three angles; the scalar fields
        /// below sit beside it with no stated unit.
        /// </summary>
        public Att GNSSAttMean;
        public double dYawStdMean;
        public double dRStdMean;
        public double dPStdMean;
        public double dYawMean;
        public double dR;
        public double dP;
        public double dYawStd;
    }




    /// <summary>
    /// IMU满度数据
    /// </summary>
    public struct Fudu
    {
        /// <summary>
        /// Six UP/DOWN pairs, one pair per x, y and z axis for the w group and for the v group;
        /// nothing here checks that UP is at least DOWN.
        /// </summary>
        public double wxUP;
        public double wxDOWN;
        public double wyUP;
        public double wyDOWN;
        public double wzUP;
        public double wzDOWN;
        public double vxUP;
        public double vxDOWN;
        public double vyUP;
        public double vyDOWN;
        public double vzUP;
        public double vzDOWN;
    }
    /// <summary>
    /// IMU数据
    /// </summary>
    public struct IMUStruct
    {
        /// <summary>
        /// Each IMU carries two complete Fudu sets, each with all twelve limits.
        /// </summary>
        public Fudu IMUWValue;
        public Fudu IMUVValue;
        public bool Using;
        public double H;
        public double Angle;
        public int GroupNo;
        public int No;//编号
    }

    /// <summary>
    /// IMU挂件字典
    /// </summary>
    public struct IMUWVDictionary
    {
        /// <summary>
        /// Maps an int key to each IMUStruct; the remaining fields repeat Using, H, Angle, GroupNo
        /// and No at the collection level.
        /// </summary>
        public Dictionary<int, IMUStruct> IMUStDictionary;
        public bool Using;
        public double H;
        public double Angle;
        public int GroupNo;
        public int No;
    }




    /// <summary>
    /// 自定义的时间格式转换
    /// </summary>
    public struct ZITime
    {
        /// <summary>
        /// 方向0-当前时间戳
        /// </summary>
        public ulong Param1;
        /// <summary>
        /// 小时
        /// </summary>
        public ulong Param2;
        /// <summary>
        /// 分钟
        /// </summary>
        public ulong Param3;
        /// <summary>
        /// 秒
        /// </summary>
        public ulong Param4;
        /// <summary>
        /// 毫秒数
        /// </summary>
        public ulong Param5;
        /// <summary>
        /// 日期
        /// </summary>
        public DateTime DateTime;

        public override string ToString()
        {
            // Param1 is written unpadded, Param2 to Param4 are padded to two digits and Param5 to
            // three, and the DateTime field is not used. Example: 7, 9, 5, 3, 42 gives
            // "7090503042". A value wider than its pad width is written in full.
            return $"{ Param1 }{ Param2.ToString().PadLeft(2, '0') }{ Param3.ToString().PadLeft(2, '0') }{ Param4.ToString().PadLeft(2, '0') }{ Param5.ToString().PadLeft(3, '0') }";
        }

    }
    /// <summary>
    /// 列车比例因子计算中，分组数据包
    /// </summary>
    public struct TrainGroupPackage
    {
        /// <summary>
        /// GNSS姿态数据包
        /// </summary>
        public List<TMOSPackage> GNSSPackages;
        /// <summary>
        /// 姿态变化翻译数据包
        /// </summary>
        public List<TMOSPackage> ChangePackages;
        /// <summary>
        /// 记录包
        /// </summary>
        public List<TMOSPackage> RecordPackages;
    }
    /// <summary>
    /// 静态数据分组的起止
    /// </summary>
    public struct StaticGroupEndpoint
    {
        /// <summary>
        /// Plain ints with no check that Start is less than or equal to End.
        /// </summary>
        public int Start;
        public int End;
    }
}
