using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests
{
    /// <summary>A collectable prefab that a touch within the radius takes: bounty, or cargo when it is a crystal.</summary>
    static GameObject Collectable(string name, bool cargo, int value) => Level.Prefab(name, go =>
    {
        Level.Colour(Scenes.Visual(go));
        go.tag = "Collectable";
        var trigger = (SphereCollider)go.AddComponent(typeof(SphereCollider));
        trigger.isTrigger = true;
        trigger.radius = 3;
        var item = (CollectableInit)go.AddComponent(typeof(CollectableInit));
        item.canBlend = true;
        item.canCargo = cargo;
        item.value = value;
    });

    /// <summary>The tutorial's own objects: the helper under the HUD with its step prefabs, the spawner at the tank's start, the
    /// tutorial's store button (-8), and a portal a little ahead that one crystal charges and a teleporter closes.</summary>
    static void Scene()
    {
        GameObject.Find("splash").GetComponent<Splash>().callHelper = true;
        HudTests.Menu(-8, 0.6f);
        var spawner = Scenes.Visual(Scenes.Make("spawner"));
        spawner.transform.position = Level.Surface(Vector3.up);
        var spawns = (SpawnerInit)spawner.AddComponent(typeof(SpawnerInit));
        spawns.spawnerIndex = 9;
        spawns.numOfLiveChilds = 1;
        spawns.numOfChilds = -1;
        spawns.spawnRadius = 1f;
        var helper = Scenes.Make("helper", GameObject.Find("_camera_hud").transform);
        var trigger = (SphereCollider)helper.AddComponent(typeof(SphereCollider));
        trigger.isTrigger = true;
        trigger.radius = 1;
        var steps = (Helper)helper.AddComponent(typeof(Helper));
        steps.spawner = spawner;
        spawns.childPrefab = steps.prefabBeacon = Collectable("beacon", false, 10);
        steps.prefabTarget = Level.Prefab("target", go => Level.Enemy(go).GetComponent<kb>().health_start = 5);
        steps.prefabCrystal = Collectable("crystal", true, 1);
        var portal = GameObject.Find("portal_out").GetComponent<PortalInit>();
        portal.transform.position = Level.Surface(new Vector3(0.25f, 1, 0));
        portal.capacity_max = 1;
        portal.portalFx = Scenes.Visual(Scenes.Make("portal_fx", portal.transform));
        portal.portalFx.AddComponent(typeof(Teleporter));
    }

    /// <summary>Frames until the condition holds, for at most the given seconds.</summary>
    static void Until(System.Func<bool> done, float seconds)
    {
        for (var t = 0f; t < seconds && !done(); t += 0.05f) Host.Step(0.05f);
    }

    [Fact]
    public void TheHelperWalksItsTwelveStepsAndFinishingWritesFinishedTutorial()
    {
        Level.Load("tutorial", extras: Scene, settle: 3f);
        var helper = GameObject.Find("helper").GetComponent<Helper>();
        var tutorial = Common.perks.tutorial;
        Assert.Equal(Level.Surface(Vector3.up, 0.2f), helper.transform.position);
        Assert.Equal(tutorial[12], Stages.Description);
        Assert.Equal(Common.perks.strings[0], Stages.Title);

        // Off the step's marker on the fixed pad, to a stop near the portal; the beacons then come within reach.
        Input.SetTouches(new Vector2(208, 128));
        Host.Run(1.5f);
        Input.SetTouches();
        Assert.Equal(1, helper.currentIndex);
        Until(() => helper.currentIndex == 4, 10);
        Assert.Equal(30, Global.use.bounty);
        Host.Run(1f);
        Assert.Equal(tutorial[4], Stages.Description);

        Stages.Tap(0);
        Stages.Tap(-8);
        Assert.Equal("Volcano M1", Stages.Title);
        Stages.Tap(-8);
        Stages.Tap(0);
        Assert.Equal(5, helper.currentIndex);
        Assert.Equal("w_l_magma_1(Clone)", Global.use.plr_bS.uS.launcher.name);
        Host.Run(1f);
        Assert.Equal(tutorial[5], Stages.Description);

        Until(() => helper.currentIndex == 8, 15);
        Until(() => helper.currentIndex == 11, 5);
        Host.Run(1f);
        Assert.Equal(tutorial[11], Stages.Description);
        Assert.DoesNotContain("menu", Stages.Asked);
        Until(() => Stages.Asked.Contains("menu"), 10);
        Assert.Equal(1, PlayerPrefs.GetInt("finishedTutorial"));
        Assert.Empty(Debug.errors);
    }
}
