/*
 * Keeps a bindable list of send entries and pushes their data through mainWindowViewModel.Send. An
 * entry can be sent by index, all chosen entries can be sent once in order, or they can be sent
 * repeatedly on a background thread. MutiSendModelContext must run before any send, because it
 * stores the view model and seeds one "hello world" entry. StartAndStopLoopSend toggles the loop:
 * a null sendThread means stopped, and the button label in loopSendText switches between the two
 * localized texts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using WITCommunication.Utils;
using IXTANEX.ViewModels;

namespace IXTANEX.Models
{
    public class MutiSendModel: MainWindowBase
    {
        /// <summary>
        /// Assigning this public field directly raises no PropertyChanged; only the mutiSendBeans
        /// setter notifies.
        /// </summary>
        public ObservableCollection<MutiSendBean> _mutiSendBeans = new ObservableCollection<MutiSendBean>();

        public ObservableCollection<MutiSendBean> mutiSendBeans
        {
            get => _mutiSendBeans;
            set
            {
                _mutiSendBeans = value;
                RaisePropertyChanged("mutiSendBeans");
            }
        }
        public string _loopSendText;

        public string loopSendText
        {
            get { return _loopSendText; }
            set
            {
                _loopSendText = value;
                RaisePropertyChanged("loopSendText");
            }
        }

        MainWindowViewModel mainWindowViewModel;

        internal void MutiSendModelContext(MainWindowViewModel mainWindowViewModel)
        {
            this.mainWindowViewModel = mainWindowViewModel;
            // The field is set rather than the property, so no change notification is raised
            // during setup.
            _loopSendText = GetLanguage("循环发送");
            var item1 = new MutiSendBean();
            item1.Data = "hello world";
            mutiSendBeans.Add(item1);
        }

        Thread sendThread = null;
        /// <summary>
        /// An index outside the list is ignored without error. Choose is not checked, so an
        /// unchosen entry is still sent.
        /// </summary>
        internal void SendData(int index)
        {
            if(index >= 0 && index < mutiSendBeans.Count)
            {
                var item = mutiSendBeans[index];
                mainWindowViewModel.Send(item.Data,item.IsHex, item.Crc16, item.Sum, item.CrLf);
            }
        }
        public void MutiSend()
        {
            for (int i = 0; i < mutiSendBeans.Count; i++)
            {
                try
                {
                    var item = mutiSendBeans[i];
                    if (item.Choose)
                    {
                        mainWindowViewModel.Send(item.Data, item.IsHex, item.Crc16, item.Sum, item.CrLf);
                    }

                    // The delay applies after every entry, chosen or not. For example, three
                    // unchosen entries at the default 10 ms still wait 30 ms per pass.
                    Thread.Sleep(item.Delay);
                }
                catch (Exception e)
                {
                    Debug.WriteLine("循环发送出错:"+e.Message);
                }
            }
        }

        public void StartAndStopLoopSend()
        {
            if (sendThread == null)
            {
                sendThread = new Thread(LoopSend);
                // A background thread does not keep the process alive after the window closes.
                sendThread.IsBackground = true;
                sendThread.Start();
                loopSendText = GetLanguage("关闭发送");
            }
            else
            {
                sendThread.Abort();
                sendThread = null;
                loopSendText = GetLanguage("循环发送");
            }
        }

        /// <summary>
        /// This loop has no exit of its own and ends only when StartAndStopLoopSend aborts the
        /// thread.
        /// </summary>
        private void LoopSend()
        {
            while (true) MutiSend();
        }

        internal void MutiDelete()
        {
            for (int i = 0; i < mutiSendBeans.Count; i++)
            {
                try
                {
                    var item = mutiSendBeans[i];
                    if (item.Choose)
                    {
                        this.mutiSendBeans.Remove(item);
                        // After a removal the next entry shifts into index i, so stepping back
                        // re-checks it. For example, with [A chosen, B chosen], A is removed at 0,
                        // i becomes -1 and then 0, and B is removed next.
                        i--;
                    }
                }
                catch (Exception)
                {
                    Debug.WriteLine("循环发送出错");
                }
            }
        }

        string GetLanguage(string key)
        {
            return LanguageManager.GetResult(key, "mainWindow", "主窗口");
        }
    }

    public class MutiSendBean
    {
        private int _No;
        public int No
        {
            get => _No;
            set
            {
                _No = value;
            }
        }
        public bool Choose { set; get; }

        public string Data { set; get; }

        public bool IsHex { set; get; }

        public bool CrLf { set; get; }

        public bool Crc16 { set; get; }

        public bool Sum { set; get; }

        /// <summary>
        /// Delay defaults to 10 ms, and the setter ignores zero or negative values. For example,
        /// setting 0 leaves 10 in place.
        /// </summary>
        private int _Delay = 10;
        public int Delay
        {
            get => _Delay;
            set
            {
                if (value > 0)
                    _Delay = value;
            }
        }

        public string Explain { set; get; }

        /// <summary>
        /// The label is looked up again on every read and has no setter.
        /// </summary>
        public string SendText { get => LanguageManager.GetResult("发送", "default", "系统默认创建的分组"); }
    }
}
