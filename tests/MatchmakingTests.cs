/*
 * Tests matchmaking from the side of the copy that looks for a host. ListHost writes host entries
 * straight into the hosts file in Game.Folder, ClosedPort supplies a port nothing listens on, and
 * Join starts a real host copy before Game.Load so this copy finds and joins it. JoinAndRequest
 * goes on to send the request and waits until the host copy shows its accept dialog. Each test
 * then checks whether this copy ends as client or server after a full host, a failed connection,
 * or a request that is rejected, left unanswered or not made.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>Matchmaking with this process's copy of the game as the one that looks for a host.</summary>
public class MatchmakingTests
{
    const string GameType = "torleza-jank-tank-1990-game";

    static void ListHost(int port, int connected)
    {
        // Appends one tab-separated entry: the game type, "listed", "Open", the port, the count
        // already connected and 2; a count of 2 marks the host as full.
        File.AppendAllLines(Path.Combine(Game.Folder, "hosts"), new[] { string.Join("\t", GameType, "listed", "Open", port, connected, 2) });
    }

    static int ClosedPort()
    {
        // Port 0 lets the system pick a free loopback port; the listener is stopped at once, so a
        // later connect to that port is refused unless another process takes it meanwhile.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>A copy of the example hosts; this copy joins it and is asked whether to request a
    /// game. Returns the copy.</summary>
    static Copy Join()
    {
        Game.NewFolder();
        var host = new Copy("host");
        Copy.Hosts(1);
        Game.Load();
        Copy.Until(() => Game.Find("RequestMultiplayerGame") != null);
        return host;
    }

    /// <summary>Joins and asks for a game. Returns the copy, and when the request was made.</summary>
    static Copy JoinAndRequest(out float asked)
    {
        var host = Join();
        Game.Click("Request");
        asked = Time.realtimeSinceStartup;
        host.WaitFor("show JoinMultiplayerGame");
        return host;
    }

    [Fact]
    public void AFullHostIsNotJoined()
    {
        Game.NewFolder();
        ListHost(ClosedPort(), 2);
        Game.Load();
        Assert.True(Network.isServer);
        Assert.DoesNotContain("log ConnectionFailed", Game.Lines);
    }

    [Fact]
    public void AFailedJoinTriesTheNextHost()
    {
        Game.NewFolder();
        // The closed port is listed first with one of two places taken, so joining it fails and
        // logs ConnectionFailed; Copy.Hosts(2) is called once the real host copy is listed as
        // well, and this copy joins that one next.
        ListHost(ClosedPort(), 1);
        using (var host = new Copy("host"))
        {
            Copy.Hosts(2);
            Game.Load();
            Copy.Until(() => Game.Find("RequestMultiplayerGame") != null);
            Assert.Contains("log ConnectionFailed", Game.Lines);
            Assert.True(Network.isClient);
        }
    }

    [Fact]
    public void ARejectedRequestFallsBackToHosting()
    {
        using (var host = JoinAndRequest(out _))
        {
            host.Send("click Reject");
            Copy.Until(() => Game.Find("OtherPlayerRejected") != null);
            Assert.True(Network.isServer);
        }
    }

    [Fact]
    public void ARequestUnansweredForTwelveSecondsFallsBackToHosting()
    {
        float asked;
        using (var host = JoinAndRequest(out asked))
        {
            // Runs until 11.9 s after the request, on realtimeSinceStartup, so no rejection may
            // show yet; 0.2 s more passes 12 s and the fallback to hosting appears.
            Game.Run(asked + 11.9f - Time.realtimeSinceStartup);
            Assert.Null(Game.Find("OtherPlayerRejected"));
            Game.Run(0.2f);
            Assert.NotNull(Game.Find("OtherPlayerRejected"));
            Assert.True(Network.isServer);
        }
    }

    [Fact]
    public void NotRequestingHostsAndTheOtherCopySeesItLeave()
    {
        using (var host = Join())
        {
            // Declining makes this copy a server at once, and the host copy reports that the
            // player left.
            Game.Click("NotRequest");
            Assert.True(Network.isServer);
            host.WaitFor("show PlayerDisconnected");
        }
    }

    [Fact]
    public void AJoinedCopyThatPlaysAloneGetsEnemiesOnTheNextLevel()
    {
        using (var host = Join())
        {
            Game.Click("NewGame");
            // Level 2 has to spawn enemies even though this copy joined another before playing
            // alone.
            Game.Run(5.2f);
            EnemiesFactory.Instance.killThemAll(false);
            Game.Click("Next");
            Game.Run(0.1f);
            Assert.Equal("2", Game.Text("Level"));
            Assert.NotEmpty(Game.All("Enemy"));
        }
    }
}
