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
            using (FileStream stream = File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", typeof(T).Name + ".xml")))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }
}
