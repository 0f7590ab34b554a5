/*
 * Checks the game's network time: GameManager takes its time from a local NTP server started with
 * a three-day offset, NtpClient throws when nothing answers on a port, and TimeManager derives the
 * current time from a saved network time plus the processor uptime passed since it. The static
 * NtpClient.server and port are pointed at the local server and reset in finally, since every
 * later test reads the same statics.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Networking;
using NtpStandIn;
using Xunit;

/// <summary>The trusted clock.</summary>
public class ClockTests : GameTest
{
    [Fact]
    public void TheGamesClockTakesTheServersTime()
    {
        using (var server = new NtpServer { Offset = TimeSpan.FromDays(3) })
        {
            NtpClient.server = "127.0.0.1";
            // The port returned by Start is the one the client dials.
            NtpClient.port = server.Start();
            try
            {
                Start("Menu");
                // The clock polls on a thread of its own.
                Func<double> off = () => (GameManager.Instance.GetServerOrDeviceTime() - DateTime.Now.AddDays(3)).TotalSeconds;
                // Polls up to 500 times at 10 ms, about five seconds, until the game's time is
                // within five seconds of device time plus three days.
                for (int i = 0; i < 500 && Math.Abs(off()) > 5; i++) Thread.Sleep(10);
                Assert.InRange(off(), -5, 5);
            }
            finally { NtpClient.server = "pool.ntp.org"; NtpClient.port = 123; }
        }
    }

    [Fact]
    public void NtpClientThrowsWhenNoServerAnswers()
    {
        int port;
        // Binding port 0 lets the OS pick a free port; disposing the client closes it again, so
        // nothing listens there when the request is sent.
        using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
        Assert.ThrowsAny<SocketException>(() => NtpClient.GetNetworkTime(new IPEndPoint(IPAddress.Loopback, port)));
    }

    [Fact]
    public void ASavedReferenceKeepsCountingAndALostOneIsRefused()
    {
        Start("Menu");
        GameManager gm = GameManager.Instance;
        var clock = new TimeManager(gm);
        try
        {
            // Stopwatch ticks divided by ticks per millisecond give milliseconds; a reference
            // 60000 below that means one minute has passed since the saved network time.
            long uptime = System.Diagnostics.Stopwatch.GetTimestamp() / (System.Diagnostics.Stopwatch.Frequency / 1000);
            gm.PlayerData.networkDateTimeReference = new DateTime(2020, 1, 1);
            gm.PlayerData.processorTimeReference = uptime - 60000;
            Assert.InRange((clock.GetServerTime() - new DateTime(2020, 1, 1, 0, 1, 0)).TotalSeconds, -5, 5);

            // A reference an hour ahead of the current uptime makes GetServerTime return
            // DateTime.MinValue instead of a time.
            gm.PlayerData.processorTimeReference = uptime + 3600000;
            Assert.Equal(DateTime.MinValue, clock.GetServerTime());
        }
        finally { clock.Destroy(); }
    }
}
