/*
 * Tests the configuration helpers. ConfigurationTool writes the defaults of a static settings
 * class into a config file and reads edited values back into the statics. BaseConfig seeds the exe
 * configuration inside a separate AppDomain. DBSetting saves and reads a settings file, returns
 * null for a missing or unreadable one, and falls back to local MySQL when the server is empty.
 */
using System;
using System.IO;
using AlveTix.OtherModel;
using AlveTix.OtherModel.APPTool;
using Xunit;

namespace AlveTix.Tests
{
    /// <summary>
    /// Meter is 0 and Millimeter is 1, the numbers written to the config file.
    /// </summary>
    public enum Unit { Meter, Millimeter }

    /// <summary>Settings class as the program writes them: static properties filled from the config file.</summary>
    public class FileSettings
    {
        public static int Interval { get; set; } = 30;
        public static string Station { get; set; } = "TS01";
        public static Unit Unit { get; set; } = Unit.Millimeter;
        /// <summary>
        /// An array property, which the test expects not to be written to the file.
        /// </summary>
        public static double[] Skipped { get; set; } = new double[0];
    }

    public class AppSettings
    {
        public static int RetryCount { get; set; } = 3;
        public static Unit OutputUnit { get; set; } = Unit.Millimeter;
    }

    public class SettingsTests
    {
        private static string TempFile(string ext)
        {
            return Path.Combine(Path.GetTempPath(), "alvetix-" + Guid.NewGuid().ToString("N") + ext);
        }

        [Fact]
        public void ConfigFileGetsDefaultsThenValuesAreReadBack()
        {
            string file = TempFile(".config");

            // The file does not exist yet, so this call creates it from the static defaults.
            ConfigurationTool.Initial<FileSettings>(file);
            // defaults written, enums as numbers, arrays left out
            Assert.Equal("30", ConfigurationTool.GetAppSetting("Interval", file));
            Assert.Equal("TS01", ConfigurationTool.GetAppSetting("Station", file));
            // The default Unit is Millimeter, which is written as its number, "1".
            Assert.Equal("1", ConfigurationTool.GetAppSetting("Unit", file));
            Assert.False(ConfigurationTool.IsAppSettingExist("Skipped", file));

            var tool = new ConfigurationTool();
            Assert.True(tool.SetConfigValue("Interval", "45", file));
            Assert.True(tool.SetConfigValue("Unit", "0", file));
            // A second Initial reads the file into the statics: "45" becomes 45, "0" becomes
            // Meter, and Station keeps "TS01".
            ConfigurationTool.Initial<FileSettings>(file);
            Assert.Equal(45, FileSettings.Interval);
            Assert.Equal(Unit.Meter, FileSettings.Unit);
            Assert.Equal("TS01", FileSettings.Station);
            File.Delete(file);
        }

        [Fact]
        public void MissingKeyOrFileReadsAsNull()
        {
            string file = TempFile(".config");
            // The file was never created, and reading it gives null rather than an exception.
            Assert.Null(ConfigurationTool.GetAppSetting("Nothing", file));
            Assert.False(ConfigurationTool.IsAppSettingExist("Nothing", file));
        }

        [Fact]
        public void AppConfigIsSeededAndReadBack()
        {
            // As in the program, the domain reads the same config file that the exe configuration writes:
            // the test host's, which only this test creates, so it starts without one.
            string exeConfig = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None).FilePath;
            File.Delete(exeConfig);
            // RetryCount is stored before the domain starts, while OutputUnit is left out so that
            // its default gets written back.
            new ConfigurationTool().SetConfigValue("RetryCount", "7", exeConfig);
            // A new AppDomain loads ConfigurationFile fresh, so it sees the value written just
            // above.
            var domain = AppDomain.CreateDomain("settings", null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = exeConfig
            });
            try
            {
                // DoCallBack runs the static method inside the new domain; the int comes back
                // through SetData and GetData.
                domain.DoCallBack(SeedAndReadBack);
                // a stored value is read, a missing one is written back from the default
                Assert.Equal(7, domain.GetData("retryCount"));
                // The default Millimeter is written back as "1".
                Assert.Equal("1", ConfigurationTool.GetAppSetting("OutputUnit", exeConfig));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void SeedAndReadBack()
        {
            BaseConfig.Initial<AppSettings>();
            AppDomain.CurrentDomain.SetData("retryCount", AppSettings.RetryCount);
        }

        [Fact]
        public void DbSettingRoundTrip()
        {
            string file = TempFile(".dat");
            var setting = new DBSetting { Server = "127.0.0.1", Port = 3307, UserID = "monitor", PassWord = "pw", DBType = DBSetting.DBTYPE_SQLITE, OpeningDB = "tunnel_a" };
            DBSetting.SaveToFile(setting, file);

            var read = DBSetting.ReadFromFile(file);
            Assert.Equal("127.0.0.1", read.Server);
            Assert.Equal(3307, read.Port);
            Assert.Equal("monitor", read.UserID);
            Assert.Equal("pw", read.PassWord);
            Assert.Equal(DBSetting.DBTYPE_SQLITE, read.DBType);
            Assert.Equal("tunnel_a", read.OpeningDB);

            // A file that does not exist reads as null.
            Assert.Null(DBSetting.ReadFromFile(TempFile(".dat")));
            File.WriteAllText(file, "neither json nor binary");
            // A file that is neither format also reads as null.
            Assert.Null(DBSetting.ReadFromFile(file));
            File.Delete(file);
        }

        [Fact]
        public void DbSettingWithEmptyServerFallsBackToLocalMySql()
        {
            string file = TempFile(".dat");
            DBSetting.SaveToFile(new DBSetting { Server = "", DBType = DBSetting.DBTYPE_SQLITE }, file);
            // Points the static settings path at the temp file before GetSetting is called.
            DBSetting.DBSETTING_FILE = file;

            var setting = DBSetting.GetSetting();

            Assert.Equal("localhost", setting.Server);
            Assert.Equal(DBSetting.DBTYPE_MYSQL, setting.DBType);
            File.Delete(file);
        }
    }
}
