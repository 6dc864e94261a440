/*
 * Round-trips the application config through a new temporary directory: a first read creates the
 * file with language "0", and a saved change survives a reload.
 */
using System.IO;
using IXTANEX.Config;
using Xunit;

namespace IXTANEX.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void MissingFileIsWrittenWithLanguageZeroAndASavedLanguageIsReadBack()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";
            ApplicationConfig.configDir = dir;
            ApplicationConfig.instance = null;

            Assert.Equal("0", ApplicationConfig.ReadConfig().language);
            Assert.True(File.Exists(dir + "applicationConfig.xml"));

            ApplicationConfig.instance.language = "1";
            ApplicationConfig.SaveConfig();
            // Dropping the instance makes the following read depend on what SaveConfig wrote.
            ApplicationConfig.instance = null;
            Assert.Equal("1", ApplicationConfig.ReadConfig().language);
            Directory.Delete(dir, true);
        }
    }
}
