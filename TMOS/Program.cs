using System;
using System.Threading.Tasks;
using TMOS_BLL.API;
using TMOS_BLL.OperationBLL;

namespace TMOS
{
    /// <summary>
    /// The measuring side's start: MainBLL (its initialisation reads the licence first, then the
    /// projects) and, once it stands, the MQTT API service.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            return RunAsync().GetAwaiter().GetResult();
        }

        static async Task<int> RunAsync()
        {
            // Touches TSCSTR so its static initialisation registers the program's texts, as T-MOS-DATA's App does.
            string s = TsControlor.TSCSTR.Initial;
            MainBLL mainBLL = new MainBLL();
            mainBLL.MsgBroadCastEvent += (msg, sender) => Console.WriteLine(msg);
            Console.WriteLine(QuariLor.FormatHelper.GetWord("Initializing"));
            var res = await mainBLL.InitialAsync();
            if (!res.IsSuccess)
            {
                Console.WriteLine(res.ErrorMessage);
                await mainBLL.Dispose();
                return 1;
            }
            Console.WriteLine(mainBLL.LicenseInfo);

            TMOSService.ReadConfig();
            if (TMOSService.IsUseService)
            {
                res = await TMOSService.StartAsync();
                Console.WriteLine(res.IsSuccess ? "MQTT service: " + TMOSService.ServiceIp + ":" + TMOSService.ServicePort : res.ErrorMessage);
            }

            Console.WriteLine("Enter ends the program.");
            Console.ReadLine();
            TMOSService.Stop();
            await mainBLL.Dispose();
            return 0;
        }
    }
}
