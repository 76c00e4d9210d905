// Stands in for OpenEventArgs of the websocket-sharp fork the code was written for: the served
// WebSocketSharp-netstandard raises OnOpen with EventArgs.Empty, so the local address is found here.
using System;
using System.Net;
using System.Net.Sockets;

namespace VellaLix.Module.WebSocket
{
    public class OpenEventArgs : EventArgs
    {
        public string LocalIP { get; } = string.Empty;

        public OpenEventArgs(Uri server)
        {
            if (server == null) return;
            try
            {
                using (Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    s.Connect(server.Host, server.Port);
                    LocalIP = ((IPEndPoint)s.LocalEndPoint).Address.ToString();
                }
            }
            catch (SocketException) { }
        }
    }
}
