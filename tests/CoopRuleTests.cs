/*
 * Runs co-op between this process's copy of the game, which hosts, and a second copy started
 * through Copy, which asks to join. Guest builds a fresh scene, makes the other copy click
 * Request, accepts here, and returns once both tanks exist. Each test then drives the host with
 * Game calls and checks the guest only through the lines it prints. Copy.Until steps the host in
 * real time while waiting, so the guest's timers and the host's stay in step.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules co-op rests on, with this process's copy of the game as one side.</summary>
public class CoopRuleTests
{
    /// <summary>This copy hosts and accepts the other copy's request.</summary>
    static Copy Guest()
    {
        Game.Start();
        var guest = new Copy("guest");
        guest.WaitFor("show RequestMultiplayerGame");
        guest.Send("click Request");
        // The guest's request only reaches this copy while Until keeps stepping the host.
        Copy.Until(() => Game.Find("JoinMultiplayerGame") != null);
        Game.Click("Accept");
        Copy.Until(() => NetworkManager.isMultiplayer && Game.Find("Player2(Clone)") != null);
        return guest;
    }

    [Fact]
    public void AWonLevelShowsWonMenuHereAndWaitMenuThereAndNextOrTenSecondsGoOnInBoth()
    {
        using (var guest = Guest())
        {
            Copy.Until(() => Game.All("Enemy").Length > 0);
            Game.Run(5.2f);
            EnemiesFactory.Instance.killThemAll(false);
            Copy.Until(() => Game.Find("WonMenu") != null);
            guest.WaitFor("show WaitMenu");
            // Nothing is clicked here, so only the ten-second countdown can move both copies to
            // level 2.
            Game.Run(10.1f);
            Copy.Until(() => Game.Text("Level") == "2");
            guest.WaitFor("hide WaitMenu");
            guest.WaitFor("text Level: 2");
            Copy.Until(() => Game.All("Enemy").Length > 0);
            Game.Run(5.2f);
            EnemiesFactory.Instance.killThemAll(false);
            Game.Click("Next");
            Copy.Until(() => Game.Text("Level") == "4");
            guest.WaitFor("text Level: 4");
        }
    }

    /// <summary>Whether the host's tank got its 6 lives back after that line, whatever the enemies did since.</summary>
    static bool Restarted(int fromLine)
    {
        // Skip drops the lines counted before the replay, so an earlier "Lives: 6" cannot satisfy
        // the check.
        return Game.Lines.Skip(fromLine).Contains("text Lives: 6");
    }

    [Fact]
    public void GameOverShowsThePanelHereAndTheWaitingPanelThereAndReplayOrTenSecondsRestartBoth()
    {
        using (var guest = Guest())
        {
            Game.Player.lives = 1;
            Game.Player.gotHit();
            Copy.Until(() => Game.Find("GameOverPanel") != null);
            float shown = Time.realtimeSinceStartup;
            guest.WaitFor("show WaitingGameOverPanel");
            // Remembered before Replay, so Restarted looks only at lines printed after the click.
            int replay = Game.Lines.Count;
            Game.Click("Replay");
            guest.WaitFor("hide WaitingGameOverPanel");
            Copy.Until(() => Restarted(replay));
            // Once the new level is ready its enemies stand still, so no shot renews the shield; the
            // next hit falls after the 4-s shield from the death 2 s before the panel.
            Copy.Until(() => Game.Lines.Skip(replay).Contains("sound Music1"));
            Game.Freeze();
            int fired = Game.Lines.Count;
            Game.Click("Fire");
            Assert.Contains("sound Shoot", Game.Lines.Skip(fired));
            // Hitting the guest's tank on the host must show up as one lost life on the guest.
            Game.Find("Player2(Clone)").GetComponent<PlayerController>().gotHit(true);
            guest.WaitFor("text Lives: 5");
            // Brings the second game over to about 3 s after the first panel appeared.
            Game.Run(shown + 3 - Time.realtimeSinceStartup);
            Game.Player.lives = 1;
            Game.Player.gotHit();
            Copy.Until(() => Game.Find("GameOverPanel") != null);
            float shownAgain = Time.realtimeSinceStartup;
            // With the second panel before shown + 9, the first countdown's end at shown + 10
            // falls while that panel is still up.
            Assert.True(shownAgain < shown + 9, "the second game over came too late to tell the countdowns apart");
            Copy.Until(() => guest.Lines.Count(l => l == "show WaitingGameOverPanel") == 2);
            // If the first panel appeared at 20 s, this runs to 30.1 s, and the second panel must
            // survive the old countdown.
            Game.Run(shown + 10.1f - Time.realtimeSinceStartup);
            Assert.NotNull(Game.Find("GameOverPanel"));
            // Stopped again for the rest, so no shot at the base can bring up another panel.
            Copy.Until(() => !Game.Player.areEnemiesStopped);
            Game.Freeze();
            // With the second panel at 23 s, the panel stays at 32.9 s and is gone at 33.1 s, ten
            // seconds after it appeared.
            Game.Run(shownAgain + 9.9f - Time.realtimeSinceStartup);
            Assert.NotNull(Game.Find("GameOverPanel"));
            replay = Game.Lines.Count;
            Game.Run(0.2f);
            Assert.Null(Game.Find("GameOverPanel"));
            Copy.Until(() => Restarted(replay));
            Copy.Until(() => guest.Lines.Count(l => l == "hide WaitingGameOverPanel") == 2, () => string.Join("\n", guest.Lines));
        }
    }

    [Fact]
    public void HitsCountOnTheHostAndPerksAndBricksAreShared()
    {
        using (var guest = Guest())
        {
            Copy.Until(() => Game.All("Enemy").Length > 0);
            Game.Run(2.6f);
            // Single fails the test unless exactly one enemy carries a perk.
            Game.All("Enemy").Select(e => e.GetComponent<EnemyController>()).Single(e => e.hasPerk).gotHit();
            Assert.Equal(10, Game.Player.score);
            var brick = Game.Find("BrickNet(Clone)").GetComponent<BrickController>();
            for (int i = 0; i < 3; i++) brick.gotHit();
            guest.Send("wait 0.5", "look");
            guest.WaitFor("Clock(Clone) Perk");
            // The guest's listing must name exactly three BrickNet objects after the three hits.
            Assert.Equal(3, guest.Lines.Count(l => l.StartsWith("BrickNet(Clone)")));
        }
    }
}
