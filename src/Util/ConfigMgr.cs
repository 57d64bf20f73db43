/*
 * Reads and writes appSettings. Reads go through ConfigurationManager's cached section. A write
 * opens the executable's configuration, adds or updates the key, saves only the modified parts,
 * and then refreshes the cache.
 */
using System.Configuration;

namespace Zaltetec.Monitoring.View.Util
{
    /// <summary>
    /// 程序配置(App.config的appSettings)读写
    /// </summary>
    public static class ConfigMgr
    {
        /// <summary>
        /// 读配置项，不存在时返回null
        /// </summary>
        public static string GetAppSetting(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        /// <summary>
        /// 写配置项并保存到配置文件，不存在时新增
        /// </summary>
        public static void SetAppSetting(string key, string value)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (config.AppSettings.Settings[key] == null)
            {
                config.AppSettings.Settings.Add(key, value);
            }
            else
            {
                config.AppSettings.Settings[key].Value = value;
            }
            config.Save(ConfigurationSaveMode.Modified);
            // Without this refresh, GetAppSetting would keep returning the cached old value until
            // the process restarts.
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
