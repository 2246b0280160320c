using System.IO;

namespace VI.Core.Config
{
    /// <summary>
    /// The cell configuration, read from Config/CellConfig.xml under the application's base folder
    /// when this class is first used.
    /// </summary>
    public static class XMLConfig
    {
        public static CellConfigs cellConfigEntity = Load(SystemSettingProvider.ConfigPath("CellConfig.xml"));

        /// <summary>
        /// The same object as cellConfigEntity.
        /// </summary>
        public static CellConfigs CellConfig
        {
            get { return cellConfigEntity; }
        }

        private static CellConfigs Load(string path)
        {
            return File.Exists(path) ? SystemSettingProvider.Read<CellConfigs>(path) : null;
        }
    }
}
