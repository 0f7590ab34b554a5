using System;
using System.Net;
using System.Net.Sockets;
using Networking;
using NtpStandIn;
using Xunit;

/// <summary>Job 18: the trusted clock.</summary>
public class ClockTests : GameTest
{
    [Fact]
    public void NtpClientReadsTheServersTime()
    {
        using (var server = new NtpServer { Offset = TimeSpan.FromDays(3) })
        {
            server.Start();
            DateTime time = NtpClient.GetNetworkTime(server.EndPoint);
            Assert.InRange((time - DateTime.Now.AddDays(3)).TotalSeconds, -5, 5);
        }
    }

    [Fact]
    public void NtpClientThrowsWhenNoServerAnswers()
    {
        int port;
        using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
        Assert.ThrowsAny<SocketException>(() => NtpClient.GetNetworkTime(new IPEndPoint(IPAddress.Loopback, port)));
    }

    [Fact]
    public void WithoutAServerTheGameFallsBackToTheDeviceClock()
    {
        Start("Menu");
        GameManager gm = GameManager.Instance;
        Assert.True(gm.TimeManagerAvailable());
        Assert.InRange((gm.GetServerOrDeviceTime() - DateTime.Now).TotalSeconds, -5, 5);
    }

    [Fact]
    public void ASavedReferenceKeepsCountingAndALostOneIsRefused()
    {
        Start("Menu");
        GameManager gm = GameManager.Instance;
        var clock = new TimeManager(gm);
        try
        {
            long uptime = Environment.TickCount & int.MaxValue;
            gm.PlayerData.networkDateTimeReference = new DateTime(2020, 1, 1);
            gm.PlayerData.processorTimeReference = uptime - 60000;
            Assert.InRange((clock.GetServerTime() - new DateTime(2020, 1, 1, 0, 1, 0)).TotalSeconds, -5, 5);

            gm.PlayerData.processorTimeReference = uptime + 3600000;
            Assert.Equal(DateTime.MinValue, clock.GetServerTime());
        }
        finally { clock.Destroy(); }
    }
}
