// The build's scenes (0 main menu, 1 game, 2 end screen), built in code as the engine would load
// them: the game's own classes with their fields set, and blank placeholder prefabs (no art).
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Splines;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// The array index is the build index. Program.Boot hands this array to SceneManager.scenes,
    /// and LoadScene(n) makes Engine.Frame run BuildOrder[n] inside Engine.Build at the end of that
    /// frame. As a result, components added by a builder wake only after the builder has set all
    /// their fields.
    /// </summary>
    public static readonly Action[] BuildOrder = { MainMenu, Game, EndScreen };

    public static void MainMenu()
    {
        var menu = Make("Main Menu").AddComponent<MainMenuManager>();
        var music = Make("Music");
        music.AddComponent<AudioSource>();
        music.AddComponent<MusicManager>();
        // Program's click command finds buttons by game object name and keeps the spaces after the
        // first word, so "click New Game" reaches StartNewGame. If two buttons share a name, the
        // first one found wins.
        Button("New Game", menu.StartNewGame);
        Button("Continue", menu.Continue);
        Button("Quit", menu.Quit);
    }

    public static void EndScreen()
    {
        Button("Main Menu", Make("End Screen").AddComponent<EndScreen>().BackToMainMenu);
    }

    public static void Game()
    {
        // The game manager comes first, so its Start runs before the other managers' Start.
        var gameManager = Make("Game Manager").AddComponent<GameManager>();
        // The camera looks straight down: screen x runs along world x, screen y along world z,
        // about 23.4 pixels a unit, with the screen's centre on the origin.
        var camera = Make("Main Camera", null, 0, 40, 0);
        // The MainCamera tag is what a lookup of the main camera by tag finds.
        camera.tag = "MainCamera";
        // Euler(90, 0, 0) turns forward (0, 0, 1) into (0, -1, 0) and up (0, 1, 0) into (0, 0, 1).
        // That is why the camera at height 40 faces the ground with screen up along +z.
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);
        camera.AddComponent<Camera>();
        var virtualCamera = Make("Virtual Camera").AddComponent<CinemachineCamera>();
        virtualCamera.gameObject.AddComponent<CinemachineFollow>().FollowOffset = new Vector3(0, 30, -10);
        // Private fields are filled through Engine.Set. It searches the class and its base classes
        // and throws MissingFieldException for a name none of them declares, so every string here
        // must match a field name exactly.
        Make("Camera Rig").AddComponent<CameraRig>().Set("anchor", Make("Camera Anchor").transform)
            .Set("virtualCamera", virtualCamera).Set("cursorPlane", Make("Cursor Plane").transform);

        var panel = Make("Dialog");
        // One panel child is made per Expressions value, in the order Enum.GetValues gives.
        // expressionScreens[0] to [3] are therefore Neutral, Happy, Sad and Angry.
        var dialogs = Make("Dialogs").AddComponent<DialogScreensManager>().Set("dialogScreen", panel)
            .Set("expressionScreens", Enum.GetValues<Expressions>().Select(e => Make(e.ToString(), panel.transform)).ToArray())
            .Set("speakerText", Label("Speaker", panel.transform)).Set("answerText", Label("Answer", panel.transform));
        // Each tuple is one screen of a dialog. The introduction has two screens; every other
        // dialog has one.
        dialogs.intoductionDialog = Dialog((Expressions.Happy, "Welcome, commander! Goblins are coming.", "Let them come"),
            (Expressions.Neutral, "Drag a tower from the bar onto a stone field, then press START.", "Got it"));
        dialogs.startDialog = Dialog((Expressions.Neutral, "Here they come.", "Ready"));
        dialogs.damageDialog = Dialog((Expressions.Sad, "They got through! Keep them off the road.", "On it"));
        dialogs.victoryDialog = Dialog((Expressions.Happy, "Victory! The road is ours.", "Onwards"));
        dialogs.defeatDialog = Dialog((Expressions.Angry, "The castle has fallen.", "Retreat"));
        dialogs.exitDialog = Dialog((Expressions.Happy, "Leaving so soon?", "Bye"));
        // The panel is set inactive inside the build. When the build ends, nothing under it is
        // active in hierarchy, so its behaviours are not woken until something activates it.
        panel.SetActive(false);

        // Engine.Prefab drops the effect from the live list as soon as it is made. The effect
        // itself never runs or shows; only its clones do.
        var deathEffect = Prefab(Make("Death Effect"));
        // Each call builds a live enemy with its stats. The caller turns it into a prefab, and for
        // the Troll only after BigEnemy is added.
        GameObject Enemy(string name, float health, float damage, int price, float speed)
        {
            var g = Make(name);
            g.tag = "Enemy";
            // A 1 by 2 by 1 box centred at height 1 spans y 0 to 2, so the enemy stands on the
            // ground's top face at y 0.
            Box(g, new Vector3(1, 2, 1), new Vector3(0, 1, 0));
            var walker = g.AddComponent<SplineAnimate>();
            walker.MaxSpeed = speed;
            var enemy = g.AddComponent<Enemy>().Set("deathVFX", deathEffect).Set("splineAnimate", walker);
            (enemy.health, enemy.damage, enemy.price) = (health, damage, price);
            (enemy.onSpawnAction, enemy.onDeathAction) = (new UnityEvent(), new UnityEvent());
            g.AddComponent<CameraAnchor>().Set("weight", 0.5f);
            return g;
        }
        // Troll: 40 health, 25 damage, price 30, speed 2. The Goblin below has 10, 10, 10 and
        // speed 4, so a troll is four times as tough and half as fast.
        var troll = Enemy("Troll", 40, 25, 30, 2);
        // The listener is added before Prefab(troll) in the enemy list, so the prefab already
        // carries BigEnemy and its hookup.
        troll.GetComponent<Enemy>().onDeathAction.AddListener(troll.AddComponent<BigEnemy>().OnDeath);
        // Enemies wait below the field until their path places them.
        Make("Enemies", null, 0, -20, 0).AddComponent<EnemiesManager>().enemies = new List<EnemySettings>
        {
            new EnemySettings { name = "Goblin", prefab = Prefab(Enemy("Goblin", 10, 10, 10, 4)) },
            new EnemySettings { name = "Troll", prefab = Prefab(troll) }
        };
        Make("Player").AddComponent<PlayerManager>().health = 100;

        // NameToLayer gives a layer number. body.layer takes it directly, while the preview's
        // LayerMask needs the bit 1 << unitsLayer (layer 8 would give 256).
        int unitsLayer = LayerMask.NameToLayer("Units");
        var material = new Material();
        // A tower is a root with a trigger box plus a Body child with a solid 2 by 3 by 2 box on
        // the Units layer. range sets only the trigger's x size; its height 6 and depth 22 are
        // fixed, so range 20 covers 20 by 22. Trigger messages reach only the root's components.
        GameObject Tower(string name, float range)
        {
            var g = Make(name);
            var body = Make("Body", g.transform);
            body.layer = unitsLayer;
            Box(body, new Vector3(2, 3, 2), new Vector3(0, 1.5f, 0));
            Box(g, new Vector3(range, 6, 22), Vector3.zero, true);
            return g;
        }
        // attack runs before Prefab because Prefab marks only the objects in the hierarchy at that
        // moment. A child made afterwards would not be part of the asset.
        Unit Attacker(GameObject g, float cooldown, Action<Unit> attack)
        {
            var unit = g.AddComponent<Unit>().Set("cooldown", cooldown).Set("audioSource", g.AddComponent<AudioSource>());
            unit.attackAction = new UnityEvent();
            attack(unit);
            Prefab(g);
            return unit;
        }
        // Both shooting towers get range 20, cooldown 1 and a Crossbow component. They differ only
        // in shell speed (40 or 15), the high-arc choice, and whether an explosion prefab is
        // given, which also sets explodes.
        GameObject Shooter(string name, float speed, bool highArc, GameObject explosion) => Attacker(Tower(name, 20), 1, unit =>
        {
            var shell = Make(name + " Shell");
            Box(shell, new Vector3(0.3f, 0.3f, 1), Vector3.zero, true);
            shell.AddComponent<Projectile>().Set("speed", speed).Set("chooseHighArc", highArc)
                .Set("explodes", explosion != null).Set("explosionPrefab", explosion);
            unit.attackAction.AddListener(unit.gameObject.AddComponent<Crossbow>().Set("unit", unit).Set("arrow", Prefab(shell))
                .Set("tip", Make("Tip", unit.transform, 0, 3, 0).transform).Attack);
        }).gameObject;
        // The explosion stays live until the Mortar item's argument turns it into a prefab.
        var explosion = Make("Explosion");
        explosion.AddComponent<Explosion>().Set("decal", Make("Decal", explosion.transform).transform);
        // Range 16 and cooldown 0.5. The bolt line and its start point at height 4 are children,
        // so Prefab and cloning carry them with the tower.
        var tesla = Attacker(Tower("Tesla Coil", 16), 0.5f, unit =>
        {
            var bolt = Make("Bolt", unit.transform).AddComponent<LineRenderer>();
            bolt.material = material;
            unit.attackAction.AddListener(unit.gameObject.AddComponent<TeslaCoil>().Set("unit", unit).Set("bolt", bolt)
                .Set("boltStart", Make("Bolt Start", unit.transform, 0, 4, 0).transform).Set("damage", 5f).Attack);
        }).gameObject;
        // The cauldron gets no Unit, so it has no cooldown or attack event. Its trigger is 6 wide,
        // and it becomes a prefab only in its item entry.
        var cauldron = Tower("Cauldron", 6);
        cauldron.AddComponent<Cauldron>();

        var valid = new Material();
        var invalid = new Material();
        // Rect places by absolute screen pixels. The bar, centred at (960, 60), spans x 560 to
        // 1360. The icons at 660, 860, 1060 and 1260, each 160 wide, cover 580 to 1340 with 40
        // pixels between them.
        var holder = Rect("Unit Bar", null, 960, 60, 800, 120);
        UnitItem Item(string name, float x, GameObject model, int price)
        {
            var icon = Rect(name + " Icon", holder, x, 60, 160, 100);
            icon.gameObject.AddComponent<Image>();
            var preview = Make(name + " Preview");
            // The preview's trigger box matches a tower body: 2 by 3 by 2, standing on y 0.
            Box(preview, new Vector3(2, 3, 2), new Vector3(0, 1.5f, 0), true);
            Make("Model", preview.transform).AddComponent<MeshRenderer>();
            var model3d = preview.AddComponent<UnitPreviewModel>().Set("validMaterial", valid).Set("invalidMaterial", invalid)
                .Set("unitsLayer", (LayerMask)(1 << unitsLayer));
            Prefab(preview);
            return new UnitItem { icon = icon, previewModel = model3d, itemModel = model, price = price };
        }
        Make("Unit Placer").AddComponent<UnitPlacer>().Set("itemsHolder", holder).Set("items", new List<UnitItem>
        {
            Item("Crossbow", 660, Shooter("Crossbow", 40, false, null), 50),
            Item("Mortar", 860, Shooter("Mortar", 15, true, Prefab(explosion)), 80),
            Item("Tesla Coil", 1060, tesla, 70),
            Item("Cauldron", 1260, Prefab(cauldron), 40)
        });

        var map = Map(material);
        WaveSettings Wave(params EnemyGroup[] groups) => new WaveSettings { enemyGroups = groups.ToList() };
        // The enemy strings must be the same as the EnemySettings names above, Goblin and Troll.
        EnemyGroup Group(string enemy, int count, float at, float delay, int path) =>
            new EnemyGroup { enemy = enemy, count = count, startSpawningAt = at, delayBetweenSpawns = delay, pathIndex = path };
        LevelProfile Level(int credits, List<int> units, params WaveSettings[] waves)
        {
            var level = ScriptableObject.CreateInstance<LevelProfile>();
            (level.mapPrefab, level.startingCredits, level.units, level.waves) = (map, credits, units, waves.ToList());
            return level;
        }
        // Level one: 100 credits; waves of 3 goblins, then 8 goblins in two groups of 4 on path
        // index 0 and 1. Level two: 150 credits; 5 goblins, then 4 goblins plus a troll starting
        // at 4, then 2 trolls plus 6 goblins starting at 2.
        var levels = new[]
        {
            Level(100, new List<int> { 0, 3 }, Wave(Group("Goblin", 3, 0, 2, 0)),
                Wave(Group("Goblin", 4, 0, 2, 0), Group("Goblin", 4, 0, 2, 1))),
            Level(150, new List<int> { 0, 1, 2, 3 }, Wave(Group("Goblin", 5, 0, 1.5f, 0)),
                Wave(Group("Goblin", 4, 0, 2, 0), Group("Troll", 1, 4, 0, 1)),
                Wave(Group("Troll", 2, 0, 3, 0), Group("Goblin", 6, 2, 1, 1)))
        };

        // StartNextWave is static, so the listener needs no GameManager instance. The label is a
        // child, so it is active only while the button is.
        var nextWave = Button("Next Wave", GameManager.StartNextWave);
        var waveLabel = Label("Wave", null);
        var remaining = Label("Counter", null);
        gameManager.Set("creditsLabel", Label("Credits", null)).Set("profiles", levels)
            .Set("nextWaveButton", nextWave).Set("nextWaveButtonLabel", Label("Next Wave Label", nextWave.transform))
            .Set("enemiesRemainingLabel", remaining).Set("enemiesRemainingLabelAnimator", remaining.gameObject.AddComponent<Animator>())
            .Set("waveDisplayLabel", waveLabel).Set("waveDisplayLabelAnimator", waveLabel.gameObject.AddComponent<Animator>());
        Make("Wave Mirror").AddComponent<CopyTextTMPro>().Set("source", waveLabel).Set("destination", Label("Wave Banner", null));
    }

    // The map prefab: two paths along x at z = 8 and z = -8, placement zones at x = -10 and x = 10
    // between them, a ground tagged Map and a fence on either side.
    private static MapManager Map(Material material)
    {
        var map = Make("Map");
        var ground = Make("Ground", map.transform);
        ground.tag = "Map";
        // The ground is 100 by 60, centred half a unit down. Its top face is y 0 over x -50 to 50
        // and z -30 to 30.
        Box(ground, new Vector3(100, 1, 60), new Vector3(0, -0.5f, 0));
        foreach (float x in new[] { -10f, 10f })
        {
            var zone = Make("Placement Zone", map.transform, x);
            zone.layer = LayerMask.NameToLayer("Unit Place Zone");
            // Each zone is 8 by 4, covering z -2 to 2, so it lies between the paths at z 8 and -8.
            Box(zone, new Vector3(8, 0.2f, 4), Vector3.zero);
        }
        SplineContainer Path(float z)
        {
            var path = Make("Path", map.transform).AddComponent<SplineContainer>();
            path.points.AddRange(new[] { new Vector3(-45, 0, z), new Vector3(45, 0, z) });
            return path;
        }
        // Each wall runs between posts at x -45 and 45, the same span as the paths, at z 14 or
        // -14.
        ProceduralWallParams Wall(string name, float z) => new ProceduralWallParams
        {
            name = name, generateCollisions = true,
            pointA = Make("Post", map.transform, -45, 0, z).transform, pointB = Make("Post", map.transform, 45, 0, z).transform
        };
        var manager = map.AddComponent<MapManager>().Set("paths", new List<SplineContainer> { Path(8), Path(-8) });
        map.AddComponent<CameraAnchor>().Set("weight", 2f);
        map.AddComponent<ProceduralFence>().Set("walls", new[] { Wall("North", 14), Wall("South", -14) })
            .Set("meshWidth", 2.5f).Set("wallMesh", new Mesh()).Set("wallMaterial", material);
        // Prefab runs last so the whole map, with its paths, posts and components, becomes the
        // asset each level clones.
        Prefab(map);
        return manager;
    }

    private static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        // Parenting happens before the position is set, so x, y and z are local to the parent, or
        // world values when there is no parent.
        var g = new GameObject(name);
        g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    private static GameObject Prefab(GameObject root) => Engine.Prefab(root);

    private static BoxCollider Box(GameObject g, Vector3 size, Vector3 center, bool trigger = false)
    {
        var box = g.AddComponent<BoxCollider>();
        (box.size, box.center, box.isTrigger) = (size, center, trigger);
        return box;
    }

    // A UI rect centred on screen pixel (x, y).
    private static RectTransform Rect(string name, Transform parent, float x, float y, float width, float height)
    {
        var rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        rect.SetParent(parent, false);
        // Unlike Make, this sets world position after parenting, so x and y stay screen pixels
        // whatever the parent is.
        rect.position = new Vector3(x, y, 0);
        rect.sizeDelta = new Vector2(width, height);
        return rect;
    }

    private static TextMeshProUGUI Label(string name, Transform parent) => Make(name, parent).AddComponent<TextMeshProUGUI>();

    private static GameObject Button(string name, UnityAction click)
    {
        var button = Make(name);
        button.AddComponent<Button>().onClick.AddListener(click);
        return button;
    }

    /// <summary>
    /// The tuples are split into three parallel arrays of equal length; screen i is expressions[i],
    /// texts[i] and answers[i].
    /// </summary>
    private static Dialog Dialog(params (Expressions face, string text, string answer)[] screens) => new Dialog
    {
        expressions = screens.Select(s => s.face).ToArray(),
        texts = screens.Select(s => s.text).ToArray(),
        answers = screens.Select(s => s.answer).ToArray()
    };
}
