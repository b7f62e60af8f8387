/*
 * Checks each single-player job through Game's helpers: a test starts or resets the scene (Start,
 * NewGame), gives input (Click, Press, Release), lets time pass (Run, or Engine.Step for single
 * fixed steps) and then asserts on reported lines, HUD texts and object state. Lines such as "show
 * X", "sound X" and "ad ..." come from the engine stubs reporting to the host, in the way the Text
 * stub reports "text Name: value". Game.Freeze is used where an arriving enemy would disturb a
 * measurement, and Game.Place moves an object to set up a contact. A destroyed object is detected
 * with == null.
 */
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each single-player job, driven through the example's scene.</summary>
public class JobTests
{
    [Fact]
    public void StartShowsThePausedMainMenuWithMusicAndAds()
    {
        Game.Start();
        Assert.Contains("show MainMenu", Game.Lines);
        Assert.Contains("sound MenuMusic", Game.Lines);
        Assert.Contains("ad banner loaded Top", Game.Lines);
        Assert.Contains("ad interstitial loaded", Game.Lines);
        // Start leaves the game paused behind the menu with timeScale 0, and with no saved level
        // the Continue button cannot be used.
        Assert.Equal(0, Time.timeScale);
        Assert.False(Game.Find("Continue").GetComponent<Button>().interactable);
    }

    [Fact]
    public void NewGameBuildsLevelOneWithTheHud()
    {
        Game.NewGame();
        Assert.Contains("hide MainMenu", Game.Lines);
        Assert.Contains("sound Music1", Game.Lines);
        Assert.Equal("1", Game.Text("Level"));
        Assert.Equal("6", Game.Text("Lives"));
        Assert.Equal("2", Game.Text("RemainingEnemies"));
        Assert.NotNull(Game.Find("Level1(Clone)"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ContinueResumesAtTheSavedLevel()
    {
        // Start takes preference lines; "level=4" makes Continue usable, and it resumes at level 4
        // with the second music track.
        Game.Start("level=4");
        Assert.True(Game.Find("Continue").GetComponent<Button>().interactable);
        Game.Click("Continue");
        Game.Run(0.1f);
        Assert.Equal("4", Game.Text("Level"));
        Assert.Contains("sound Music2", Game.Lines);
    }

    [Fact]
    public void HoldingAnArrowDrivesTheTankUntilReleasedOrAWall()
    {
        Game.NewGame();
        Game.Freeze();
        var tank = Game.Player.transform;
        Game.Press("Left");
        Game.Run(1);
        Game.Release("Left");
        // One second of Left brings the tank to about x -2.5 on its row at y -6; after release it
        // stays there, and three more seconds of Left stop it at -6.05 against the wall instead of
        // farther.
        Assert.Equal(-2.5f, tank.position.x, 1);
        Assert.Equal(-6f, tank.position.y, 2);
        Game.Run(0.5f);
        Assert.Equal(-2.5f, tank.position.x, 1);
        Game.Press("Left");
        Game.Run(3);
        Assert.Equal(-6.05f, tank.position.x, 1);
    }

    [Fact]
    public void FireSendsABulletTheWayTheTankFacesAtMostEveryFifteenHundredths()
    {
        Game.NewGame();
        // With no Run between press and release, the tank turns right with no time to travel.
        Game.Press("Right");
        Game.Release("Right");
        // All five clicks fall in the same instant, inside the 0.15 s interval, so only one bullet
        // exists.
        for (int i = 0; i < 5; i++) Game.Click("Fire");
        Assert.Single(Game.All("Bullet"));
        Assert.Contains("sound Shoot", Game.Lines);
        var bullet = Game.All("Bullet")[0].transform;
        float x = bullet.position.x;
        Game.Run(0.1f);
        // Moving more than 0.5 in 0.1 s means a speed above 5 units per second, on the tank's row
        // of -6.
        Assert.True(bullet.position.x > x + 0.5f);
        Assert.Equal(-6f, bullet.position.y, 2);
        Game.Run(0.1f);
        // By now 0.2 s have passed since the first shot, more than the interval, so this click
        // adds a second bullet while the first still flies.
        Game.Click("Fire");
        Assert.Equal(2, Game.All("Bullet").Length);
    }

    [Fact]
    public void ThreeShotsBreakABrick()
    {
        Game.NewGame();
        Game.Freeze();
        var brick = Game.At("Brick", 0, 0);
        var sprite = brick.GetComponent<SpriteRenderer>();
        Game.Click("Fire");
        Game.Run(0.8f);
        // Each shot gets 0.8 s to reach the brick; its sprite steps to "brick hit once", then
        // "brick hit twice", and the third hit destroys it.
        Assert.Equal("brick hit once", sprite.sprite.name);
        Game.Click("Fire");
        Game.Run(0.8f);
        Assert.Equal("brick hit twice", sprite.sprite.name);
        Game.Click("Fire");
        Game.Run(0.8f);
        Assert.True(brick == null);
        Assert.Contains("sound Hit", Game.Lines);
    }

    [Fact]
    public void EnemiesArriveFromLeftMiddleAndRightInTurnWhileThePanelCountsDown()
    {
        Game.NewGame();
        var first = Game.All("Enemy").Single();
        // Level 1 sends a weak enemy on the left at x -5, then 2.5 s later a perk-carrying jeep in
        // the middle at x 0, then after another 2.5 s a normal one right of x 4, while
        // RemainingEnemies falls from 2 to 0.
        Assert.Equal(-5, first.transform.position.x, 1);
        Assert.Equal("EnemyWeak(Clone)", first.name);
        Game.Run(2.5f);
        var second = Game.All("Enemy").Single(e => e != first);
        Assert.Equal(0, second.transform.position.x, 1);
        Assert.Equal("EnemyJeep1(Clone)", second.name);
        Assert.True(second.GetComponent<EnemyController>().perkHolder.activeSelf);
        Assert.Equal("1", Game.Text("RemainingEnemies"));
        Game.Run(2.5f);
        Assert.Contains(Game.All("Enemy"), e => e.name == "EnemyNormal(Clone)" && e.transform.position.x > 4);
        Assert.Equal("0", Game.Text("RemainingEnemies"));
    }

    [Fact]
    public void AnEnemyTurnsAwayFromAWallAndShoots()
    {
        Game.NewGame();
        var enemy = Game.All("Enemy").Single().GetComponent<EnemyController>();
        // Moving right and placed at x 5.6 by the wall, the enemy has to pick another direction
        // within 0.1 s.
        enemy.MoveRight();
        Game.Place(enemy.gameObject, 5.6f, 0);
        Game.Run(0.1f);
        Assert.NotEqual(MoveDirection.Right, enemy.currentDirection);
        bool shot = false;
        // 225 fixed steps bound the wait for its shot; a bullet whose shooter is an enemy proves
        // it fired.
        for (int i = 0; i < 225 && !shot; i++)
        {
            Engine.Step(Engine.FixedStep);
            shot = Game.All("Bullet").Any(b => b.GetComponent<BulletController>().shooter == CharacterType.enemy);
        }
        Assert.True(shot);
    }

    [Fact]
    public void AKilledEnemyDropsItsPerkWhichActsWhenTheTankTouchesIt()
    {
        Game.NewGame();
        Game.Run(2.5f);
        // After 2.5 s the jeep that carries a perk is in play.
        var enemy = Game.All("Enemy").Select(e => e.GetComponent<EnemyController>()).Single(e => e.hasPerk);
        // Killed at (0, -3.5), the enemy drops a Clock perk, which is then moved to (0, -5.5)
        // where the tank touches it.
        Game.Place(enemy.gameObject, 0, -3.5f);
        enemy.enemyKilled();
        Game.Run(0.1f);
        var clock = Game.All("Perk").Single();
        Assert.Equal("Clock(Clone)", clock.name);
        Game.Place(clock, 0, -5.5f);
        Game.Run(0.1f);
        Assert.True(clock == null);
        // After the kill and the pickup the score is 30, and the clock stops the enemies.
        Assert.Equal(30, Game.Player.score);
        Assert.True(Game.Player.areEnemiesStopped);
    }

    [Fact]
    public void ATankOnAMineExplodesIt()
    {
        Game.NewGame();
        Game.Freeze();
        var mine = Game.Find("Mine");
        // The tank is placed one unit below the mine and driven up onto it; the blast costs one
        // life (6 to 5), destroys the mine and leaves an untagged Explosion clone.
        Game.Place(Game.Player.gameObject, mine.transform.position.x, mine.transform.position.y - 1);
        Game.Press("Up");
        Game.Run(0.1f);
        Assert.Equal(5, Game.Player.lives);
        Assert.True(mine == null);
        Assert.Contains(Game.All("Untagged"), o => o.name == "Explosion(Clone)");
    }

    [Fact]
    public void HittingEnemiesScoresAndEachTenThousandGivesALife()
    {
        Game.NewGame();
        Game.Player.score = 9990;
        Game.All("Enemy").Single().GetComponent<EnemyController>().gotHit();
        Game.Run(0.1f);
        // A hit is worth 10 points, so 9990 reaches exactly 10000, which gives a seventh life.
        Assert.Equal("10000", Game.Text("Score"));
        Assert.Equal(7, Game.Player.lives);
    }

    [Fact]
    public void TheLastKillShowsWonMenuAndNextStartsAndSavesTheNextLevel()
    {
        Game.NewGame();
        // Enemies arrive at 0, 2.5 and 5 s, so after 5.1 s none is still to come and killThemAll
        // wins the level.
        Game.Run(5.1f);
        EnemiesFactory.Instance.killThemAll(false);
        Game.Run(0.1f);
        Assert.Contains("show WonMenu", Game.Lines);
        Assert.Equal(0, Time.timeScale);
        Game.Click("Next");
        Game.Run(0.1f);
        Assert.Contains("hide WonMenu", Game.Lines);
        Assert.Equal("2", Game.Text("Level"));
        Assert.NotNull(Game.Find("Level2(Clone)"));
        // The next level is saved in the preferences, which a later Start reads.
        Assert.Contains("level=2", Game.Prefs());
        Assert.NotEmpty(Game.All("Enemy"));
    }

    [Fact]
    public void LosingTheLastLifeShowsGameOverAndAnAdAndReplayReloads()
    {
        Game.NewGame();
        Game.Player.lives = 1;
        Game.Player.gotHit();
        // The game-over panel, with an interstitial ad, is expected within 2.1 s of losing the
        // last life.
        Game.Run(2.1f);
        Assert.Contains("show GameOverPanel", Game.Lines);
        Assert.Contains("ad interstitial shown", Game.Lines);
        // Lines are cleared so the "show MainMenu" found after Replay comes from the reload and
        // not from the first start.
        Game.Lines.Clear();
        Game.Click("Replay");
        Game.Run(0.1f);
        Assert.Contains("show MainMenu", Game.Lines);
        Assert.Equal("6", Game.Text("Lives"));
    }

    [Fact]
    public void EscapeLeavesALevelForTheMenuAndQuitsFromTheMenu()
    {
        Game.NewGame();
        Game.Lines.Clear();
        // The first Escape leaves the level for the paused menu without quitting; the second, from
        // the menu, asks to quit.
        Engine.PressEscape();
        Game.Run(0.1f);
        Assert.Contains("show MainMenu", Game.Lines);
        Assert.Equal(0, Time.timeScale);
        Assert.False(Engine.QuitRequested);
        Engine.PressEscape();
        Game.Run(0.1f);
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void TheSoundToggleMutesAndIsRemembered()
    {
        Game.Start();
        Game.Find("Sound").GetComponent<Toggle>().isOn = false;
        Assert.Equal(0, AudioListener.volume);
        // Restarting with the saved preferences keeps the toggle off and the volume at 0, so the
        // menu music is not played.
        Game.Start(Game.Prefs().Split('\n'));
        Assert.False(Game.Find("Sound").GetComponent<Toggle>().isOn);
        Assert.Equal(0, AudioListener.volume);
        Assert.DoesNotContain("sound MenuMusic", Game.Lines);
    }

    [Fact]
    public void AnInterstitialIsShownAfterEvenLevelsAndRequestedAfterOddOnes()
    {
        Game.Start("level=2");
        Game.Click("Continue");
        // After 5.2 s all enemies of level 2 are out, so killThemAll wins it; Lines are cleared
        // first so only this win's ad lines count.
        Game.Run(5.2f);
        Game.Lines.Clear();
        EnemiesFactory.Instance.killThemAll(false);
        Assert.Contains("ad interstitial shown", Game.Lines);
        // Winning level 1, an odd level, shows no interstitial, and a banner load at the top is
        // reported.
        Game.NewGame();
        Game.Run(5.2f);
        Game.Lines.Clear();
        EnemiesFactory.Instance.killThemAll(false);
        Assert.DoesNotContain("ad interstitial shown", Game.Lines);
        Assert.Contains("ad banner loaded Top", Game.Lines);
    }

    [Fact]
    public void MobileAdsInitializeReachesTheClientFactory()
    {
        Game.Lines.Clear();
        // Initialize has to report the app id it was given.
        MobileAds.Initialize("app-id");
        Assert.Contains("ad initialized app-id", Game.Lines);
    }
}
