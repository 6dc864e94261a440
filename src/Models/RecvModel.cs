/*
 * Holds the receive area's state for binding: the shown and buffered text, the byte counter, the
 * header and the receive options, each notifying through MainWindowBase only on a change.
 * RecvDataContext sets the starting state: receiving allowed, the two state texts resolved through
 * GetLanguage, and an empty text buffer. The other members keep their defaults until other code
 * writes them.
 */
using IXTANEX.ViewModels;

namespace IXTANEX.Models
{
    /// <summary>
    /// The receive area: the received text, its counter and header, and the receive options.
    /// </summary>
    public class RecvModel : MainWindowBase
    {
        private bool _EnableRecv;

        /// <summary>
        /// Received data is shown only while this is true.
        /// </summary>
        public bool EnableRecv
        {
            get { return _EnableRecv; }
            set
            {
                if (_EnableRecv != value)
                {
                    _EnableRecv = value;
                    RaisePropertyChanged("EnableRecv");
                }
            }
        }

        private string _RecvEnable;

        /// <summary>
        /// The receive state's text, 允许 or 暂停.
        /// </summary>
        public string RecvEnable
        {
            get { return _RecvEnable; }
            set
            {
                if (_RecvEnable != value)
                {
                    _RecvEnable = value;
                    RaisePropertyChanged("RecvEnable");
                }
            }
        }

        private string _RecvAutoSave;

        /// <summary>
        /// The auto-save state's text.
        /// </summary>
        public string RecvAutoSave
        {
            get { return _RecvAutoSave; }
            set
            {
                if (_RecvAutoSave != value)
                {
                    _RecvAutoSave = value;
                    RaisePropertyChanged("RecvAutoSave");
                }
            }
        }

        private string _RecvHeader;

        public string RecvHeader
        {
            get { return _RecvHeader; }
            set
            {
                if (_RecvHeader != value)
                {
                    _RecvHeader = value;
                    RaisePropertyChanged("RecvHeader");
                }
            }
        }

        private int _RecvDataCount;

        /// <summary>
        /// Starts at 0. This class only stores what is written to it and never counts bytes itself.
        /// </summary>
        public int RecvDataCount
        {
            get { return _RecvDataCount; }
            set
            {
                if (_RecvDataCount != value)
                {
                    _RecvDataCount = value;
                    RaisePropertyChanged("RecvDataCount");
                }
            }
        }

        private string _RecvData;

        /// <summary>
        /// All received and shown text, which the clock copies into RecvBoxText.
        /// </summary>
        public string RecvData
        {
            get { return _RecvData; }
            set
            {
                if (_RecvData != value)
                {
                    _RecvData = value;
                    RaisePropertyChanged("RecvData");
                }
            }
        }

        private string _RecvBoxText;

        public string RecvBoxText
        {
            get { return _RecvBoxText; }
            set
            {
                // String != compares the text, so copying an unchanged RecvData into this property
                // raises no event.
                if (_RecvBoxText != value)
                {
                    _RecvBoxText = value;
                    RaisePropertyChanged("RecvBoxText");
                }
            }
        }

        /// <summary>
        /// ShowSend and HexRecv start false, and RecvDataContext leaves them that way.
        /// </summary>
        private bool _ShowSend;

        public bool ShowSend
        {
            get { return _ShowSend; }
            set
            {
                if (_ShowSend != value)
                {
                    _ShowSend = value;
                    RaisePropertyChanged("ShowSend");
                }
            }
        }

        private bool _HexRecv;

        public bool HexRecv
        {
            get { return _HexRecv; }
            set
            {
                if (_HexRecv != value)
                {
                    _HexRecv = value;
                    RaisePropertyChanged("HexRecv");
                }
            }
        }

        /// <summary>
        /// Calling this again also empties RecvData and turns receiving back on. It leaves
        /// RecvBoxText, RecvHeader and RecvDataCount untouched.
        /// </summary>
        public void RecvDataContext()
        {
            EnableRecv = true;
            // Both state texts come from GetLanguage, so they are whatever LanguageManager returns
            // for these keys in the mainWindow module.
            RecvEnable = GetLanguage("允许");
            RecvAutoSave = GetLanguage("已停止");
            // An empty string rather than null means readers of RecvData get text from the start.
            RecvData = "";
        }
    }
}
