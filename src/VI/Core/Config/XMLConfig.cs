using System;
using System.IO;
using System.Xml.Serialization;

namespace VI.Core.Config
{
    /// <summary>
    /// The cell configuration, read from Config/CellConfig.xml under the application's base folder
    /// when this class is first used.
    /// </summary>
    public static class XMLConfig
    {
        public static CellConfigs cellConfigEntity = Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "CellConfig.xml"));

        /// <summary>
        /// The same object as cellConfigEntity.
        /// </summary>
        public static CellConfigs CellConfig
        {
            get { return cellConfigEntity; }
        }

        private static CellConfigs Load(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            using (FileStream stream = File.OpenRead(path))
            {
                return (CellConfigs)new XmlSerializer(typeof(CellConfigs)).Deserialize(stream);
            }
        }
    }
}
