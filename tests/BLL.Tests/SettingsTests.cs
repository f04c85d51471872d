/*
 * Tests that the BLL's settings reach their files. Flipping Config.LogSql writes the new value to
 * the config file, and loading that file also writes the defaults it lacked. DBSetting.SaveSetting
 * writes the opened database so that a fresh ReadFromFile sees it. Saving an instrument with the
 * module named AllaVoCommunicationModule sets its power control name. The first two tests put the
 * previous value back in finally, so later runs find the settings as they were.
 */
using System;
using System.IO;
using AlveTix;
using AlveTix.OtherModel;
using TMOS_BLL;
using Xunit;

namespace BLL.Tests
{
    /// <summary>
    /// The settings the BLL reads at start and saves: Config (T-MOS.exe.Config beside the program) and DBSetting (Setting.dat).
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void Config_writes_a_changed_setting_to_its_file_and_fills_in_the_defaults()
        {
            // The path is built as the program's base directory plus TMOSBLLCONSTR.ConfigFile, and
            // every read below goes through this path.
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, TMOSBLLCONSTR.ConfigFile);
            bool before = Config.LogSql;
            try
            {
                // Setting the opposite of the current value forces a real change, so the next
                // assertion cannot pass on a value the file already held.
                Config.LogSql = !before;

                Assert.Equal((!before).ToString(), ConfigurationTool.GetAppSetting("LogSql", file));
                // loading the file wrote every setting it did not hold yet, with its default
                Assert.True(ConfigurationTool.IsAppSettingExist("MaxSearchCycCount", file));
                // The file holds the property's value as text, so whatever default Config reports
                // must match the stored string.
                Assert.Equal(Config.MaxSearchCycCount.ToString(), ConfigurationTool.GetAppSetting("MaxSearchCycCount", file));
            }
            finally
            {
                // The flag goes back to its old value, which also rewrites the file.
                Config.LogSql = before;
            }
        }

        [Fact]
        public void DBSetting_saves_the_opened_database_to_Setting_dat()
        {
            var setting = DBSetting.GetSetting();
            string before = setting.OpeningDB;
            try
            {
                // A distinctive name means a match after reading can only come from this save.
                setting.OpeningDB = "blltest_opened";
                setting.SaveSetting();

                // A new object is read from the file rather than the cached setting, so every
                // value asserted below comes from disk; Server, Port and DBType must survive the
                // save unchanged.
                var read = DBSetting.ReadFromFile(DBSetting.DBSETTING_FILE);
                Assert.Equal("blltest_opened", read.OpeningDB);
                Assert.Equal(setting.Server, read.Server);
                Assert.Equal(setting.Port, read.Port);
                Assert.Equal(setting.DBType, read.DBType);
            }
            finally
            {
                // The disk file was changed, so the old name is both restored and saved again.
                setting.OpeningDB = before;
                setting.SaveSetting();
            }
        }

        [Fact]
        public void Saving_an_instrument_with_the_bundled_module_names_its_power_control()
        {
            var bll = new TMOS_BLL.OperationBLL.InstrumentSettingBLL { NewInstru = new TMOS_DAL.MODEL.Instrument() };
            // Single throws unless exactly one loaded module is named AllaVoCommunicationModule.
            bll.ConnM = AlveTix.GalrerenComunication.ConnectMethod.TcpClient;
            // chosen from the modules the setting screen offers (InstrumentSettingBLL.Initial)
            bll.CommunicationModule = System.Linq.Enumerable.Single(PlugInTool.GetInstances<TMOS_BLL.Model.ICommunicationModule>(Config.PlugInDllDir, Config.CoreDllPatterns),
                t => t.Name == "AllaVoCommunicationModule");
            // The cast assumes NewInstru is still the DAL Instrument set above; the power control
            // name is checked on that object after the save.
            Assert.True(bll.Save().IsSuccess);
            Assert.Equal("AllaVoPowerControl", ((TMOS_DAL.MODEL.Instrument)bll.NewInstru).PowerControlName);
        }
    }
}
