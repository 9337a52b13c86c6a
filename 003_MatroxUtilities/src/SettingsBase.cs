/*
 * Base for settings objects persisted as XML through SimpleXmlSerializer. The file name and the
 * AutoSave flag are marked NonSerialized and XmlIgnore, so they aren't written into the file.
 * Subclasses call AutoSaveNow after a change so that a save happens only when AutoSave is on.
 */
using System;

namespace Matrox.Utilities
{
    [Serializable]
    public class SettingsBase
    {
        [NonSerialized]
        private bool autoSave = true;
        [System.Xml.Serialization.XmlIgnore]
        public bool AutoSave
        {
            get { return autoSave; }
            set { autoSave = value; }
        }

        [NonSerialized]
        private string fileName = @"/rw/config/Settings.xml";
        [System.Xml.Serialization.XmlIgnore]
        protected string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        public void Save()
        {
            Save(this, this.fileName);
        }

        protected static SettingsBase Load(string file, Type expectedType)
        {
            // A missing file, or one that fails to deserialize, gives null from
            // SimpleXmlSerializer.Load, and the cast passes the null through.
            SettingsBase ret = (SettingsBase)SimpleXmlSerializer.Load(file, expectedType);
            return ret;
        }

        protected static void Save(SettingsBase obj, string file)
        {
            SimpleXmlSerializer.Save(obj, file);
        }

        protected void AutoSaveNow()
        {
            if (autoSave) this.Save();
        }
    }
}
