using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace RenvoNix.Device.Utils
{
    /// <summary>
    /// Output is a 16-byte IV, then a 4-byte plaintext length in machine byte order, then the AES
    /// ciphertext. Unprotect needs the same entropy to rebuild the same 32-byte key.
    /// </summary>
    public static class ProtectedData
    {
        public static byte[] Protect(byte[] userData, byte[] optionalEntropy = null)
        {
            if (userData.Length > Int32.MaxValue)
            {
                throw new InvalidOperationException("Maximum protection size is int.MaxValue.");
            }
            optionalEntropy = optionalEntropy ?? Array.Empty<byte>();

            // Make a hash
            using var sha256 = SHA256.Create();
            // Make the aes algorithm init parameters
            using var aes = Aes.Create();

            // The key is the hash of the entropy (an empty entropy when none is given)
            aes.Key = sha256.ComputeHash(optionalEntropy); // as byte array

            // create an encryption object
            ICryptoTransform cryptoTransform = aes.CreateEncryptor();

            // Create a memory stream to write the encrypted bytes to
            using MemoryStream ms = new MemoryStream();

            // Encrypt the data using the stream
            using (CryptoStream cs = new CryptoStream(ms, cryptoTransform, CryptoStreamMode.Write))
            {
                // The last padded block is written only when the CryptoStream is disposed, so the
                // ciphertext is read after this block ends.
                cs.Write(userData);
            }

            // Take the initialization vector so we can decrypt it later, it is not a secret
            // Note: "IV" is a random number used to randomize the encryption, should be the same size as the block size, 128-bit for AES
            var encrypted = aes.IV.Concat(BitConverter.GetBytes(userData.Count())).Concat(ms.ToArray()).ToArray();

            // Example: 20 bytes of data give 16 + 4 + 32 = 52 bytes, because PKCS7 padding fills
            // up to the next whole 16-byte block.
            return encrypted;
        }

        /// <summary>
        /// Input shorter than 20 bytes fails in BitConverter before the size check runs.
        /// </summary>
        public static byte[] Unprotect(byte[] encrypted, byte[] optionalEntropy = null)
        {
            // Grab encryption prerequisites that can be used to decrypt data, not a secret, but must be stored as is in a same
            // space for each iteration.
            var aesInitializationVector = encrypted.Take(16).ToArray();

            // Also not a secret
            var originalFileSize = BitConverter.ToInt32(encrypted.Skip(16).Take(4).ToArray(), 0);

            // The plaintext can never be longer than the encrypted payload that follows the header
            if (originalFileSize < 0 || originalFileSize > encrypted.Length - (16 + 4))
            {
                throw new InvalidOperationException("Corrupted message data!");
            }

            // The actual encrypted payload
            var actualEncryptedPayload = encrypted.Skip(16 + 4).ToArray();

            optionalEntropy = optionalEntropy ?? Array.Empty<byte>();

            //Make a hash
            using var sha256 = SHA256.Create();
            //Make the aes algorithm init parameters
            using var aes = Aes.Create();

            //The key is the hash of the entropy
            aes.Key = sha256.ComputeHash(optionalEntropy); // as byte array


            aes.IV = aesInitializationVector;

            // create a decryption object
            ICryptoTransform cryptoTransform = aes.CreateDecryptor();

            // Create a memory stream to decrypt the bytes from
            using MemoryStream ms = new MemoryStream(actualEncryptedPayload);

            // Now we decrypt into the provided unencrypted result array
            using CryptoStream cs = new CryptoStream(ms, cryptoTransform, CryptoStreamMode.Read);
            // Sized from the stored length, which the check above keeps no larger than the
            // payload.
            var result = new byte[originalFileSize];

            // CryptoStream may return fewer bytes per Read, so read until the size or the end.
            var unencryptedBytes = cs.ReadAtLeast(result, originalFileSize, throwOnEndOfStream: false);
            // A shorter read means the ciphertext ends before the stored length.
            if (unencryptedBytes != originalFileSize)
            {
                throw new EndOfStreamException("Crypted message seems truncated.");
            }

            return result;
        }
    }
}
