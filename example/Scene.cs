/*
 * Builds the whole scene in one pass of Build, using helpers that create named objects with a tag,
 * a position and a parent. The helpers also make solid sprites with box colliders, UI components,
 * hidden panels, buttons, network views and press-and-hold arrows. Build first makes the prefabs:
 * dust, explosion, bullet, perks, the network brick and mine, and six enemy kinds. It then makes
 * the canvas with menus, HUD and controls, the sounds, the two tanks, the walled field, the enemy
 * factory and three levels, and finally wires the Levels and NetworkManager fields. Later steps
 * use objects made by earlier ones, so the order of creation matters; it also fixes the network
 * view ids, which are handed out in creation order.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene in code, wired as the engine's editor would: only what the game's fields
/// and look-ups need, with blank sprites and silent sounds. The field is 13 by 15 units inside its
/// walls; the player starts at the bottom, the enemies at the top.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Each call makes a new sprite, so no two objects share one; the name only labels it.
    /// </summary>
    static Sprite Blank(string name) { return new Sprite(name); }

    /// <summary>
    /// The position is set after parenting, so x and y are scene coordinates even for children, and
    /// z stays 0.
    /// </summary>
    static GameObject Make(string name, Transform parent, float x = 0, float y = 0, string tag = "Untagged")
    {
        var go = new GameObject(name) { tag = tag };
        if (parent != null) go.transform.SetParent(parent);
        go.transform.position = new Vector3(x, y);
        return go;
    }

    /// <summary>
    /// Makes a visible body: a sprite plus a box collider sized width by height, one unit square by
    /// default.
    /// </summary>
    static GameObject Solid(string name, Transform parent, float x, float y, string tag, float width = 1, float height = 1)
    {
        var go = Make(name, parent, x, y, tag);
        go.AddComponent<SpriteRenderer>().sprite = Blank(name);
        go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        return go;
    }

    /// <summary>
    /// Adds T to a new object under the given parent; T must be a component with a parameterless
    /// constructor.
    /// </summary>
    static T Ui<T>(string name, Transform canvas) where T : Component, new()
    {
        return Make(name, canvas).AddComponent<T>();
    }

    /// <summary>
    /// Panels start inactive. Because this runs while the scene is building, hiding them reports no
    /// hide line.
    /// </summary>
    static GameObject Panel(string name, Transform canvas)
    {
        var panel = Make(name, canvas);
        panel.SetActive(false);
        return panel;
    }

    static Button Button(string name, Transform parent, Action click)
    {
        var button = Ui<Button>(name, parent);
        // A null click leaves the button with no listener, as for Fire, which is only handed to
        // the player and the network manager.
        if (click != null) button.onClick.AddListener(() => click());
        return button;
    }

    /// <summary>
    /// Marking keeps the object and its children out of the frame loop; only copies made from it
    /// take part.
    /// </summary>
    static GameObject Prefab(GameObject go)
    {
        Engine.MarkPrefab(go);
        return go;
    }

    /// <summary>
    /// Every view made while building gets the next scene view id, so adding or moving a View call
    /// shifts the ids of all later views. observed stays null unless one is given.
    /// </summary>
    static NetworkView View(GameObject go, Component observed = null)
    {
        var view = go.AddComponent<NetworkView>();
        view.observed = observed;
        return view;
    }

    /// <summary>
    /// Both events are created here so the arrow has PressedDown and PressedUp objects to invoke;
    /// nothing subscribes to them in this method.
    /// </summary>
    static Pressandhold Arrow(string name, Transform canvas)
    {
        var arrow = Ui<Pressandhold>(name, canvas);
        arrow.PressedDown = new MyEvent();
        arrow.PressedUp = new MyEvent();
        return arrow;
    }

    public static void Build()
    {
        // The camera keeps x and y at 0 and moves to z -10, off the plane at z 0 where everything
        // else lies.
        Make("Main Camera", null, 0, 0).AddComponent<CameraShake>().transform.position = new Vector3(0, 0, -10);

        // prefabs
        var dust = Prefab(Make("Dust", null));
        dust.AddComponent<SpriteRenderer>().sprite = Blank("dust");
        dust.AddComponent<Dust>();
        var explosion = Prefab(Make("Explosion", null));
        explosion.AddComponent<SpriteRenderer>().sprite = Blank("explosion");
        explosion.AddComponent<Explosion>();
        var scoreParticle = Prefab(Make("ScoreParticle", null));
        scoreParticle.AddComponent<SpriteRenderer>().sprite = Blank("score");

        // The bullet is a 0.3 by 0.3 solid on layer 8, kinematic so physics does not push it;
        // BulletController carries its speed and the dust prefab.
        var bullet = Prefab(Solid("Bullet", null, 0, 0, "Bullet", 0.3f, 0.3f));
        bullet.layer = 8;
        bullet.AddComponent<Rigidbody2D>().isKinematic = true;
        var bulletController = bullet.AddComponent<BulletController>();
        bulletController.speed = 0.2f;
        bulletController.dust = dust;

        // ToArray runs the lambda at once, so the four perks exist in this order: Clock, Grenade,
        // Heart, Shield. The tank reads them by index 0 to 3.
        var perks = new[] { "Clock", "Grenade", "Heart", "Shield" }.Select(name =>
        {
            var go = Prefab(Solid(name, null, 0, 0, "Perk"));
            var view = View(go);
            if (name == "Clock") go.AddComponent<Clock>();
            // Every perk gets a view, but only the Grenade's component is handed it.
            if (name == "Grenade") go.AddComponent<Grenade>().networkView = view;
            if (name == "Heart") go.AddComponent<Heart>();
            if (name == "Shield") go.AddComponent<Shield>();
            return go;
        }).ToArray();

        var brickNet = Prefab(Solid("BrickNet", null, 0, 0, "Env"));
        // The BrickNet prefab's BrickController also serves as the store of the hit sprites that
        // the level bricks copy below.
        var brickSprites = brickNet.AddComponent<BrickController>();
        brickSprites.sprite1Hit = Blank("brick hit once");
        brickSprites.sprite2Hit = Blank("brick hit twice");
        View(brickNet);
        var mineNet = Prefab(Solid("MineNet", null, 0, 0, "Env"));
        mineNet.AddComponent<Mine>().networkView = View(mineNet);

        // kinds and speeds are parallel arrays: one index picks both the name and the speed, and
        // also sets the hit count and the yellow flag below.
        var kinds = new[] { "EnemyWeak", "EnemyJeep1", "EnemyJeep2", "EnemyNormal", "EnemyStrongBlue", "EnemyStrongYellow" };
        var speeds = new[] { 0.03f, 0.05f, 0.06f, 0.04f, 0.04f, 0.03f };
        var enemies = kinds.Select((name, kind) =>
        {
            var go = Prefab(Solid(name, null, 0, 0, "Enemy", 0.9f, 0.9f));
            go.AddComponent<Rigidbody2D>();
            var enemy = go.AddComponent<EnemyController>();
            enemy.speed = speeds[kind];
            // The hit count comes from the index: 0 to 2 (weak and both jeeps) give 1, normal
            // gives 2, strong blue 3 and strong yellow 4.
            enemy.maxHitTimes = Math.Max(1, kind - 1);
            // Only index 5, EnemyStrongYellow, is flagged.
            enemy.isYelloStrongEnemy = kind == 5;
            enemy.bullet = bullet;
            enemy.explosion = explosion;
            enemy.networkView = View(go, enemy);
            // BulletPosition and the four sensors sit 0.7 below the enemy's origin; they are
            // placed while the enemy is still at 0,0.
            enemy.bulletPosition = Make("BulletPosition", go.transform, 0, -0.7f).transform;
            enemy.perkHolder = Make("PerkHolder", go.transform);
            enemy.perkHolder.AddComponent<SpriteRenderer>().sprite = Blank("perk");
            enemy.perkHolder.SetActive(false);
            foreach (MoveDirection direction in new[] { MoveDirection.Left, MoveDirection.Right, MoveDirection.Up, MoveDirection.Down })
            {
                var sensor = Make("Sensor" + direction, go.transform, 0, -0.7f);
                // Each sensor is a 0.8 by 0.4 trigger that carries its enemy and the direction it
                // watches.
                sensor.AddComponent<BoxCollider2D>().isTrigger = true;
                sensor.GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.4f);
                var sensors = sensor.AddComponent<EnemySensors>();
                sensors.enemyController = enemy;
                sensors.sensorType = direction;
            }
            return go;
        }).ToArray();

        // canvas: menus, HUD and controls
        var canvas = Make("Canvas", null).transform;
        var mainMenu = Panel("MainMenu", canvas);
        mainMenu.AddComponent<MainMenu>();
        // Levels sits outside the canvas, so its level children can be shown and hidden without
        // producing show or hide lines.
        var levelsObject = Make("Levels", null);
        var levels = levelsObject.AddComponent<Levels>();
        var networkManager = Make("NetworkManager", null).AddComponent<NetworkManager>();
        var sounds = Make("Sounds", null).AddComponent<Sounds>();
        Button("NewGame", mainMenu.transform, () => levels.NewGame());
        var continueButton = Button("Continue", mainMenu.transform, () => levels.ContinueGame());
        var soundToggle = Ui<Toggle>("Sound", mainMenu.transform);
        // The toggle's new value goes straight to Sounds.ChangeSound.
        soundToggle.onValueChanged.AddListener(sounds.ChangeSound);

        var lives = Ui<Text>("Lives", canvas);
        var levelText = Ui<Text>("Level", canvas);
        var score = Ui<Text>("Score", canvas);
        var panelObject = Make("EnemiesPanel", canvas);
        var panel = panelObject.AddComponent<EnemiesPanelController>();
        panel.networkView = View(panelObject);
        panel.numberOfRemainingText = Ui<Text>("RemainingEnemies", canvas);
        // Makes twenty enemy icons, each with its Image disabled at the start.
        panel.enemyIcons = Enumerable.Range(0, 20).Select(i =>
        {
            var icon = Ui<Image>("EnemyIcon" + i, canvas);
            icon.enabled = false;
            return icon.gameObject;
        }).ToArray();
        var fire = Button("Fire", canvas, null);
        var left = Arrow("Left", canvas);
        var right = Arrow("Right", canvas);
        var up = Arrow("Up", canvas);
        var down = Arrow("Down", canvas);
        Button("Back", canvas, () => levels.BackToMainMenu());

        var wonMenu = Panel("WonMenu", canvas);
        Button("Next", wonMenu.transform, () => levels.StartNextLevel());
        var waitMenu = Panel("WaitMenu", canvas);
        var gameOverPanel = Panel("GameOverPanel", canvas);
        var gameOver = gameOverPanel.AddComponent<GameOver>();
        Button("Replay", gameOverPanel.transform, () => gameOver.Replay());
        var waitingGameOver = Panel("WaitingGameOverPanel", canvas);
        var request = Panel("RequestMultiplayerGame", canvas);
        Button("Request", request.transform, () => networkManager.requestedMultiplayerGame());
        Button("NotRequest", request.transform, () => networkManager.notRequestedMultiplayerGame());
        var waiting = Panel("WaitingForResponse", canvas);
        var join = Panel("JoinMultiplayerGame", canvas);
        Button("Accept", join.transform, () => networkManager.serverAccepted());
        Button("Reject", join.transform, () => networkManager.serverRejected());
        var rejected = Panel("OtherPlayerRejected", canvas);
        var disconnected = Panel("PlayerDisconnected", canvas);

        // sounds and ads
        Func<string, AudioSource> sound = name => Make(name, sounds.transform).AddComponent<AudioSource>();
        // Each sound is an AudioSource on its own child of Sounds, named after the field it fills.
        sounds.explosion = sound("Explosion");
        sounds.shoot = sound("Shoot");
        sounds.hit = sound("Hit");
        sounds.perk = sound("Perk");
        sounds.buttonClicked = sound("ButtonClicked");
        sounds.menuMusic = sound("MenuMusic");
        sounds.music1 = sound("Music1");
        sounds.music2 = sound("Music2");
        sounds.soundToggle = soundToggle;
        var ads = Make("Ads", null).AddComponent<Ads>();

        // the players
        Func<GameObject, PlayerController> tank = go =>
        {
            // Outfits an object that is already positioned as a tank; its position must be set
            // first, since BulletPosition is placed from it.
            go.AddComponent<SpriteRenderer>().sprite = Blank("tank");
            go.AddComponent<BoxCollider2D>().size = new Vector2(0.9f, 0.9f);
            go.AddComponent<Rigidbody2D>();
            var controller = go.AddComponent<PlayerController>();
            controller.speed = 0.05f;
            controller.bullet = bullet;
            // Placed 0.7 above the tank: the player at 0,-6 gets 0,-5.3, and Player2 at 2,-6 gets
            // 2,-5.3.
            controller.bulletPosition = Make("BulletPosition", go.transform, go.transform.position.x, go.transform.position.y + 0.7f).transform;
            controller.explosion = explosion;
            // The perk prefabs are taken by their order in the perks array.
            controller.perkTime = perks[0];
            controller.prekGrenade = perks[1];
            controller.perkHeart = perks[2];
            controller.perkShield = perks[3];
            controller.gameOverPanel = gameOverPanel;
            controller.ads = ads;
            controller.networkView = View(go, controller);
            go.AddComponent<ScoreParticle>().scoreParticlePrefab = scoreParticle;
            return controller;
        };
        // Only the local player gets the HUD texts and the control buttons.
        var player = tank(Make("Player", null, 0, -6, "Player"));
        player.livesDisplayText = lives;
        player.levelDisplayText = levelText;
        player.scoreText = score;
        player.fireButton = fire;
        player.leftButton = left;
        player.rightButton = right;
        player.upButton = up;
        player.bottomButton = down;
        // Player2 is marked as a prefab before it is outfitted, so it and its tank parts stay out
        // of play; the network manager gets it as the second player's prefab.
        var player2 = Prefab(Make("Player2", null, 2, -6, "Player2"));
        tank(player2);

        // the field
        var home = Solid("Home", null, 3, -7, "Home").AddComponent<Home>();
        // The intact sprite is the blank sprite that Solid made for the home itself.
        home.homeSprite = home.GetComponent<SpriteRenderer>().sprite;
        home.destroyedSprite = Blank("home destroyed");
        // The four walls frame the field. Side walls at x ±7 are 17 tall and end walls at y ±8 are
        // 13 wide, leaving 13 by 15 units inside (x -6.5 to 6.5, y -7.5 to 7.5).
        Solid("SideWall", null, -7, 0, "Env", 1, 17).AddComponent<SideWall>().direction = MoveDirection.Left;
        Solid("SideWall", null, 7, 0, "Env", 1, 17).AddComponent<SideWall>().direction = MoveDirection.Right;
        Solid("SideWall", null, 0, 8, "Env", 13, 1).AddComponent<SideWall>().direction = MoveDirection.Up;
        Solid("SideWall", null, 0, -8, "Env", 13, 1).AddComponent<SideWall>().direction = MoveDirection.Down;
        // Places three enemy start points along y 6, at x -5, 0 and 5.
        var startLocations = new[] { Make("StartLeft", null, -5, 6), Make("StartMiddle", null, 0, 6), Make("StartRight", null, 5, 6) };

        var factoryObject = Make("EnemiesFactory", null);
        var factory = factoryObject.AddComponent<EnemiesFactory>();
        factory.networkView = View(factoryObject);
        factory.StartLocations = startLocations;
        factory.enemiesPanelController = panel;
        factory.playerController = player;
        // The factory's own list starts empty; each level's list is set on its Level component
        // below.
        factory.enemies = new EnemyToGenerate[0];
        factory.enemyWeakPrefab = enemies[0];
        factory.enemyJeep1Prefab = enemies[1];
        factory.enemyJeep2Prefab = enemies[2];
        factory.enemyNormalPrefab = enemies[3];
        factory.enemyStrongBluePrefab = enemies[4];
        factory.enemyStrongYellowPrefab = enemies[5];

        // three level templates: bricks, concrete, lava, a mine and a short list of enemies
        Func<EnemyType, PerkTypes, EnemyToGenerate> enemy = (type, perkType) => new EnemyToGenerate { enemyType = type, perkType = perkType };
        // Makes one list per level: level 0 has two weak enemies without perks, level 1 three
        // enemies with Time and Grenade perks, and level 2 three of the stronger kinds.
        var lists = new[]
        {
            new[] { enemy(EnemyType.weak, PerkTypes.None), enemy(EnemyType.weak, PerkTypes.None) },
            new[] { enemy(EnemyType.weak, PerkTypes.None), enemy(EnemyType.jeep1, PerkTypes.Time), enemy(EnemyType.normal, PerkTypes.Grenade) },
            new[] { enemy(EnemyType.jeep2, PerkTypes.Heart), enemy(EnemyType.strongBlue, PerkTypes.Shield), enemy(EnemyType.strongYellow, PerkTypes.None) },
        };
        levels.levels = lists.Select((list, index) =>
        {
            var level = Make("Level" + index, levelsObject.transform);
            // Levels are built inactive, so nothing in them is in play until that level is
            // switched on.
            level.SetActive(false);
            foreach (var x in new[] { -2, -1, 1, 2 })
            {
                // Bricks sit at x -2,-1,1,2, shifted right by one on odd levels and one row lower
                // each level. Level 0 is at y 1, level 1 at x -1,0,2,3 and y 0, and level 2 at y
                // -1.
                var brick = Solid("Brick", level.transform, x + index % 2, 1 - index, "Env").AddComponent<BrickController>();
                // Each brick keeps its own blank sprite as the unhit sprite and shares the hit
                // sprites from the BrickNet prefab.
                brick.sprite0Hit = brick.GetComponent<SpriteRenderer>().sprite;
                brick.sprite1Hit = brickSprites.sprite1Hit;
                brick.sprite2Hit = brickSprites.sprite2Hit;
                brick.prefab = brickNet;
            }
            // The concrete moves one unit left per level: x 0, -1 and -2, at y 3.
            Solid("Concrete", level.transform, -index, 3, "Env").AddComponent<ConcereteController>();
            // The lava moves one unit right per level from x -4, at y -2, on layer 4.
            var lava = Solid("Lava", level.transform, -4 + index, -2, "Env");
            lava.layer = 4;
            lava.AddComponent<LavaController>();
            // The mine switches sides: x 4 on levels 0 and 2, x -4 on level 1, at y -3.
            Solid("Mine", level.transform, 4 - 8 * (index % 2), -3, "Env").AddComponent<Mine>().prefab = mineNet;
            var component = level.AddComponent<Level>();
            component.enemies = list;
            return component;
        }).ToArray();
        levels.mainMenu = mainMenu;
        levels.WonMenu = wonMenu;
        levels.WaitMenu = waitMenu;
        // Levels gets the Continue button's object, not the Button component.
        levels.ContinueButton = continueButton.gameObject;
        levels.playerController = player;
        levels.levelText = levelText;
        levels.networkView = View(levelsObject);

        networkManager.requestMultiplayerGame = request;
        networkManager.waitingForResponse = waiting;
        networkManager.joinMultiplayerGame = join;
        networkManager.otherPlayerRejected = rejected;
        networkManager.playerDisconnected = disconnected;
        networkManager.levels = levels;
        networkManager.playerPrefab = player2;
        // The second player's spot is 2,-6, where the Player2 prefab was built.
        networkManager.secondPlayerLocation = Make("SecondPlayerLocation", null, 2, -6).transform;
        networkManager.player1 = player.gameObject;
        networkManager.fireButton = fire;
        networkManager.leftButton = left;
        networkManager.rightButton = right;
        networkManager.upButton = up;
        networkManager.bottomButton = down;
        networkManager.gameOverPanel = gameOverPanel;
        networkManager.waitingGameOverPanel = waitingGameOver;
        // This view is the last one made, so it takes the highest scene view id.
        networkManager.networkView = View(networkManager.gameObject);
    }
}
