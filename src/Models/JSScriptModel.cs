/*
 * Runs user-written script text inside a WPF WebBrowser and lets that script call back into the
 * application through a ScriptInvoke object. JSScriptModelContext has to be called first. It
 * stores the browser and view model, builds ScriptInvoke, and then runs BrowserInit. BrowserInit
 * writes per-user IE feature-control registry values, hooks Navigating so script errors are
 * silenced, and sets ScriptInvoke as window.external. ExecuteScript then loads a fixed HTML page
 * with Script appended, and the script reaches Alert, ShowMessage and SSend through the `wit`
 * variable that the page defines.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Win32;
using WITCommunication.Utils;
using IXTANEX.ViewModels;

namespace IXTANEX.Models
{
    public class JSScriptModel : MainWindowBase
    {
        public WebBrowser ScriptBrowser;

        MainWindowViewModel mainWindowViewModel;

        /// <summary>
        /// This is the object handed to ObjectForScripting, so it must be assigned before
        /// BrowserInit runs or the page gets a null window.external.
        /// </summary>
        public ScriptInvoke ScriptInvoke;

        private string _Script;
        public string Script
        {
            get => _Script;
            set
            {
                // Notification is raised only when the text actually changes, so setting the same
                // script again causes no binding update.
                if (_Script != value)
                {
                    _Script = value;
                    RaisePropertyChanged("Script");
                }
            }
        }

        /// <summary>
        /// ObjectForScripting is set here, before any navigation, so window.external already exists
        /// when the first page's scripts run.
        /// </summary>
        public void BrowserInit()
        {
            //兼容模式
            SetWebBrowserFeatures(10);
            //脱壳
            SuppressScriptErrors(ScriptBrowser, true);
            //设置交互的C#对象
            ScriptBrowser.ObjectForScripting = ScriptInvoke;
            ScriptBrowser.LoadCompleted += BrowserInitOk;
        }

        private void BrowserInitOk(object sender, NavigationEventArgs e)
        {
        }


        /// <summary>
        /// 执行脚本
        /// </summary>
        public void ExecuteScript()
        {
            // The template binds `wit` to window.external in a script block after </html>. The
            // user script is appended in its own block after that, so `wit` is already defined
            // when it runs. For example, Script "wit.SSend('abc')" produces
            // <script>wit.SSend('abc')</script>, which calls ScriptInvoke.SSend("abc").
            var s = @"<!doctype html>
<html lang=""en"">
<head>
    <meta charset=""UTF-8"">
    <meta name=""viewport""
          content=""width=device-width, user-scalable=no, initial-scale=1.0, maximum-scale=1.0, minimum-scale=1.0"">
    <meta http-equiv=""X-UA-Compatible"" content=""ie=edge"">
    <title>Document</title>
</head>
<body>

</body>
</html>
<script>
    var wit = window.external;
</script>";

            // NavigateToString replaces the whole document on each call, so each run starts from a
            // fresh page with no state left by the previous script.
            ScriptBrowser.NavigateToString(s + "<script>" + Script + "</script>");
        }

        #region 兼容ie浏览器
        /// <summary>  
        /// 脱壳操作，  
        /// </summary>  
        /// <param name="webBrowser">控件本身</param>  
        /// <param name="hide">显示或是隐藏脚本错误</param>  
        private static void SuppressScriptErrors(WebBrowser webBrowser, bool hide)
        {
            // This handler runs on every navigation, including the NavigateToString from
            // ExecuteScript. It reads the private _axIWebBrowser2 field by reflection and does
            // nothing for that navigation if the field or its value is null.
            webBrowser.Navigating += (s, e) =>
            {
                var fiComWebBrowser = typeof(WebBrowser).GetField("_axIWebBrowser2",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                if (fiComWebBrowser == null) return;
                var objComWebBrowser = fiComWebBrowser.GetValue(webBrowser);
                if (objComWebBrowser == null) return;
                // A late-bound property set on the underlying COM browser; with hide true, the
                // Silent property keeps script error dialogs from appearing.
                objComWebBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.SetProperty, null,
                    objComWebBrowser, new object[] { hide });
            };
        }

        /// <summary>  
        /// webbrowser控件默认是IE7内核。改变注册表使改变内核。  
        /// </summary>  
        /// <param name="ieVersion">例如：7，8，9，10</param>  
        // 对桌面应用程序范围内的功能控制进行的更改将影响加载到给定应用程序域中的每个 MicrosoftInternet Explorer 进程。
        //HKEY_LOCAL_MACHINE\SOFTWARE\[Wow6432Node\]Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION 
        // 将应用程序的文件名指定为 AppName.exe。 即使在 64 位计算机上，也应仅将此 32 位键用于控制 32 位应用程序；
        //对于 64 位计算机项，请勿使用 Wow6432Node 子项。
        //HKEY_CURRENT_USER\Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION 
        private static void SetWebBrowserFeatures(int ieVersion)
        {
            // Outside runtime usage, such as in the designer, the method returns early and writes
            // nothing to the registry.
            if (LicenseManager.UsageMode != LicenseUsageMode.Runtime)
                return;

            // Feature-control values are keyed by the executable's file name only, without its
            // directory, so two copies of the program with the same exe name share the setting.
            var appName = System.IO.Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
            var featureControlRegKey = @"HKEY_CURRENT_USER\Software\Microsoft\Internet Explorer\Main\FeatureControl\";

            // Writing under HKEY_CURRENT_USER needs no elevation, and Registry.SetValue creates
            // the key if it is missing. The value is rewritten on every BrowserInit call.
            Registry.SetValue(featureControlRegKey + "FEATURE_BROWSER_EMULATION",
                appName, GetBrowserEmulationMode(ieVersion),
                RegistryValueKind.DWord);

            Registry.SetValue(featureControlRegKey + "FEATURE_ENABLE_CLIPCHILDREN_OPTIMIZATION",
                appName, 1,
                RegistryValueKind.DWord);
        }


        /// <summary>  
        /// 获取IE浏览器版本  
        /// </summary>  
        /// <param name="browserVersion">浏览器版本</param>  
        /// <returns></returns>  
        private static uint GetBrowserEmulationMode(int browserVersion)
        {
            // Any version not matched below keeps this default. For example, BrowserInit passes 10
            // and gets 10000, while passing 6 would return 11000.
            var mode = 11000u; // 在 Internet Explorer 11 中呈现为 IE11 标准模式，忽略 <meta> 标记
            switch (browserVersion)
            {
                case 7:
                    mode = 7000; // 在 Internet Explorer 7 Web 标准模式下呈现，忽略 DOCTYPE 模式
                    break;
                case 8:
                    mode = 8000; // 在 Internet Explorer 8 Web 标准模式下呈现，忽略 DOCTYPE 模式
                    break;
                case 9:
                    mode = 9000; // 在 Internet Explorer 9 Web 标准模式下呈现，忽略 DOCTYPE 模式
                    break;
                case 10:
                    mode = 10000; // 在 Internet Explorer 10 中呈现为 IE10 标准模式，忽略 DOCTYPE 模式
                    break;
                case 11:
                    mode = 11000; // 在 Internet Explorer 11 中呈现为 IE11 标准模式，忽略 <meta> 标记
                    break;
            }

            return mode;
        }

        #endregion



        /// <summary>
        /// Must run before ExecuteScript. ScriptInvoke is created before BrowserInit because
        /// BrowserInit hands it to the browser.
        /// </summary>
        public void JSScriptModelContext(WebBrowser webBrowser,MainWindowViewModel mainWindowViewModel)
        {
            ScriptBrowser = webBrowser;
            this.mainWindowViewModel = mainWindowViewModel;
            // ScriptInvoke is given the same browser and view model so that script callbacks act
            // on this window.
            ScriptInvoke = new ScriptInvoke(ScriptBrowser, mainWindowViewModel);

            BrowserInit();
        }
    }
    /// <summary>
    /// The WPF WebBrowser only accepts a public COM-visible type for ObjectForScripting. Each
    /// public method here can be called from script, for example wit.ShowMessage('x').
    /// </summary>
    [ComVisible(true)]
    public class ScriptInvoke
    {
        public WebBrowser ScriptBrowser;
        public MainWindowViewModel mainWindowViewModel;

        public ScriptInvoke(WebBrowser ScriptBrowser, MainWindowViewModel mainWindowViewModel)
        {
            this.mainWindowViewModel = mainWindowViewModel;
            this.ScriptBrowser = ScriptBrowser;
        }
        public void Alert(string str)
        {
            // Calls the global JavaScript alert in whatever document is currently loaded, so a
            // script call goes to C# and then back into the page.
            ScriptBrowser.InvokeScript("alert", str);
        }

        public void ShowMessage(string message)
        {
            MessageBox.Show(message);
        }

        public void SSend(string data)
        {
            // Sends the text with all four flags false. In the order MutiSendModel passes them,
            // these are hex, CRC16, sum and CRLF.
            mainWindowViewModel.Send(data, false, false, false, false);
        }
    }
}
