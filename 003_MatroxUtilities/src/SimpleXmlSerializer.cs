/*
 * Reads and writes objects as XML with XmlSerializer, using one static lock that serializes every
 * load and save in the process, whatever the file. Load returns null rather than throwing when the
 * file is missing or its content doesn't deserialize. Save writes to a temporary file first and
 * replaces the target only after serialization succeeds.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace Matrox.Utilities
{
    public static class SimpleXmlSerializer
    {
        #region Private data members
        private static object syncLock = new object();
        #endregion

        #region Public methods
        public static object Load(string file, Type expectedType)
        {
            if (expectedType == null)
            {
                throw new ArgumentNullException("expectedType");
            }

            if (string.IsNullOrEmpty(file))
            {
                throw new ArgumentException("string is null or empty", "file");
            }

            FileInfo fileInfo = new FileInfo(file);
            if (fileInfo.Exists)
            {
                object loadedObject = null;
                lock (syncLock)
                {
                    try
                    {
                        using (XmlTextReader reader = new XmlTextReader(file))
                        {
                            // With no resolver, the reader doesn't fetch external DTDs or entities
                            // referenced by the file.
                            reader.XmlResolver = null;
                            XmlSerializer serializer = new XmlSerializer(expectedType);
                            loadedObject = serializer.Deserialize(reader);
                        }
                    }
                    catch (XmlException)
                    {
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
                // loadedObject stays null when deserialization threw XmlException or
                // InvalidOperationException, which XmlSerializer uses to wrap errors in the
                // document; other exceptions propagate.
                return loadedObject;
            }
            else
            {
                return null;
            }
        }

        public static void Save(object valueToSave, string file)
        {
            if (valueToSave == null)
            {
                throw new ArgumentNullException("valueToSave");
            }

            if (string.IsNullOrEmpty(file))
            {
                throw new ArgumentException("string is null or empty", "file");
            }

            lock (syncLock)
            {
                FileInfo fileInfo = new FileInfo(file);
                // For "Settings.xml" the data goes to "Settings.xml.tmp" first, so a failed write
                // leaves the existing file intact.
                string tempFile = file + ".tmp";
                bool saved = false;


                XmlWriterSettings xmlSettings = new XmlWriterSettings();
                xmlSettings.Encoding = System.Text.Encoding.UTF8;
                xmlSettings.Indent = true;
                xmlSettings.NewLineOnAttributes = true;
                xmlSettings.NewLineHandling = NewLineHandling.Replace;
                xmlSettings.NewLineChars = Environment.NewLine;
                XmlWriter writer = null;
                try
                {
                    writer = XmlWriter.Create(tempFile, xmlSettings);
                    // An InvalidOperationException here, such as for a type XmlSerializer can't
                    // handle, leaves saved false; other exceptions propagate after the writer is
                    // closed.
                    XmlSerializer serializer = new XmlSerializer(valueToSave.GetType());
                    serializer.Serialize(writer, valueToSave);
                    saved = true;
                }
                catch (InvalidOperationException)
                {
                }
                finally
                {
                    if (writer != null)
                    {
                        writer.Close();
                    }
                }

                // The old file is deleted before the move because File.Move fails when the target
                // exists. If the process stops between the delete and the move, only the .tmp file
                // holds the data.
                if (saved)
                {
                    if (fileInfo.Exists)
                    {
                        fileInfo.Delete();
                    }
                    File.Move(tempFile, file);
                }
                else if (File.Exists(tempFile))
                {
                    File.Delete(tempFile);
                }
            }
        }
        #endregion
    }
}
