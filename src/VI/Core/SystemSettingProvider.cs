using System;
using System.IO;
using System.Xml.Serialization;

namespace VI.Core
{
    /// <summary>
    /// Reads system settings from Config/&lt;class name&gt;.xml under the application's base folder.
    /// </summary>
    public class SystemSettingProvider
    {
        public static SystemSettingProvider Provider { get; } = new SystemSettingProvider();

        public T GetSystemSetting<T>()
        {
            return Read<T>(ConfigPath(typeof(T).Name + ".xml"));
        }

        /// <summary>
        /// The path of a file under Config/ in the application's base folder.
        /// </summary>
        internal static string ConfigPath(string fileName)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", fileName);
        }

        /// <summary>
        /// Reads an XML file with XmlSerializer.
        /// </summary>
        internal static T Read<T>(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }
}
