using System;
using System.IO;
using AlveTix.OtherModel;
using TMOS_BLL;
using Xunit;

namespace BLL.Tests
{
    /// <summary>
    /// The analysis time-out set in the settings window is kept in the config file, as the search limit beside it is.
    /// </summary>
    public class AdjustTimeOutSettingTests
    {
        [Fact]
        public void AjdustTimeOut_is_written_to_the_config_file()
        {
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, TMOSBLLCONSTR.ConfigFile);
            int before = Config.AjdustTimeOut;
            try
            {
                Config.AjdustTimeOut = before + 1000;
                Assert.Equal((before + 1000).ToString(), ConfigurationTool.GetAppSetting("AjdustTimeOut", file));
            }
            finally
            {
                Config.AjdustTimeOut = before;
            }
        }
    }
}
