// Stands in for the WITCommunication library's interfaces, enums and settings (no registry serves
// that library).
using System.Net;

namespace WITCommunication.Abstract
{
    public interface DataReceivedInterface
    {
        void DataReceived(byte[] data);
    }
}

namespace WITCommunication.Enum
{
    public enum ProtocolType
    {
        WITProtocol
    }
}

namespace WITCommunication.Base
{
    public class AsciiKeyPattern
    {
    }
}

namespace WITCommunication.Component
{
    public enum ConnectType
    {
        SerialPort,
        UDP,
        TCPServer,
        TCPClient
    }
}

namespace WITCommunication.Config
{
    public class ConnectConfig
    {
        public SerialPortConfig serialPortConfig = new SerialPortConfig();
        public UdpClientConfig udpClientConfig = new UdpClientConfig();
        public TcpServerConfig tcpServerConfig = new TcpServerConfig();
        public TcpClientConfig tcpClientConfig = new TcpClientConfig();
    }

    public class SerialPortConfig
    {
        public string PortName;
        public int BaudRate = 9600;
    }

    public class UdpClientConfig
    {
        public IPEndPoint localIpPoint;
        public IPEndPoint remoteIpPoint;
    }

    public class TcpServerConfig
    {
        public IPEndPoint endPoint;
    }

    public class TcpClientConfig
    {
        public string IP;
        public int Port;
    }
}
