using QuariLor;
using TMOS_BLL.Model;
using Xunit;

namespace BLL.Tests
{
    /// <summary>
    /// The measuring side's licence check (MainBLL.InitialAsync → ReadAuthority → GetAuthorityBLL.Initial):
    /// no dongle on this machine and no whitelisted hardware code, so it stops with "NotUsePermission".
    /// </summary>
    public class LicenceTests
    {
        [Fact]
        public void Without_a_dongle_the_licence_check_stops_with_NotUsePermission()
        {
            var res = new GetAuthorityBLL().Initial();

            Assert.False(res.IsSuccess);
            Assert.Equal(FormatHelper.GetWord("NotUsePermission"), res.ErrorMessage);
            Assert.False(GetAuthorityBLL.IsDogInsert);
        }
    }
}
