/*
 * Static helpers that ask an IGetBytes source for a server reply, decode it as UTF-8 text and
 * parse it into a channel count or an approximate N/E/Z coordinate. Each parser returns a failed
 * result that carries either the source's failure or an exception quoting the reply that broke the
 * expected format. The Test variants turn the parsed value into a string result for display.
 */
using System;
using System.Threading.Tasks;
using TMOS_BLL;
using QuariLor;
using System.Net.Sockets;
using QuataLor.Async;

namespace TMOS_BLL.OperationBLL
{
    internal static class TaskControlPlatformTool
    {
        /// <summary>
        /// 获取通道数
        /// </summary>
        /// <param name="byteProvider"></param>
        /// <returns></returns>
        public static async Task<TSExecuteResult<int>>GetMeasureCh(IGetBytes byteProvider)
        {
            // A failed fetch is passed to the result constructor, so the source's failure reaches
            // the caller without parsing.
            var res = await byteProvider.GetBytes();
            if (!res.IsSuccess)
                return new TSExecuteResult<int>(res);
            string stateCode = System.Text.Encoding.UTF8.GetString(res.Content);
            int ch;
            // The reply must be a whole integer; int.TryParse allows surrounding whitespace, so
            // "12" and "12 " give 12, while "12.0" or "abc" fail with the reply quoted.
            if (int.TryParse(stateCode, out ch))
                return new TSExecuteResult<int>(ch);
            return new TSExecuteResult<int>(new Exception("服务器返回" + stateCode + ",不符合协议要求!"));
        }

        /// <summary>
        /// 获取通道数
        /// </summary>
        /// <param name="byteProvider"></param>
        /// <returns></returns>
        public static async Task<TSExecuteResult<string>> TestGetCh(IGetBytes byteProvider)
        {
            // Wraps the integer result in a string result through the TSExecuteResult<string>
            // constructor for test display.
            return new TSExecuteResult<string>(await GetMeasureCh(byteProvider));
        }

        /// <summary>
        /// 获取构件中心近似坐标
        /// </summary>
        /// <param name="byteProvider"></param>
        /// <returns></returns>
        public static async Task<CommonExecuteResult<Coordinate>> GetSectionCenter(IGetBytes byteProvider)
        {
            CommonExecuteResult<Coordinate> result = new CommonExecuteResult<Coordinate>();
            var res = await byteProvider.GetBytes();
            if (!res.IsSuccess)
            {
                result.InnerException = res.InnerException;
                return result;
            }
            string stateCode = System.Text.Encoding.UTF8.GetString(res.Content);
            // The reply is N,E,Z separated by commas; empty entries are dropped before counting,
            // so "1,,2,3" yields the three parts 1, 2 and 3, and any parts after the third are
            // ignored.
            string[] nez = stateCode.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (nez.Length < 3)
            {
                result.InnerException = new Exception("服务器返回" + stateCode + ",不符合协议要求!");
                return result;
            }
            result.Content = new Coordinate()
            {
                N = Convert.ToDouble(nez[0]),
                E = Convert.ToDouble(nez[1]),
                Z = Convert.ToDouble(nez[2])
            };
            result.IsSuccess = true;
            return result;
        }

        /// <summary>
        /// 获取构件中心近似坐标
        /// </summary>
        /// <param name="byteProvider"></param>
        /// <returns></returns>
        public static async Task<CommonExecuteResult<string>> TestGetSectionCenter(IGetBytes byteProvider)
        {
            CommonExecuteResult<Coordinate> res = await GetSectionCenter(byteProvider);
            // On success the coordinate is shown with four decimals, so N 12.5 appears as 12.5000;
            // on failure only the exception is carried over.
            if (res.IsSuccess)
                return new CommonExecuteResult<string>()
                {
                    IsSuccess = true,
                    Content = string.Format("服务器返回构件近似坐标：N：{0:F4} E：{1:F4} Z：{2:F4}", res.Content.N, res.Content.E, res.Content.Z)
                };
            else
                return new CommonExecuteResult<string>()
                {
                    IsSuccess = false,
                    InnerException = res.InnerException
                };
        }
    }
}
