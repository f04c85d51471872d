/*
 * Drives a power module over a byte link: each power-on or power-off sends a stored request byte
 * sequence through CmdManager and finishes when the expected response sequence is recognised in
 * the incoming bytes. The four sequences are kept as hex strings in HexPowerControlConfig. That
 * config is read from and saved to a JSON file named after a database and an instrument name, and
 * loadConfig turns its strings into byte arrays. LoadConfig has to run before ShowSettingUI so the
 * config carries its DbName and TsName. PowerSet builds each cancelable operation and makes it the
 * current one, disposing the one it replaces.
 */
using System;
using AlveTix;
using System.Web.Script.Serialization;
using System.Threading;
using System.IO;
using System.Threading.Tasks;
using QuataLor.Async;
using QuariLor;

namespace TsControlor.Manager
{
    /// <summary>
    /// Holds the four power commands as hex text, plus the database and instrument names that pick
    /// the JSON file; it is the object the settings UI edits and the serializer writes.
    /// </summary>
    public class HexPowerControlConfig
    {
        public string DbName { get; set; }
        public string TsName { get; set; }
        public string PowerOnRequestCmd { get; set; }
        public string PowerOnResponseCmd { get; set; }
        public string PowerOffRequestCmd { get; set; }
        public string PowerOffResponseCmd { get; set; }
        /// <summary>
        /// MemberwiseClone gives a shallow copy; all six properties are strings, so the copy shares
        /// no mutable state with the source.
        /// </summary>
        public HexPowerControlConfig Clone()
        {
            return this.MemberwiseClone() as HexPowerControlConfig;
        }
        /// <summary>
        /// Copies only the four command strings; DbName and TsName stay as they are, so the target
        /// keeps pointing at its own file.
        /// </summary>
        public void SetValue(HexPowerControlConfig instance)
        {
            PowerOnRequestCmd = instance.PowerOnRequestCmd;
            PowerOnResponseCmd = instance.PowerOnResponseCmd;
            PowerOffRequestCmd = instance.PowerOffRequestCmd;
            PowerOffResponseCmd = instance.PowerOffResponseCmd;
        }
    }

    public abstract class BytePowerControl
    {
        public const string NAME = "BytePowerControl";

        const string fileExt = "hexPowerControlConfig.json";//配置文件后缀
        public ICommManager CmdManager { get; set; }
        /// <summary>
        /// These stay empty until LoadConfig runs or a subclass constructor assigns fixed
        /// sequences; PowerOnAsync and PowerOffAsync read them at call time.
        /// </summary>
        protected byte[] PowerOnRequestCmd = new byte[] { };
        protected byte[] PowerOnResponseCmd = new byte[] { };
        protected byte[] PowerOffRequestCmd = new byte[] { };
        protected byte[] PowerOffResponseCmd = new byte[] { };
        /// <summary>
        /// Config files live in an AppConfig folder under the application base directory, shared by
        /// every instance.
        /// </summary>
        static string configDir = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "AppConfig");

        HexPowerControlConfig bytePowerControlConfig = new HexPowerControlConfig();
        JavaScriptSerializer jss = new JavaScriptSerializer();
        BaseSimpleHexProtocol protocol = new BaseSimpleHexProtocol();
        /// <summary>
        /// If the folder check fails, returns without touching the byte commands. A missing file, a
        /// read or parse error, or a null result keeps the config object already held, but its
        /// names are still replaced and its commands converted again.
        /// </summary>
        public virtual void LoadConfig(string dbName, string tsName)
        {
            var result = FileHelper.CheckDirectory(configDir);
            if (!result.IsSuccess)
            {
                return;
            }
            // For dbName "db1" and tsName "ts1" the file is db1.ts1.hexPowerControlConfig.json
            // inside AppConfig.
            string targetFile = System.IO.Path.Combine(configDir, dbName + "." + tsName + "." + fileExt);
            if (File.Exists(targetFile))
            {
                try
                {
                    string jsonStr = File.ReadAllText(targetFile);
                    var v = jss.Deserialize<HexPowerControlConfig>(jsonStr);
                    if (v != null)
                    {
                        bytePowerControlConfig = v;
                    }
                }
                catch
                {
                    ;
                }
            }
            bytePowerControlConfig.DbName = dbName;
            bytePowerControlConfig.TsName = tsName;
            loadConfig(bytePowerControlConfig);
        }

        /// <summary>
        /// Converts each hex string with StringHelper.HexStrToBytes and overwrites all four byte
        /// arrays; this is where config text becomes the bytes PowerSet sends and matches.
        /// </summary>
        private void loadConfig(HexPowerControlConfig config)
        {
            this.PowerOnRequestCmd = StringHelper.HexStrToBytes(config.PowerOnRequestCmd);
            this.PowerOnResponseCmd = StringHelper.HexStrToBytes(config.PowerOnResponseCmd);
            this.PowerOffRequestCmd = StringHelper.HexStrToBytes(config.PowerOffRequestCmd);
            this.PowerOffResponseCmd = StringHelper.HexStrToBytes(config.PowerOffResponseCmd);
        }
        //显示本类配置界面
        public async virtual void ShowSettingUI()
        {
            // Without a registered ShowSettingUIFunc, or when it returns false, nothing is applied
            // or saved. The callback receives the live config object, not a clone, so edits it
            // makes go straight into bytePowerControlConfig.
            bool yn = ShowSettingUIFunc != null;
            if (yn) yn = await ShowSettingUIFunc.Invoke(bytePowerControlConfig);
            if (yn)
            {
                // The byte arrays are refreshed before the save, so a failing write still leaves
                // the new commands in effect for this session.
                loadConfig(bytePowerControlConfig);
                try
                {
                    string file = System.IO.Path.Combine(configDir, bytePowerControlConfig.DbName + "." + bytePowerControlConfig.TsName + "." + fileExt);
                    File.WriteAllText(file, jss.Serialize(bytePowerControlConfig));
                }
                catch
                {
                    ;
                }
            }
        }
        /// <summary>
        /// Static, so one UI hook serves every instance; the returned bool decides whether the
        /// edited config is applied.
        /// </summary>
        public static Func<HexPowerControlConfig, Task<bool>> ShowSettingUIFunc { get; set; }

        public string Name { get; protected set; } = NAME;

        public string Description { get; protected set; } = FormatHelper.GetWord("Hexadecimal_transmission_and_reception_power_control");

        public bool IsEnableShowSettingUI { get; protected set; } = true;

        /// <summary>
        /// Setting a new operation swaps it in atomically and disposes the one it replaces.
        /// Assigning the same instance again does not dispose it, and an exception from Dispose is
        /// ignored.
        /// </summary>
        protected IDisposable CurrentOperating
        {
            set
            {
                var oldInstance = System.Threading.Interlocked.Exchange(ref currentOperating, value);
                if (oldInstance != null && oldInstance != value)
                {
                    try
                    {
                        oldInstance.Dispose();
                    }
                    catch
                    {

                    }
                }
            }
        }
        IDisposable currentOperating = null;

        /// <summary>
        /// 开机
        /// </summary>
        /// <param name="timeOutMs"></param>
        /// <returns></returns>
        public CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>> PowerOnAsync(int timeOutMs)
        {
            return this.PowerSet(this.PowerOnRequestCmd, PowerOnResponseCmd, timeOutMs).SetName(FormatHelper.GetWord("Power_module_startup"));
        }
        /// <summary>
        /// 关机
        /// </summary>
        /// <param name="timeOutMs"></param>
        /// <returns></returns>
        public CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>> PowerOffAsync(int timeOutMs)
        {
            return this.PowerSet(this.PowerOffRequestCmd, PowerOffResponseCmd, timeOutMs).SetName(FormatHelper.GetWord("Power_module_shutdown"));
        }

        /// <summary>
        /// 电源控制
        /// </summary>
        /// <param name="requestCmd"></param>
        /// <param name="responseCmd"></param>
        /// <param name="timeOutMs"></param>
        /// <returns></returns>
        public CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>> PowerSet(byte[] requestCmd, byte[] responseCmd, int timeOutMs)
        {
            // Shared teardown that resets the protocol matcher and detaches the receive handler.
            // It is passed to RegistComplete and CommonSafeComplete, and it is also called
            // directly when the response matches.
            Action autoStop = () =>
            {
                protocol.Reset();
                CmdManager.OnNewBytesReceive = null;
            };
            var current = new CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>>(async token =>
            {
                TaskCompletionSource<TSExecuteResult<QuataLor.Async.Unit>> tcs = new TaskCompletionSource<TSExecuteResult<QuataLor.Async.Unit>>();
                Completation complete = new Completation();
                using (var ctr = token.RegistComplete(tcs, complete, autoStop))
                {
                    protocol.Reset();
                    // The handler is attached before the request is written, so a response that
                    // arrives right after the write is not missed. Each incoming chunk goes to
                    // protocol.IsCmdReponse with the expected responseCmd; other bytes leave the
                    // operation waiting.
                    CmdManager.OnNewBytesReceive = (bytes, count) =>
                     {
                         if (protocol.IsCmdReponse(bytes, count, responseCmd))
                         {
                             autoStop?.Invoke();
                             CancelableOperationExtend.CommonSafeComplete(tcs, TSExecuteResult<QuataLor.Async.Unit>.Success, complete, autoStop);
                         }
                         return Task.CompletedTask;
                     };
                    protocol.Reset();
                    var res = CmdManager.WriteByte(requestCmd);
                    // On a failed write the operation ends at once with a result built from the
                    // write error, without waiting for a response or the timeout.
                    if (!res.IsSuccess)
                    {
                        TSExecuteResult<QuataLor.Async.Unit> r1 = new TSExecuteResult<QuataLor.Async.Unit>(res);
                        CancelableOperationExtend.CommonSafeComplete(tcs, r1, complete, autoStop);
                        return r1;
                    }
                    // Otherwise waits on tcs, which the receive handler completes with Success on
                    // a matching response; timeOutMs goes to CancelableOperation.
                    return await tcs.Task;
                }
            }, timeOutMs);
            // Registering the new operation disposes any earlier power operation still held, so
            // only the latest one stays current.
            CurrentOperating = current;
            return current;
        }

    }

    /// <summary>
    /// Concrete type for the configurable hex power control; it adds only the IPowerControl
    /// interface.
    /// </summary>
    public class BytePowerControlImpl : BytePowerControl, IPowerControl
    {

    }

}
