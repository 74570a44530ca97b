/*
 * Drives key validation and activation with keys that must fail, and the key parser with a key
 * split across lines. No test here uses a genuinely signed key, so these cases cover only the
 * refusal paths and the key's text format.
 */
using System.Text;
using DayCareRecordingPelviTor.Data;
using DayCareRecordingPelviTor.Services;
using Xunit;

namespace DayCareRecordingPelviTor.Tests
{
    public class LicenseTests
    {
        /// <summary>
        /// The cases are blank input, a key of two dot-separated parts, a wrong leading part, and a
        /// third part one character long. Only blank input gets its own message; every malformed
        /// key gets the format message.
        /// </summary>
        [Theory]
        [InlineData("   ", "Enter a license key.")]
        [InlineData("DCR1.only-two-parts", "License format is invalid.")]
        [InlineData("XYZ9.e30.AAAA", "License format is invalid.")]
        [InlineData("DCR1.e30.A", "License format is invalid.")]
        public void Validate_refuses_empty_and_malformed_keys(string key, string message)
        {
            var result = new LicenseVerificationService().Validate(key, LicensingService.ProductName, "1.0.0.0", "CODE");

            Assert.False(result.IsValid);
            Assert.Equal(message, result.Message);
        }

        [Fact]
        public void Validate_refuses_a_well_formed_key_whose_signature_does_not_match()
        {
            var payload = "{\"ProductName\":\"" + LicensingService.ProductName + "\",\"ProductVersion\":\"1.0.0.0\",\"ComputerCode\":\"CODE\"}";
            // The payload names the same product, version and computer code that are passed to
            // Validate, so only the signature check is left to fail.
            var key = LicenseKeyService.Create(payload, new byte[256]);

            var result = new LicenseVerificationService().Validate(key, LicensingService.ProductName, "1.0.0.0", "CODE");

            Assert.False(result.IsValid);
            Assert.Equal("License signature is invalid.", result.Message);
        }

        [Fact]
        public void LicenseKeyService_parses_a_key_pasted_across_line_breaks()
        {
            var key = LicenseKeyService.Create("{\"a\":1}", Encoding.UTF8.GetBytes("sig"));

            // The key is padded with leading spaces, broken by CRLF after seven characters and
            // ended with LF. TryParse must strip all of that before it splits the key, and it must
            // give back the payload text and the signature bytes unchanged.
            Assert.True(LicenseKeyService.TryParse("  " + key.Substring(0, 7) + "\r\n" + key.Substring(7) + "\n", out var payload, out var signature));
            Assert.Equal("{\"a\":1}", payload);
            Assert.Equal("sig", Encoding.UTF8.GetString(signature));
        }

        [Fact]
        public void Activate_refuses_a_bad_key_and_stores_nothing()
        {
            var services = TestServices.Create();

            var result = services.Licensing.Activate("DCR1.not-a-key");

            Assert.False(result.IsValid);
            Assert.Equal("License format is invalid.", result.Message);
            // Reading the key back with a default of "none" shows that no installed key was
            // written after the failed activation.
            Assert.Equal("none", new RegistryStorageService().GetString(AppSettingKeys.InstalledLicenseKey, "none"));
        }
    }
}
