/*
 * Keeps a localized clock string updated on a background thread. The same thread copies received
 * data into the receive box text about three times a second. TimerDataContext must be called
 * before the loop runs, since it stores the RecvModel the loop reads and then starts the thread.
 * Dispose aborts the thread. Text lookups use the main window section of the language resources.
 */
using System;
using System.Threading;
using WITCommunication.Utils;
using IXTANEX.ViewModels;
using IXTANEX.Views;

namespace IXTANEX.Models
{
    public class TimerModel : MainWindowBase, IDisposable
    {
        private Thread SystemTimer = null;

        #region 系统时间
        private string _SystemTime;

        public string SystemTime
        {
            get { return _SystemTime; }
            set
            {
                if (_SystemTime != value)
                {
                    _SystemTime = value;
                    RaisePropertyChanged("SystemTime");
                }
            }
        }

        #endregion 系统时间

        public void InitSystemClockTimer()
        {

            SystemTimer = new Thread(SystemTimer_Elapsed);
            // A background thread does not keep the process alive when the window closes.
            SystemTimer.IsBackground = true;
            SystemTimer.Start();
        }



        private void SystemTimer_Elapsed()
        {
            while (true)
            {
                // This gives roughly three ticks a second, so the shown second lags real time by
                // under about 300 ms. The loop ends when Dispose aborts the thread.
                Thread.Sleep(300);
                string text;
                DateTime now = DateTime.Now;
                // Each field is zero-padded, so 9:05 becomes 09:05, and the pattern itself is
                // localized.
                text = string.Format(cultureInfo, GetLanguage("{0}年{1}月{2}日 {3}:{4}:{5}"), now.Year.ToString("0000", cultureInfo), now.Month.ToString("00", cultureInfo), now.Day.ToString("00", cultureInfo), now.Hour.ToString("00", cultureInfo), now.Minute.ToString("00", cultureInfo), now.Second.ToString("00", cultureInfo));
                // Refreshes the bound receive box from the accumulated data at the clock's pace.
                recvModel.RecvBoxText = recvModel.RecvData;
                SystemTime = text;
            }
        }
        private RecvModel recvModel;
        private MainWindow mainWindow;
        public void TimerDataContext(RecvModel recvModel, MainWindow mainWindow)
        {
            SystemTime = string.Format(cultureInfo, GetLanguage("2019年08月31日 12:13:15"));
            // Stored before InitSystemClockTimer so the loop never sees a null recvModel.
            this.recvModel = recvModel;
            this.mainWindow = mainWindow;
            InitSystemClockTimer();
        }


        #region IDisposable Support
        private bool disposedValue = false;
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {

                }
                // Aborts whether or not disposing is true. disposedValue makes later calls do
                // nothing.
                SystemTimer?.Abort();
                SystemTimer = null;

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private string GetLanguage(string key)
        {
            return LanguageManager.GetResult(key, "mainWindow" , "主窗口");
        }
        #endregion
    }
}
