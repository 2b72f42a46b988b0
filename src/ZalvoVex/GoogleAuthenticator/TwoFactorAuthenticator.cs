// What makes the SetupCode of an authenticator app and checks the PIN it shows (time-based
// one-time passwords, through the Otp.NET package).
using System;
using OtpNet;

namespace ZalvoVex.GoogleAuthenticator
{
    public class TwoFactorAuthenticator
    {
        private readonly HashType hashType;

        public TwoFactorAuthenticator(HashType hashType = HashType.SHA1)
        {
            this.hashType = hashType;
        }

        /// <summary>
        /// The code to enter in the app: the secret key in Base32 and its otpauth URL.
        /// </summary>
        public SetupCode GenerateSetupCode(string issuer, string account, byte[] secretKey)
        {
            string key = Base32Encoding.ToString(secretKey).TrimEnd('=');
            string label = Uri.EscapeDataString(issuer) + ":" + Uri.EscapeDataString(account);
            return new SetupCode
            {
                Account = account,
                ManualEntryKey = key,
                ProvisionUrl = $"otpauth://totp/{label}?secret={key}&issuer={Uri.EscapeDataString(issuer)}&algorithm={hashType}"
            };
        }

        /// <summary>
        /// Is pin the app's code for secretKey now, or in the 30-second steps just before or after?
        /// </summary>
        public bool ValidateTwoFactorPIN(byte[] secretKey, string pin)
        {
            Totp totp = new Totp(secretKey, mode: hashType == HashType.SHA256 ? OtpHashMode.Sha256 : hashType == HashType.SHA512 ? OtpHashMode.Sha512 : OtpHashMode.Sha1);
            return totp.VerifyTotp(pin ?? "", out _, new VerificationWindow(1, 1));
        }
    }
}
