using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text.RegularExpressions;
using AlveTix.OtherModel;
using TMOS_BLL;
using TMOS_BLL.UpLoadToPlatFrom;
using Xunit;

namespace PlugIns.Tests
{
    /// <summary>
    /// The host finds plug-ins in Config.PlugInDllDir (the program's folder) by file name
    /// (Config.CoreDllPatterns) and then by type.
    /// </summary>
    public class DiscoveryTests
    {
        [Theory]
        [InlineData("FSeldeNex.dll")]
        [InlineData("FHttpUpLoad.dll")]
        [InlineData("FTcpUpLoad.dll")]
        [InlineData("FTcpDorleRaUpLoad.dll")]
        [InlineData("FSmosPlatform.dll")]
        [InlineData("FAlteNia.dll")]
        [InlineData("FShanghaiUpLoad.dll")]
        [InlineData("FShanghaiUpLoadI.dll")]
        [InlineData("FHttpDalvoFen.dll")]
        public void EachPlugInBesideTheProgramIsNamedSoTheHostLooksInIt(string dll)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Config.PlugInDllDir);
            Assert.True(File.Exists(Path.Combine(dir, dll)), dll + " is not beside the program");
            Assert.Contains(Config.CoreDllPatterns, p => Regex.IsMatch(dll, p));
        }

        [Fact]
        public void UploadPlatformsAndManualSendsAreFoundInEveryPlugIn()
        {
            // Each of these dlls also holds WPF settings views or windows, whose types cannot load under Mono.
            var platforms = Cycle.Found<IUpLoadToPlatform>().Select(p => Path.GetFileName(p.GetType().Assembly.Location)).Distinct().OrderBy(t => t);
            var plugIns = Cycle.Found<IPlugIn>().Select(p => Path.GetFileName(p.GetType().Assembly.Location)).Distinct().OrderBy(t => t);

            Assert.Equal(new[] { "FAlteNia.dll", "FHttpUpLoad.dll", "FSeldeNex.dll", "FShanghaiUpLoad.dll", "FShanghaiUpLoadI.dll", "FSmosPlatform.dll", "FTcpDorleRaUpLoad.dll", "FTcpUpLoad.dll", "T-MOS.BLL.dll" }, platforms);
            Assert.Equal(new[] { "FHttpDalvoFen.dll", "FHttpUpLoad.dll", "FSeldeNex.dll", "FShanghaiUpLoad.dll", "FTcpDorleRaUpLoad.dll" }, plugIns);
        }

        [Fact]
        public void APlugInHoldingWpfWindowsStillListsItsOtherTypes()
        {
            // FAlteNia.dll holds a WPF window (Frm_SelectOne) beside the SOAP message classes;
            // under Mono the window's type cannot load.
            var found = PlugInTool.ListClassiesWithAttribute<MessageContractAttribute>(Config.PlugInDllDir, null, "^FA");

            Assert.Contains(found.Values, t => t.FullName == "AlteNia.ServiceReference.TransQtherQZYMonDataRequest");
        }
    }
}
