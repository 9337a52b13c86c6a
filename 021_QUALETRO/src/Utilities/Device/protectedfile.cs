/*
 * Persists an object to a file as DataContract JSON passed through ProtectedData, and reads it
 * back through the process-wide MemoryCache. Save serializes, protects the bytes with a fixed
 * entropy array, clears the plain buffers and writes the file, returning false after logging when
 * the write fails. Restore answers from the cache, keyed by the file name without its extension,
 * and otherwise calls RestoreFromDisk. It caches the result with a change monitor on the file, so
 * a change to the file evicts the entry.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;

using ValvoRo.Utils;
using RenvoNix.Device.Utils;
using log4net;

namespace Utilities.Device
{
    public class ProtectedFile
    {
        private static readonly Log4NetExt Log = new Log4NetExt(
            LogManager.GetLogger(typeof(ProtectedFile))
        );

        /// <summary>
        /// A property rather than a field, so every read builds a fresh array, and clearing one
        /// copy after use leaves the next read intact.
        /// </summary>
        private static byte[] SaltCopy => new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Only the file write is inside the try, so exceptions from serializing or from Protect
        /// reach the caller instead of turning into false. Save never touches the cache, and a
        /// stale entry for this path goes away only through the file monitor that Restore set up.
        /// </summary>
        public static bool Save<T>(string filePath, T dataToProtect)
        {
            byte[] buffer = null;

            // first serialize data to memory stream
            using (MemoryStream memStream = new MemoryStream())
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                serializer.WriteObject(memStream, dataToProtect);
                buffer = memStream.ToArray();
            }

            // encrypt serialized data
            byte[] saltCopy = SaltCopy;
            byte[] encryptedBuffer = ProtectedData.Protect(buffer, saltCopy);

            // wipe out serialized data (unencrypted)
            Array.Clear(buffer, 0, buffer.Length);

            // wipe out salt copy (unencrypted)
            Array.Clear(saltCopy, 0, saltCopy.Length);

            FileStream fileStream = null;
            try
            {
                // FileMode.Create replaces any existing contents of the file.
                fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                fileStream.Write(encryptedBuffer, 0, encryptedBuffer.Length);
                return true;
            }
            catch (Exception e) when (
                e is System.Security.Cryptography.CryptographicException
                || e is ArgumentException
                || e is NotSupportedException
                || e is FileNotFoundException
                || e is IOException
                || e is System.Security.SecurityException
                || e is UnauthorizedAccessException
                || e is ObjectDisposedException
            )
            {
                Log.Warn($"{nameof(Save)} failed", e);
            }
            finally
            {
                fileStream?.Dispose();
            }

            return false;
        }

        public static bool Restore<T>(string filePath, out T protectedData)
        {
            // The key is the bare file name, so paths such as a/x.dat and b/x.bin share the cache
            // entry "x".
            string cacheKey = System.IO.Path.GetFileNameWithoutExtension(filePath);

            // MemoryCache.Default is shared across the whole process, so every caller restoring
            // the same key sees the same cached object.
            System.Runtime.Caching.ObjectCache cache = System.Runtime.Caching.MemoryCache.Default;

            object cachedValue = cache[cacheKey];

            try
            {
                // If a cached object has another type, the cast fails, and Restore returns false
                // without reading the disk.
                protectedData = cachedValue == null ? default : (T)cachedValue;
            }
            catch (InvalidCastException)
            {
                protectedData = default;
                return false;
            }

            // A missing cache entry is loaded from disk; any cached entry is taken as found.
            if (cachedValue == null)
            {
                // The monitor is built before the disk read, so the entry added on success is tied
                // to later changes of this exact file path.
                System.Runtime.Caching.CacheItemPolicy policy = new System.Runtime.Caching.CacheItemPolicy();
                List<string> filePaths = new List<string>() { filePath };
                policy.ChangeMonitors.Add(new System.Runtime.Caching.HostFileChangeMonitor(filePaths));

                // Nothing is cached on failure, so each later call tries the disk again.
                if (RestoreFromDisk(filePath, out protectedData))
                {
                    cache.Set(cacheKey, protectedData, policy);
                    Log.Debug("ProtectedData was loaded from file");
                }
                else
                {
                    protectedData = default;
                    return false;
                }
            }
            else
            {
                Log.Debug("ProtectedData was loaded from cache");
            }

            return true;
        }

        /// <summary>
        /// Reads the whole file with one Read call and returns false without decrypting if fewer
        /// bytes than the file length come back. A missing file returns false without logging.
        /// Exceptions of types outside the filter reach the caller.
        /// </summary>
        private static bool RestoreFromDisk<T>(string filePath, out T protectedData)
        {
            FileInfo fileInfo = new FileInfo(filePath);
            string fileContent = string.Empty;

            if (fileInfo.Exists)
            {
                FileStream fileStream = null;
                byte[] saltCopy = null;

                try
                { 
                    fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);

                    byte[] encryptedBuffer = new byte[fileInfo.Length];
                    if (fileStream.Read(encryptedBuffer, 0, encryptedBuffer.Length) == encryptedBuffer.Length)
                    {
                        // copy salt (value array) to array that will be zeroed out b/c of pinvoke issues revolving around value arrays
                        saltCopy = SaltCopy;

                        // decrypt serialized data
                        byte[] buffer = ProtectedData.Unprotect(encryptedBuffer, saltCopy);

                        using (MemoryStream memStream = new MemoryStream(buffer))
                        {
                            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                            protectedData = (T)serializer.ReadObject(memStream);
                        }

                        // wipe out serialized data (unencrypted)
                        Array.Clear(buffer, 0, buffer.Length);

                        return true;
                    }
                }
                catch (Exception e) when (
                    e is System.Security.Cryptography.CryptographicException
                    || e is ArgumentException
                    || e is NotSupportedException
                    || e is FileNotFoundException
                    || e is IOException
                    || e is System.Security.SecurityException
                    || e is UnauthorizedAccessException
                    || e is ObjectDisposedException
                )
                {
                    Log.Warn($"{nameof(Restore)} failed", e);
                }
                finally
                {
                    // wipe out salt copy (unencrypted)
                    if (saltCopy != null)
                    {
                        Array.Clear(saltCopy, 0, saltCopy.Length);
                    }

                    fileStream?.Dispose();
                }
            }

            protectedData = default;
            return false;
        }
    }
}
