/*
 * Wraps the array of per-process entries, starting empty rather than null; XmlArray sets the XML
 * element name for that array.
 */
using System;
using System.Xml.Serialization;

namespace Matrox.Watchdog
{
    [Serializable]
    public class SolvitraWatchdogConfigList
    {
        public const string ConfigListSettingsName = "ProcessConfigList";

        [XmlArray("Process")]
        public SolvitraWatchdogConfig[] ProcessConfigurations { get; set; } = new SolvitraWatchdogConfig[0];
    }
}
