/*
 * Extends the base rank record with one point's movement analysis between cycles. It holds the
 * base and current cycle coordinates and adjustment data, the accuracy figures, the list of
 * distance differences to other points, and the horizontal and vertical group numbers. Only
 * IsNotAddToCul and IsChoosed raise PropertyChanged, so a bound view learns of changes to those
 * two flags but to no other property.
 */
using QuariLor.TraverseNet.Adjust;
using System.Collections.Generic;
using System.ComponentModel;

namespace QuariLor.TraverseNet.Adjust
{
  public class MoveRank: BaseMoveRank, INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;
    public bool IsNotAddToCul
    {
      get { return this.isNotAddToCul; }
      set
      {
        this.isNotAddToCul = value;
        // The event fires after the field is written, and it fires even when the new value equals
        // the old one.
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsNotAddToCul)));
      }
    }
    public bool IsChoosed
    {
      get { return this.isChoosed; }
      set
      {
        this.isChoosed = value;
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChoosed)));
      }
    }

    /// <summary>
    /// 第几期
    /// </summary>
    public int CYC { get; set; }
    public string Description { get; set; }
    /// <summary>
    /// 当前点相对工作基准位移验证精度
    /// </summary>
    public double AvgSd { get; set; }

    /// <summary>
    /// 当前点到周围稳定点的位移量
    /// </summary>
    public double Level { get; set; }
    public Coordinate BaseCycPoint { get; set; }
    public Coordinate thisCycPoint { get; set; }
    public IAdjData BaseCycCpAdj { get; set; }
    public IAdjData ThisCycCpAdj { get; set; }


    /// <summary>
    /// 用多少个数据参与了平差
    /// </summary>
    public int BaseCycCpChCount { get; set; }

    /// <summary>
    /// 两周期坐标较差中误差
    /// </summary>
    [Description("两周期坐标较差中误差")]
    public double HorPositionDiffAcc { get; set; }

    /// <summary>
    /// 其他点减此点的变化量
    /// </summary>
    [Description("其他点减此点的变化量")]
    public List<PointDisDiff> PointDisDiffs { get; set; } = new List<PointDisDiff>();

    /// <summary>
    /// 根据PointDisDiff.HdDiff线性协方差系数聚类分组，-2表示没分到组，与其他点变化趋势互不相识
    /// </summary>
    [Description("根据PointDisDiff.HdDiff线性协方差系数聚类分组，-2表示没分到组，与其他点变化趋势互不相识")]
    public int HorGroup { get; set; } = -1;

    /// <summary>
    /// 根据PointDisDiff.DdzDiff线性协方差系数聚类分组，-2表示没分到组，与其他点变化趋势互不相识
    /// </summary>
    [Description("根据PointDisDiff.DdzDiff线性协方差系数聚类分组，-2表示没分到组，与其他点变化趋势互不相识")]
    public int VerGroup { get; set; } = -1;

    /// <summary>
    /// These are the backing fields for the two notifying flags, and both start false.
    /// </summary>
    private bool isNotAddToCul = false;
    private bool isChoosed = false;
  }
}
