/*
 * Builds command lines and a config file for the CodeMeter tools CmBoxPgm and AxProtector, and
 * returns them as strings for a caller to run. WupiAuthorizeParmeters carries the inputs of a
 * license request. SolfAuthorizeCmd and hardAuthorizeCmd turn it into CmBoxPgm commands, choosing
 * the syntax by firm-code prefix, and both embed the JSON payload as hex through
 * SetUserDataCmdString. SolfRegisFileCmd builds the command for a license request file. For
 * protection, GetEncryptCmd asks IsCSharp whether the input is a .NET assembly: the .NET path
 * writes an XML option file and returns a command pointing at it, while the native path returns
 * inline options; both quote spaced path parts with ProcessFileName.
 */
using System;
using System.Text;
using System.IO;
using System.Web.Script.Serialization;
using T_MOS.Authority;
using T_MOS.Authority.WibuModel;

namespace WupiConmuniation
{
    /// <summary>
    /// 授权文件配置
    /// </summary>
    public class WupiAuthorizeParmeters
    {
        /// <summary>
        /// 申请文件名绝对地址
        /// </summary>
        public string ApplyFileName { get; set; }
        /// <summary>
        /// 厂家代码
        /// </summary>
        public string firmCode { get; set; }
        /// <summary>
        /// 产品代码
        /// </summary>
        public string productCode { get; set; }
        /// <summary>
        /// 有效期
        /// </summary>
        public int days { get; set; }
        /// <summary>
        /// UWD
        /// </summary>
        public string jsonString { get; set; }
    }
    /// <summary>
    /// 授权文件命令
    /// </summary>
    public class WupiCmd
    {
        /// <summary>
        /// Slash-style option tail, ending in a space. SolfAuthorizeCmd appends it for firm codes
        /// starting with "50", and SolfRegisFileCmd appends it for firm codes not starting with
        /// "60".
        /// </summary>
        public const string Restrict = @"/lfs:bcd:2 /los:win,Lin /lopt:vm,reimport ";

        /// <summary>
        /// Dash-style tail used only by SolfRegisFileCmd, for firm codes starting with "60".
        /// </summary>
        public const string Restrict60 = @"-lfs:smart:2  " + "-lopt:vm,reimport -v";

        /// <summary>
        /// GetCSharpEncryptCmd appends this name directly to axProtectorPath, so that path must end
        /// with a directory separator or be empty.
        /// </summary>
        public const string AxProtectorProgram = "AxProtectorNet.exe";

        /// <summary>
        /// GetCppEncryptCmd appends this name directly to axProtectorPath, with the same
        /// trailing-separator requirement.
        /// </summary>
        public const string AxCppProtectorProgram = "AxProtector.exe";

        public const string CmBoxProgram = "CmBoxPgm.exe";

        /// <summary>
        /// Console demo: it serializes a sample Authority to JSON, passes it to hardAuthorizeCmd,
        /// prints the command and waits for a key. Its firm code does not start with "60", so the
        /// /ra: form is printed, and 150 days gives "/pup:150 ".
        /// </summary>
        public static void Test()
        {
            JavaScriptSerializer js = new JavaScriptSerializer();   //实例化一个能够序列化数据的类  
            Authority authority = new Authority();
            authority.Version = T_MOS.Authority.Version.NewVersion;
            authority.MaxTaskCount = 99;
            authority.AllowTaskTypes.Add(TMOS_DAL.MODEL.TaskType.BaseTask_TaskType);
            authority.AllowTaskTypes.Add(TMOS_DAL.MODEL.TaskType.SectorTask_TaskType);
            authority.AllowInstrumentTypes.Add(AllowInstrumentType.COMMON_INSTRUMENT);
            authority.AllowInstrumentTypes.Add(AllowInstrumentType.AY_INSTRUMENT);
            authority.AllowConnectMethods.Add(AlveTix.PylComunication.ConnectMethod.GPIB);
            authority.AllowConnectMethods.Add(AlveTix.PylComunication.ConnectMethod.RS232);
            authority.AllowConnectMethods.Add(AlveTix.PylComunication.ConnectMethod.ETHERNET);
            authority.AllowConnectMethods.Add(AlveTix.PylComunication.ConnectMethod.USB);

            WupiAuthorizeParmeters par = new WupiAuthorizeParmeters()
            {
                firmCode = "102655",
                productCode = "11",
                days = 150,
                jsonString = js.Serialize(authority),
                ApplyFileName = @"D:\log\aa.WibuCmRaC"
            };
            string cmd = WupiCmd.hardAuthorizeCmd(par, out string outputfileName);
            Console.WriteLine(cmd);
            Console.ReadKey();
        }
        /// <summary>
        /// 厂商软件狗
        /// 需要在CmBoxPgm.exe目录执行
        /// 删除不必要的授权 /pu- 
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        public static string SolfAuthorizeCmd(WupiAuthorizeParmeters par, out string outputfileName)
        {
            // The output file gets a fresh GUID name with the .WibuCmRaU extension, in the same
            // directory as ApplyFileName, so each call gets a new name that is handed back through
            // outputfileName.
            outputfileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(par.ApplyFileName), $"{Guid.NewGuid().ToString()}.WibuCmRaU");
            // Firm codes starting with "50" get the slash syntax with a license name and the
            // Restrict tail. Every other firm code gets a form with /cau before /p, "pud:" and
            // inline dash options.
            if (par.firmCode.StartsWith("50"))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("CmBoxPgm  /f" + par.firmCode + " /p" + par.productCode + " ");
                // Periods of 365 days or more emit "/pup-" instead of a day count; e.g. days 150
                // gives " /pup:150 " and days 400 gives " /pup- ".
                sb.Append(par.days >= 365 ? $" /pup- " : $" /pup:{par.days} ");
                sb.Append(SetUserDataCmdString(par.jsonString));
                sb.Append("/cau ");
                sb.Append("/laf:\"" + par.ApplyFileName + "\",\"" + outputfileName + "\" ");
                // The license name is "licensef" + firm + "p" + product, the same pattern
                // SolfRegisFileCmd uses for its file name and /lpn.
                sb.Append("/lpn:\"licensef" + par.firmCode + "p" + par.productCode + "\" ");
                sb.Append(Restrict);
                return sb.ToString();
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("CmBoxPgm  /f" + par.firmCode + " /cau /p" + par.productCode + " ");
                // In this syntax, a period of 365 days or more adds no period option at all.
                sb.Append(par.days >= 365 ? $" " : $" /pup:{par.days} ");
                // Replace turns " /pud0x…" into " /pud:0x…". Hex digits can never form "pud", and
                // the /ppd and /ped names don't contain it, so only the first segment changes.
                sb.Append(SetUserDataCmdString(par.jsonString).Replace("pud", "pud:"));
                sb.Append(" /cau /laf:\"" + par.ApplyFileName + "\",\"" + outputfileName + "\" ");
                sb.Append("/los:Win,Lin -lopt:vm,reimport -L -V");
                return sb.ToString();
            }
        }

        /// <summary>
        /// json转 /pud0x
        /// </summary>
        /// <param name="jsonString"></param>
        /// <returns></returns>
        private static string SetUserDataCmdString(string jsonString)
        {
            // Null or empty JSON adds no data options, so the command carries no payload.
            if (string.IsNullOrEmpty(jsonString)) return string.Empty;
            // The UTF-8 bytes are split into at most 256 under /pud, the next at most 256 under
            // /ppd and all remaining bytes under /ped, each written as lowercase two-digit hex
            // after "0x". Example: a 300-byte JSON gives " /pud0x" with 512 hex digits, then "
            // /ppd0x" with 88 digits, then a trailing space.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(jsonString);
            int i = 0;
            StringBuilder sb = new StringBuilder();
            sb.Append(" /pud0x");
            for (; i < bytes.Length; i++)
            {
                if (i < 256)
                {
                    // ToString("x") yields one digit for values below 16, e.g. 10 gives "a", so it
                    // is padded to "0a" to keep every byte two digits wide.
                    string tmp = bytes[i].ToString("x");
                    if (tmp.Length < 2) tmp = "0" + tmp;
                    sb.Append(tmp);
                }
                else break;
            }
            int j = 0;
            // i is shared by all three loops; it is 256 here only when more bytes remain, so each
            // later segment starts where the previous one stopped.
            if (i < bytes.Length)
            {
                sb.Append(" /ppd0x");
                for (; i < bytes.Length; i++, j++)
                {
                    // j counts only this segment's bytes, capping it at 256, while i keeps the
                    // position in the whole array.
                    if (j < 256)
                    {
                        string tmp = bytes[i].ToString("x");
                        if (tmp.Length < 2) tmp = "0" + tmp;
                        sb.Append(tmp);
                    }
                    else break;
                }
            }

            int k = 0;
            if (i < bytes.Length)
            {
                sb.Append(" /ped0x");
                // The last segment has no cap and takes every remaining byte.
                for (; i < bytes.Length; i++, k++)
                {
                    string tmp = bytes[i].ToString("x");
                    if (tmp.Length < 2) tmp = "0" + tmp;
                    sb.Append(tmp);
                }
            }
            // The trailing space separates the payload from the next option the callers append.
            sb.Append(" ");
            return sb.ToString();
        }
        /// <summary>
        /// 硬件机械锁
        /// 需要在CmBoxPgm.exe目录执行
        /// 删除不必要的授权 /pu- 
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        public static string hardAuthorizeCmd(WupiAuthorizeParmeters par, out string outputfileName)
        {
            // Same GUID-named output file beside ApplyFileName as in SolfAuthorizeCmd.
            outputfileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(par.ApplyFileName), $"{Guid.NewGuid().ToString()}.WibuCmRaU");
            // Firm codes not starting with "60" pass the application and output files through
            // /ra:. Firm codes starting with "60" use /laf: with the same two paths, plus "pud:"
            // and /cau twice, like the non-"50" branch of SolfAuthorizeCmd without its trailing
            // options.
            if (!par.firmCode.StartsWith("60"))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("CmBoxPgm /f" + par.firmCode + " /p" + par.productCode + " ");
                sb.Append(par.days >= 365 ? $"/pup- " : $"/pup:{par.days} ");
                sb.Append(SetUserDataCmdString(par.jsonString));
                sb.Append("/cau ");
                sb.Append("/ra:\"" + par.ApplyFileName + "\",\"" + outputfileName + "\" ");
                return sb.ToString();
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("CmBoxPgm  /f" + par.firmCode + " /cau /p" + par.productCode + " ");
                sb.Append(par.days >= 365 ? $" " : $" /pup:{par.days} ");
                sb.Append(SetUserDataCmdString(par.jsonString).Replace("pud", "pud:"));
                sb.Append(" /cau /laf:\"" + par.ApplyFileName + "\",\"" + outputfileName + "\" ");
                return sb.ToString();
            }
        }

        /// <summary>
        /// 生成 软件锁自动授权文件
        /// </summary>
        public static void TestSolfRegisFileCmd()
        {
            string filePath;
            // Firm code "2002173" does not start with "60", so the slash form is printed, naming
            // licensef2002173p11.wbb in the default directory.
            var result = SolfRegisFileCmd("2002173", "11", out filePath);
            Console.WriteLine(result);
        }

        /// <summary>
        /// 生成 软件锁 自动授权申请文件
        /// </summary>
        /// <param name="firmCode">软狗码</param>
        /// <param name="ProductionCode">产品码</param>
        /// <param name="targetDir">授权申请文件生成目录</param>
        /// <returns></returns>
        public static string SolfRegisFileCmd(string firmCode, string ProductionCode, out string outputfileName, string targetDir = null)
        {
            // Default output directory, used whenever targetDir is null or empty; otherwise
            // targetDir goes into Path.Combine as given.
            string outDir = @"C:\Users\Administrator\Desktop\";
            if (!string.IsNullOrEmpty(targetDir))
            {
                outDir = targetDir;
            }
            // The file name follows "licensef" + firm + "p" + product; e.g. firm 2002173 and
            // product 11 give licensef2002173p11.wbb.
            outputfileName = Path.Combine(outDir, "licensef" + firmCode + "p" + ProductionCode + ".wbb");
            string cmd = "CmBoxPgm /f" + firmCode + " /p" + ProductionCode + " "
                           + @"/ca /lif:" + '"' + outputfileName + '"' + " /lpn:" + '"' + "licensef" + firmCode + "p" + ProductionCode + '"'
                           + " /lpid:0001 " + Restrict;
            // For firm codes starting with "60", the slash command is discarded and rebuilt in
            // dash syntax with Restrict60, a .WibuCmLIF extension and an lpid of 2000 plus the
            // product code.
            if (firmCode.StartsWith("60"))
            {
                int lpid = 2000;
                // Product "11" gives lpid 2011; a non-numeric product code leaves it at 2000.
                if (int.TryParse(ProductionCode, out int productCode))
                {
                    lpid += productCode;
                }

                // Replace changes every ".wbb" in the full path, not only the extension.
                outputfileName = outputfileName.Replace(".wbb", ".WibuCmLIF");
                cmd = $"CmBoxPgm -f{firmCode} -lif:\"{outputfileName}\" -lpn:\"licensef{firmCode}p{ProductionCode}\" -lpid:{lpid} " + Restrict60;
            }
            return cmd;
        }

        /// <summary>
        /// C#与非.Net 硬加密 自动加密生成配置文件内容
        /// </summary>
        /// <param name="firmCode"></param>
        /// <param name="productCode"></param>
        /// <param name="inputFileName"></param>
        /// <param name="outputFileName"></param>
        /// <returns></returns>
        public static string CSharpHardConfigXmlContent(string firmCode, string productCode, string inputFileName, string outputFileName)
        {
            // Puts firm into {0}, product into {1}, the output path after -o: into {2} and the
            // input path as the final command {3}, all inserted as-is without quotes. Compared
            // with CSharpSolfConfigXmlContent, it uses -kcm instead of -kca and -fw:1.14 instead
            // of 1.18, and it adds an empty Wupi element.
            return String.Format(@"<?xml version='1.0' encoding='utf-8'?>
                     <AxProtectorNet xmlns:wibu='http://wibu.com/2008/AxpnetControlFile/1.0'>
                       <CommandLine>
                         <Command>-kcm</Command>
                         <Command>-f{0}</Command>
                         <Command>-p{1}</Command>
                         <Command>-cf0</Command>
                         <Command>-d:4.20</Command>
                         <Command>-fw:1.14</Command>
                         <Command>-sl</Command>
                         <Command>-ns</Command>
                         <Command>-cml10</Command>
                         <Command>-wu1000</Command>
                         <Command>-we2</Command>
                         <Command>-eac</Command>
                         <Command>-eec</Command>
                         <Command>-eusc1</Command>
                         <Command>-emc</Command>
                         <Command>-car30,3</Command>
                         <Command>-ui</Command>
                         <Command>-v</Command>
                         <Command>-cag17</Command>
                         <Command>-trap</Command>
                         <Command>-caa1</Command>
                         <Command>-#</Command>
                         <Command>-o:{2}</Command>
                         <Command>{3}</Command>
                       </CommandLine>
                       <Wupi>
                       </Wupi>
                     </AxProtectorNet>", new object[]
                        {
                                firmCode,
                                productCode,
                                outputFileName,
                                inputFileName
                        });
        }

        /// <summary>
        /// C++与非.Net 硬加密 自动加密指令
        /// </summary>
        /// <param name="firmCode"></param>
        /// <param name="productCode"></param>
        /// <param name="inputFileName"></param>
        /// <param name="outputFileName"></param>
        /// <returns></returns>
        public static string CPPHardEncryptCmd(string firmCode, string productCode, string inputFileName, string outputFileName)
        {
            // Same placeholder order as the XML builders, but here the output and input paths are
            // wrapped in quotes. It differs from CPPSoftEncryptCmd only in -kcm versus -kca and
            // -fw:1.14 versus 1.19.
            return string.Format("-x -kcm -f{0} -p{1} -cf0 -d:4.20 -fw:1.14 -sl -nl -cav -cas100 -wu1000 -we100 -eac -eec -eusc1 -emc -car30,3 -u:\"UserMsg\" -v -cag23 -caa7 -# -o:\"{2}\" \"{3}\"", new object[]{
                firmCode,
                productCode,
                outputFileName,
                inputFileName
            });
        }

        /// <summary>
        /// C++与非.Net 软加密 自动加密指令
        /// </summary>
        /// <param name="firmCode"></param>
        /// <param name="productCode"></param>
        /// <param name="inputFileName"></param>
        /// <param name="outputFileName"></param>
        /// <returns></returns>
        public static string CPPSoftEncryptCmd(string firmCode, string productCode, string inputFileName, string outputFileName)
        {
            return string.Format("-x -kca -f{0} -p{1} -cf0 -d:4.20 -fw:1.19 -sl -nl -cav -cas100 -wu1000 -we100 -eac -eec -eusc1 -emc -car30,3 -u:\"UserMsg\" -v -cag23 -caa7 -# -o:\"{2}\" \"{3}\"", new object[]{
                firmCode,
                productCode,
                outputFileName,
                inputFileName
            });
        }

        /// <summary>
        /// 是否为.Net程序
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool IsCSharp(string fileName)
        {
            // AssemblyName.GetAssemblyName succeeds only for a file with a .NET assembly manifest.
            // A native executable makes it throw, and so does a missing or unreadable file, so
            // each of those is reported as not .NET after the exception is printed to the console.
            try
            {
                System.Reflection.AssemblyName assemblyName = System.Reflection.AssemblyName.GetAssemblyName(fileName);
                return true;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                System.Console.WriteLine(ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// C#软加密生成配置文件内容
        /// </summary>
        /// <param name="firmCode"></param>
        /// <param name="productCode"></param>
        /// <param name="inputFileName"></param>
        /// <param name="outputFileName"></param>
        /// <returns></returns>
        public static string CSharpSolfConfigXmlContent(string firmCode, string productCode, string inputFileName, string outputFileName)
        {
            // Soft counterpart of CSharpHardConfigXmlContent, with the same placeholders; the
            // differences are noted there.
            return String.Format(@"<?xml version='1.0' encoding='utf-8'?>
                            <AxProtectorNet xmlns:wibu='http://wibu.com/2008/AxpnetControlFile/1.0'>
                              <CommandLine>
                                <Command>-kca</Command>
                                <Command>-f{0}</Command>
                                <Command>-p{1}</Command>
                                <Command>-cf0</Command>
                                <Command>-d:4.20</Command>
                                <Command>-fw:1.18</Command>
                                <Command>-sl</Command>
                                <Command>-ns</Command>
                                <Command>-cml10</Command>
                                <Command>-wu1000</Command>
                                <Command>-we2</Command>
                                <Command>-eac</Command>
                                <Command>-eec</Command>
                                <Command>-eusc1</Command>
                                <Command>-emc</Command>
                                <Command>-car30,3</Command>
                                <Command>-ui</Command>
                                <Command>-v</Command>
                                <Command>-cag17</Command>
                                <Command>-trap</Command>
                                <Command>-caa1</Command>
                                <Command>-#</Command>
                                <Command>-o:{2}</Command>
                                <Command>{3}</Command>
                              </CommandLine>
                            </AxProtectorNet>", new object[]
                            {
                                    firmCode,
                                    productCode,
                                    outputFileName,
                                    inputFileName
                            });
        }

        /// <summary>
        /// 获取加密指令
        /// 自动判断，硬狗or软狗？.Net or !.Net?
        /// </summary>
        /// <param name="firmCode"></param>
        /// <param name="productCode"></param>
        /// <param name="isHardEncryption"></param>
        /// <param name="axProtectorPath"></param>
        /// <param name="sourceFileName"></param>
        /// <param name="configFileRootPath"></param>
        /// <returns></returns>
        public static string GetEncryptCmd(string firmCode, string productCode, bool isHardEncryption, string axProtectorPath, string sourceFileName, string encyrptFileName, string configFileRootPath, out string configfile)
        {
            // Routes by file type: a .NET assembly takes the XML config-file path and sets
            // configfile, while anything else gets an inline native command and configfile stays
            // empty.
            bool isCSharp = IsCSharp(sourceFileName);
            configfile = string.Empty;
            string cmd;
            if (isCSharp)
            {
                cmd = GetCSharpEncryptCmd(firmCode, productCode, isHardEncryption, axProtectorPath, sourceFileName, encyrptFileName, configFileRootPath, out configfile);
            }
            else
            {
                cmd = GetCppEncryptCmd(firmCode, productCode, isHardEncryption, axProtectorPath, sourceFileName, encyrptFileName);
            }
            return cmd;
        }

        /// <summary>
        /// 获CSharp加密指令
        /// 由于C#的命令行参数过长，windows视野上面已经达到了8192，于是采用了配置文件方式加密，自动创建配置文件，用户不必干预
        /// </summary>
        /// <param name="firmCode"></param>
        /// <param name="productCode"></param>
        /// <param name="isHardEncryption"></param>
        /// <param name="axProtectorPath"></param>
        /// <param name="sourceFileName"></param>
        /// <param name="configFileRootPath">配置文件生成目录</param>
        /// <returns></returns>
        public static string GetCSharpEncryptCmd(string firmCode, string productCode, bool isHardEncryption, string axProtectorPath, string sourceFileName, string encyrptFileName, string configFileRootPath, out string configfile)
        {
            string cmd;
            string content;
            if (isHardEncryption)
            {
                content = WupiCmd.CSharpHardConfigXmlContent(firmCode, productCode, sourceFileName, encyrptFileName);
            }
            else
            {
                content = WupiCmd.CSharpSolfConfigXmlContent(firmCode, productCode, sourceFileName, encyrptFileName);
            }
            // configFileRootPath is concatenated rather than combined, so it needs a trailing
            // separator. The GUID name keeps files from separate calls apart, and FileMode.Create
            // would overwrite an existing file.
            configfile = configFileRootPath + Guid.NewGuid().ToString() + ".xml";
            using (System.IO.FileStream fs = new System.IO.FileStream(configfile, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                // Encoding.UTF8.GetBytes writes no byte-order mark, so the file starts directly
                // with the XML declaration.
                byte[] data = System.Text.Encoding.UTF8.GetBytes(content);
                //开始写入  
                fs.Write(data, 0, data.Length);
            }
            string ProtectorFuile = WupiCmd.ProcessFileName(axProtectorPath + WupiCmd.AxProtectorProgram);
            // The result looks like <tool path> @"<config file>". The config file is left on disk,
            // and its path is returned through configfile.
            cmd = String.Format("{0} @\"{1}\"", ProtectorFuile, configfile);
            return cmd;
        }
        /// <summary>
        /// 获C++加密指令
        /// </summary>
        /// <param name="firmCode"></param>
        /// <param name="productCode"></param>
        /// <param name="isHardEncryption"></param>
        /// <param name="axProtectorPath"></param>
        /// <param name="sourceFileName"></param>
        /// <returns></returns>
        private static string GetCppEncryptCmd(string firmCode, string productCode, bool isHardEncryption, string axProtectorPath, string sourceFileName, string encyrptFileName)
        {
            string cmd;
            string paras = "";
            if (isHardEncryption)
            {
                paras = WupiCmd.CPPHardEncryptCmd(firmCode, productCode, sourceFileName, encyrptFileName);
            }
            else
            {
                paras = WupiCmd.CPPSoftEncryptCmd(firmCode, productCode, sourceFileName, encyrptFileName);
            }
            string ProtectorFuile = WupiCmd.ProcessFileName(axProtectorPath + WupiCmd.AxCppProtectorProgram);
            // The result is the quoted-as-needed tool path, a space, then the inline options.
            cmd = String.Format("{0} {1}", ProtectorFuile, paras);
            return cmd;
        }

        /// <summary>
        /// Splits on backslashes, wraps each segment containing a space in double quotes and
        /// rejoins; e.g. C:\Program Files\Tool\AxProtector.exe becomes C:\"Program
        /// Files"\Tool\AxProtector.exe. Empty segments are dropped, so doubled or leading
        /// backslashes collapse, and forward slashes are not treated as separators.
        /// </summary>
        public static string ProcessFileName(string name)
        {
            string[] nameArr = name.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < nameArr.Length; i++)
            {
                if (nameArr[i].Contains(" "))
                {
                    nameArr[i] = "\"" + nameArr[i] + "\"";
                }
            }
            return string.Join("\\", nameArr);
        }
    }
}
