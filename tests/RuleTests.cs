/*
 * Checks the rules under the single-player jobs by building situations directly. Bullet
 * instantiates the player's bullet prefab at a point and angle and sets who fired it; Enemy
 * instantiates an enemy prefab at a point. Game.Place and Game.Freeze fix positions and keep new
 * enemies away, Game.Run lets time pass, and the asserts read counts, HUD texts, scores, lives and
 * destroyed objects (== null).
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules the single-player jobs rest on, grouped by the part that holds them.</summary>
public class RuleTests
{
    static GameObject Bullet(float x, float y, float angle, CharacterType shooter)
    {
        var bullet = Object.Instantiate(Game.Player.bullet, new Vector3(x, y), Quaternion.Euler(0, 0, angle));
        bullet.GetComponent<BulletController>().shooter = shooter;
        return bullet;
    }

    static EnemyController Enemy(GameObject prefab, float x, float y)
    {
        return Object.Instantiate(prefab, new Vector3(x, y), Quaternion.identity).GetComponent<EnemyController>();
    }

    [Fact]
    public void LevelNumbersSkipMultiplesOfTheTemplateCountAndHigherLevelsRepeatTheListFasterDownToHalfASecond()
    {
        // Level 27 is skipped as a multiple of the template count, so Continue starts level 28,
        // which uses the Level1 template again.
        Game.Start("level=27");
        Game.Click("Continue");
        Game.Run(0.1f);
        Assert.Equal("28", Game.Text("Level"));
        Assert.NotNull(Game.Find("Level1(Clone)"));
        // Level 28 lists 30 enemies ending with a normal one; one is already out, leaving 29 to
        // come.
        Assert.Equal(30, EnemiesFactory.Instance.enemies.Length);
        Assert.Equal(EnemyType.normal, EnemiesFactory.Instance.enemies[29].enemyType);
        Assert.Equal("29", Game.Text("RemainingEnemies"));
        Game.Run(1.05f);
        // Three enemies after 1.05 s means arrivals at 0, 0.5 and 1.0 s, the half-second floor.
        Assert.Equal(3, Game.All("Enemy").Length);
    }

    [Fact]
    public void NoMoreThanMaxConcurrentEnemiesArePresent()
    {
        Game.Start();
        // Set before NewGame so the level is built with a limit of one enemy at a time.
        Game.Find("EnemiesFactory").GetComponent<EnemiesFactory>().MaxConcurrentEnemies = 1;
        Game.Click("NewGame");
        Game.Run(0.1f);
        // The one enemy stands still, as the Clock perk makes it, so that it cannot die on the mine.
        EnemiesFactory.Instance.stopThemAll();
        Game.Run(6);
        Assert.Single(Game.All("Enemy"));
        // Killing the only enemy frees its place, and within 0.1 s the next takes it, so again
        // there is exactly one.
        Game.All("Enemy")[0].GetComponent<EnemyController>().enemyKilled();
        Game.Run(0.1f);
        Assert.Single(Game.All("Enemy"));
    }

    [Fact]
    public void ThePanelShowsAnIconPerRemainingEnemyOnlyBelowTwenty()
    {
        Game.NewGame();
        var panel = EnemiesPanelController.Instance;
        var icons = panel.enemyIcons.Select(i => i.GetComponent<Image>()).ToArray();
        // With 12 left, the first 12 icons show and the rest are hidden; 25 is not below twenty,
        // so only the number shows and icon 12 stays off.
        panel.ReduceAnEnemyRPC(12);
        Assert.All(icons.Take(12), i => Assert.True(i.enabled));
        Assert.All(icons.Skip(12), i => Assert.False(i.enabled));
        panel.ReduceAnEnemyRPC(25);
        Assert.Equal("25", Game.Text("RemainingEnemies"));
        Assert.False(icons[12].enabled);
    }

    [Fact]
    public void ASensorBlockedAheadNeverTurnsTheTankTheBlockedWay()
    {
        Game.NewGame();
        Game.Freeze();
        // Forty weak enemies at (-3, -6.7) each pick a direction within 0.04 s; none may pick
        // Down, the blocked way, and at least one has to pick Up.
        var enemies = Enumerable.Range(0, 40).Select(i => Enemy(EnemiesFactory.Instance.enemyWeakPrefab, -3, -6.7f)).ToList();
        Game.Run(0.04f);
        Assert.All(enemies, e => Assert.NotEqual(MoveDirection.Down, e.currentDirection));
        Assert.Contains(enemies, e => e.currentDirection == MoveDirection.Up);
    }

    [Fact]
    public void OnlyAnExactMultipleOfTenThousandGivesALife()
    {
        Game.NewGame();
        Game.Player.score = 9990;
        // 9990 + 20 = 10010 passes 10000 without landing on it, so no life is given; 0 is also a
        // multiple of 10000 and gives none.
        Game.Player.score += 20;
        Assert.Equal(6, Game.Player.lives);
        Game.Player.score = 0;
        Assert.Equal(6, Game.Player.lives);
    }

    [Fact]
    public void AnEnemyScoresEachHitAndDiesAtItsHitCount()
    {
        Game.NewGame();
        Game.Freeze();
        var enemy = Enemy(EnemiesFactory.Instance.enemyNormalPrefab, -5, -1);
        Game.Place(Game.Player.gameObject, -5, -5);
        // The normal enemy takes two hits from the tank below it: the first scores 10 and leaves
        // it alive, the second scores 10 more and destroys it with an explosion.
        Game.Click("Fire");
        Game.Run(0.5f);
        Assert.True(enemy != null);
        Assert.Equal(10, Game.Player.score);
        Game.Click("Fire");
        Game.Run(0.5f);
        Assert.True(enemy == null);
        Assert.Equal(20, Game.Player.score);
        Assert.Contains("sound Explosion", Game.Lines);
    }

    [Fact]
    public void ConcreteStopsBulletsUnharmedAndBulletsCancelEachOther()
    {
        Game.NewGame();
        Game.Freeze();
        Game.Place(Game.Player.gameObject, -1, 1.5f);
        // Four shots 0.2 s apart from (-1, 1.5) hit concrete, which has to remain while every
        // bullet is gone.
        for (int i = 0; i < 4; i++)
        {
            Game.Click("Fire");
            Game.Run(0.2f);
        }
        Assert.NotNull(Game.Find("Concrete"));
        Assert.Empty(Game.All("Bullet"));
        // Bullets from opposite shooters, one unit apart on the same x and headed at each other,
        // destroy each other within 0.1 s.
        Bullet(5, -4, 180, CharacterType.player);
        Bullet(5, -3, 0, CharacterType.enemy);
        Game.Run(0.1f);
        Assert.Empty(Game.All("Bullet"));
    }

    [Fact]
    public void AnEnemyBulletCostsALifeAndRespawnsTheTankBlinkingAndBulletProof()
    {
        Game.NewGame();
        Game.Freeze();
        Game.Place(Game.Player.gameObject, -3, -5);
        Bullet(-3, -4, 0, CharacterType.enemy);
        Game.Run(0.1f);
        Assert.Equal(5, Game.Player.lives);
        // The hit costs a life and respawns the tank at (0, -6) with alpha 0.3; a bullet during
        // the protection costs nothing, and one after 4 more seconds costs another life, 5 to 4.
        Assert.Equal(new Vector3(0, -6), Game.Player.transform.position);
        Assert.Contains("sound Explosion", Game.Lines);
        Assert.Equal(0.3f, Game.Player.GetComponent<SpriteRenderer>().color.a);
        Bullet(0, -5, 0, CharacterType.enemy);
        Game.Run(0.1f);
        Assert.Equal(5, Game.Player.lives);
        Game.Run(4);
        Bullet(0, -5, 0, CharacterType.enemy);
        Game.Run(0.1f);
        Assert.Equal(4, Game.Player.lives);
    }

    [Fact]
    public void ABulletOnTheHomeBaseDestroysItAndEndsTheGameOnce()
    {
        Game.NewGame();
        Game.Freeze();
        var home = Game.Find("Home");
        Bullet(3, -5.5f, 0, CharacterType.player);
        Game.Run(1.1f);
        Assert.Same(home.GetComponent<Home>().destroyedSprite, home.GetComponent<SpriteRenderer>().sprite);
        Assert.Contains("show GameOverPanel", Game.Lines);
        // A second bullet on the ruined base must not end the game again, which the single
        // interstitial line shows.
        Bullet(3, -5.5f, 0, CharacterType.enemy);
        Game.Run(0.1f);
        Assert.Single(Game.Lines, "ad interstitial shown");
    }

    [Fact]
    public void PerksGrenadeHeartAndShieldAndAnUntouchedPerkVanishes()
    {
        Game.NewGame();
        // After 2.6 s two enemies are out; the grenade destroys both, the score reaches 40 and the
        // camera is moved from (0, 0, -10) for less than a second.
        Game.Run(2.6f);
        var camera = Game.Find("Main Camera").transform;
        Object.Instantiate(Game.Player.prekGrenade, Game.Player.transform.position, Quaternion.identity);
        Game.Run(0.1f);
        Assert.Empty(Game.All("Enemy"));
        Assert.Equal(40, Game.Player.score);
        Assert.NotEqual(new Vector3(0, 0, -10), camera.position);
        // No enemy arrives for 10 s: one would shoot or win the level on the mine and take the perks.
        Game.Freeze();
        Game.Run(1);
        Assert.Equal(new Vector3(0, 0, -10), camera.position);

        // Heart and shield placed on the tank are picked up at once: lives 6 to 7, score 40 to 80,
        // and 9 s later the shield still blocks a hit.
        Object.Instantiate(Game.Player.perkHeart, Game.Player.transform.position, Quaternion.identity);
        Object.Instantiate(Game.Player.perkShield, Game.Player.transform.position, Quaternion.identity);
        // A perk away from the tank is still there 9.9 s after it appears and gone by 10.1 s.
        var untouched = Object.Instantiate(Game.Player.perkHeart, new Vector3(-5, -1), Quaternion.identity);
        Game.Run(0.1f);
        Assert.Equal(7, Game.Player.lives);
        Assert.Equal(80, Game.Player.score);
        Game.Run(9);
        Game.Player.gotHit();
        Assert.Equal(7, Game.Player.lives);
        Game.Run(0.8f);
        Assert.True(untouched != null);
        Game.Run(0.2f);
        Assert.True(untouched == null);
    }

    [Fact]
    public void AnEnemyOnAMineDies()
    {
        Game.NewGame();
        Game.Freeze();
        var mine = Game.Find("Mine");
        // The enemy starts 0.9 above the mine; with isStoped cleared it reaches the mine within
        // 0.2 s, and both are destroyed without costing the player a life.
        var enemy = Enemy(EnemiesFactory.Instance.enemyWeakPrefab, mine.transform.position.x, mine.transform.position.y + 0.9f);
        enemy.GetComponent<EnemyController>().isStoped = false;
        Game.Run(0.2f);
        Assert.True(enemy == null);
        Assert.True(mine == null);
        Assert.Equal(6, Game.Player.lives);
    }
}
