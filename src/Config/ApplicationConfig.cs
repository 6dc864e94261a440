/*
 * Loads settings from applicationConfig.xml in the base directory's Config folder into the shared
 * static instance. If reading fails, it writes default settings to that file first.
 */
using System;
using WITCommunication.Utils;

namespace IXTANEX.Config
{
    public class ApplicationConfig
    {
        public static ApplicationConfigBean instance;
        public static string configDir;
        static ApplicationConfig()
        {
            // Set before ReadConfig because the file path is built from it.
            configDir = AppDomain.CurrentDomain.BaseDirectory + "Config/";
            instance = ReadConfig();
        }

        public static ApplicationConfigBean ReadConfig()
        {
            try
            {
                instance = XmlHepler.ReadXML<ApplicationConfigBean>(configDir + "applicationConfig.xml");
                if (instance == null)
                {
                    throw new Exception("配置文件无信息");
                }
            }
            catch
            {
                // A read error or a null result rewrites the file from instance, or from a fresh
                // default bean, then reads again.
                SaveConfig();
                return ReadConfig();
            }
            return instance;
        }

        public static void SaveConfig()
        {
            if (instance == null)
            {
                instance = new ApplicationConfigBean();
            }
            XmlHepler.SaveXML(configDir + "applicationConfig.xml", instance);
        }

    }
}
