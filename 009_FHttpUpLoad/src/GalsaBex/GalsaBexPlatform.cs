/*
 * Pushes result cycles as JSON to a fixed HTTP endpoint, one request per cycle. Each request
 * carries a token header taken from UserData. Uploading original data is turned off, and
 * GalsaBexPlatformSetting is offered as the settings view.
 */
using Newtonsoft.Json;
using QuariLor;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_BLL.OperationBLL;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;

namespace FHttpUpLoad.GalsaBex
{
	/// <summary>
	/// 灌区平台
	/// </summary>
	public class GalsaBexPlatform : BaseUpLoadPlatFormOperator, IUpLoadToPlatform
	{
		public GalsaBexPlatform()
		{
			PlatformName = "GalsaBexPlatform";
			PlatformDisplayName = "示例水利物联网";
			IsNeedInputHost = false;
			IsNeedUserNameAndPsw = false;
			IsEnableSelectFormat = false;
			IsEnableUpLoadOrglD = false;
			IsEnableUpLoadResultD = true;
			IsNeedUrl = false;
			IsNeedUserData = false;
			UserData = "YOUR_API_TOKEN";
			PlatFormBuildDate = new DateTime(2026, 6, 22);
			DefaultIp = "203.0.113.20";
			Server = DefaultIp;
			// Url is built here from Server and port 9204.
			Url = $"http://{Server}:9204/sync/deviceData/upload";
		}

		protected override Task<CommonExecuteResult<string>> SendOrglD(DataCollection dataCollection)
		{
			return CommonExecuteResultEx.ToResult(CommonExecuteResult<string>.Success);
		}

		/// <summary>
		/// UserData is returned unchanged, with no Base64 encoding.
		/// </summary>
		public override string GetBase64UserData()
		{
			return UserData;
		}

		protected override async Task<CommonExecuteResult<string>> SendResultD(DataCollection dataCollection)
		{
			var result = CommonExecuteResult<string>.Success;

			using (var httpClient = new HttpClient())
			{
				httpClient.DefaultRequestHeaders.Add("token", UserData);
				foreach (var item in dataCollection.Cycs)
				{
					// jsn is the send time and szp the measurement time. N goes to the x fields
					// and E to the y fields, for the coordinates and for both the zone and cumu
					// deltas.
					var res = await HttpsUpLoad.SendJsonRequest(httpClient, Url, new
					{
						mpid = item.POINT_NAME,
						jsn = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
						szp = item.Time.ToString("yyyy-MM-dd HH:mm:ss"),
						x_coord = item.N,
						y_coord = item.E,
						z = item.Z,
						zone_x = item.This_dN,
						zone_y = item.This_dE,
						zone_z = item.This_dZ,
						cumu_x = item.Ac_dN,
						cumu_y = item.Ac_dE,
						cumu_z = item.Ac_dZ,
					});
					// A failed request does not stop the loop. result keeps the last failure, so a
					// single failure makes the whole call fail.
					if (res.IsSuccess)
					{

					}
					else
					{
						result = res;
					}
				}

			}
			return result;
		}

		public override ISetArgsView GetSetArgsView(string userDataBase64String)
		{
			return new GalsaBexPlatformSetting(this);
		}
	}
}
