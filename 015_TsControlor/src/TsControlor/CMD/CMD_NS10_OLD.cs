using System;

namespace TsControlor.CMD
{
    public class CMD_NS10_OLD : CMD_Leica
    {
        #region 反光棱镜
        /// <summary>
        /// 设置用户定义棱镜 (使用当前设置的名称). The current selected prism will be replaced with the new one.
        /// </summary>
        /// <param name="prismConst"></param>
        /// <returns></returns>
        public override String CMD_SetUserPrismDef(string PrismName, Double prismConst, BAP_REFLTYPE eReflType, string Creator)
        {
            // The prism constant is sent relative to LeicaPrismConst, and every double quote is
            // removed from the base command, so the prism name reaches the instrument without
            // quotes.
            return base.CMD_SetUserPrismDef(PrismName, prismConst - LeicaPrismConst, eReflType, Creator).Replace("\"", String.Empty);
        }

        /// <summary>
        /// 切换棱镜
        /// </summary>
        /// <param name="RefressType"></param>
        /// <param name="PrismName"></param>
        /// <returns></returns>
        public override string CMD_SetPrismType2(BAP_PRISMTYPE RefressType, String PrismName)
        {
            // Double quotes are removed from the base command, so the prism name is sent without
            // quotes.
            return base.CMD_SetPrismType2(RefressType, PrismName).Replace("\"", String.Empty);
        }
        #endregion
    }
}
