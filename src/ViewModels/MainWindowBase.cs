using System.ComponentModel;
using System.Globalization;
using System.IO;
using WITCommunication.Utils;

namespace IXTANEX.ViewModels
{
    /// <summary>
    /// Every model derives from this: change notification, the culture for formatting, and the
    /// program's texts.
    /// </summary>
    public class MainWindowBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public CultureInfo cultureInfo = CultureInfo.CurrentCulture;

        /// <summary>
        /// An existing folder for exported files.
        /// </summary>
        public string TempDir = Path.GetTempPath();

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected string GetLanguage(string key)
        {
            return LanguageManager.GetResult(key, "mainWindow", "主窗口");
        }
    }
}
