/*
 * Describes measurement targets. PointPosition adds a name, state, list index, reflector and
 * measured face data to the base target position. It exposes its expected angles, distance and
 * target height through IMeasurePoint by forwarding to the base members of the same names.
 * PointPosition<T> adds a typed target coordinate. OnTargetAbormalArgs<T> carries a point plus two
 * flags; by default they say to continue and not to move on to the next point.
 */
using System;
using System.ComponentModel;
using TsControlor.Model;

namespace TsControlor.Sensor
{
    public class OnTargetAbormalArgs<T>
    {
        public T PointPosition { get; set; }
        public bool IsContinueMs { get; set; } = true;
        public bool IsMeasureNext { get; set; } = false;
    }
    public class PointPosition : QuariLor.BaseTargetPosition, QuariLor.IMeasurePoint
    {
        public string TargetName { get; set; }
        public PointPosition() { }
        public PointPosition(string targetName) { this.TargetName = targetName; }
        /// <summary>
        /// Copies N, E and Z from the coordinate; TargetName stays null.
        /// </summary>
        public PointPosition(QuariLor.ICoordinate coordinate, ReflectorDefine reflectorDefine)
        {
            this.N = coordinate.N;
            this.E = coordinate.E;
            this.Z = coordinate.Z;
            this.ReflectorDefine = reflectorDefine;
        }
        public virtual string State { get; set; }

        [Description("测量得到的盘左数据")]
        public virtual SDdata LSDdata { get; set; }
        [Description("测量得到的盘左数据")]
        public virtual SDdata RSDdata { get; set; }
        [Description("在测量列表中的顺序号")]
        public int Index { get; set; }
        public ReflectorDefine ReflectorDefine { get; set; }
        /// <summary>
        /// These explicit implementations share storage with the class members, so a write through
        /// either view is seen through the other.
        /// </summary>
        double QuariLor.IMeasurePoint.TargetHeight { get => this.TargetHeight; set => this.TargetHeight = value; }
        double QuariLor.IMeasurePoint.ExpectedSd { get => this.ExpectedSd; set => this.ExpectedSd = value; }
        double QuariLor.IMeasurePoint.ExpectedLHar { get => this.ExpectedLHar; set => this.ExpectedLHar = value; }
        double QuariLor.IMeasurePoint.ExpectedLVar { get => this.ExpectedLVar; set => this.ExpectedLVar = value; }
        double QuariLor.IMeasurePoint.ExpectedRHar { get => this.ExpectedRHar; set => this.ExpectedRHar = value; }
        double QuariLor.IMeasurePoint.ExpectedRVar { get => this.ExpectedRVar; set => this.ExpectedRVar = value; }
    }
    public class PointPosition<T> : PointPosition where T : QuariLor.ICoordinate
    {
        public PointPosition(string targetName) : base(targetName) { }
        public T Target { get; set; }
    }
}
