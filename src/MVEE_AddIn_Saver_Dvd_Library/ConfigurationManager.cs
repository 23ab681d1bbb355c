/*
 * Reads and writes the add-in settings as XML in one fixed file under the machine-wide application
 * data folder. The static constructor works out that path once. Deserialize returns null when the
 * file is absent, and callers take this to mean no settings exist yet. Serialize replaces the
 * whole file.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace SaverDvdLibrary
{
    public static class ConfigurationManager
    {
        private static string configurationPath;

        static ConfigurationManager()
        {
            configurationPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
            configurationPath = Path.Combine(configurationPath, "MetaVideoEditorEvolved\\AddIn\\SaverDvdLibrary.config");
        }

        public static void Serialize(ConfigurationAddIn configurationAddIn)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ConfigurationAddIn));
            // StreamWriter overwrites an existing file but does not create missing folders, so the
            // parent directory must already exist.
            using (StreamWriter sw = new StreamWriter(configurationPath))
            {
                serializer.Serialize(sw, configurationAddIn);
            }
        }

        public static ConfigurationAddIn Deserialize()
        {
            ConfigurationAddIn configurationReturn = null;
            XmlSerializer serializer = new XmlSerializer(typeof(ConfigurationAddIn));
            if (File.Exists(configurationPath))
            {
                using (StreamReader sr = new StreamReader(configurationPath))
                {
                    configurationReturn = serializer.Deserialize(sr) as ConfigurationAddIn;
                }
            }
            return configurationReturn;
        }
    }
}
