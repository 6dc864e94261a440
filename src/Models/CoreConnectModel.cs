/*
 * Holds the connection settings and the state of the connection controls that the window binds to.
 * Every property keeps its value in a private field. Through RaisePropertyChanged from
 * MainWindowBase, it notifies bindings only when a new value differs from the stored one.
 * CoreConnectDataContext fills in the starting values, and searchProtName refreshes the serial
 * port names and picks a first port when none is chosen. Until CoreConnectDataContext runs,
 * numbers read 0, strings and the brush read null, and flags read false.
 */
using System.IO.Ports;
using System.Windows.Media;
using IXTANEX.ViewModels;

namespace IXTANEX.Models
{
    /// <summary>
    /// The connection's settings and state as the window shows them.
    /// </summary>
    public class CoreConnectModel : MainWindowBase
    {
        /// <summary>
        /// Starts at 0, the serial port, because no code here sets it. The setter takes any int, so
        /// a value outside 0 to 3 is stored as given.
        /// </summary>
        private int _ConnentType;

        /// <summary>
        /// 0 serial port, 1 UDP, 2 TCP server, 3 TCP client.
        /// </summary>
        public int ConnentType
        {
            get { return _ConnentType; }
            set
            {
                // The guard makes a repeated assignment of the same value silent, so bindings
                // refresh only on a real change. Every setter in this class follows the same
                // pattern.
                if (_ConnentType != value)
                {
                    _ConnentType = value;
                    RaisePropertyChanged("ConnentType");
                }
            }
        }

        private string[] _SPPortList;

        /// <summary>
        /// The serial port names that searchProtName found.
        /// </summary>
        public string[] SPPortList
        {
            get { return _SPPortList; }
            set
            {
                // Arrays compare by reference here, not by content, so assigning a fresh array
                // that holds the same names still raises SPPortList.
                if (_SPPortList != value)
                {
                    _SPPortList = value;
                    RaisePropertyChanged("SPPortList");
                }
            }
        }

        /// <summary>
        /// The chosen port name. It stays null until searchProtName finds at least one port or the
        /// binding writes a choice.
        /// </summary>
        private string _SPPort;

        public string SPPort
        {
            get { return _SPPort; }
            set
            {
                // String != compares the text, so writing back the same name raises nothing.
                if (_SPPort != value)
                {
                    _SPPort = value;
                    RaisePropertyChanged("SPPort");
                }
            }
        }

        /// <summary>
        /// 0 until CoreConnectDataContext sets it to 9600.
        /// </summary>
        private int _SPBaudRate;

        public int SPBaudRate
        {
            get { return _SPBaudRate; }
            set
            {
                if (_SPBaudRate != value)
                {
                    _SPBaudRate = value;
                    RaisePropertyChanged("SPBaudRate");
                }
            }
        }

        private string _SPLocalIP;

        public string SPLocalIP
        {
            get { return _SPLocalIP; }
            set
            {
                if (_SPLocalIP != value)
                {
                    _SPLocalIP = value;
                    RaisePropertyChanged("SPLocalIP");
                }
            }
        }

        private int _SPLocalPort;

        public int SPLocalPort
        {
            get { return _SPLocalPort; }
            set
            {
                if (_SPLocalPort != value)
                {
                    _SPLocalPort = value;
                    RaisePropertyChanged("SPLocalPort");
                }
            }
        }

        private string _SPRemoteIP;

        public string SPRemoteIP
        {
            get { return _SPRemoteIP; }
            set
            {
                if (_SPRemoteIP != value)
                {
                    _SPRemoteIP = value;
                    RaisePropertyChanged("SPRemoteIP");
                }
            }
        }

        private int _SPRemotePort;

        public int SPRemotePort
        {
            get { return _SPRemotePort; }
            set
            {
                if (_SPRemotePort != value)
                {
                    _SPRemotePort = value;
                    RaisePropertyChanged("SPRemotePort");
                }
            }
        }

        private Brush _SPBrush;

        /// <summary>
        /// Red while the connection is closed.
        /// </summary>
        public Brush SPBrush
        {
            get { return _SPBrush; }
            set
            {
                if (_SPBrush != value)
                {
                    _SPBrush = value;
                    RaisePropertyChanged("SPBrush");
                }
            }
        }

        /// <summary>
        /// The open/close button's text. It starts as the GetLanguage result for 打开, and nothing in
        /// this class changes it afterwards.
        /// </summary>
        private string _OpenCloseSP;

        public string OpenCloseSP
        {
            get { return _OpenCloseSP; }
            set
            {
                if (_OpenCloseSP != value)
                {
                    _OpenCloseSP = value;
                    RaisePropertyChanged("OpenCloseSP");
                }
            }
        }

        /// <summary>
        /// SPPortEnable, SPBaudRateEnable, SPDataBitsEnable, SPStopBitsEnable and SPParityEnable
        /// start false and become true in CoreConnectDataContext. This class never sets them false.
        /// </summary>
        private bool _SPPortEnable;

        public bool SPPortEnable
        {
            get { return _SPPortEnable; }
            set
            {
                if (_SPPortEnable != value)
                {
                    _SPPortEnable = value;
                    RaisePropertyChanged("SPPortEnable");
                }
            }
        }

        private bool _SPBaudRateEnable;

        public bool SPBaudRateEnable
        {
            get { return _SPBaudRateEnable; }
            set
            {
                if (_SPBaudRateEnable != value)
                {
                    _SPBaudRateEnable = value;
                    RaisePropertyChanged("SPBaudRateEnable");
                }
            }
        }

        private bool _SPDataBitsEnable;

        public bool SPDataBitsEnable
        {
            get { return _SPDataBitsEnable; }
            set
            {
                if (_SPDataBitsEnable != value)
                {
                    _SPDataBitsEnable = value;
                    RaisePropertyChanged("SPDataBitsEnable");
                }
            }
        }

        private bool _SPStopBitsEnable;

        public bool SPStopBitsEnable
        {
            get { return _SPStopBitsEnable; }
            set
            {
                if (_SPStopBitsEnable != value)
                {
                    _SPStopBitsEnable = value;
                    RaisePropertyChanged("SPStopBitsEnable");
                }
            }
        }

        private bool _SPParityEnable;

        public bool SPParityEnable
        {
            get { return _SPParityEnable; }
            set
            {
                if (_SPParityEnable != value)
                {
                    _SPParityEnable = value;
                    RaisePropertyChanged("SPParityEnable");
                }
            }
        }

        /// <summary>
        /// Of ASCIIEnable, UTF8Enable, UTF16Enable and UTF32Enable, only ASCIIEnable is true after
        /// CoreConnectDataContext. The rest keep false, and this class never clears one flag when
        /// another is set.
        /// </summary>
        private bool _ASCIIEnable;

        public bool ASCIIEnable
        {
            get { return _ASCIIEnable; }
            set
            {
                if (_ASCIIEnable != value)
                {
                    _ASCIIEnable = value;
                    RaisePropertyChanged("ASCIIEnable");
                }
            }
        }

        private bool _UTF8Enable;

        public bool UTF8Enable
        {
            get { return _UTF8Enable; }
            set
            {
                if (_UTF8Enable != value)
                {
                    _UTF8Enable = value;
                    RaisePropertyChanged("UTF8Enable");
                }
            }
        }

        private bool _UTF16Enable;

        public bool UTF16Enable
        {
            get { return _UTF16Enable; }
            set
            {
                if (_UTF16Enable != value)
                {
                    _UTF16Enable = value;
                    RaisePropertyChanged("UTF16Enable");
                }
            }
        }

        private bool _UTF32Enable;

        public bool UTF32Enable
        {
            get { return _UTF32Enable; }
            set
            {
                if (_UTF32Enable != value)
                {
                    _UTF32Enable = value;
                    RaisePropertyChanged("UTF32Enable");
                }
            }
        }

        /// <summary>
        /// RtsEnable and DtrEnable are left false by CoreConnectDataContext.
        /// </summary>
        private bool _RtsEnable;

        public bool RtsEnable
        {
            get { return _RtsEnable; }
            set
            {
                if (_RtsEnable != value)
                {
                    _RtsEnable = value;
                    RaisePropertyChanged("RtsEnable");
                }
            }
        }

        private bool _DtrEnable;

        public bool DtrEnable
        {
            get { return _DtrEnable; }
            set
            {
                if (_DtrEnable != value)
                {
                    _DtrEnable = value;
                    RaisePropertyChanged("DtrEnable");
                }
            }
        }

        /// <summary>
        /// Of NoneEnable, RequestToSendEnable, XOnXOffEnable and RequestToSendXOnXOffEnable, only
        /// NoneEnable starts true. Nothing here keeps exactly one of them set.
        /// </summary>
        private bool _NoneEnable;

        public bool NoneEnable
        {
            get { return _NoneEnable; }
            set
            {
                if (_NoneEnable != value)
                {
                    _NoneEnable = value;
                    RaisePropertyChanged("NoneEnable");
                }
            }
        }

        private bool _RequestToSendEnable;

        public bool RequestToSendEnable
        {
            get { return _RequestToSendEnable; }
            set
            {
                if (_RequestToSendEnable != value)
                {
                    _RequestToSendEnable = value;
                    RaisePropertyChanged("RequestToSendEnable");
                }
            }
        }

        private bool _XOnXOffEnable;

        public bool XOnXOffEnable
        {
            get { return _XOnXOffEnable; }
            set
            {
                if (_XOnXOffEnable != value)
                {
                    _XOnXOffEnable = value;
                    RaisePropertyChanged("XOnXOffEnable");
                }
            }
        }

        private bool _RequestToSendXOnXOffEnable;

        public bool RequestToSendXOnXOffEnable
        {
            get { return _RequestToSendXOnXOffEnable; }
            set
            {
                if (_RequestToSendXOnXOffEnable != value)
                {
                    _RequestToSendXOnXOffEnable = value;
                    RaisePropertyChanged("RequestToSendXOnXOffEnable");
                }
            }
        }

        /// <summary>
        /// Each assignment goes through its setter, so every value that differs from the field's
        /// current value raises PropertyChanged once. Calling it again resets these values but
        /// leaves ConnentType, SPPort, SPPortList and the flags it doesn't touch as they are.
        /// </summary>
        public void CoreConnectDataContext()
        {
            SPBaudRate = 9600;
            SPLocalIP = "127.0.0.1";
            SPLocalPort = 9000;
            SPRemoteIP = "127.0.0.1";
            SPRemotePort = 9001;
            SPBrush = Brushes.Red;
            // GetLanguage looks the key up in LanguageManager under the mainWindow module and
            // returns the text to show.
            OpenCloseSP = GetLanguage("打开");
            SPPortEnable = true;
            SPBaudRateEnable = true;
            SPDataBitsEnable = true;
            SPStopBitsEnable = true;
            SPParityEnable = true;
            ASCIIEnable = true;
            NoneEnable = true;
        }

        /// <summary>
        /// Refreshes the names from the ports the system reports now. Example: names [COM3, COM5]
        /// with SPPort null make SPPort COM3. A later scan giving [COM5] leaves SPPort at COM3,
        /// because only a null choice is replaced.
        /// </summary>
        public void searchProtName()
        {
            SPPortList = SerialPort.GetPortNames();
            // An empty list leaves SPPort null rather than reading an element that isn't there.
            if (SPPort == null && SPPortList.Length > 0)
            {
                SPPort = SPPortList[0];
            }
        }
    }
}
