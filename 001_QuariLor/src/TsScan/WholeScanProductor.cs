/*
 * Supplies scan directions one at a time as pairs of horizontal and vertical angles.
 * WholeScanProductor keeps the angular ranges and a resolution given in seconds of arc. It
 * converts the resolution to degrees and calls dAngleSet whenever it changes, so a subclass can
 * recompute its counts. DispersedScanProductor splits the horizontal range into 6-degree panels
 * and the vertical range into 1.5-degree panels. GetNext visits the same horizontal offset in each
 * horizontal panel before moving that offset on by the resolution, and RecoverPosition sets the
 * counters from a previously returned angle.
 */
namespace QuariLor.TsScan
{
    /// <summary>
    /// 全局扫描点角度提供基类
    /// </summary>
    public abstract class WholeScanProductor
    {
        /// <summary>
        /// 扫描角度分辨率
        /// </summary>
        private double dAngle = 1800;
        /// <summary>
        /// 水平扫描起点位置
        /// </summary>
        public double MinHar { get; set; } =  0;
        /// <summary>
        /// 水平扫描终点
        /// </summary>
        public double MaxHar { get; set; } = 360;
        /// <summary>
        /// 垂直扫描起点
        /// </summary>
        public double MinVar { get; set; } = 45;
        /// <summary>
        /// 垂直扫描终点
        /// </summary>
        public double MaxVar { get; set; } = 135;

        /// <summary>
        /// dAngleDegree is set before dAngleSet runs because the subclass divides by it. Derived
        /// field initialisers run before this base constructor, so DispersedScanProductor's
        /// intervals already hold 6 and 1.5 at this point. Changing MinHar or the other ranges
        /// later does not update the counts until DAngle is set again.
        /// </summary>
        public WholeScanProductor()
        {
            dAngleDegree = DAngle / 3600.0;
            dAngleSet();
        }
        protected abstract void dAngleSet();
        public int ExceptDirCount { get; set; }
        /// <summary>
        /// 分辨率角度换算
        /// </summary>
        protected double dAngleDegree { get; private set; }
        public double DAngle
        {
            get { return dAngle; }
            set
            {
                dAngle = value;
                dAngleDegree = value / 3600.0;
                dAngleSet();
            }
        }
        public abstract TsAngle GetNext();
    }
    /// <summary>
    /// 以放样形式，满格网全局扫描点角度提供类
    /// </summary>
    public class DispersedScanProductor : WholeScanProductor
    {
        /// <summary>
        /// 横向分屏个数
        /// </summary>
        double harPositionCount;
        /// <summary>
        /// 垂直分屏个数
        /// </summary>
        double varPositionCount;
        /// <summary>
        /// 横向起始位置
        /// </summary>
        double currentHarStartPosition = 0;
        /// <summary>
        /// 垂直起始位置
        /// </summary>
        double currentVarStartPosition = 0;
        /// <summary>
        /// 横向分屏间距
        /// </summary>
        double harInterVal = 6;
        /// <summary>
        /// 垂直分屏间距
        /// </summary>
        double varInterVal = 1.5;
        /// <summary>
        /// 横向指针
        /// </summary>
        double currentHarPositionIndex = 0;
        /// <summary>
        /// 垂直指针
        /// </summary>
        double currentVarPositionIndex = 0;


        public DispersedScanProductor()
            : base()
        {

        }

        protected override void dAngleSet()
        {
            // These counts can be fractional when the range does not divide evenly by the interval,
            // so GetNext compares the indices with >= and a last partial interval is still taken.
            harPositionCount = (MaxHar - MinHar) / harInterVal;
            varPositionCount = (MaxVar - MinVar) / varInterVal;
            // With the defaults, 360/6 and 90/1.5 give 60 panels in each direction, and
            // (360/0.5)·(90/0.5) gives an ExceptDirCount of 129600.
            ExceptDirCount = (int)((MaxHar - MinHar) / dAngleDegree * ((MaxVar - MinVar) / dAngleDegree));
        }

        public override TsAngle GetNext()
        {
            // The order is: horizontal panels within one offset, then the next horizontal offset.
            // Only after offsets 0 to 6 (13 values at 0.5) does it move to the next vertical
            // panel. After every vertical panel has been visited, the vertical offset grows, and
            // null is returned once that offset passes 1.5.
            if (currentHarStartPosition > harInterVal)
            {
                //进入下个纵向节点
                currentHarStartPosition = 0;
                currentHarPositionIndex = 0;
                currentVarPositionIndex++;
                if (currentVarPositionIndex >= varPositionCount)
                {
                    currentVarPositionIndex = 0;
                    currentVarStartPosition += dAngleDegree;
                    if (currentVarStartPosition > varInterVal)
                    {
                        return null;
                    }
                }
            }
            // On the first call with defaults, tsHar is 0 + 0·6 + 0.5 = 0.5 and tsVar is 45 + 0 +
            // 0 + 0.5 = 45.5; the next call gives 6.5 and 45.5.
            double tsHar = currentHarStartPosition + currentHarPositionIndex * harInterVal + dAngleDegree;
            double tsVar = MinVar + currentVarStartPosition + currentVarPositionIndex * varInterVal + dAngleDegree;

            //递进规则
            currentHarPositionIndex++;
            if (currentHarPositionIndex >= harPositionCount)
            {
                currentHarPositionIndex = 0;
                //横向起点偏移
                currentHarStartPosition += dAngleDegree;
            }

            return new TsAngle()
            {
                Har = tsHar,
                Var = tsVar
            };
        }
        /// <summary>
		/// 恢复上一个点的位置
		/// </summary>
		/// <param name="lastAngle"></param>
		public void RecoverPosition(TsAngle lastAngle)
        {
            // Each walk starts from the current index, not from 0. Example on fresh counters: Har
            // 13.5 walks the index to 3 (since 18 > 13.5), steps back to 2 and sets the horizontal
            // offset to 13.5 - 12 = 1.5. Var 48 with MinVar 45 ends at index 1 with an offset of
            // 48 - 46.5 = 1.5.
            double currentHar = currentHarStartPosition;
            double currentVar = MinVar + currentVarStartPosition;
            while (lastAngle.Har - currentHar > 0)
            {
                currentHarPositionIndex++;
                currentHar = currentHarPositionIndex * harInterVal;
            }
            currentHarPositionIndex--;
            currentHarStartPosition = MinHar + (lastAngle.Har - (MinHar + currentHarPositionIndex * harInterVal));

            while (lastAngle.Var - currentVar > 0)
            {
                currentVarPositionIndex++;
                currentVar = MinVar + currentVarPositionIndex * varInterVal;
            }
            currentVarPositionIndex--;
            currentVarStartPosition = lastAngle.Var - (MinVar + currentVarPositionIndex * varInterVal);
        }
    }

    public class TsAngle
    {
        /// <summary>
        /// 水平角
        /// </summary>
        public double Har { get; set; }
        /// <summary>
        /// 垂直角
        /// </summary>
        public double Var { get; set; }
    }
}
