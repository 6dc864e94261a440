/*
 * Serves as the main window's view model for a connection debugging tool that talks over a serial
 * port, UDP, a TCP server or a TCP client. OpenSP copies settings from CoreConnectModel into the
 * shared deviceModel connection and registers this object through RegisterReceivedObj; CloseSP
 * reverses the UI state. Outgoing data goes from SendModel through Send, which converts text or
 * hex, optionally adds checksum bytes, writes the bytes and updates counters. A background thread
 * can repeat Send at a fixed interval. Incoming bytes enter at DataReceived, which displays,
 * saves, counts and trims them and then hands them to AutoRespose for matching replies.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Web.Script.Serialization;
using WITCommunication.Utils;
using WITCommunication.Base;
using WITCommunication.Abstract;
using WITCommunication.Component;
using WITCommunication.Config;
using WITCommunication.Enum;
using WITCommunication.Service.Device;
using IXTANEX.Models;
using IXTANEX.Views;

namespace IXTANEX.ViewModels
{
    public class MainWindowViewModel : MainWindowBase, IDisposable, DataReceivedInterface
    {
        public readonly JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
        /// <summary>
        /// Backing field for DepictInfo, the single status-line text that every message in this
        /// class is written to.
        /// </summary>
        public string _DepictInfo;
        /// <summary>
        /// Backing field for HexSend; the constructor assigns false through the property, and since
        /// that equals the default no status hint is raised then.
        /// </summary>
        public bool _HexSend;
        /// <summary>
        /// Null means SaveRecvData writes to a per-day file under the program's base directory;
        /// SaveRecvPath replaces it with a user-chosen file, and nothing here sets it back to null.
        /// </summary>
        public string DataRecvPath = null;


        /// <summary>
        /// 帮助操作模型
        /// </summary>
        public HelpModel HelpModel { get; set; }
        /// <summary>
        /// 接收模型
        /// </summary>
        public RecvModel RecvModel { get; set; }
        /// <summary>
        /// 发送模型
        /// </summary>
        public SendModel SendModel { get; set; }
        /// <summary>
        /// 核心模型
        /// </summary>
        public CoreConnectModel CoreConnectModel { get; set; }
        /// <summary>
        /// 定时模型
        /// </summary>
        public TimerModel TimerModel { get; set; }

        /// <summary>
        /// 自动回复模型
        /// </summary>
        public AutoResponseModel AutoResponseModel { get; set; }

        public JSScriptModel JSScriptModel {  get; set; }

        /// <summary>
        /// Created with an empty string and an empty pattern list; the constructor then replaces
        /// its coreConnect and coreConnectConfig, and Dispose closes it and sets this field to
        /// null.
        /// </summary>
        public BaseDeviceModel deviceModel = new BaseDeviceModel(WITCommunication.Enum.ProtocolType.WITProtocol, "", new List<AsciiKeyPattern>());

        /// <summary>
        /// Kept so the constructor can hand the window to TimerModel.
        /// </summary>
        public MainWindow mainWindow { get; set; }

        /// <summary>
        /// Built in the constructor, which passes this view model into MutiSendModelContext.
        /// </summary>
        public MutiSendModel MutiSendModel { get; set; }


        public string DepictInfo
        {
            get { return _DepictInfo; }
            set
            {
                // Raises the change only when the text differs, so writing the same message twice
                // in a row does not notify the view again.
                if (_DepictInfo != value)
                {
                    _DepictInfo = value;
                    this.RaisePropertyChanged("DepictInfo");
                }
            }
        }


        #region 字节编码操作
        /// <summary>
        /// 
        /// 字节编码操作
        /// 
        /// </summary>
        #region ASCII

        public void ASCIIEnable()
        {
            // The four encoding flags are kept mutually exclusive: each of these methods clears
            // the other three before setting its own, so afterwards only the chosen encoding is
            // true.
            CoreConnectModel.UTF8Enable = false;
            CoreConnectModel.UTF16Enable = false;
            CoreConnectModel.UTF32Enable = false;
            CoreConnectModel.ASCIIEnable = true;
            try
            {
                if (CoreConnectModel.ASCIIEnable)
                {
                }
            }
            catch (ArgumentException e)
            {
                // The message fills in the parameter name carried by the ArgumentException.
                DepictInfo = string.Format(cultureInfo, "更改字节编码为{0}是非法操作", e.ParamName);
            }
        }
        #endregion
        #region UTF8

        public void UTF8Enable()
        {
            // Same exclusive pattern as ASCIIEnable, leaving only UTF8Enable true.
            CoreConnectModel.ASCIIEnable = false;
            CoreConnectModel.UTF16Enable = false;
            CoreConnectModel.UTF32Enable = false;
            CoreConnectModel.UTF8Enable = true;
            try
            {
                if (CoreConnectModel.UTF8Enable)
                {
                }
            }
            catch (ArgumentException e)
            {
                DepictInfo = string.Format(cultureInfo, "更改字节编码为{0}是非法操作", e.ParamName);
            }
        }
        #endregion
        #region UTF16

        public void UTF16Enable()
        {
            // Same exclusive pattern, leaving only UTF16Enable true.
            CoreConnectModel.ASCIIEnable = false;
            CoreConnectModel.UTF8Enable = false;
            CoreConnectModel.UTF32Enable = false;
            CoreConnectModel.UTF16Enable = true;
            try
            {
                if (CoreConnectModel.UTF16Enable)
                {
                }
            }
            catch (ArgumentException e)
            {
                DepictInfo = string.Format(cultureInfo, "设置字节编码为{0}是非法操作", e.ParamName);
            }
        }
        #endregion
        #region UTF32

        public void UTF32Enable()
        {
            // Same exclusive pattern, leaving only UTF32Enable true.
            CoreConnectModel.ASCIIEnable = false;
            CoreConnectModel.UTF8Enable = false;
            CoreConnectModel.UTF16Enable = false;
            CoreConnectModel.UTF32Enable = true;
            try
            {
                if (CoreConnectModel.UTF32Enable)
                {
                }
            }
            catch (ArgumentException e)
            {
                DepictInfo = string.Format(cultureInfo, "更改字节编码为{0}是非法操作", e.ParamName);
            }
        }
        #endregion

        #region Rts Enable

        public void RtsEnable()
        {
            // Toggles rather than sets, so two calls in a row restore the original RTS state.
            CoreConnectModel.RtsEnable = !CoreConnectModel.RtsEnable;
            try
            {
                if (CoreConnectModel.RtsEnable)
                {
                }
                else
                {
                }
            }
            catch (InvalidOperationException e)
            {
                // The message formats the exception's HResult in uppercase hexadecimal inside
                // brackets and says RTS may not be set under hardware or hardware-plus-software
                // flow control.
                DepictInfo = string.Format(cultureInfo, "[{0}]当设置为硬件流或硬软件流时，不允许设置RTS", e.HResult.ToString("X", cultureInfo));
            }
            catch (IOException e)
            {
                DepictInfo = string.Format(cultureInfo, "[{0}]端口处于无效状态", e.HResult.ToString("X", cultureInfo));
            }
        }
        #endregion
        #region DTR Enable

        public void DtrEnable()
        {
            // The net effect is one toggle of DtrEnable; the branches below store back the value
            // just assigned.
            CoreConnectModel.DtrEnable = !CoreConnectModel.DtrEnable;
            try
            {
                if (CoreConnectModel.DtrEnable)
                {
                    CoreConnectModel.DtrEnable = true;
                }
                else
                {
                    CoreConnectModel.DtrEnable = false;
                }
            }
            catch (InvalidOperationException e)
            {
                DepictInfo = string.Format(cultureInfo, "[{0}]当设置为硬件流或硬软件流时，不允许设置DTR", e.HResult.ToString("X", cultureInfo));
            }
            catch (IOException e)
            {
                DepictInfo = string.Format(cultureInfo, "[{0}]端口处于无效状态", e.HResult.ToString("X", cultureInfo));
            }
        }
        #endregion
        #region None

        public void NoneEnable()
        {
            // The four flow-control flags None, RequestToSend, XOnXOff and RequestToSendXOnXOff
            // are mutually exclusive: each method here clears the other three and then sets its
            // own.
            CoreConnectModel.XOnXOffEnable = false;
            CoreConnectModel.RequestToSendEnable = false;
            CoreConnectModel.RequestToSendXOnXOffEnable = false;

            CoreConnectModel.NoneEnable = true;
            try
            {
                if (CoreConnectModel.NoneEnable)
                {
                }
            }
            catch (IOException e)
            {
                DepictInfo = string.Format(cultureInfo, "[{0}]端口处于无效状态", e.HResult.ToString("X", cultureInfo));
            }
            catch (ArgumentOutOfRangeException e)
            {
                // The message fills in the parameter name carried by the
                // ArgumentOutOfRangeException.
                DepictInfo = string.Format(cultureInfo, "设置流控制为{0}是非法操作", e.ParamName);
            }
        }
        #endregion
        #region Request To Send

        public void RequestToSendEnable()
        {
            // Same exclusive pattern, leaving only RequestToSendEnable true.
            CoreConnectModel.NoneEnable = false;
            CoreConnectModel.XOnXOffEnable = false;
            CoreConnectModel.RequestToSendXOnXOffEnable = false;

            CoreConnectModel.RequestToSendEnable = true;
            try
            {
                if (CoreConnectModel.RequestToSendEnable)
                {
                }
            }
            catch (IOException e)
            {
                DepictInfo = string.Format(cultureInfo, "[{0}]端口处于无效状态", e.HResult.ToString("X", cultureInfo));
            }
            catch (ArgumentOutOfRangeException e)
            {
                DepictInfo = string.Format(cultureInfo, "设置流控制为{0}是非法操作", e.ParamName);
            }
        }
        #endregion
        #region XOn/XOff

        public void XOnXOffEnable()
        {
            // Same exclusive pattern, leaving only XOnXOffEnable true.
            CoreConnectModel.NoneEnable = false;
            CoreConnectModel.RequestToSendEnable = false;
            CoreConnectModel.RequestToSendXOnXOffEnable = false;

            CoreConnectModel.XOnXOffEnable = true;
            try
            {
                if (CoreConnectModel.XOnXOffEnable)
                {
                }
            }
            catch (IOException e)
            {
                DepictInfo = string.Format(cultureInfo, "[{0}]端口处于无效状态", e.HResult.ToString("X", cultureInfo));
            }
            catch (ArgumentOutOfRangeException e)
            {
                DepictInfo = string.Format(cultureInfo, "设置流控制为{0}是非法操作", e.ParamName);
            }
        }
        #endregion
        #region RequestToSend XOn/XOff

        public void RequestToSendXOnXOffEnable()
        {
            // Same exclusive pattern, leaving only RequestToSendXOnXOffEnable true.
            CoreConnectModel.NoneEnable = false;
            CoreConnectModel.XOnXOffEnable = false;
            CoreConnectModel.RequestToSendEnable = false;

            CoreConnectModel.RequestToSendXOnXOffEnable = true;
            try
            {
                if (CoreConnectModel.RequestToSendXOnXOffEnable)
                {
                }
            }
            catch (IOException e)
            {
                DepictInfo = string.Format(cultureInfo, "[{0}]端口处于无效状态", e.HResult.ToString("X", cultureInfo));
            }
            catch (ArgumentOutOfRangeException e)
            {
                DepictInfo = string.Format(cultureInfo, "设置流控制为{0}是非法操作", e.ParamName);
            }
        }
        #endregion

        #endregion

        #region 发送模型操作
        //none
        public void NonesEnable()
        {
            // The line-ending choices None, CR, LF and CR/LF are exclusive in the same way; Send
            // reads them to decide what to append in text mode.
            SendModel.CrEnable = false;
            SendModel.LfEnable = false;
            SendModel.CrLfEnable = false;

            SendModel.NonesEnable = true;
        }

        // CR
        public void CrEnable()
        {
            // Leaves only CrEnable true; Send then appends a single "\r" in text mode.
            SendModel.NonesEnable = false;
            SendModel.LfEnable = false;
            SendModel.CrLfEnable = false;

            SendModel.CrEnable = true;
        }

        // LF
        public void LfEnable()
        {
            // Leaves only LfEnable true; Send then appends a single "\n" in text mode.
            SendModel.NonesEnable = false;
            SendModel.CrEnable = false;
            SendModel.CrLfEnable = false;

            SendModel.LfEnable = true;
        }
        // CR/LF 
        public void CrLfEnable()
        {
            // Leaves only CrLfEnable true; the Send overload then appends "\r\n" in text mode.
            SendModel.NonesEnable = false;
            SendModel.CrEnable = false;
            SendModel.LfEnable = false;

            SendModel.CrLfEnable = true;
        }

        #endregion

        #region 帮助信息滚动区域操作
        /// <summary>
        /// 
        /// 帮助信息滚动区域操作
        /// 
        /// </summary>
        public void Reduced_Enable()
        {
            // Toggles the reduced state and maps it to the visibility text: reduced gives
            // "Collapsed" and expanded gives "Visible".
            HelpModel.ReducedEnable = !HelpModel.ReducedEnable;
            if (HelpModel.ReducedEnable)
            {
                HelpModel.ViewVisibility = "Collapsed";
            }
            else
            {
                HelpModel.ViewVisibility = "Visible";
            }
        }

        #endregion

        #region 核心操作
        /// <summary>
        /// 
        /// 核心操作
        ///         
        /// <return> 是否成功打开，true打开成功，false打开失败 </return>
        public bool OpenSP()
        {
            // OpenSP also acts as the close action: when the device is already open it returns
            // CloseSP's result, which is true for a successful close, not for an open.
            if (deviceModel != null && deviceModel.isOpen)
            {
                return CloseSP();
            }

            try
            {
                //构建连接配置
                WITCoreConnect coreConnect = deviceModel.coreConnect;
                // ConnentType selects the transport: 0 serial, 1 UDP, 2 TCP server, 3 TCP client;
                // any other value leaves the connect type and config as the previous open set
                // them.
                if(CoreConnectModel.ConnentType == 0)
                {
                    coreConnect.SetConnectType(WITCommunication.Component.ConnectType.SerialPort);
                    // Only the port name and baud rate are copied into the serial config here.
                    coreConnect.GetConfig().serialPortConfig.PortName = CoreConnectModel.SPPort;
                    coreConnect.GetConfig().serialPortConfig.BaudRate = CoreConnectModel.SPBaudRate;
                }
                else if(CoreConnectModel.ConnentType == 1)
                {
                    // IPAddress.Parse throws FormatException on a malformed address. The final
                    // catch-all calls CloseSP and then shows the exception message.
                    IPAddress localIP = IPAddress.Parse(CoreConnectModel.SPLocalIP);
                    IPAddress remoteIP = IPAddress.Parse(CoreConnectModel.SPRemoteIP);
                    coreConnect.SetConnectType(WITCommunication.Component.ConnectType.UDP);
                    // UDP uses both endpoints, binding to the local IP and port and addressing the
                    // remote IP and port.
                    coreConnect.GetConfig().udpClientConfig.localIpPoint = new IPEndPoint(localIP, CoreConnectModel.SPLocalPort);
                    coreConnect.GetConfig().udpClientConfig.remoteIpPoint = new IPEndPoint(remoteIP, CoreConnectModel.SPRemotePort);
                }
                else if(CoreConnectModel.ConnentType == 2)
                {
                    // The TCP server only needs the local endpoint; here the connect type is
                    // switched before the address is parsed.
                    coreConnect.SetConnectType(WITCommunication.Component.ConnectType.TCPServer);
                    IPAddress localIP = IPAddress.Parse(CoreConnectModel.SPLocalIP);
                    coreConnect.GetConfig().tcpServerConfig.endPoint = new IPEndPoint(localIP, CoreConnectModel.SPLocalPort);
                }
                else if(CoreConnectModel.ConnentType == 3)
                {
                    // The parsed value is not stored; parsing first makes a malformed remote IP
                    // throw FormatException before the connect type changes, and the config itself
                    // keeps the IP as a string.
                    IPAddress remoteIP = IPAddress.Parse(CoreConnectModel.SPRemoteIP);
                    coreConnect.SetConnectType(WITCommunication.Component.ConnectType.TCPClient);
                    coreConnect.GetConfig().tcpClientConfig.IP = CoreConnectModel.SPRemoteIP;
                    coreConnect.GetConfig().tcpClientConfig.Port = CoreConnectModel.SPRemotePort;
                }
                //连接注册监听
                coreConnect.LogoutReceivedObj(this);
                // Runs on every open, including a reopen after CloseSP, because coreConnect is the
                // same object each time; logout comes first, then register.
                coreConnect.RegisterReceivedObj(this);
                //开始连接
                try
                {
                    // Exceptions from OpenDevice are swallowed here, so success is judged only by
                    // isOpen below; such a failure ends in the generic failure message, not one of
                    // the specific catch texts.
                    deviceModel.coreConnect = coreConnect;
                    deviceModel.coreConnectConfig = coreConnect.GetConfig();
                    deviceModel.OpenDevice();
                }
                catch (Exception)
                {
                    //出现异常了说明串口未打开，我们后续会判断
                }
                //判断是否成功连接
                if (deviceModel.isOpen)
                {
                    // On success the button turns green-yellow and shows the close label, and the
                    // serial setting controls stay locked until CloseSP re-enables them.
                    CoreConnectModel.SPBrush = Brushes.GreenYellow;
                    CoreConnectModel.OpenCloseSP = string.Format(cultureInfo, GetLanguage("关闭连接"));
                    DepictInfo = string.Format(cultureInfo, GetLanguage("成功打开连接"));
                    CoreConnectModel.SPPortEnable = false;
                    CoreConnectModel.SPBaudRateEnable = false;
                    CoreConnectModel.SPDataBitsEnable = false;
                    CoreConnectModel.SPStopBitsEnable = false;
                    CoreConnectModel.SPParityEnable = false;

                    // The receive state label is refreshed from EnableRecv so that SetRevHeader
                    // below shows the current state.
                    if (RecvModel.EnableRecv)
                        RecvModel.RecvEnable = string.Format(cultureInfo, GetLanguage("允许"));
                    else
                        RecvModel.RecvEnable = string.Format(cultureInfo, GetLanguage("暂停"));

                    SetRevHeader();

                    return true;
                }
                else
                {
                    // A failed open returns false without calling CloseSP, unlike the exception
                    // paths below.
                    DepictInfo = string.Format(cultureInfo, GetLanguage("连接打开失败"));
                    return false;
                }
            }
            catch (UnauthorizedAccessException e)
            {
                // Each handler closes first and then writes its own message; CloseSP also writes
                // DepictInfo, so this order leaves the error message visible.
                CloseSP();
                DepictInfo = string.Format(cultureInfo, GetLanguage("[{0}]端口访问被拒绝"), e.HResult.ToString("X", cultureInfo));
                return false;
            }
            catch (ArgumentOutOfRangeException e)
            {
                // This handler sits before the ArgumentException one because
                // ArgumentOutOfRangeException derives from it; in the reverse order C# rejects the
                // later catch as unreachable.
                CloseSP();
                DepictInfo = string.Format(cultureInfo, GetLanguage("串口属性{0}是非法的"), e.ParamName);
                return false;
            }
            catch (ArgumentException e)
            {
                CloseSP();
                DepictInfo = string.Format(cultureInfo, GetLanguage("串口{0}不支持"), e.ParamName);
                return false;
            }
            catch (IOException e)
            {
                CloseSP();
                DepictInfo = string.Format(cultureInfo, GetLanguage("[{0}]端口处于无效状态"), e.HResult.ToString("X", cultureInfo));
                return false;
            }
            catch (InvalidOperationException e)
            {
                CloseSP();
                DepictInfo = string.Format(cultureInfo, GetLanguage("[{0}]指定连接已经打开"), e.HResult.ToString("X", cultureInfo));
                return false;
            }
            catch (Exception e)
            {
                CloseSP();
                DepictInfo = string.Format(cultureInfo, e.Message);
                return false;
            }
        }
        /// <summary>
        /// 关闭核心
        ///         
        /// <return> 是否成功关闭，true关闭成功，false关闭失败 </return>
        /// </summary>
        public bool CloseSP()
        {
            try
            {
                // Setting AutoSend to false stops the sender thread before the device closes, but
                // the setter acts only while the device is open; if it is already closed, this
                // assignment changes nothing.
                AutoSend = false;
                deviceModel.CloseDevice();
                CoreConnectModel.SPBrush = Brushes.Red;
                CoreConnectModel.OpenCloseSP = string.Format(cultureInfo, GetLanguage("打开"));
                // This message is replaced by the "connection closed" message set at the end of
                // the method.
                DepictInfo = string.Format(cultureInfo, GetLanguage("连接关闭成功"));

                CoreConnectModel.SPPortEnable = true;
                CoreConnectModel.SPBaudRateEnable = true;
                CoreConnectModel.SPDataBitsEnable = true;
                CoreConnectModel.SPStopBitsEnable = true;
                CoreConnectModel.SPParityEnable = true;

                // Only the auto-save label is set to stopped; the SaveRecv flag itself is left as
                // it was.
                RecvModel.RecvAutoSave = string.Format(cultureInfo, GetLanguage("已停止"));

                SetRevHeader();

                DepictInfo = string.Format(cultureInfo, GetLanguage("连接已关闭"));

                // Returns true when the device reports closed; an IOException from CloseDevice
                // skips every UI update below it and returns false.
                return !deviceModel.isOpen;
            }
            catch (IOException e)
            {
                DepictInfo = string.Format(cultureInfo, GetLanguage("[{0}]连接处于无效状态"), e.HResult.ToString("X", cultureInfo));
                return false;
            }
        }
        #endregion

        #region 发送操作
        /// <summary>
        /// 
        /// 发送操作
        /// 
        /// </summary>
        public bool HexSend
        {
            get { return _HexSend; }
            set
            {
                // The hint changes only on a real change: turning hex on shows the expected input
                // form, space-separated byte pairs such as A0 B1 C2 D3, and turning it off
                // restores the default title.
                if (_HexSend != value)
                {
                    _HexSend = value;
                    this.RaisePropertyChanged("HexSend");
                    if (HexSend)
                    {
                        DepictInfo = string.Format(cultureInfo, GetLanguage("请输入十六进制数据用空格隔开，比如A0 B1 C2 D3"));
                    }
                    else
                    {
                        DepictInfo = string.Format(cultureInfo, GetLanguage("串行端口调试助手"));
                    }
                }

            }
        }

        #region AutoSend

        /// <summary>
        /// 自动发送
        /// </summary>
        public Thread AutoSendDispatcherTimer = null;

        /// <summary>
        /// Milliseconds the sender thread sleeps before each Send; 10 is only the default until
        /// StartAutoSendTimer stores the chosen value.
        /// </summary>
        int interval = 10;

        /// <summary>
        /// Serializes StartAutoSendTimer so two concurrent starts cannot each create a thread;
        /// StopAutoSendTimer takes no lock when the setter or Dispose calls it directly.
        /// </summary>
        object autoSendLock = new object();
        private bool _AutoSend;

        public bool AutoSend
        {
            get { return _AutoSend; }
            set
            {

                // With no open connection the assignment is dropped: _AutoSend keeps its old
                // value, no change is raised and no thread starts or stops.
                WITCoreConnect coreConnect = deviceModel.coreConnect;

                if (coreConnect != null && deviceModel.isOpen)
                {
                    if (_AutoSend != value)
                    {
                        _AutoSend = value;
                        this.RaisePropertyChanged("AutoSend");
                    }
                    if (AutoSend)
                    {
                        // AutoSendNum must be positive; with 0 or less only the hint is shown,
                        // while _AutoSend has already become true and no thread runs.
                        if (SendModel.AutoSendNum > 0)
                        {
                            // Every set to true restarts the thread with the current interval.
                            StartAutoSendTimer(SendModel.AutoSendNum);
                        }
                        else
                        {
                            DepictInfo = string.Format(cultureInfo, GetLanguage("请输入正确的发送时间间隔"));
                        }

                    }
                    else
                    {
                        // A false value stops the sender thread; while the device is open, CloseSP
                        // also reaches this branch through its AutoSend assignment.
                        StopAutoSendTimer();
                    }
                }
            }
        }

        /// <summary>
        /// Sends the send-window contents every interval milliseconds until the thread is aborted,
        /// which CloseSP and Dispose also do.
        /// </summary>
        public void AutoSendDispatcherTimer_Tick()
        {
            // Sleeps first and then sends, so with an interval of 100 the first Send happens about
            // 100 ms after start; Send and its RecvModel updates run on this background thread.
            while (true)
            {
                Thread.Sleep(interval);
                Send();
            }
        }

        public void StartAutoSendTimer(int interval)
        {
            lock (autoSendLock)
            {
                // Stopping first keeps at most one sender thread, so a restart changes the
                // interval rather than adding a second loop.
                StopAutoSendTimer();
                this.interval = interval;
                AutoSendDispatcherTimer = new Thread(AutoSendDispatcherTimer_Tick);
                // Background threads do not keep the process alive when the window closes.
                AutoSendDispatcherTimer.IsBackground = true;
                AutoSendDispatcherTimer.Start();
            }
        }

        public void StopAutoSendTimer()
        {
            if (AutoSendDispatcherTimer != null)
            {
                // Abort raises ThreadAbortException inside the sender thread, which ends its
                // endless loop, possibly while a Send is running.
                AutoSendDispatcherTimer.Abort();
                AutoSendDispatcherTimer = null;
            }
        }

        #endregion


        /// <summary>
        /// Default radius 5; unlike DepictInfo, the setter raises the change on every assignment,
        /// even an unchanged value.
        /// </summary>
        private int _CRadius = 5;
        public int CRadius
        {
            get { return _CRadius; }
            set { _CRadius = value; this.RaisePropertyChanged("CRadius"); }
        }

        /// <summary>
        /// 从发送窗口中发送数据
        /// </summary>
        public void Send()
        {
            // CR/LF is passed on; CR or LF alone is appended here, in text mode only.
            string lineEnd = HexSend ? "" : SendModel.CrEnable ? "\r" : SendModel.LfEnable ? "\n" : "";
            // Example: SendData "AB" with CR selected sends "AB\r"; with CR/LF selected it passes
            // "AB" and the overload adds "\r\n"; with HexSend on, no terminator is added at all.
            Send(SendModel.SendData + lineEnd, HexSend, SendModel.Crc16Send, SendModel.SumSend, SendModel.CrLfEnable);
        }
        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="SendStr">发送数据</param>
        /// <param name="HexSend">true 十六进制发送，false 字符串发送</param>
        /// <param name="Crc16Send">true crc16发送，false 不发送</param>
        public void Send(string SendStr, bool HexSend, bool Crc16Send, bool SumSend, bool CrLfEnable)
        {
            try
            {
                // A fresh builder per call holds only this send's echo line, which is then added
                // to the receive area.
                StringBuilder SendDataString = new StringBuilder();// 情况全局变量的值
                WITCoreConnect coreConnect = deviceModel.coreConnect;
                // With no open connection nothing is sent, no counter changes and no message
                // appears.
                if (coreConnect != null && deviceModel.isOpen)
                {
                    int SendLen = 0;// 需要发送的数据长度
                    byte[] WriteBuffer = new byte[0];
                    if (HexSend)
                    {
                        // Hex mode parses the typed text into bytes; input that cannot be parsed
                        // ends in one of the catch handlers below.
                        WriteBuffer = ByteArrayConvert.hexStringToByteArray(SendStr);
                        // Checksums are added in this order: the ToModbus bytes first, then the
                        // sum byte, which is computed over data plus those bytes. For data 01 03
                        // with both options on, the sum covers 01 03 and the appended ToModbus
                        // bytes.
                        if (Crc16Send)
                        {
                            byte[] crc_byte = AutoResponseModel.ToModbus(WriteBuffer);
                            List<byte> sendList = WriteBuffer.ToList();
                            sendList.AddRange(crc_byte);
                            WriteBuffer = sendList.ToArray();
                        }
                        if (SumSend)
                        {
                            byte sum_byte = WITProtocolUtils.ToSUM(WriteBuffer);
                            List<byte> sendList = WriteBuffer.ToList();
                            sendList.Add(sum_byte);
                            WriteBuffer = sendList.ToArray();
                        }
                        // The echo is written only with ShowSend on, and starts with a newline
                        // only when the receive area already holds text, so the first line has no
                        // blank line above it.
                        if (RecvModel.ShowSend)
                        {
                            if (!RecvModel.RecvData.Equals(""))
                            {
                                SendDataString.Append("\n");
                            }
                            // The hex echo uses a time without brackets, while the text echo below
                            // puts it in brackets.
                            SendDataString.Append(DateTime.Now.ToString("HH:mm:ss.fff "));
                            SendDataString.Append(GetLanguage("发送："));
                            SendDataString.Append(ByteArrayConvert.byteArrayToHexString(WriteBuffer));
                            RecvModel.RecvData += SendDataString.ToString();
                        }
                    }
                    else
                    {
                        // CrLfEnable takes effect only in text mode; in hex mode it is ignored.
                        if (CrLfEnable)
                        {
                            SendStr += "\r\n";
                        }
                        // Encoding.Default is the system's ANSI code page on .NET Framework, so
                        // the bytes for non-ASCII text depend on the machine's settings.
                        WriteBuffer = Encoding.Default.GetBytes(SendStr);
                        if (RecvModel.ShowSend)
                        {
                            if (!RecvModel.RecvData.Equals(""))
                            {
                                SendDataString.Append("\n");
                            }
                            SendDataString.Append(DateTime.Now.ToString("[HH:mm:ss.fff] "));
                            SendDataString.Append(GetLanguage("发<-："));
                            SendDataString.Append(SendStr);
                            RecvModel.RecvData += SendDataString.ToString();
                        }
                    }
                    // The length is taken after conversion, so the counters include the checksum
                    // and line-ending bytes.
                    SendLen = WriteBuffer.Length;
                    //串口发送
                    coreConnect.SendData(WriteBuffer);

                    SendModel.SendDataCount += SendLen;
                    // SRSCount counts bytes since the last refresh; once more than 1000 ms have
                    // passed since SRSTime, SendMsg shows the total and that window count, which
                    // is then reset. Example: total 500, window 120 gives the format filled with
                    // 500 and 120.
                    SRSCount += SendLen;
                    if ((DateTime.Now - SRSTime).TotalMilliseconds > 1000)
                    {
                        SRSTime = DateTime.Now;
                        SendModel.SendMsg = string.Format(SendModel.SendMsgFormat, SendModel.SendDataCount, SRSCount);
                        SRSCount = 0;
                    }
                }
            }
            catch (ArgumentException)
            {
                // The three specific types share one message; any other exception falls to the
                // general handler, which shows the exception's own text.
                DepictInfo = string.Format(cultureInfo, GetLanguage("发送异常，请检查发送数据"));
            }
            catch (InvalidOperationException)
            {
                DepictInfo = string.Format(cultureInfo, GetLanguage("发送异常，请检查发送数据"));
            }
            catch (FormatException)
            {
                DepictInfo = string.Format(cultureInfo, GetLanguage("发送异常，请检查发送数据"));
            }
            catch (Exception e)
            {
                // A ThreadAbortException from StopAutoSendTimer that lands inside Send is caught
                // here as well, so its message may be shown; the runtime rethrows it at the end of
                // the handler, and the thread still ends.
                DepictInfo = string.Format(cultureInfo, e.Message);
            }
        }
        #endregion

        #region 接收操作
        /// <summary>
        /// 
        /// 接收操作
        /// 
        /// </summary>

        #region 是否保存
        /// <summary>
        /// 是否保存
        /// </summary>
        public bool _SaveRecv;

        public bool SaveRecv
        {
            get { return _SaveRecv; }
            set
            {
                // The stored value changes, and the change is raised, only when it differs.
                if (_SaveRecv != value)
                {
                    _SaveRecv = value;
                    this.RaisePropertyChanged("SaveRecv");
                }
                // Unlike HexSend, the hint here is written on every assignment, even an unchanged
                // one, so the constructor's SaveRecv = false replaces the earlier title with the
                // default text.
                if (SaveRecv)
                {
                    DepictInfo = GetLanguage("接收数据默认保存在程序基目录，可以点击路径选择操作更换");
                }
                else
                {
                    DepictInfo = GetLanguage("串行端口调试助手");
                }
            }
        }

        public void SaveRecvPath()
        {
            // The proposed file name is today's date in yyyyMMdd form; cancelling leaves
            // DataRecvPath unchanged.
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Title = string.Format(cultureInfo, GetLanguage(GetLanguage("接收数据路径选择")));
            dialog.FileName = string.Format(cultureInfo, "{0}", DateTime.Now.ToString("yyyyMMdd", cultureInfo));
            dialog.Filter = string.Format(cultureInfo, GetLanguage("文本文件|*.txt"));
            var result = dialog.ShowDialog();
            if (result == true)
            {
                DataRecvPath = dialog.FileName;
            }
        }
        #endregion
        /// <summary>
        /// 清空接收
        /// </summary>
        public void ClarReceData()
        {
            // Clears only the text; RecvDataCount and the header are kept, and ClearCount resets
            // those.
            RecvModel.RecvData = "";
        }
        /// <summary>
        /// 清除发送缓冲区
        /// </summary>
        public void ClearSendData()
        {
            SendModel.SendData = string.Empty;
        }
        /// <summary>
        /// 清除接收计数器、发送计数器
        /// </summary>
        public void ClearCount()
        {
            // Resets both totals and shows the send message with a window count of 0; SRSCount and
            // SRSTime keep their values.
            RecvModel.RecvDataCount = 0;
            SetRevHeader();
            SendModel.SendDataCount = 0;
            SendModel.SendMsg = string.Format(SendModel.SendMsgFormat, SendModel.SendDataCount, 0);
        }
        /// <summary>
        /// One builder reused for every received chunk and cleared at the start of each call, so
        /// each chunk's text is built from empty.
        /// </summary>
        StringBuilder recvDataStr = new StringBuilder();
        /// <summary>
        /// 核心接收数据
        /// </summary>
        /// <param name="data"></param>
        public void DataReceived(byte[] data)
        {
            // When receiving is paused or the chunk is empty, nothing is displayed, but saving,
            // counting and auto-response below still run.
            if (RecvModel.EnableRecv && data.Length != 0)// 允许接收才接收，且保证数据不为空
            {
                recvDataStr.Clear();
                // ShowSend also decides whether received chunks get the timestamp and the receive
                // marker.
                if (RecvModel.ShowSend)
                {
                    recvDataStr.Append("\n");
                    recvDataStr.Append(DateTime.Now.ToString("[HH:mm:ss.fff] "));
                    recvDataStr.Append(GetLanguage("收->："));
                }
                // Hex display adds a trailing space so that consecutive chunks stay separated.
                if (RecvModel.HexRecv)
                {
                    recvDataStr.Append(ByteArrayConvert.byteArrayToHexString(data));
                    recvDataStr.Append(" ");
                }
                else
                {
                    recvDataStr.Append(Encoding.Default.GetString(data));
                }
                // Saving below depends on neither EnableRecv nor HexRecv: it always writes the
                // bytes decoded with Encoding.Default.
                RecvModel.RecvData += recvDataStr.ToString();
            }
            // 自动保存
            if (SaveRecv)
            {
                // 存储
                SaveRecvData(Encoding.Default.GetString(data));
            }
            else
            {
            }


            // The count also grows while receiving is paused, and the header text is not refreshed
            // here.
            RecvModel.RecvDataCount += data.Length;
            // 如果接收区的数据长度大于20k，将前面的数据剔除
            if (RecvModel.RecvData.Length > 20480)
            {
                // Keeps only the last 20480 characters: with 25000 characters the substring starts
                // at 4520, which can cut the oldest line in the middle.
                RecvModel.RecvData = RecvModel.RecvData.Substring(RecvModel.RecvData.Length - 20480, 20480);
            }
            // Auto-response runs on the same call after display and saving, so its delays hold up
            // the handling of the next chunk.
            AutoRespose(data);
        }
        /// <summary>
        /// 自动回复
        /// </summary>
        public void AutoRespose(byte[] recvData)
        {
            //自动回复开启后，根据数据项数，接收到符合条件的数据就回复
            if (AutoResponseModel.AutoResponseEnable)
            {
                // Builds uppercase pairs with a trailing space; bytes 0x01 0x0A give "01 0A ",
                // which is trimmed to "01 0A" before comparison.
                string hexRecvStr = "";
                foreach (byte recvByte in recvData)
                {
                    hexRecvStr += string.Format(cultureInfo, "{0:X2} ", recvByte);
                }

                // Text matching compares the whole chunk exactly, so a message split across two
                // DataReceived calls matches no item.
                string strRecvStr = Encoding.Default.GetString(recvData);

                ObservableCollection<AViewItem> viewItems = AutoResponseModel.Items;
                if (viewItems != null && viewItems.Count > 0)
                {
                    // Every matching item replies, in list order; two items with the same trigger
                    // both send.
                    for (int i = 0; i < viewItems.Count; i++)
                    {
                        AViewItem viewItem = viewItems[i];
                        bool flag = false;
                        if (viewItem.HexRecevie)//16进制比较
                        {
                            // The comparison is case-sensitive and trims only the ends, so an item
                            // written as "01 0a" or "01  0A" does not match "01 0A".
                            flag = hexRecvStr.Trim().Equals(viewItem.Recevie.Trim());
                        }
                        else//字符串比较
                        {
                            flag = strRecvStr.Equals(viewItem.Recevie);
                        }
                        if (flag)//相等
                        {
                            // The delay blocks this receiving call for the item's Delay in
                            // milliseconds before the reply goes out.
                            Thread.Sleep(viewItem.Delay);//延时

                            //发送逻辑
                            try
                            {
                                WITCoreConnect coreConnect = deviceModel.coreConnect;
                                if (coreConnect != null && deviceModel.isOpen)
                                {
                                    int SendLen = 0;// 需要发送的数据长度
                                    if (viewItem.HexSend)
                                    {
                                        // Empty entries are dropped, so extra spaces are fine.
                                        // Each token is parsed as hex: "A0 B1" gives A0 and B1,
                                        // "1FF" throws OverflowException and "ZZ" throws
                                        // FormatException, both handled below.
                                        string[] byteStrs = viewItem.Send.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                                        byte[] writeBuffer = new byte[byteStrs.Length];
                                        foreach (string byteStr in byteStrs)
                                        {
                                            writeBuffer[SendLen++] = byte.Parse(byteStr, NumberStyles.AllowHexSpecifier, cultureInfo);
                                        }

                                        // Hex replies are sent exactly as typed, with no checksum
                                        // added.
                                        coreConnect.SendData(writeBuffer);//发送数据

                                        if (RecvModel.ShowSend)
                                        {
                                            if (!RecvModel.RecvData.Equals(""))
                                            {
                                                RecvModel.RecvData += "\n";
                                            }
                                            RecvModel.RecvData += GetLanguage("发送：") + ByteArrayConvert.byteArrayToHexString(writeBuffer) + "\n";
                                        }
                                    }
                                    else
                                    {
                                        string sendText = viewItem.Send;
                                        // AppendCrLf adds "\r\n" before encoding, so the line
                                        // ending is covered by the checksum below.
                                        if (viewItem.AppendCrLf)
                                        {
                                            sendText += "\r\n";
                                        }

                                        byte[] writeBuffer = Encoding.Default.GetBytes(sendText);
                                        SendLen = Encoding.Default.GetByteCount(sendText);
                                        //计算校验
                                        if (XStatic.RecevieVerifyList[0].Equals(viewItem.RecevieVerify))
                                        {
                                            // Checksum bytes are added only in text mode, when the
                                            // item's RecevieVerify equals the first entry of
                                            // XStatic.RecevieVerifyList.
                                            byte[] crc_byte = AutoResponseModel.ToModbus(writeBuffer);
                                            List<byte> sendList = writeBuffer.ToList();
                                            sendList.AddRange(crc_byte);
                                            writeBuffer = sendList.ToArray();
                                            SendLen = writeBuffer.Length;
                                        }

                                        coreConnect.SendData(writeBuffer);//发送数据

                                        if (RecvModel.ShowSend)
                                        {
                                            // The echo shows sendText, without the appended
                                            // checksum bytes.
                                            RecvModel.RecvData += "\n" + GetLanguage("发送：") + sendText + "\n";
                                        }
                                    }
                                }
                            }
                            catch (ArgumentException)
                            {
                                // Only these four exception types are handled; any other exception
                                // from SendData leaves AutoRespose and DataReceived.
                                DepictInfo = string.Format(cultureInfo, GetLanguage("自动回复：发送异常，请检查发送数据"));
                            }
                            catch (InvalidOperationException)
                            {
                                DepictInfo = string.Format(cultureInfo, GetLanguage("自动回复：发送异常，请检查发送数据"));
                            }
                            catch (FormatException)
                            {
                                DepictInfo = string.Format(cultureInfo, GetLanguage("自动回复：发送异常，请检查发送数据"));
                            }
                            catch (OverflowException)
                            {
                                DepictInfo = string.Format(cultureInfo, GetLanguage("自动回复：发送异常，请检查发送数据"));
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// 存储数据
        /// </summary>
        public void SaveRecvData(string ReceData)
        {
            try
            {
                // With no chosen path, the ReceData folder is created under the base directory,
                // and CreateDirectory does nothing if the folder already exists.
                if (DataRecvPath == null)//自动保存在项目目录
                {
                    Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "\\ReceData\\");
                    // Each call opens the file in append mode and closes it again, so one file per
                    // day collects all chunks, for example ReceData\20240102.txt. The write is done
                    // before the next chunk is handled, so two chunks never open the file at once.
                    using (var receDataWriter = new StreamWriter(AppDomain.CurrentDomain.BaseDirectory + "\\ReceData\\" + DateTime.Now.ToString("yyyyMMdd", cultureInfo) + ".txt", true))
                    {
                        receDataWriter.Write(ReceData);
                    }
                }
                else//自动保存在文件选择目录
                {
                    // A chosen file is also opened in append mode, so all sessions and days go
                    // into that one file.
                    using (var receDataWriter = new StreamWriter(DataRecvPath, true))
                    {
                        receDataWriter.Write(ReceData);

                    }
                }
            }
            catch
            {
                // Any failure shows a message and marks auto-save as stopped in the header, but
                // SaveRecv stays true, so the next chunk tries to save again.
                DepictInfo = string.Format(cultureInfo, GetLanguage("接收数据保存失败"));
                RecvModel.RecvAutoSave = string.Format(cultureInfo, GetLanguage("已停止"));
                SetRevHeader();
            }
        }
        #endregion
        /// <summary>
        /// Start of the current one-second window for the send rate in SendMsg; Send updates it
        /// together with SRSCount, from the UI or the sender thread.
        /// </summary>
        private DateTime SRSTime = DateTime.Now;
        private int SRSCount = 0;

        public void searchProtName()
        {
            // Delegates the port search to CoreConnectModel.
            CoreConnectModel.searchProtName();
        }


        #region 开始停止操作
        public void Enable_Recv()
        {
            // Toggles receiving, updates the state label and rebuilds the header so it shows the
            // new state.
            RecvModel.EnableRecv = !RecvModel.EnableRecv;
            if (RecvModel.EnableRecv)
                RecvModel.RecvEnable = GetLanguage("允许");
            else
                RecvModel.RecvEnable = GetLanguage("暂停");
            SetRevHeader();
        }
        /// <summary>
        /// 接收区Header
        /// </summary>
        public void SetRevHeader()
        {
            // The header is a formatted snapshot of the count, the auto-save label and the state
            // label, rebuilt only when a method here calls this again.
            RecvModel.RecvHeader = string.Format(GetLanguage("接收区：已接收{0}字节，接收自动保存[{1}]，接收状态[{2}]"),
                RecvModel.RecvDataCount,
                RecvModel.RecvAutoSave,
                RecvModel.RecvEnable
                );
        }
        #endregion

        
        #region 释放操作

        #region IDisposable Support
        /// <summary>
        /// Makes Dispose run its work only once; a second call finds it true and does nothing.
        /// </summary>
        private bool disposedValue = false; // 要检测冗余调用

        //释放模型
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The sender thread is stopped before the device closes, so no Send runs against a
            // closing device.
            if (!disposedValue)
            {
                if (disposing)
                {
                }

                StopAutoSendTimer();
                deviceModel.CloseDevice();
                // After this, deviceModel is null and disposedValue keeps the cleanup from running
                // again.
                deviceModel = null;

                disposedValue = true;
            }
        }
        #endregion
        #endregion
        public MainWindowViewModel(MainWindow mainWindow) : base()
        {
            this.mainWindow = mainWindow;
            //新建连接
            this.deviceModel.coreConnect = new WITCoreConnect();
            this.deviceModel.coreConnectConfig = new ConnectConfig();
            {
                /// <summary>
                /// 
                /// 帮助信息滚动区域操作
                /// 
                /// </summary>
                HelpModel = new HelpModel();
                // Each model is created and then given its context call before the next one; these
                // must exist before the property assignments at the end of the constructor.
                HelpModel.HelpDataContext();
                /// <summary>
                /// 
                /// 接收区操作
                /// 
                /// </summary>
                RecvModel = new RecvModel();
                RecvModel.RecvDataContext();
                /// <summary>
                /// 
                /// 发送区操作
                /// 
                /// </summary>
                SendModel = new SendModel();
                SendModel.SendDataContext();
                /// <summary>
                /// 
                /// 核心操作
                /// 
                /// </summary>
                CoreConnectModel = new CoreConnectModel();
                CoreConnectModel.CoreConnectDataContext();

                //自动回复

                AutoResponseModel = new AutoResponseModel();
                AutoResponseModel.AutoResponseContext();

                //JSScript模型
                JSScriptModel = new JSScriptModel();
                //多条发送

                MutiSendModel = new MutiSendModel();
                // MutiSendModel receives this view model through its context call.
                MutiSendModel.MutiSendModelContext(this);

                // This title is shown only briefly: the SaveRecv assignment below replaces it with
                // the default status text.
                DepictInfo = string.Format(cultureInfo, GetLanguage("WIT-COM调试助手"));
                /// <summary>
                /// 
                /// 定时操作
                /// 
                /// </summary>
                TimerModel = new TimerModel();
                // TimerModel is built last because it takes the RecvModel already created above,
                // along with the window.
                TimerModel.TimerDataContext(RecvModel, mainWindow);
            }
            // These assignments run after every model exists. HexSend = false changes nothing,
            // since false is already its default. AutoSend = false is dropped because the device
            // is not open. SaveRecv = false always rewrites the status text.
            HexSend = false;
            AutoSend = false;
            SaveRecv = false;
            SetRevHeader();
        }
    }
}
