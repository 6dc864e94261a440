using System.Windows;
using IXTANEX.Config;

namespace IXTANEX
{
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Reads Config/applicationConfig.xml beside the program, or writes a default one.
            ApplicationConfig.ReadConfig();
        }
    }
}
