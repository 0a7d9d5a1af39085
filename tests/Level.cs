using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>Builds a level scene as its scene file would hold it: the common ground with Global on
/// "_camera", a planet, the player's tank, its marker and arrow, the exit portal, spawn points and
/// the level's HUD, with the prefabs Global hands out.</summary>
static class Level
{
    public const float Radius = 10;

    /// <summary>A prefab: an object made in the prefab scope and shaped by the given steps.</summary>
    public static GameObject Prefab(string name, Action<GameObject> shape)
    {
        using (Host.Prefab())
        {
            var go = new GameObject(name);
            shape(go);
            return go;
        }
    }

    /// <summary>A sprite prefab with the given script, whose mesh has white vertex colours for the fades to act on.</summary>
    public static GameObject Sprite(string name, params Type[] scripts) => Prefab(name, go =>
    {
        Scenes.Visual(go);
        Colour(go);
        foreach (var s in scripts) go.AddComponent(s);
    });

    public static void Colour(GameObject go)
    {
        var filter = go.GetComponent<MeshFilter>();
        filter.sharedMesh.colors = Enumerable.Repeat(Color.white, filter.sharedMesh.vertexCount).ToArray();
    }

    /// <summary>A sprite prefab whose picture is its "root" child, with an "active" clip.</summary>
    static GameObject Rooted(string name, Type script, bool text) => Prefab(name, go =>
    {
        Scenes.Clips(go, "active");
        var root = Scenes.Visual(Scenes.Make("root", go.transform));
        Colour(root);
        if (text) root.AddComponent(typeof(TextMesh));
        go.AddComponent(script);
    });

    public static readonly GameObject Anchor = Sprite("anchor");
    public static readonly GameObject Bar = Sprite("ui_bar", typeof(UiBar));
    public static readonly GameObject TextXp = Rooted("text_xp", typeof(TextSprite), true);
    public static readonly GameObject RadarPing = Sprite("radar_marker", typeof(RadarMarker));
    public static readonly GameObject Explosion = Sprite("explosion", typeof(ExplosionFX));
    public static readonly GameObject ExplosionFx = Sprite("explosion_fx");
    public static readonly GameObject Pickup = Sprite("pickup_fx", typeof(PickupFX));
    public static readonly GameObject Spawn = Rooted("spawn_fx", typeof(FxSprite), false);
    public static readonly GameObject Node = Sprite("node");
    public static readonly GameObject DPad = Prefab("d_pad", go =>
    {
        Scenes.Visual(go);
        Colour(go);
        Colour(Scenes.Visual(Scenes.Make("d_pad_marker", go.transform)));
    });

    /// <summary>The weapon prefabs that PerkSystem names, registered where Resources.Load looks: a launcher, a
    /// transport (an instant beam for the freeze ray, a flying charge for the others) and a detonator for each tier.</summary>
    public static void Weapons()
    {
        var table = Prefab("weapon_table", go => go.AddComponent(typeof(PerkSystem))).GetComponent<PerkSystem>();
        table.CallWeapons();
        foreach (var w in table.weapons)
        {
            Host.resources["weapons/launcher/" + w.launcher] = Prefab(w.launcher, go =>
            {
                Scenes.Visual(go);
                ((WpnLauncher)go.AddComponent(typeof(WpnLauncher))).launcherMesh = Scenes.Quad();
            });
            Host.resources["weapons/transport/" + w.transport] = Prefab(w.transport, go =>
            {
                Scenes.Visual(go);
                if (w.transport.Contains("beam")) ((WpnProjectile)go.AddComponent(typeof(WpnProjectile))).freezeMod = 1;
                else
                {
                    go.tag = "Charge";
                    go.layer = 2;
                    var charge = (SphereCollider)go.AddComponent(typeof(SphereCollider));
                    charge.isTrigger = true;
                    charge.radius = 0.1f;
                    go.AddComponent(typeof(WpnTransport));
                }
            });
            Host.resources["weapons/detonator/" + w.detonator] = Prefab(w.detonator, go => go.AddComponent(typeof(WpnDetonator)));
        }
    }

    /// <summary>The bonus prefabs: a solid ball that blinks out unless the magnet pulls it in, with its "fx" and "icon".</summary>
    public static void Bonuses()
    {
        foreach (var (name, type, value) in new[] { ("XP", 1, 10), ("Bounty", 2, 10), ("Health", 3, 50), ("Crystal", 4, 1), ("Rank", 5, 1) })
            Host.resources["bonuses/bonus_" + name] = Prefab("bonus_" + name, go =>
            {
                go.AddComponent(typeof(SphereCollider));
                go.AddComponent(typeof(Rigidbody));
                Scenes.Visual(Scenes.Make("fx", go.transform));
                Scenes.Visual(Scenes.Make("icon", go.transform));
                var bonus = (BonusInit)go.AddComponent(typeof(BonusInit));
                bonus.bonusType = type;
                bonus.bonusValue = value;
            });
    }

    /// <summary>Gives the object what an enemy unit holds: tag "Enemy" on layer 9, a body collider, kb, UnitInit,
    /// BrainEnemy and its animated "anim_node" with a turret, a gun locator and a body.</summary>
    public static BrainEnemy Enemy(GameObject go)
    {
        go.tag = "Enemy";
        go.layer = 9;
        var body = (SphereCollider)go.AddComponent(typeof(SphereCollider));
        body.center = new Vector3(0, 0.3f, 0);
        body.radius = 0.4f;
        var node = Scenes.Make("anim_node", go.transform);
        Scenes.Clips(node, "idle", "walk", "shot", "up", "down");
        node.AddComponent(typeof(Animator));
        var turret = Scenes.Make("jTurret", Scenes.Make("jRoot", node.transform).transform);
        Scenes.Visual(Scenes.Make("jBody", node.transform.Find("jRoot")));
        var cs = (kb)go.AddComponent(typeof(kb));
        cs.AnimationNode = node.transform;
        cs.locatorTurret = turret.transform;
        cs.locatorGun = Scenes.Make("jGun", turret.transform).transform;
        cs.health_start = 20;
        go.AddComponent(typeof(UnitInit));
        return (BrainEnemy)go.AddComponent(typeof(BrainEnemy));
    }

    /// <summary>An enemy standing on the planet in the given direction, facing along the surface.</summary>
    public static BrainEnemy Enemy(Vector3 direction)
    {
        var go = Scenes.Make("enemy");
        go.transform.position = Surface(direction);
        go.transform.rotation = Quaternion.FromToRotation(Vector3.up, direction);
        return Enemy(go);
    }

    /// <summary>A point on the planet's surface in the given direction, lifted by the height.</summary>
    public static Vector3 Surface(Vector3 direction, float height = 0) => direction.normalized * (Radius + height);

    /// <summary>Builds the level scene named; extras add what a test's job needs before the scene wakes.</summary>
    public static Global Build(Action extras = null)
    {
        var global = Scenes.Ground<Global>(Stages.Immortal);
        global.myAnchorPrefab = Anchor.transform;
        global.textXpPrefab = TextXp;
        global.radarMarkerPrefab = RadarPing;
        global.explosionPrefab = Explosion;
        global.explosionFxPrefab = ExplosionFx;
        global.pickupPrefab = Pickup;
        global.spawnPrefab = Spawn;
        global.nodePrefab = Node;
        global.spriteZ = ExplosionFx;
        global.dPadPrefab = DPad;

        var camera = global.transform;
        var marker = Scenes.Make("marker_root");
        marker.transform.position = Surface(Vector3.up);
        var director = Scenes.Make("playerMarker", marker.transform);
        director.transform.localPosition = Vector3.zero;
        ((MarkerController)marker.AddComponent(typeof(MarkerController))).myDirector = director.transform;
        camera.parent = marker.transform;
        camera.localPosition = new Vector3(0, 8, -4);
        var visor = Scenes.Visual(Scenes.Make("_damageVisor", camera));
        Colour(visor);
        visor.AddComponent(typeof(DamageVisor));
        Scenes.Visual(Scenes.Make("_glow"));

        Stages.World(Radius, true);
        BuildPlayer();
        Portal();
        var spawnpoints = Scenes.Make("_spawnpoints");
        foreach (var direction in new[] { Vector3.right, Vector3.forward })
        {
            var point = Scenes.Make("spawnpoint", spawnpoints.transform);
            point.tag = "Spawnpoint";
            point.transform.position = Surface(direction, 4);
            point.AddComponent(typeof(SpawnpointInit));
        }
        Hud();
        extras?.Invoke();
        return global;
    }

    static void BuildPlayer()
    {
        var player = Scenes.Make("unit_player", null, 9);
        player.tag = "Player";
        player.transform.position = Surface(Vector3.up, 0.2f);
        var body = (SphereCollider)player.AddComponent(typeof(SphereCollider));
        body.center = new Vector3(0, 0.3f, 0);
        body.radius = 0.4f;
        var tank = Scenes.Make("tank_anim", player.transform);
        Scenes.Clips(tank, "idle", "walk", "shot", "weapon");
        tank.AddComponent(typeof(Animator));
        var joint = tank.transform;
        foreach (var name in new[] { "jRoot", "jBase", "jTurretAnim", "jTurret", "jGun", "jGunAnim" }) joint = Scenes.Make(name, joint).transform;
        joint.localPosition = new Vector3(0, 0.5f, 0);
        Scenes.Visual(joint.gameObject);
        var magnet = Scenes.Make("magnet", player.transform, 2);
        magnet.tag = "Magnet";
        magnet.AddComponent(typeof(MagnetInit));
        Scenes.Make("sensor", player.transform, 2).AddComponent(typeof(PlayerSensor));
        Scenes.Visual(Scenes.Make("path_arrow", player.transform)).AddComponent(typeof(PathArrow));
        var cs = (kb)player.AddComponent(typeof(kb));
        cs.AnimationNode = tank.transform;
        cs.locatorTurret = tank.transform.Find("jRoot/jBase/jTurretAnim/jTurret");
        cs.locatorGun = joint;
        cs.locatorRadar = tank.transform.Find("jRoot/jBase");
        cs.cargo_start = 5;
        player.AddComponent(typeof(UnitInit));
        var brain = (BrainPlayer)player.AddComponent(typeof(BrainPlayer));
        brain.myHealthBarPrefab = brain.myXpBarPrefab = brain.myCargoBarPrefab = brain.myRageBarPrefab = Bar;
    }

    static void Portal()
    {
        var portal = Scenes.Make("portal_out");
        portal.transform.position = Surface(-Vector3.forward);
        portal.transform.rotation = Quaternion.FromToRotation(Vector3.up, -Vector3.forward);
        var trigger = (SphereCollider)portal.AddComponent(typeof(SphereCollider));
        trigger.isTrigger = true;
        trigger.radius = 2;
        Scenes.Visual(Scenes.Make("portal_panel", portal.transform));
        var fx = Scenes.Visual(Scenes.Make("portal_fx", portal.transform));
        fx.AddComponent(typeof(Teleporter));
        var init = (PortalInit)portal.AddComponent(typeof(PortalInit));
        init.portalFx = fx;
        init.indexTo = 4;
        init.capacity_max = 3;
        init.myCapacityBarPrefab = init.myPortalBarPrefab = Bar;
    }

    /// <summary>The level's HUD: Messager with its message panel, the texts, the bounty counter, the pause button and the perk buttons
    /// (hidden until there are points to spend), the pause splash, and the splash's curtain and death textures.</summary>
    static void Hud()
    {
        var hud = GameObject.Find("_camera_hud");
        var message = Scenes.Make("message", hud.transform);
        Scenes.Visual(Scenes.Make("icon", message.transform));
        foreach (var name in new[] { "name", "description" }) Scenes.Visual(Scenes.Make(name, message.transform)).AddComponent(typeof(TextMesh));
        hud.AddComponent(typeof(Messager));
        Scenes.TextPanel(hud.transform);
        var bounty = Scenes.Make("bounty", hud.transform);
        bounty.transform.localPosition = new Vector3(0.5f, 0.4f, 1);
        Scenes.Visual(bounty).AddComponent(typeof(TextMesh));
        Scenes.Visual(Scenes.Make("icon", bounty.transform));
        bounty.AddComponent(typeof(BountyHUD));
        Scenes.Button(hud.transform, 0, new Vector3(-0.6f, 0.4f, 1));
        Scenes.Button(hud.transform, 3, new Vector3(-0.4f, 0.4f, 1)).isDisabled = true;
        Scenes.Button(hud.transform, 4, new Vector3(-0.2f, 0.4f, 1)).isDisabled = true;
        var pause = Scenes.Visual(Scenes.Make("pause_splash", hud.transform));
        Colour(pause);
        pause.AddComponent(typeof(PauseSplash));
        var splash = GameObject.Find("splash").GetComponent<Splash>();
        splash.texDefault = new Texture2D(1, 1, new[] { Color.black });
        splash.texDeath = new Texture2D(1, 1, new[] { Color.red });
    }

    /// <summary>A fresh engine with the keys the menu's Startup leaves (megaXP 1) and a player's saved status (level 1,
    /// weapon 0, three clones, arrived through portal 5), changed by the test's prefs, that loads the level under the scene
    /// name given and lets it settle.</summary>
    public static Global Load(string scene = "sector3", Action prefs = null, Action extras = null, float settle = 1.5f)
    {
        Global global = null;
        Stages.Fresh(new Dictionary<string, Action> { [scene] = () => global = Build(extras) });
        PlayerPrefs.SetInt("megaXP", 1);
        PlayerPrefs.SetInt("pl_level", 1);
        PlayerPrefs.SetInt("weapon_0", 1);
        PlayerPrefs.SetInt("pl_clones", 3);
        PlayerPrefs.SetInt("portalIndex", 5);
        Weapons();
        Bonuses();
        prefs?.Invoke();
        Host.LoadScene(scene);
        Host.Run(settle);
        return global;
    }
}
