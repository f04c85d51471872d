/*
 * Exports result data through plug-in formats. The constructor loads every IResultDSaveAs instance
 * found in the plug-in directory into AllSaveAs, and OutPutAsync passes the export to the base
 * class only when the selected format is one of these.
 */
using QuariLor;
using AlveTix;
using AlveTix.OtherModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMOS_BLL.OperationBLL;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    public class ResultDSaveAsBLL : BaseSaveAsBLL
    {
        public ResultDSaveAsBLL(IStudyPointProvider spProvider) : base(spProvider)
        {
            AllSaveAs.AddRange(GetResultDSaveAs());
        }

        /// <summary>
        /// 输出
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public async override Task<CommonExecuteResult<List<string>>> OutPutAsync(string FileName = null)
        {
            CommonExecuteResult<List<string>> res = new CommonExecuteResult<List<string>>();
            // With any other format, or none, it broadcasts the message and returns a result that
            // carries an exception instead of throwing.
            if (!(SelectSaveAs is IResultDSaveAs op))
            {
                risMsgBroadCast(FormatHelper.GetWord("NoOutputFormatSelected"));
                res.InnerException = new Exception(FormatHelper.GetWord("NoOutputFormatSelected"));
                return res;
            }
            return await base.OutPutAsync(FileName);
        }

        /// <summary>
        /// 获取输出扩展
        /// </summary>
        /// <returns></returns>
        private List<IResultDSaveAs> GetResultDSaveAs()
        {
            return PlugInTool.GetInstances<IResultDSaveAs>(Config.PlugInDllDir, Config.CoreDllPatterns);
        }

    }
}
