namespace QuariLor
{
    /// <summary>
    /// 转换的十三参数求解
    /// </summary>
    public class ThirteenParameter
    {
        /// <summary>
        /// x方向平移量
        /// </summary>
        public double dx
        {
            get;set;
        }

        /// <summary>
        /// y方向平移量
        /// </summary>
        public double dy
        {
            get; set;
        }

        /// <summary>
        /// z方向平移量
        /// </summary>
        public double dz
        {
            get; set;
        }

        /// <summary>
        /// 尺度变化
        /// </summary>
        public double K 
        {
            get; set;
        }

        /// <summary>
        /// 绕x方向的旋转量
        /// </summary>
        public double a1
        {
            get; set;
        }

        /// <summary>
        /// 绕x轴旋转
        /// </summary>
        public double a2
        {
            get; set;
        }

        /// <summary>
        /// 绕x轴旋转   
        /// </summary>
        public double a3
        {
            get; set;
        }

        /// <summary>
        /// 绕y轴旋转
        /// </summary>
        public double b1
        {
            get; set;
        }
        /// <summary>
        /// 绕y轴旋转
        /// </summary>
        public double b2
        {
            get; set;
        }
        /// <summary>
        /// 绕y轴旋转
        /// </summary>
        public double b3
        {
            get; set;
        }
        /// <summary>
        /// 绕z轴旋转
        /// </summary>
        public double c1
        {
            get; set;
        }
        /// <summary>
        /// 绕z轴旋转
        /// </summary>
        public double c2
        {
            get; set;
        }
        /// <summary>
        /// 绕z轴旋转
        /// </summary>
        public double c3
        {
            get; set;
        }


        public ThirteenParameter()
        {

        }
    }

    /// <summary>
    /// 转换的七参数求解
    /// </summary>
    public class SevenParameter
    {
        /// <summary>
        /// x方向平移量
        /// </summary>
        public double dx
        {
            get; set;
        }

        /// <summary>
        /// y方向平移量
        /// </summary>
        public double dy
        {
            get; set;
        }

        /// <summary>
        /// z方向平移量
        /// </summary>
        public double dz
        {
            get; set;
        }

        /// <summary>
        /// 绕x轴旋转
        /// </summary>
        public double α
        {
            get; set;
        }

        /// <summary>
        /// 绕y轴旋转
        /// </summary>
        public double β
        {
            get; set;
        }
        /// <summary>
        /// 绕z轴旋转
        /// </summary>
        public double γ
        {
            get; set;
        }
        /// <summary>
        /// 尺度变化
        /// </summary>
        public double k
        {
            get; set;
        }

        public double sqrt_vpv_r
        {
            get; set;
        }

        public SevenParameter()
        {

        }
    }
}
