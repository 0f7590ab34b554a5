using System;
using System.Net;
using System.Net.Sockets;

namespace Networking {
	public class NtpClient {
		// The server GetNetworkTime() asks; the start may point it at a server of this machine.
		public static string server = "pool.ntp.org";
		public static int port = 123;

		/// <summary>
		///     This function queries a NTP server and returns the current network time
		/// </summary>
		/// <returns>The network time, converted to local time</returns>
		public static DateTime GetNetworkTime() {
			try {
				return GetNetworkTime(server);   
			} catch (Exception) {
				// Any failure, including DNS, socket errors or timeouts, gives DateTime.MinValue,
				// which callers must treat as no network time.
				return DateTime.MinValue;
			}
		}

		/// <summary>
		///     Makes an SNTP Request
		/// </summary>
		/// <param name="ntpServer">The host name of the NTP server to query the time from</param>
		/// <returns>Returns the time on the NTP server, converted to local time</returns>
		/// <exception cref="ArgumentException">This exception is thrown if we cannot resolve an IP address from the provided host name</exception>
		/// <exception cref="SocketException">This exception is thrown if we cannot reach the provided NTP server</exception>
		public static DateTime GetNetworkTime(string ntpServer) {
			// get IP from host name
			// The socket below is IPv4, so only an IPv4 address can be asked.
			var addresses = Array.FindAll(Dns.GetHostEntry(ntpServer).AddressList, a => a.AddressFamily == AddressFamily.InterNetwork);

			if (addresses == null || addresses.Length == 0) {
				throw new ArgumentException("Could not resolve ip address from '" + ntpServer + "'.", "ntpServer");
			}

			// Create an endpoint to connect to
			var ep = new IPEndPoint(addresses[0], port);
			return GetNetworkTime(ep);
		}

		public static DateTime GetNetworkTime(IPEndPoint ep) {
			// Timeout value in miliseconds
			const int timeout = 1000;

			// get the epoch date for computing the network time
			var epoch = new DateTime(1900, 1, 1);

			// create our socket
			var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

			// set send/receive timeouts
			socket.ReceiveTimeout = timeout;
			socket.SendTimeout = timeout;

			// prepare a new sntp message
			var sntpData = new byte[48];

			// Setting the Leap Indicator, Version Number and Mode values
			sntpData[0] = 0x1B; // LI = 0 (no warning), VN = 3 (IPv4 only), Mode = 3 (Client Mode)

			// all of the other 47 bytes are initialized to zero by default
			for (var i = 1; i < 48; ++i) {
				sntpData[i] = 0;
			}

			try {
				// Connect on a UDP socket only fixes the remote end for Send and Receive; no handshake
				// happens.
				socket.Connect(ep);

				// send the request
				socket.Send(sntpData);

				// receive the response
				socket.Receive(sntpData);
			} finally {
				socket.Close();
			}

			// We're only interested in the transmit timestamp part, Bytes 40-47
			const byte serverReplyTime = 40;

			// Get the seconds and fraction parts
			ulong intPart = 0;
			ulong fractPart = 0;

			for (var i = 0; i <= 3; ++i)
				intPart = 256*intPart + sntpData[serverReplyTime + i];

			for (var i = 4; i <= 7; ++i)
				fractPart = 256 * fractPart + sntpData[serverReplyTime + i];

			// The fraction is in units of 2^-32 seconds; for example 0x80000000 adds 500 ms.
			var milliseconds = intPart * 1000 + (fractPart * 1000) / 0x100000000L;

			// Create date representing the above time
			var timeSpan = TimeSpan.FromTicks((long) milliseconds * TimeSpan.TicksPerMillisecond);
			var networkDateTime = epoch + timeSpan;

			// Convert to local time
			var offsetAmount = TimeZone.CurrentTimeZone.GetUtcOffset(networkDateTime);
			var networkDateTimeDst = networkDateTime + offsetAmount;

			return networkDateTimeDst;
		}
	}
}
