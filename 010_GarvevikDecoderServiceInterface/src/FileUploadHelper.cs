using System;
using System.Text;
using Utilities.Device;

namespace Garvevik.Decoder.ServiceInterface
{
    public class FileUploadHelper
    {
        bool inProgress = false;

        string currentSessionKey = string.Empty;

        private object progressSyncLock = new object();

        public FileUploadHelper(string destinationFolder)
        {
            this.DestinationFolder = destinationFolder;
        }

        public string DestinationFolder { get; private set; }

        public bool InProgress 
        { 
            get 
            {
                lock (progressSyncLock)
                {
                    return inProgress;
                }
            }
        }
       
        /// <summary>
        /// Returns an empty string when an upload is already in progress, otherwise a new session
        /// key. The flag is set under the lock, so two callers cannot both start a session.
        /// </summary>
        public string Begin()
        {
            // serialize access to state variables (file upload status and session key)
            lock (progressSyncLock)
            {
                if (inProgress)
                {
                    return string.Empty;
                }

                inProgress = true;
            }

            // The key is assigned after the lock is released.
            currentSessionKey = CreateSessionKey();
            return currentSessionKey;
        }

        private static string CreateSessionKey()
        {
            var bytes = new byte[4];
            using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }
            // Four random bytes are read as an Int32, so the key is a decimal string that may be
            // negative, for example "-123456".
            return BitConverter.ToInt32(bytes, 0).ToString();
        }

        /// <summary>
        /// Returns true when no upload is open, so repeated End calls succeed. When an upload is
        /// open it returns false on a key mismatch and leaves the session open.
        /// </summary>
        public bool End(string sessionKey)
        {
            // serialize access to state variables (file upload status and session key)
            lock (progressSyncLock)
            {
                if (inProgress == false)
                {
                    // not already process for saving files so just bail out
                    return true;
                }
            }

            // validate our session key is correct
            // if not, maybe new User? just abandon the process entirely
            if (sessionKey != currentSessionKey)
            {
                return false;
            }

            // change session key
            currentSessionKey = CreateSessionKey();
            // we done with the process
            lock (progressSyncLock)
            {
                inProgress = false;
            }
            return true;
        }

    }
}
