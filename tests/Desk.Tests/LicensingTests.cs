using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using App.Licensing;
using App.Licensing.PreCheck;
using App.Security;
using Checksums;
using Desk.Licenses;
using Desk.Licenses.Client2;
using Desk.Licenses.Controls;
using Desk.Licenses.Model;
using Desk.Licenses.Model.Checked;
using Desk.Licenses.Provider;
using Desk.Licenses._localization;
using Xunit;

namespace Desk.Tests
{
    /// <summary>The licensing library against the licence-service stand-in, which refuses everything.</summary>
    public class LicensingTests
    {
        private static readonly HttpListener Server;
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        static LicensingTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = LicenseServer.Server.Start(port);
            Desk.Licenses.Properties.Settings.Default["LicenseServiceUrl"] = "http://127.0.0.1:" + port + "/sv/wse/register.asmx";
        }

        public LicensingTests()
        {
            Directory.CreateDirectory(dir);
        }

        [Fact]
        public void ActivationWithKeyIsRefusedAndWritesNoLicence()
        {
            var license = new LicensingProvider("Demo") { OverridePath = dir }.ValidateLicense("11111111-2222-3333-4444-555555555555");

            Assert.False(license.Valid);
            Assert.Equal(LicenseServer.Server.RefusalCode, license.ErrorCode);
            Assert.Equal(Messages.LicenseActivationNotSuccessful, license.ErrorMessage);
            Assert.Empty(Directory.GetFiles(dir));
        }

        [Fact]
        public void WithoutLicenceFileNothingIsCountedOrRead()
        {
            var provider = new LicensingProvider("Demo") { OverridePath = dir };
            Assert.Empty(provider.GetKnwonFeatures());
            Assert.Equal(0, provider.GetCurrentCount());
            Assert.Equal("", provider.GetValue("Wert"));
            var handler = new PreCheckLicenseHandler("Demo");
            handler.SetLicenseDirectory(dir);
            Assert.False(handler.RegisterLicenseCount(1));
            Assert.False(handler.SubmitLicenseUpdate("Wert", "1"));
        }

        [Fact]
        public void ServiceRepliesAreRead()
        {
            var client = new LicenseServiceClient("machine", "Demo", null);
            var check = client.PreCheckLicenseKey("11111111-2222-3333-4444-555555555555");
            Assert.False(check.Success);
            Assert.Equal(LicenseServer.Server.RefusalCode, check.ErrorCode);
            Assert.False(client.AddLicenseCount("key", 1));
            Assert.False(client.SetLicenseValue("key", "Wert", "1"));
            Assert.Empty(client.ListLicenses());
        }

        [Fact]
        public void LicenseParserRules()
        {
            var values = "[a]=1; [b] = 2;;=x; [a]=3".ParseKeyValues();
            Assert.Equal(new Dictionary<string, string> { ["a"] = "1", ["b"] = "2" }, values);
            Assert.Null(" ".ParseKeyValues());
            Assert.Null("=1;[]=2".ParseKeyValues());
            Assert.Equal(LicenseType.Valid, "v".ParseLicenseType());
            Assert.Equal(LicenseType.Develop, "d".ParseLicenseType());
            Assert.Equal(LicenseType.Invalid, "V".ParseLicenseType());
            Assert.Equal(LicenseState.Ok, "ok".ParseLicenseState());
            Assert.Equal(LicenseState.Blocked, "OK".ParseLicenseState());
        }

        private static string Checksum(params string[] texts)
        {
            var accumulator = new ValueAccumulator();
            foreach (var text in texts) accumulator.AddText(text);
            return accumulator.ComputeChecksum();
        }

        [Fact]
        public void ChecksumOrdersByLength()
        {
            // An even count is joined shortest first, an odd count longest first.
            Assert.Equal(CryptoHelper.ComputeMd5Hash(CryptoHelper.EncryptText(CryptoHelper.ComputeMd5Hash("baa"))), Checksum("aa", "b"));
            Assert.Equal(CryptoHelper.ComputeMd5Hash(CryptoHelper.EncryptText(CryptoHelper.ComputeMd5Hash("cccbba"))), Checksum("a", "bb", "ccc"));
            Assert.Equal(Checksum("x", "yy", null), Checksum("yy", "", "x"));
            Assert.NotEqual(Checksum("a", "b"), Checksum("a", "c"));
        }

        [Fact]
        public void LicenceDataIsReadBackAsSaved()
        {
            // Saved for another product and machine, so no check would accept it.
            var data = new LicenseData { Value0 = 1, Value3 = "key", Value4 = "other machine", Value5 = "Test", Value8 = new DateTime(2026, 3, 1), Value12 = new DateTime(2027, 1, 1), Value14 = "A,B", Value135 = true };
            string file = Path.Combine(dir, "data");
            data.SaveTo(file);
            var read = LicenseData.FromFile(file);
            Assert.Equal(new object[] { 1, "key", "other machine", "Test", new DateTime(2026, 3, 1), (DateTime?)new DateTime(2027, 1, 1), "A,B", true },
                new object[] { read.Value0, read.Value3, read.Value4, read.Value5, read.Value8, read.Value12, read.Value14, read.Value135 });
            Assert.NotEqual((byte)'<', File.ReadAllBytes(file)[0]);
            Assert.Null(LicenseData.FromFile(Path.Combine(dir, "missing")));
        }

        [Theory]
        [InlineData(100)]
        [InlineData(104)]
        [InlineData(105)]
        [InlineData(0)]
        public void CheckResultSetsErrorMessage(int code)
        {
            var license = new License(-1, "vorher");
            license.ApplyCheckResult(new PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResult
            {
                Success = code == 0, ErrorCode = code, Features = "A, B,", Parameter = "[p]=1",
                Values = new[] { new PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResultLicenseValue { Token = "t", Value = "1" },
                                 new PreCheckLicenseCheckedResponsePreCheckLicenseCheckedResultLicenseValue { Token = "t", Value = "2" } }
            });
            string expected = code == 100 ? Messages.Unknown : code == 104 ? Messages.DemoLizenzSchlüsselIstAbgelaufen
                : code > 100 ? string.Format(Messages.X0SerialNumberIsInvalid, code) : "vorher";
            Assert.Equal(expected, license.ErrorMessage);
            Assert.Equal(code == 0, license.Valid);
            Assert.Equal(new[] { "A", "B" }, license.Features);
            Assert.Equal("1", license.Values["t"]);
            Assert.Equal("1", license.Parameter["p"]);
        }

        [Fact]
        public void MessagesFallBackToTheGivenText()
        {
            Assert.Equal("OK", Messages.LookupText("LicenseActivationForm.activateButton", "OK"));
            Assert.Equal("Titel", Messages.LookupText("", "Titel"));
        }

        private class TypingBox : GuidTextBox
        {
            public void Type(params Keys[] keys)
            {
                OnEnter(EventArgs.Empty);
                foreach (var key in keys) OnKeyDown(new KeyEventArgs(key));
                OnLeave(EventArgs.Empty);
            }
        }

        [Fact]
        public void GuidTextBoxTurnsTypedHexDigitsIntoItsGuid()
        {
            using (var box = new TypingBox())
            {
                box.Type(Keys.D1, Keys.A, Keys.F, Keys.G, Keys.D2, Keys.D3, Keys.D4, Keys.D5, Keys.D6, Keys.Left, Keys.D7, Keys.D8, Keys.NumPad9);
                Assert.Equal(new Guid("1AF23457-8900-0000-0000-000000000000"), box.GUID);
                Assert.True(box.IsValid);
            }
        }
    }
}
