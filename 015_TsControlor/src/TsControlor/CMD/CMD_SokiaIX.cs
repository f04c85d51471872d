using System;

namespace TsControlor.CMD
{
    public class CMD_SokiaIX : CMD_SokiaNet
    {
        /// <summary>
        /// 设置反射器的类型和常数
        /// </summary>
        /// <param name="refectorType"></param>
        /// <param name="PrismConst"></param>
        public override string CMD_SetRelectorConstant(ReflectorType refectorType, Double PrismConst, double prism_aperture)
        {
            // The constant is written with one decimal through "f1", so 30.04 becomes 30.0.
            return string.Format("*/PG {0},{1},{2},", (int)refectorType, PrismConst.ToString("f1"), prism_aperture);
        }
    }
}
