/*
 * Checks how a level ends: leaving through the exit portal, dying with clones left, and standing
 * in lava. Each test loads a scene with Level.Load and may change prefs or scene objects as it
 * loads. It then advances simulated time with Host.Run or Host.Step and checks PlayerPrefs, the
 * scenes recorded in Stages.Asked and the player's state.
 */
using UnityEngine;
using Xunit;

public class LevelEndTests
{
    [Theory]
    [InlineData("sector3", "map")]
    [InlineData("tutorial", "menu")]
    [InlineData("sector26", "epilogue")]
    public void ThePlayerPaysCargoIntoThePortalStaysAndLeavesThroughIt(string scene, string next)
    {
        // The first callback stores a cargo of 3. The second moves the exit portal onto the
        // surface straight above and points it at index 7. In the tutorial it also activates the
        // portal.
        var global = Level.Load(scene, () => PlayerPrefs.SetInt("pl_cargo_cur", 3), () =>
        {
            var portal = GameObject.Find("portal_out");
            portal.transform.position = Level.Surface(Vector3.up);
            portal.GetComponent<PortalInit>().indexTo = 7;
            if (scene == "tutorial") portal.GetComponent<PortalInit>().isActive = true;
        });
        Stages.Asked.Clear();
        Host.Run(2.5f);
        var portal = GameObject.Find("portal_out").GetComponent<PortalInit>();
        Assert.True(portal.isActive);
        // The player leaves the trigger and then enters it 0.1 s later. The player object is
        // inactive 3.3 s after entering, and the next scene is asked for 2 s after that.
        portal.StartCoroutine(portal.OnTriggerExit(global._player.collider));
        Host.Step(0.1f);
        portal.OnTriggerEnter(global._player.collider);
        Host.Run(3.3f);
        Assert.False(global._player.gameObject.active);
        Host.Run(2f);
        Assert.Equal(new[] { next }, Stages.Asked);
        // The tutorial keeps portalIndex at 5 rather than the portal's 7, and it records
        // finishedTutorial instead of emptying the cargo.
        Assert.Equal(scene == "tutorial" ? 5 : 7, PlayerPrefs.GetInt("portalIndex"));
        if (scene != "tutorial") Assert.Equal(0, PlayerPrefs.GetInt("pl_cargo_cur"));
        else Assert.Equal(1, PlayerPrefs.GetInt("finishedTutorial"));
    }

    [Fact]
    public void DeathFadesWithTheDeathCurtainAndUsesACloneToTryTheLevelAgain()
    {
        var global = Level.Load();
        global.plr_bS.cS.OnDamage(9999);
        Host.Run(0.5f);
        Assert.True(global._player.CompareTag("Corpse"));
        Assert.Equal(1, PlayerPrefs.GetInt("pl_dead"));
        Host.Run(1f);
        Assert.Equal(0, global.plr_bS.cS.health_cur);
        var splash = GameObject.Find("splash");
        Assert.Same(splash.GetComponent<Splash>().texDeath, splash.renderer.material.mainTexture);
        Stages.Asked.Clear();
        Host.Run(2f);
        // With a clone left, the same sector is asked for again and pl_clones reads 2 afterwards.
        Assert.Equal(new[] { "sector3" }, Stages.Asked);
        Assert.Equal(2, PlayerPrefs.GetInt("pl_clones"));
    }

    [Fact]
    public void LavaBurnsThePlayerOnceASecondWhileInsideIt()
    {
        var global = Level.Load(extras: () => GameObject.Find("unit_player").GetComponent<kb>().hp_regen_start = 0);
        var lava = Scenes.Make("lava");
        lava.tag = "Lava";
        ((SphereCollider)lava.AddComponent(typeof(SphereCollider))).isTrigger = true;
        lava.transform.position = new Vector3(0, global._player.position.y, global._player.position.z);
        var cs = global.plr_bS.cS;
        Host.Run(2.2f);
        // Within 2.2 s health drops by three burns of 0.17 of the maximum; a maximum of 100 gives
        // 100 × (1 − 0.51) = 49. Once the lava moves off to the right, health stays at that value.
        Assert.Equal(cs.health_max * (1 - 3 * 0.17f), cs.health_cur, 2);
        lava.transform.position = Level.Surface(Vector3.right);
        Host.Run(2f);
        Assert.Equal(cs.health_max * (1 - 3 * 0.17f), cs.health_cur, 2);
    }
}
