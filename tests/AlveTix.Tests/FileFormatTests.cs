/*
 * Checks the model, column and crypto helpers by round trips: PLY meshes written by
 * ModelFileHelper.GetPLYString are read back by LoadPLY, XYZ text becomes named points, and a
 * column file written by OutputSettingBLL is read by InputSettingBLL with the same setup. Tests
 * that switch the current culture to de-DE, whose decimal separator is a comma, restore it in
 * finally. The crypto tests check the Modbus CRC of fixed bytes and an RSA round trip with keys
 * encoded by the nested Der class.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using AlveTix;
using AlveTix.OtherModel;
using AlveTix.Verification;
using QuariLor.Geometry;
using Xunit;

namespace AlveTix.Tests
{
    public class ModelFileTests
    {
        [Fact]
        public void PlyWrittenIsLoadedBackWithFacesNamesAndExtraPoints()
        {
            // Both faces below use vertices 1 and 2, and only vertices 0 and 2 have names.
            var pts = new List<GeoPoint>
            {
                new GeoPoint(0, 0, 0) { Name = "A" },
                new GeoPoint(1, 0, 0),
                new GeoPoint(0, 1, 0.5) { Name = "C" },
                new GeoPoint(1, 1, 0.5)
            };
            var faces = new List<int[]> { new[] { 0, 1, 2 }, new[] { 1, 3, 2 } };
            // This point has only two coordinates, and LoadPLY returns it with Z filled as 0.
            var extra = new List<double[]> { new double[] { 5, 6 } };
            string file = Path.Combine(Path.GetTempPath(), "alvetix-" + Guid.NewGuid().ToString("N") + ".ply");
            File.WriteAllText(file, ModelFileHelper.GetPLYString(pts, faces, extra, "section K1+200"));

            var (res, loadedFaces, extraPts) = ModelFileHelper.LoadPLY(file);

            Assert.True(res.IsSuccess);
            Assert.Equal(2, loadedFaces.Count);
            Assert.Equal("A", loadedFaces[0][0].Name);
            Assert.Equal("C", loadedFaces[0][2].Name);
            Assert.Equal(0.5, loadedFaces[1][1].Z);
            // Faces 0 and 1 both use vertex 1, and Same checks that the loader gives both faces
            // one GeoPoint object, not two equal copies.
            Assert.Same(loadedFaces[0][1], loadedFaces[1][0]);
            var e = Assert.Single(extraPts);
            Assert.Equal(new[] { 5.0, 6.0, 0.0 }, new[] { e.X, e.Y, e.Z });
            File.Delete(file);
        }

        [Fact]
        public void PlyIsWrittenWithDotDecimalsUnderACommaCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // With no faces, the text ends with the vertex line and then the extra point
                // padded to three values, and whole numbers carry no decimal part.
                string ply = ModelFileHelper.GetPLYString(new List<GeoPoint> { new GeoPoint(0.5, 1, 2) }, new List<int[]>(), new List<double[]> { new[] { 1.25 } });
                Assert.EndsWith("0.5 1 2" + Environment.NewLine + "1.25 0 0" + Environment.NewLine, ply);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void DotDecimalPlyIsLoadedUnderACommaCulture()
        {
            string file = Path.Combine(Path.GetTempPath(), "alvetix-" + Guid.NewGuid().ToString("N") + ".ply");
            // The header is minimal: 3 vertices and 1 face, and the face line is a count, 3,
            // followed by that many vertex indices.
            File.WriteAllText(file, "ply\nelement vertex 3\nelement face 1\nend_header\n0 0 0\n1.5 0 0\n0 1 0.25\n3 0 1 2\n");
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var (res, faces, _) = ModelFileHelper.LoadPLY(file);
                Assert.True(res.IsSuccess);
                // A culture-sensitive parse under de-DE would not give 1.5 and 0.25, so these
                // values show the reader parses dot decimals.
                Assert.Equal(new[] { 1.5, 0.25 }, new[] { faces[0][1].X, faces[0][2].Z });
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                File.Delete(file);
            }
        }

        [Fact]
        public void MissingPlyFileIsReported()
        {
            var (res, faces, _) = ModelFileHelper.LoadPLY(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ply"));
            Assert.False(res.IsSuccess);
            // Failure still returns an empty face list, not null.
            Assert.Empty(faces);
        }

        [Fact]
        public void PlyWithAFaceIndexPastTheVerticesIsReportedAsInvalid()
        {
            var pts = new List<GeoPoint> { new GeoPoint(0, 0, 0), new GeoPoint(1, 0, 0), new GeoPoint(0, 1, 0) };
            string file = Path.Combine(Path.GetTempPath(), "alvetix-" + Guid.NewGuid().ToString("N") + ".ply");
            // Index 5 points past the three vertices, which are numbered 0 to 2.
            File.WriteAllText(file, ModelFileHelper.GetPLYString(pts, new List<int[]> { new[] { 0, 1, 5 } }));

            var (res, faces, _) = ModelFileHelper.LoadPLY(file);

            Assert.False(res.IsSuccess);
            // The whole load fails, and no partial mesh is returned.
            Assert.Empty(faces);
            File.Delete(file);
        }

        [Fact]
        public void XyzLinesGiveNamedPoints()
        {
            // Comma-space and space separators mix here, and the eight fields give two points of
            // name, X, Y and Z.
            Assert.True(ModelFileHelper.GetXYZ("P1, 100.5, 200.25, 3 P2 101 201 4", out GeoPoint[] pts));
            Assert.Equal(2, pts.Length);
            Assert.Equal("P1", pts[0].Name);
            Assert.Equal(new[] { 100.5, 200.25, 3.0 }, new[] { pts[0].X, pts[0].Y, pts[0].Z });
            Assert.Equal("P2", pts[1].Name);

            // only the chosen columns (1-based) are used
            Assert.True(ModelFileHelper.GetXYZ("9,1,2,3", out pts, new[] { 2, 3, 4 }));
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, new[] { pts[0].X, pts[0].Y, pts[0].Z });

            // Two fields are too few for a point, so the call fails and sets the array to null.
            Assert.False(ModelFileHelper.GetXYZ("1,2", out pts));
            Assert.Null(pts);
        }

        [Fact]
        public void XyzDotDecimalsAreReadUnderACommaCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.True(ModelFileHelper.GetXYZ("P1 100.5 200.25 3", out GeoPoint[] pts));
                Assert.Equal(new[] { 100.5, 200.25, 3.0 }, new[] { pts[0].X, pts[0].Y, pts[0].Z });
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }

    public class ColumnFileTests
    {
        public class Row
        {
            /// <summary>
            /// The display names equal the property names, so AddProp's strings name the column
            /// either way.
            /// </summary>
            [QuariLor.Pro(DisplayName = "Name")] public string Name { get; set; }
            [QuariLor.Pro(DisplayName = "N")] public double N { get; set; }
            [QuariLor.Pro(DisplayName = "E")] public double E { get; set; }
        }

        [Fact]
        public void AFileWrittenWithATwoCharacterSeparatorIsReadBackIntoItsColumns()
        {
            string file = Path.Combine(Path.GetTempPath(), "alvetix-" + Guid.NewGuid().ToString("N") + ".txt");
            // Both sides use the same file, separator and column order, so each written column
            // reads back into its property.
            var output = new AlveTix.IO.OutputSettingBLL(typeof(Row)) { FileFullName = file, Interval = ", " };
            var input = new AlveTix.IO.InputSettingBLL(typeof(Row)) { FileFullName = file, Interval = ", " };
            foreach (var name in new[] { "Name", "N", "E" })
            {
                output.AddProp(name);
                input.AddProp(name);
            }
            Assert.True(output.Invoke(new[] { new Row { Name = "P1", N = 100.5, E = 200.25 } }).IsSuccess);

            var row = Assert.Single(input.Invoke<Row>());
            Assert.Equal("P1", row.Name);
            Assert.Equal(new[] { 100.5, 200.25 }, new[] { row.N, row.E });
            File.Delete(file);
        }
    }

    public class CheckAndCryptoTests
    {
        [Fact]
        public void ModbusCrcOfAFrame()
        {
            byte[] frame = { 0x50, 0x03, 0x06, 0x80, 0x00, 0x40, 0x00, 0x15, 0x55 };
            Assert.Equal(new byte[] { 0x14, 0x49 }, CRC.CRC_16_MODBUS(frame, frame.Length));
            // the standard check value of CRC-16/MODBUS
            byte[] check = Encoding.ASCII.GetBytes("123456789");
            Assert.Equal(new byte[] { 0x37, 0x4B }, CRC.CRC_16_MODBUS(check, check.Length));
        }

        [Fact]
        public void RsaWithBase64KeysRoundTripsLongText()
        {
            string publicKey, privateKey;
            // The key is exported with its private parameters so both encodings below can be
            // built.
            using (var rsa = new RSACryptoServiceProvider(1024))
            {
                var p = rsa.ExportParameters(true);
                publicKey = Convert.ToBase64String(Der.PublicKey(p));
                privateKey = Convert.ToBase64String(Der.Pkcs1PrivateKey(p));
            }
            // Twenty repeats of a 38-byte UTF-8 phrase (six 3-byte CJK characters and 20 ASCII
            // ones) make 760 bytes, far more than one 128-byte RSA block.
            string text = string.Concat(Enumerable.Repeat("隧道监测数据 tunnel monitoring; ", 20));

            string cipher = RSAHelper.RSAEncrypt(publicKey, text);
            byte[] plain = RSAHelper.RSADecrypt(privateKey, Convert.FromBase64String(cipher));

            // A 1024-bit key gives 128-byte cipher blocks, so this length shows the cipher is
            // whole blocks joined together.
            Assert.Equal(0, Convert.FromBase64String(cipher).Length % 128);
            Assert.Equal(text, Encoding.UTF8.GetString(plain));
        }

        [Fact]
        public void MalformedKeyIsRejected()
        {
            Assert.ThrowsAny<Exception>(() => RSAHelper.RSAEncrypt(Convert.ToBase64String(new byte[] { 1, 2, 3 }), "x"));
        }

        /// <summary>DER encoding of RSA keys as other systems hand them out (SubjectPublicKeyInfo, PKCS#1).</summary>
        private static class Der
        {
            static byte[] Tlv(byte tag, byte[] value)
            {
                // The DER length takes one byte below 0x80. Up to 0xFF it is 0x81 and one byte,
                // and otherwise 0x82 and two big-endian bytes, so 300 gives 82 01 2C.
                var len = value.Length < 0x80 ? new[] { (byte)value.Length }
                    : value.Length < 0x100 ? new byte[] { 0x81, (byte)value.Length }
                    : new byte[] { 0x82, (byte)(value.Length >> 8), (byte)value.Length };
                return new[] { tag }.Concat(len).Concat(value).ToArray();
            }

            /// <summary>
            /// DER integers are signed, so a first byte of 0x80 or more gets a leading zero to stay
            /// positive: a modulus starting C3 is written 00 C3 ….
            /// </summary>
            static byte[] Int(byte[] v) => Tlv(0x02, v[0] >= 0x80 ? new byte[] { 0 }.Concat(v).ToArray() : v);

            static byte[] Seq(params byte[][] items) => Tlv(0x30, items.SelectMany(t => t).ToArray());

            public static byte[] PublicKey(RSAParameters p)
            {
                // The algorithm part is an object identifier element followed by an empty NULL
                // element.
                byte[] alg = Seq(new byte[] { 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01 }, new byte[] { 0x05, 0x00 });
                byte[] key = Seq(Int(p.Modulus), Int(p.Exponent));
                // The key sequence is wrapped in a BIT STRING (tag 03) whose leading zero byte
                // counts its unused bits.
                return Seq(alg, Tlv(0x03, new byte[] { 0 }.Concat(key).ToArray()));
            }

            public static byte[] Pkcs1PrivateKey(RSAParameters p)
            {
                // Version 0 comes first, then the key parts in PKCS#1 order.
                return Seq(Int(new byte[] { 0 }), Int(p.Modulus), Int(p.Exponent), Int(p.D), Int(p.P), Int(p.Q), Int(p.DP), Int(p.DQ), Int(p.InverseQ));
            }
        }
    }
}
