using System.Collections.Generic;
using Platforms;
using Xunit;

namespace PlugIns.Tests
{
    /// <summary>
    /// 028 DalvoFen, the manual send's login (Frm_Login's button calls SendBLL.Login): a refused login is told with
    /// the platform's error text, an accepted one raises LogInSuccessEvent.
    /// </summary>
    public class DalvoFenLoginTests
    {
        [Fact]
        public void AWrongPasswordIsToldWithThePlatformsErrorText()
        {
            using (var platform = new DalvoFenPlatform { UserName = "fs24", PassWord = "pw24" })
            {
                var send = Cycle.PlugIn<DalvoFen.SendBLL>();
                send.Initial();
                send.Host = "127.0.0.1";
                send.Port = platform.Port;
                send.UserName = "fs24";
                send.PassWord = "wrong";
                send.Remenber = false;
                var msgs = new List<string>();
                bool loggedIn = false;
                send.MsgBroadCastEvent += msgs.Add;
                send.LogInSuccessEvent += () => loggedIn = true;

                send.Login();

                Assert.Contains("用户名或密码错误", msgs);
                Assert.False(loggedIn);

                send.PassWord = "pw24";
                send.Login();

                Assert.True(loggedIn);
            }
        }
    }
}
