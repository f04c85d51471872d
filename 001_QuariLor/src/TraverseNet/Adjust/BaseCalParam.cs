/*
 * Holds the settings for a traverse adjustment run: correction switches, ways of computing
 * approximate station positions, iteration limits and convergence, how weights are set, how stable
 * points are assessed, and whether only horizontal values are adjusted. Each property starts at a
 * default and has a plain setter. No setter raises PropertyChanged; listeners hear of changes only
 * when RisPropertyChanged is called. Clone produces a shallow copy.
 */
using System.ComponentModel;
using System.Reflection;

namespace QuariLor.TraverseNet.Adjust
{
    public class BaseCalParam:ITraverseInferParmeter,INotifyPropertyChanged
    {
        /// <summary>
        /// The subscriber list of the PropertyChanged event is copied too. A clone therefore
        /// notifies the original's listeners until handlers are changed on it.
        /// </summary>
        public BaseCalParam Clone()
        {
            return (BaseCalParam)this.MemberwiseClone();
        }

        /// <summary> 高差是否加入球气差改正 </summary>
        [Description("高差是否加入球气差改正")]
        public bool UseCurvatureReftCorrection { get; set; } = false;
        /// <summary> 是否使用推算测站近似值的扩展模式 </summary>
        [Description("是否使用额外的推算点计算测站近似值")]
        public bool IsUseExtraBsToCulAppSt { get; set; } = false;
        /// <summary> 是否使用全组合方式推算测站近似值 </summary>
        [Description("是否使用全组合方式计算测站近似值")]
        public bool IsUseFullCmbToCulAppSt { get; set; } = false;
        /// <summary>
        /// 拟稳平差，使用整体平差查找水平不稳定点时用到的预制
        /// </summary>
        [Description("拟稳平差，使用整体平差查找水平不稳定点时用到的预制")]
        public double QsAdjdNEThreshold { get; set; } = 3;
       
        /// <summary>
        /// 评估稳定点的方法
        /// </summary>
        [Description("评估稳定点的方法")]
        public virtual AssessStblePointMethod AssessStblePointMethod { get; set; } = AssessStblePointMethod.BydVD;
        /// <summary>
        /// By default, a priori accuracy is computed from the instrument accuracy.
        /// </summary>
        public virtual PrioriAccuracyCulMethod PrioriAccuracyCulMethod { get; set; } = PrioriAccuracyCulMethod.UseInstrmentAcc;

        /// <summary>
        /// The default step length is 10. This class only stores the value and never checks it.
        /// </summary>
        public virtual double CoordAppIterateStepLen { get; set; } = 10;

        /// <summary>
        /// 是否使用测量统计角计算
        /// </summary>
        [Description("是否使用测量统计角计算")]
        public bool UseZeroAngle { get; set; } = true;

 

   

        /// <summary>
        /// 只调整水平量，不调整垂直量
        /// </summary>
        public virtual bool IsOnlyAdjustHor { get; set; } = false;


        /// <summary>
        /// 是否重新计算推算点近似值
        /// </summary>
        [Description("是否重新计算学习点近似值")]
        public bool ReCalStudyPoint { get; set; } = true;

        /// <summary>
        /// 是否使用迭代
        /// </summary>
        [Description("是否使用迭代")]
        public bool UseIteration { get; set; } = true;
        /// <summary>
        /// 最大的迭代次数
        /// </summary>
        [Description("最大迭代次数")]
        public int MaxIterationTimes { get; set; } = 15;


       
      
        /// <summary>
        /// 两次迭代单位权中误差少于此数，结束迭代
        /// </summary>

        [Description("两次迭代单位权中误差少于此数，结束迭代")]
        public double DVPV { get; set; } = 0.0001;


        /// <summary>
        /// 就是用不用矩阵求逆的办法计算，观测值数不多，是可以使用的；如果联测有巨量的点，就不要为true了。
        /// </summary>
        [Description("就是用不用矩阵求逆的办法计算，观测值数不多，是可以使用的；如果联测有巨量的点，就不要为true了。")]
        public bool CalAdjustAcc { get; set; } = false;


        /// <summary>
        /// 是否使用迭代法解算矩阵
        /// </summary>
        public virtual bool IsUseInterationSolveMatrix { get; set; } = true;

        /// <summary>
        /// 在计算角度近似值的时候，是否必须使用水平距离计算
        /// </summary>
        public virtual bool IsUseUniqueHdObs { get; set; } = true;

        /// <summary>
        /// 是否三维联合平差
        /// </summary>
        [Description("是否三维联合平差")]
        public bool NezCombAdj { get; set; } = true;

        /// <summary>
        /// 定权办法
        /// </summary>
        [Description("定权办法，0代表使用边长σ²/(σsd)² 和σ²/(σhar)²；1. 使用HD,VD,Har协方差倒数定权；2. 使用等权")]
        public SetWeightMethod SetWeightMethod { get; set; } = SetWeightMethod.Covariance;


        /// <summary>
        /// 平差过程中，首先进行导线推算，可以快速对近似值组合错误，进行判别
        /// </summary>
        [Description("是否先进行导线推算")]
        public  bool InferTraverFirst { get; set; } = false;

  
        /// <summary>
        /// False by default, so quasi-stable points are not restricted to control points unless the
        /// caller enables it.
        /// </summary>
        public  virtual bool IsOnlyUseControlPointAsQsp { get; set; } = false;
        #region 实现INotifyProperty

        /// <summary>
        /// Raised only through the two notification methods below.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 属性变化通知
        /// </summary>
        /// <param name="pro"></param>
        protected void risPropertyChanged(string pro)
        {
            // The null-conditional call makes notifying with no subscribers a no-op.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(pro));
        }
        /// <summary>
        /// 属性变化通知
        /// </summary>
        public void RisPropertyChanged()
        {
            // Reflection returns the public properties of the runtime type, including those of
            // subclasses. One notification is raised per property, so bound views refresh every
            // setting after bulk changes.
            PropertyInfo[] infos = this.GetType().GetProperties();
            foreach (var info in infos)
            {
                risPropertyChanged(info.Name);
            }
        }
        #endregion
    }
}
