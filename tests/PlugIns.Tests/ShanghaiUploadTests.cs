using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using Platforms;
using TMOS_DAL.MODEL;
using Xunit;

namespace PlugIns.Tests
{
    /// <summary>
    /// 023/026 Shanghai platforms (2024, derived from 023's ShanghaiHttpsUploadIII through IV): forms signed with
    /// md5(appKey + data + appId + time), data RSA-encrypted with the platform's public key (user data); shakeHand_S
    /// gives a token, then uploadMonitorData_S carries the cycle (coordinates and changes in hundredths of mm).
    /// 023's old platform (ShanghaiHttpsUploadII) posts uploadFullMonitorData, through the serial relay only when
    /// its user data names a port.
    /// </summary>
    public class ShanghaiUploadTests
    {
        [Fact]
        public async Task ACycleArrivesEncryptedUnderTheHandshakeToken()
        {
            // A 1024-bit key gives the 128-byte blocks Decrypt splits the data into.
            using (var rsa = new RSACryptoServiceProvider(1024))
            using (var platform = new ShanghaiPlatform { AppId = "APP1", AppKey = "key1" })
            {
                // Only the public key goes into the user data; the private key stays here to read
                // the upload.
                var args = new { PjName = "SH-PJ", AppId = "APP1", AppKey = "key1", TockenPublicKey = Convert.ToBase64String(PublicKeyInfo(rsa.ExportParameters(false))) };
                var userData = Convert.ToBase64String(Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(args)));

                var res = await Cycle.Send(new PlatformInfo { PlatformName = "上海平台(2024)", Url = platform.Root + "/std_monitor/dataSwap", UserData = userData });

                Assert.True(res.IsSuccess, res.ErrorMessage);
                // The handshake must come first, since its token signs the upload.
                Assert.Equal(new[] { "shakeHand_S", "uploadMonitorData_S" }, platform.Requests.Select(r => r.Form["action"]));
                var upload = platform.Requests[1].Form;
                Assert.Equal(platform.Token, upload["token"]);
                dynamic data = new JavaScriptSerializer().DeserializeObject(Decrypt(rsa, upload["data"]));
                Assert.Equal("SH-PJ", data["projectCode"]);
                // The uid is the cycle number, 7 in Cycle.Make.
                Assert.Equal("7", data["uid"]);
                var p1 = data["resultData"][0];
                Assert.Equal("P1", p1["pCode"]);
                // Values are in hundredths of a millimetre: Ac_dE -1.25 gives -125 and Ac_dN 2.5
                // gives 250. This_dZ 1.5 gives 150, and Z 10.25 m gives 1025000.
                Assert.Equal(-125, p1["xTotal"]);
                Assert.Equal(250, p1["yTotal"]);
                Assert.Equal(150, p1["zOffset"]);
                Assert.Equal(1025000, p1["z"]);
                // One original-data entry per point, two in Cycle.Make.
                Assert.Equal(2, data["oriData"].Length);
            }
        }

        [Fact]
        public async Task TheOldPlatformIsPostedToDirectlyWhenNoSerialPortIsGiven()
        {
            // The user data names no port, so a single direct post with no handshake is expected.
            using (var platform = new ShanghaiPlatform { AppId = "APP1", AppKey = "key1" })
            {
                var dc = Cycle.Make();
                // The station name of this observation is what reaches the platform as deviceNo.
                dc.OriginalDatas.Add(new OriginalData { TaskId = 3, CYC = 7, StationId = 1, StationName = "ST1", PointId = 11, POINT_NAME = "P1", Har = 90, Var = 90, SD = 50, SEARCH_TIME = Cycle.Time });

                // the user data the platform's introduction asks for: project, APP_ID, APP_KEY, delay, group
                var res = await Cycle.Send(new PlatformInfo { PlatformName = "上海平台(旧)", Url = platform.Root + "/std_monitor/dataSwap", UserData = "SH-PJ,APP1,key1,false,点组1" }, dc);

                Assert.True(res.IsSuccess, res.ErrorMessage);
                var upload = platform.Requests.Single().Form;
                Assert.Equal("uploadFullMonitorData", upload["action"]);
                // The old platform's data is read without decrypting.
                dynamic data = new JavaScriptSerializer().DeserializeObject(upload["data"]);
                Assert.Equal("SH-PJ", data["projectCode"]);
                Assert.Equal("ST1", data["deviceNo"]);
            }
        }

        /// <summary>The public key as DER SubjectPublicKeyInfo, the form the platform hands out (base64).</summary>
        static byte[] PublicKeyInfo(RSAParameters p)
        {
            // A leading zero byte keeps a DER INTEGER positive when its top bit is set. A 128-byte
            // modulus starting at 0x80 or above becomes 129 bytes.
            Func<byte[], byte[]> integer = v => Der(0x02, v[0] >= 0x80 ? new byte[] { 0 }.Concat(v).ToArray() : v);
            var rsaEncryption = new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01 };
            // Builds SEQUENCE { SEQUENCE { OID, NULL }, BIT STRING { zero unused bits, SEQUENCE {
            // modulus, exponent } } }.
            return Der(0x30, Der(0x30, Der(0x06, rsaEncryption), Der(0x05)), Der(0x03, new byte[] { 0 }, Der(0x30, integer(p.Modulus), integer(p.Exponent))));
        }

        static byte[] Der(byte tag, params byte[][] parts)
        {
            var body = parts.SelectMany(t => t).ToArray();
            // Short-form length below 128; otherwise 0x82 and two bytes. A 129-byte body gives
            // 0x82 0x00 0x81, and lengths up to 65535 fit.
            var length = body.Length < 128 ? new[] { (byte)body.Length } : new byte[] { 0x82, (byte)(body.Length >> 8), (byte)body.Length };
            return new[] { tag }.Concat(length).Concat(body).ToArray();
        }

        static string Decrypt(RSACryptoServiceProvider rsa, string base64)
        {
            var bytes = Convert.FromBase64String(base64);
            // Each 128-byte block is decrypted with PKCS#1 v1.5 padding and the pieces are joined.
            // A partial trailing block is dropped by the integer division.
            var plain = Enumerable.Range(0, bytes.Length / 128).SelectMany(i => rsa.Decrypt(bytes.Skip(i * 128).Take(128).ToArray(), false)).ToArray();
            return Encoding.UTF8.GetString(plain);
        }
    }
}
