// Stand-in for an NTP time server (there is no network time source here): a small SNTP server on UDP at
// 127.0.0.1 that answers client requests with this machine's UTC time, plus an offset that the start
// (--ntp <days>) or a test sets.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace NtpStandIn
{
    public sealed class NtpServer : IDisposable
    {
        static readonly DateTime Epoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        Socket _socket;
        Thread _thread;

        /// <summary>Added to the machine's clock in every answer.</summary>
        public TimeSpan Offset { get; set; }

        /// <summary>Starts listening on a free port of 127.0.0.1 and returns the port.</summary>
        public int Start()
        {
            if (_socket != null) throw new InvalidOperationException("The NTP server is already running.");
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            _socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            Socket socket = _socket;
            _thread = new Thread(() => Serve(socket)) { IsBackground = true, Name = "NtpServer" };
            _thread.Start();
            return ((IPEndPoint)socket.LocalEndPoint).Port;
        }

        public void Stop()
        {
            Socket socket = _socket;
            if (socket == null) return;
            _socket = null;
            socket.Close();
            _thread.Join(1000);
            _thread = null;
        }

        public void Dispose() { Stop(); }

        void Serve(Socket socket)
        {
            var buffer = new byte[512];
            while (true)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int length;
                try { length = socket.ReceiveFrom(buffer, ref from); }
                catch (SocketException) { if (socket == _socket) continue; return; }
                catch (ObjectDisposedException) { return; }

                // Only client requests (mode 3) of at least the 48-byte header are answered.
                if (length < 48 || (buffer[0] & 0x07) != 3) continue;
                byte[] reply = Reply(buffer);
                try { socket.SendTo(reply, from); }
                catch (SocketException) { }
                catch (ObjectDisposedException) { return; }
            }
        }

        byte[] Reply(byte[] request)
        {
            DateTime now = DateTime.UtcNow + Offset;
            var reply = new byte[48];
            int version = (request[0] >> 3) & 0x07;
            reply[0] = (byte)((version << 3) | 4);  // no leap warning, the client's version, mode 4 (server)
            reply[1] = 1;                           // stratum 1: a primary reference
            reply[2] = request[2];                  // poll interval, as asked
            reply[3] = unchecked((byte)(-20));      // precision of about a microsecond
            reply[12] = (byte)'L'; reply[13] = (byte)'O'; reply[14] = (byte)'C'; reply[15] = (byte)'L';
            WriteTimestamp(reply, 16, now);                // reference timestamp
            Array.Copy(request, 40, reply, 24, 8);         // originate: the client's transmit timestamp
            WriteTimestamp(reply, 32, now);                // receive timestamp
            WriteTimestamp(reply, 40, now);                // transmit timestamp
            return reply;
        }

        /// <summary>Seconds since 1900 and the fraction in units of 2^-32 s, both big-endian.</summary>
        static void WriteTimestamp(byte[] data, int offset, DateTime utc)
        {
            long ticks = (utc - Epoch).Ticks;
            ulong seconds = (ulong)(ticks / TimeSpan.TicksPerSecond);
            ulong fraction = (ulong)(ticks % TimeSpan.TicksPerSecond) * 0x100000000UL / TimeSpan.TicksPerSecond;
            for (int i = 3; i >= 0; i--) { data[offset + i] = (byte)(seconds & 0xFF); seconds >>= 8; }
            for (int i = 7; i >= 4; i--) { data[offset + i] = (byte)(fraction & 0xFF); fraction >>= 8; }
        }
    }
}
