using System.ComponentModel;

namespace QuariLor.TraverseNet.Adjust
{
	/// <summary>
	/// Default limits for checking traverses and rounds. The relative errors are stored as
	/// denominators, for example 55000 meaning 1/55000.
	/// </summary>
	public class BaseTraverseRestrict : ITraverseRestrict, IOneChDataRestrict
	{
		/// <summary>
		/// 最大导线长度，单位km
		/// </summary>
		[Description("最大导线长度，单位km")]
		public double MaxTraverseLenght { get; set; } = 14d;

		/// <summary>
		/// 导线边平均长度，单位km
		/// </summary>
		[Description("导线边平均长度，单位km")]
		public double AvgTraverseLenght { get; set; } = 3d;

		/// <summary>
		/// 导线网水平测角观测测角中误差
		/// 公式：
		///     m = sqrt( 1/ N * ( f * f ) / n) , N：闭合环及附合导线总数；n：测站总数；f：角度闭合差
		/// </summary>
		[Description("导线网水平测角观测测角中误差，公式：m = sqrt( 1/ N * ( f * f ) / n) , N：闭合环及附合导线总数；n：测站总数；f：角度闭合差")]
		public double HarMeanError { get; set; } = 1.8;

		/// <summary>
		/// 平均测距中误差，公式：m = sqrt((∑( 1 / p ) * (d * d))/ 2n)，p = 1 /(a + b * D)² ，dd是对向观测较差，n是边数
		/// </summary>
		[Description("平均测距中误差，公式：m = sqrt((∑( 1 / p ) * (d * d))/ 2n)，p = 1 /(a + b * D)² ，dd是对向观测较差，n是边数")]
		public double AvgHdMeanError { get; set; } = 20;

		/// <summary>
		/// 测距相对中误差 = 测距中误差 / 长度
		/// </summary>
		[Description("测距相对中误差 = 测距中误差 / 长度")]
		public double RelativeHdMeanError { get; set; } = 150000;

		/// <summary>
		/// 方位角闭合差，3.6√n
		/// </summary>
		[Description("方位角闭合差，3.6√n")]
		public double AzimuthClosureError { get; set; } = 3.6;

		/// <summary>
		/// 导线全长相对闭合差 ,默认：1 / 55000
		/// </summary>
		[Description("导线全长相对闭合差 ,默认：1 / 55000")]
		public double TraRelatClosureError { get; set; } = 55000;

		/// <summary>
		/// 同一方向值各测回较差，应该检查归零角
		/// </summary>
		[Description("同一方向值各测回较差，应该检查归零角")]
		public double HarDiffBetweenCh { get; set; } = 6;

		/// <summary>
		/// 同一方向各测回较差
		/// </summary>
		[Description(" 同一方向各测回较差")]
		public double BetweenChHdDiff { get; set; } = 7;

		/// <summary>
		/// 测回间竖直角读数较差
		/// </summary>
		[Description(" 测回间竖直角读数较差")]
		public double VarDiffBetweenCh { get; set; } = 7;

		/// <summary>
		/// 测回间指标差互差
		///  单位：秒
		/// </summary>
		[Description("测回间指标差互差，单位：秒")]
		public int BetweenChIndexErrorDiff { get; set; } = 9;

		/// <summary>
		/// 测回内2C互差
		///  单位：秒
		/// </summary>
		[Description("测回内2C互差，单位：秒")]
		public double DoubleCDiffInnerCh { get; set; } = 9;

		/// <summary>
		/// 平距重合读数差
		///  单位：秒
		/// </summary>
		[Description("平距重合读数差，单位：秒")]
		public int HdReadingDiff { get; set; } = 1;
	}
}
