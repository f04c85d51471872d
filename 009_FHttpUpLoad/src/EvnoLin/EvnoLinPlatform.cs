/*
 * Uploads result cycles one at a time, tagged with the imei held in UserData. SendResultD finds
 * each cycle's point, builds an UpLoadData request and posts it with JsonWebClient to CycDataUrl.
 * It then parses the reply as a list of Result entries and flags any entry whose data reports an
 * error. SendOrglD sends nothing and only reports success.
 */
using Newtonsoft.Json;
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using TMOS_BLL;
using TMOS_BLL.Model;
using TMOS_BLL.OperationBLL;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;

namespace FHttpUpLoad.EvnoLin
{
	/// <summary>
	/// 自动化监测平台
	/// </summary>
	public class EvnoLinPlatform : BaseUpLoadPlatFormOperator, IUpLoadToPlatform
	{
		public EvnoLinPlatform()
		{
			IsNeedInputHost = false;
			IsNeedUserData = true;
			IsNeedUserNameAndPsw = false;
			IsNeedUrl = true;
			UserData = "TJXCZ-54POINT-NF";
			Introduce = "用户数据填写“imei”";

			PlatformName = "示例测绘单位自动化监测平台";
			IsEnableUpLoadOrglD = false;
			IsEnableUpLoadResultD = true;
		}

		protected override Task<CommonExecuteResult<string>> SendOrglD(DataCollection DataCollection)
		{
			return Task.FromResult(new CommonExecuteResult<string>() { IsSuccess = true });
		}

		protected override async Task<CommonExecuteResult<string>> SendResultD(DataCollection DataCollection)
		{
			var result = new CommonExecuteResult<string>();
			var jss = new JavaScriptSerializer();
			var isSuccess = true;
			// The JsonWebClient calls block, so they run on a pool thread. The isSuccess and
			// result values set inside are read after the await.
			await Task.Run(() =>
			{
				using (var jsonWebClient = new JsonWebClient())
				{
					foreach (var cyc in DataCollection.Cycs)
					{
						try
						{
							//获取坐标
							var p = DataCollection.AjdIniCsPoints.FirstOrDefault(t => t.ID == cyc.PointId);
							// Cycles whose PointId has no matching point are skipped without a log
							// entry.
							if (p == null)
							{
								continue;
							}
							// The point's REMARK, not its ID, is sent as pointid.
							var upJson = new UpLoadData(cyc,p.REMARK, UserData);

							var jsonUpFormat = jss.Serialize(upJson);
							var upByte = Encoding.UTF8.GetBytes(jsonUpFormat);

							var retBytes = jsonWebClient.UploadData(CycDataUrl, upByte);
							var retJson = Encoding.UTF8.GetString(retBytes);

							var retObj = jss.Deserialize<List<Result>>(retJson);
							if (retObj.Count > 0)
							{
								foreach (var item in retObj)
								{
									// Each reply entry whose data contains "错误" marks the batch as
									// failed and adds its text to Logs. Sending continues with the
									// remaining cycles.
									if (item.data != null && item.data.Contains("错误"))
									{
										isSuccess = false;
										Logs.Add(item.data);
									}
								}
							}
						}
						catch (Exception ex)
						{
							result.InnerException = ex;
							// Returning from the lambda also abandons every remaining cycle, not
							// just this one.
							return;
						}
					}

				}
			});
			// A request that throws (e.g. the platform is down) fails the batch with its exception.
			if (result.InnerException != null)
				return result;

			// The returned message is every Logs entry joined with commas. IsSuccess reflects
			// the "错误" checks.
			var ret = new CommonExecuteResult<string>(string.Join(",", Logs));
			ret.IsSuccess = isSuccess;
			return ret;
		}

		/// <summary>
		/// 数据上传信息
		/// </summary>
		public class UpLoadData
		{
			/// <summary>
			/// 固定值
			/// </summary>
			public string method { get; set; } = "upload_data_toresult";

			/// <summary>
			/// imei
			/// </summary>
			public string imei { get; set; } = "TJXCZ-54POINT-NF";

			public int queueid { get; set; } = -1;

			public int needret { get; set; } = 1;

			/// <summary>
			/// 参数
			/// </summary>
			public string parameter { get; set; } = string.Empty;

			/// <summary>
			/// 数据上传信息
			/// </summary>
            public UpLoadData(Cyc cyc, string pid, string imei)
            {
                // The argument replaces the default imei, so the posted value comes from the
                // platform's UserData.
                this.imei = imei;
				// Example: pid A1 with E 10.5, N 20.25, Z 3 gives
				// pointid=A1,MeasureTime=…,x=10.5,y=20.25,z=3,Temper=20,Pressure=1000. E is sent
				// as x and N as y, and temperature and pressure are fixed values.
				parameter =
					$"pointid={pid}," +
					$"MeasureTime={cyc.Time:yyyy-MM-dd HH:mm:ss}," +
					$"x={cyc.E}," +
					$"y={cyc.N}," +
					$"z={cyc.Z}," +
					$"Temper=20,Pressure=1000";
            }
		}

		/// <summary>
		/// Shape of each entry in the JSON array the platform returns. Only data is checked.
		/// </summary>
		public class Result
		{
			/// <summary>
			/// 固定值
			/// </summary>
			public string method { get; set; }

			/// <summary>
			/// imei
			/// </summary>
			public string imei { get; set; }

			/// <summary>
			/// 参数
			/// </summary>
			public string data { get; set; }
		}
	}
}
