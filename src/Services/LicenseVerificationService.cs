/*
 * Checks a license key in a fixed order: present, well-formed, signed by the embedded public key,
 * payload readable, then exact product name, version and computer code. Each failed step returns
 * at once with its own message. On success the returned object is the deserialized payload itself,
 * so its fields are those the key carried.
 */
using System.Web.Script.Serialization;
using DayCareRecordingPelviTor.Models;

namespace DayCareRecordingPelviTor.Services
{
    public sealed class LicenseVerificationService
    {
        /// <summary>
        /// Public RSA key in XML form used to verify every license signature; keys signed with any
        /// other private key fail at the signature step.
        /// </summary>
        private const string PublicKeyXml = "<RSAKeyValue><Modulus>36zDFI9c7xw6zM0WiMuRVcnL4WVoEiImkL8ayYzPeI+ZdQiS1x+4bcgTQ+V3nOP6SdvL8VL2+QyotfJ6a3sj7l9iK6r9bqNtxXyt0iyPz+McKr5d8R4hWyjNO6Kp4riq/CEUlJ5IjtRo6t/PYjTzaL5Lt7mcln3sodv3xCE4Pdr5g4WpqHf4WlBYXyY03s6WQ8ZkdAOIviI0J0ULxk4AeJbN6eJ8hXo2T4q5d0eER3F94MTvt6OTV1gW07/fS1PeQ2w1rpiEV/4tZ6Dr+v3oMFcxJgcaElLOKjGZK0MXg0bWw/qS+IX7h6gJ45d2ol7hS9S+HXLh0A4mrzCYSw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        public LicenseValidationResult Validate(string key, string expectedProductName, string expectedVersion, string expectedComputerCode)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                return Failure("Enter a license key.");
            }

            if (!LicenseKeyService.TryParse(key, out var payloadJson, out var signature))
            {
                return Failure("License format is invalid.");
            }

            // The signature is checked before the JSON is deserialized, so altered payload text is
            // never parsed. A true result from TryParse means both outputs are set here.
            if (!LicenseSignatureService.Verify(payloadJson, signature!, PublicKeyXml))
            {
                return Failure("License signature is invalid.");
            }

            var serializer = new JavaScriptSerializer();
            LicenseValidationResult result;
            try
            {
                result = serializer.Deserialize<LicenseValidationResult>(payloadJson);
            }
            catch
            {
                return Failure("License payload could not be read.");
            }

            // All three comparisons are ordinal and case-sensitive, so the version in the key must
            // match the assembly version string character for character.
            if (!string.Equals(result.ProductName, expectedProductName, System.StringComparison.Ordinal))
            {
                return Failure("License is not for this product.");
            }

            if (!string.Equals(result.ProductVersion, expectedVersion, System.StringComparison.Ordinal))
            {
                return Failure("License is for another product version.");
            }

            if (!string.Equals(result.ComputerCode, expectedComputerCode, System.StringComparison.Ordinal))
            {
                return Failure("License does not match this computer code.");
            }

            // IsValid and Message are set after deserialization, so any values the payload held
            // for them are overwritten.
            result.IsValid = true;
            result.Message = "Product activated successfully.";
            return result;
        }

        private static LicenseValidationResult Failure(string message)
        {
            return new LicenseValidationResult { IsValid = false, Message = message };
        }
    }
}
