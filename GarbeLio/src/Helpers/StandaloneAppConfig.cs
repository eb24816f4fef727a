/*
 * Stores two boolean settings as XML in Config\StandaloneAppConfig.xml under the working
 * directory. ReadConfig first writes a file with both settings true when none exists, then
 * deserializes the file, so it always reads from disk.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace GarbeLio.Helpers
{

    public class ConfigInfo
    {
        public bool AppAsDefault { get; set; }
        public bool RunAtStartup { get; set; }
    }
    public static class StandaloneAppConfig
    {
        /// <summary>
        /// The path is fixed once, when the type is initialized, so a later change of the current
        /// directory does not move the file.
        /// </summary>
        private static string _filePath = Environment.CurrentDirectory + @"\Config\StandaloneAppConfig.xml";
        private static XmlSerializer _serializer = new XmlSerializer(typeof(ConfigInfo));

        public static void UpdateConfig(ConfigInfo info)
        {
            // StreamWriter replaces the whole file, so each update writes every setting.
            using (TextWriter writer = new StreamWriter(_filePath))
            {
                _serializer.Serialize(writer, info);
            }
        }

        public static ConfigInfo ReadConfig()
        {
            if (!File.Exists(_filePath))
            {
                UpdateConfig(new ConfigInfo {
                    RunAtStartup = true,
                    AppAsDefault = true
                });
            }

            using (TextReader reader = new StreamReader(_filePath))
            {
                return (ConfigInfo)_serializer.Deserialize(reader);
            }
        }


    }
}
