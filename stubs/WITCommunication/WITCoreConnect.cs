// Stands in for the WITCommunication library's connection (no registry serves that library): a
// serial port, a UDP client, a TCP server or a TCP client, whose received chunks go to every
// registered receiver on a background thread.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using WITCommunication.Abstract;
using WITCommunication.Config;

namespace WITCommunication.Component
{
    public class WITCoreConnect
    {
        private ConnectType connectType = ConnectType.SerialPort;
        private ConnectConfig config = new ConnectConfig();
        private readonly List<DataReceivedInterface> receivers = new List<DataReceivedInterface>();
        private SerialPort serialPort;
        private UdpClient udpClient;
        private TcpListener tcpListener;
        // The server's accepted clients, or the one client of a TCP client connection.
        private readonly List<TcpClient> tcpClients = new List<TcpClient>();

        public void SetConnectType(ConnectType connectType)
        {
            this.connectType = connectType;
        }

        public ConnectConfig GetConfig()
        {
            return config;
        }

        public void RegisterReceivedObj(DataReceivedInterface receiver)
        {
            lock (receivers) receivers.Add(receiver);
        }

        public void LogoutReceivedObj(DataReceivedInterface receiver)
        {
            lock (receivers) receivers.Remove(receiver);
        }

        /// <summary>
        /// Opens the connection of the current type; throws when it can't.
        /// </summary>
        public void Open(ConnectConfig connectConfig)
        {
            config = connectConfig;
            switch (connectType)
            {
                case ConnectType.SerialPort:
                    SerialPort port = new SerialPort(config.serialPortConfig.PortName, config.serialPortConfig.BaudRate);
                    port.Open();
                    serialPort = port;
                    byte[] portBuffer = new byte[4096];
                    Receive(() => Copy(portBuffer, port.BaseStream.Read(portBuffer, 0, portBuffer.Length)), null);
                    break;
                case ConnectType.UDP:
                    UdpClient udp = new UdpClient(config.udpClientConfig.localIpPoint);
                    udpClient = udp;
                    Receive(() =>
                    {
                        IPEndPoint from = null;
                        try
                        {
                            return udp.Receive(ref from);
                        }
                        catch (SocketException e) when (e.SocketErrorCode == SocketError.ConnectionReset)
                        {
                            // Windows reports an earlier datagram that nobody took; the socket stays usable.
                            return new byte[0];
                        }
                    }, null);
                    break;
                case ConnectType.TCPServer:
                    TcpListener listener = new TcpListener(config.tcpServerConfig.endPoint);
                    listener.Start();
                    tcpListener = listener;
                    Thread accept = new Thread(() =>
                    {
                        try
                        {
                            while (true) ReceiveFrom(listener.AcceptTcpClient());
                        }
                        catch (Exception)
                        {
                            // The listener was stopped.
                        }
                    });
                    accept.IsBackground = true;
                    accept.Start();
                    break;
                case ConnectType.TCPClient:
                    TcpClient client = new TcpClient();
                    client.Connect(config.tcpClientConfig.IP, config.tcpClientConfig.Port);
                    ReceiveFrom(client);
                    break;
            }
        }

        public void Close()
        {
            serialPort?.Close();
            serialPort = null;
            udpClient?.Close();
            udpClient = null;
            tcpListener?.Stop();
            tcpListener = null;
            lock (tcpClients)
            {
                foreach (TcpClient client in tcpClients) client.Close();
                tcpClients.Clear();
            }
        }

        /// <summary>
        /// Sends to the serial port, to the UDP remote end point, or to every connected TCP peer.
        /// </summary>
        public void SendData(byte[] data)
        {
            switch (connectType)
            {
                case ConnectType.SerialPort:
                    serialPort.Write(data, 0, data.Length);
                    break;
                case ConnectType.UDP:
                    udpClient.Send(data, data.Length, config.udpClientConfig.remoteIpPoint);
                    break;
                default:
                    TcpClient[] clients;
                    lock (tcpClients) clients = tcpClients.ToArray();
                    foreach (TcpClient client in clients) client.GetStream().Write(data, 0, data.Length);
                    break;
            }
        }

        private void ReceiveFrom(TcpClient client)
        {
            lock (tcpClients) tcpClients.Add(client);
            NetworkStream stream = client.GetStream();
            byte[] buffer = new byte[4096];
            Receive(() =>
            {
                int count = stream.Read(buffer, 0, buffer.Length);
                // A count of 0 means the peer closed the connection.
                return count > 0 ? Copy(buffer, count) : null;
            }, () =>
            {
                lock (tcpClients) tcpClients.Remove(client);
                client.Close();
            });
        }

        private static byte[] Copy(byte[] buffer, int count)
        {
            byte[] chunk = new byte[count];
            Array.Copy(buffer, chunk, count);
            return chunk;
        }

        /// <summary>
        /// Reads chunks on a background thread and hands each to every receiver, until read
        /// returns null or throws because the connection closed; then runs closed.
        /// </summary>
        private void Receive(Func<byte[]> read, Action closed)
        {
            Thread thread = new Thread(() =>
            {
                while (true)
                {
                    byte[] chunk;
                    try
                    {
                        chunk = read();
                    }
                    catch (Exception)
                    {
                        chunk = null;
                    }
                    if (chunk == null)
                    {
                        closed?.Invoke();
                        return;
                    }
                    DataReceivedInterface[] targets;
                    lock (receivers) targets = receivers.ToArray();
                    foreach (DataReceivedInterface target in targets) target.DataReceived(chunk);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
