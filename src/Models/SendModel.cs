/*
 * Holds the send area's state for binding: the text to send, the line-ending and checksum choices,
 * the auto-send interval and the counters, each notifying through MainWindowBase only on a change.
 * SendDataContext sets the starting state. SendMsg is a formatted line built from SendMsgFormat
 * with the culture from MainWindowBase.
 */
using IXTANEX.ViewModels;

namespace IXTANEX.Models
{
    /// <summary>
    /// The send area: the text to send, its options, and the send counter.
    /// </summary>
    public class SendModel : MainWindowBase
    {
        /// <summary>
        /// Of NonesEnable, CrEnable, LfEnable and CrLfEnable, only NonesEnable starts true. This
        /// class never clears one flag when another is set.
        /// </summary>
        private bool _NonesEnable;

        public bool NonesEnable
        {
            get { return _NonesEnable; }
            set
            {
                if (_NonesEnable != value)
                {
                    _NonesEnable = value;
                    RaisePropertyChanged("NonesEnable");
                }
            }
        }

        private bool _CrEnable;

        public bool CrEnable
        {
            get { return _CrEnable; }
            set
            {
                if (_CrEnable != value)
                {
                    _CrEnable = value;
                    RaisePropertyChanged("CrEnable");
                }
            }
        }

        private bool _LfEnable;

        public bool LfEnable
        {
            get { return _LfEnable; }
            set
            {
                if (_LfEnable != value)
                {
                    _LfEnable = value;
                    RaisePropertyChanged("LfEnable");
                }
            }
        }

        private bool _CrLfEnable;

        public bool CrLfEnable
        {
            get { return _CrLfEnable; }
            set
            {
                if (_CrLfEnable != value)
                {
                    _CrLfEnable = value;
                    RaisePropertyChanged("CrLfEnable");
                }
            }
        }

        private string _SendData;

        public string SendData
        {
            get { return _SendData; }
            set
            {
                if (_SendData != value)
                {
                    _SendData = value;
                    RaisePropertyChanged("SendData");
                }
            }
        }

        /// <summary>
        /// Crc16Send and SumSend both start false and can be true at the same time; nothing here
        /// makes them exclusive.
        /// </summary>
        private bool _Crc16Send;

        public bool Crc16Send
        {
            get { return _Crc16Send; }
            set
            {
                if (_Crc16Send != value)
                {
                    _Crc16Send = value;
                    RaisePropertyChanged("Crc16Send");
                }
            }
        }

        private bool _SumSend;

        public bool SumSend
        {
            get { return _SumSend; }
            set
            {
                if (_SumSend != value)
                {
                    _SumSend = value;
                    RaisePropertyChanged("SumSend");
                }
            }
        }

        /// <summary>
        /// Set to 1000 by SendDataContext. The setter stores any int, including 0 and negative
        /// values.
        /// </summary>
        private int _AutoSendNum;

        /// <summary>
        /// The auto-send interval in milliseconds.
        /// </summary>
        public int AutoSendNum
        {
            get { return _AutoSendNum; }
            set
            {
                if (_AutoSendNum != value)
                {
                    _AutoSendNum = value;
                    RaisePropertyChanged("AutoSendNum");
                }
            }
        }

        /// <summary>
        /// Starts at 0. Nothing in this class rebuilds SendMsg when this count changes.
        /// </summary>
        private int _SendDataCount;

        public int SendDataCount
        {
            get { return _SendDataCount; }
            set
            {
                if (_SendDataCount != value)
                {
                    _SendDataCount = value;
                    RaisePropertyChanged("SendDataCount");
                }
            }
        }

        private string _SendMsg;

        public string SendMsg
        {
            get { return _SendMsg; }
            set
            {
                if (_SendMsg != value)
                {
                    _SendMsg = value;
                    RaisePropertyChanged("SendMsg");
                }
            }
        }

        /// <summary>
        /// {0} is the bytes sent in all, {1} the bytes sent in the last second.
        /// </summary>
        public string SendMsgFormat
        {
            // There is no backing field: each read asks GetLanguage again, and no PropertyChanged
            // is raised for this name.
            get { return GetLanguage("已发送{0}字节，最近一秒发送{1}字节"); }
        }

        /// <summary>
        /// Calling this again empties SendData, resets the interval and zeroes the message text. It
        /// leaves SendDataCount, CrEnable, LfEnable, CrLfEnable, Crc16Send and SumSend as they are.
        /// </summary>
        public void SendDataContext()
        {
            NonesEnable = true;
            SendData = "";
            AutoSendNum = 1000;
            // Formats with both counts at 0. If GetLanguage returns the key unchanged, this gives
            // 已发送0字节，最近一秒发送0字节.
            SendMsg = string.Format(cultureInfo, SendMsgFormat, 0, 0);
        }
    }
}
