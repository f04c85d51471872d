/*
 * Adds the 2024 Shanghai platform variant, which names itself and runs initial() before each base
 * upload. southAut checks permission by posting the user name and password as form pairs to a
 * fixed authorization endpoint. It then parses the JSON reply and requires an authority entry of
 * the upload type. Each failed step returns an error result whose message carries the server's
 * reply or error text.
 */
using FHttpUpLoad;
using FreeSqlEx;
using QuariLor;
using AlveTix.OtherModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.ExcelReport;
using TMOS_BLL.Model;
using TMOS_BLL.MsBLL;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;

namespace FShanghaiUpLoadI
{
    public class ShanghaiHttpsUpload2024 : ShanghaiHttpsUploadIV, IUpLoadToPlatform
    {
        /// <summary>
        /// 构造
        /// </summary>
        public ShanghaiHttpsUpload2024()
        {
            this.PlatformName = "上海平台(2024)";
        }

        protected override async Task<CommonExecuteResult<string>> SendResultD(DataCollection DataCollection)
        {
            // initial() must run before the base send.
            this.initial();
            return await base.SendResultD(DataCollection);
        }

        protected async Task<CommonExecuteResult<string>> southAut()
        {
            var contentRes = await HttpsUpLoad.HttpPost2("http://203.0.113.10:18700/teldalin/manage/auth/findAuthList", new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("username", this.UserName), new KeyValuePair<string, string>("password", this.PassWord) });

            if (!contentRes.IsSuccess)
            {
                return new CommonExecuteResult<string>(new Exception("接口使用权限验证失败：" + contentRes.ErrorMessage + "，请联系南方测绘申请使用"));
            }
            //解析验证结果
            authorityRes auth = null;
            // Parse errors are swallowed, so a null auth below reports the raw response instead.
            try
            {
                JavaScriptSerializer jss = new JavaScriptSerializer();
                auth = jss.Deserialize<authorityRes>(contentRes.Content);
            }
            catch
            {
            }
            if (auth == null)
            {
                return new CommonExecuteResult<string>(new Exception("接口使用权限验证失败，服务器返回：" + contentRes.Content + "，请联系南方测绘申请使用"));
            }
            if (!auth.success)
            {
                return new CommonExecuteResult<string>(new Exception("接口使用权限验证失败，服务器返回：" + auth.errorMsg + "，原始报文：" + contentRes.Content + "，请联系南方测绘申请使用"));
            }
            //判断有没有类型对应的权限
            if (auth.authorities == null || auth.authorities.FirstOrDefault(t => t.type == "FMOS上海平台上传") == null)
            {
                return new CommonExecuteResult<string>(new Exception("没有使用此功能权限，请联系南方测绘申请使用"));
            }

            return CommonExecuteResult<string>.Success;
        }

        /// <summary>
        /// The properties mirror the response fields filled by JavaScriptSerializer. Only success,
        /// errorMsg and authorities are checked.
        /// </summary>
        private class authorityRes
        {
            public bool success { get; set; }
            public string errorMsg { get; set; }
            public string remark { get; set; }
            public HttpAuthority[] authorities { get; set; }
        }
    }
}
