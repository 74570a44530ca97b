/*
 * Signs and verifies license payloads with RSA and SHA-256 over the UTF-8 bytes of the JSON text,
 * with keys supplied as XML strings. Verification succeeds only for the exact payload text that
 * was signed.
 */
using System.Security.Cryptography;
using System.Text;

namespace DayCareRecordingPelviTor.Services
{
    public static class LicenseSignatureService
    {
        public static byte[] Sign(string payloadJson, string privateKeyXml)
        {
            using var rsa = new RSACryptoServiceProvider();
            // With persistence off, the key imported from XML is not kept in the Windows key
            // container once the provider is disposed.
            rsa.PersistKeyInCsp = false;
            rsa.FromXmlString(privateKeyXml);
            return rsa.SignData(Encoding.UTF8.GetBytes(payloadJson), CryptoConfig.MapNameToOID("SHA256"));
        }

        public static bool Verify(string payloadJson, byte[] signature, string publicKeyXml)
        {
            using var rsa = new RSACryptoServiceProvider();
            rsa.PersistKeyInCsp = false;
            rsa.FromXmlString(publicKeyXml);
            return rsa.VerifyData(Encoding.UTF8.GetBytes(payloadJson), CryptoConfig.MapNameToOID("SHA256"), signature);
        }
    }
}
