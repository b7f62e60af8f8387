/*
 * Drives co-op play end to end: a host copy and a guest copy take text commands through Send and
 * are checked by waiting, with WaitFor, for the lines each one reports. Host gives the copies a
 * fresh folder, starts the host copy and calls Copy.Hosts(1) before any guest exists, so a guest
 * started next has that host to find. Match then walks the guest's request dialog and the host's
 * accept dialog in that order. Both copies sit in using blocks, so they are disposed even when an
 * assertion fails.
 */
using System.Globalization;
using System.Linq;
using Xunit;

/// <summary>Matchmaking and co-op: two copies of the example program on this machine.</summary>
public class CoopTests
{
    static Copy Host()
    {
        Game.NewFolder();
        var host = new Copy("host");
        Copy.Hosts(1);
        return host;
    }

    static void Match(Copy host, Copy guest)
    {
        guest.WaitFor("show RequestMultiplayerGame");
        guest.Send("click Request");
        host.WaitFor("show JoinMultiplayerGame");
        host.Send("click Accept");
    }

    /// <summary>
    /// Reads the third space-separated word of a look line as the x coordinate, for example
    /// "Player2(Clone) Player2 -1.25" gives -1.25; the invariant culture makes a decimal point
    /// parse the same on any locale.
    /// </summary>
    static float X(string lookLine)
    {
        return float.Parse(lookLine.Split(' ')[2], CultureInfo.InvariantCulture);
    }

    [Fact]
    public void TheSecondCopyJoinsTheFirstAndAnAcceptedRequestStartsBoth()
    {
        using (var host = Host())
        using (var guest = new Copy("guest"))
        {
            Match(host, guest);
            host.WaitFor("hide MainMenu");
            guest.WaitFor("hide WaitingForResponse");
            guest.WaitFor("hide MainMenu");
            Assert.Contains("text Level: 1", guest.Lines);
        }
    }

    [Fact]
    public void BothCopiesSeeTheEnemiesAndEachOthersTankMoveAndShootUntilOneQuits()
    {
        using (var host = Host())
        using (var guest = new Copy("guest"))
        {
            Match(host, guest);
            guest.WaitFor("hide MainMenu");
            guest.Send("press Left", "wait 1", "release Left", "click Fire", "wait 0.5", "look");
            float guestSees = X(guest.WaitFor("Player2(Clone) Player2"));
            host.Send("look");
            float hostSees = X(host.WaitFor("Player2(Clone) Player2"));
            // The guest drove left for one second, so its tank ends below x 1.5, and the host has
            // to report the same x to one decimal place.
            Assert.True(guestSees < 1.5f);
            Assert.Equal(guestSees, hostSees, 1);
            host.WaitFor("Enemy");
            guest.WaitFor("Enemy");
            host.WaitFor("sound Shoot");
            guest.Send("quit");
            host.WaitFor("show PlayerDisconnected");
        }
    }
}
