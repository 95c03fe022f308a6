// A stand-in for NetSparkleUpdater's Ed25519 signature verifier (the package is not served).
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Interfaces;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;

namespace NetSparkleUpdater.SignatureVerifiers
{
    /// <summary>
    /// Verifies base64 Ed25519 signatures against a base64 public key.
    /// </summary>
    public class Ed25519Checker : ISignatureVerifier
    {
        private readonly Ed25519PublicKeyParameters _publicKey;

        public Ed25519Checker(SecurityMode mode, string publicKey)
        {
            SecurityMode = mode;
            try
            {
                _publicKey = new Ed25519PublicKeyParameters(Convert.FromBase64String(publicKey), 0);
            }
            catch (Exception)
            {
                _publicKey = null;
            }
        }

        public SecurityMode SecurityMode { get; set; }

        public ValidationResult VerifySignature(string signature, byte[] dataToVerify)
        {
            if (SecurityMode == SecurityMode.Unsafe)
            {
                return ValidationResult.Unchecked;
            }

            if (_publicKey == null || string.IsNullOrWhiteSpace(signature))
            {
                return SecurityMode == SecurityMode.UseIfPossible ? ValidationResult.Unchecked : ValidationResult.Invalid;
            }

            byte[] signatureBytes;
            try
            {
                signatureBytes = Convert.FromBase64String(signature);
            }
            catch (FormatException)
            {
                return ValidationResult.Invalid;
            }

            var signer = new Ed25519Signer();
            signer.Init(false, _publicKey);
            signer.BlockUpdate(dataToVerify, 0, dataToVerify.Length);
            return signer.VerifySignature(signatureBytes) ? ValidationResult.Valid : ValidationResult.Invalid;
        }

        public ValidationResult VerifySignatureOfFile(string signature, string binaryPath)
        {
            return VerifySignature(signature, File.ReadAllBytes(binaryPath));
        }
    }
}
