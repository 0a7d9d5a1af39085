/*
 * Checks how the player's weapons are loaded from Resources by saved preference, switched by a
 * hotkey, aimed and fired at enemies placed a set arc distance ahead.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests
{
    static BrainPlayer Player => Global.use.plr_bS;

    [Fact]
    public void TheSavedWeaponLoadsFromResourcesAndAHotkeySwitchesIt()
    {
        Level.Load(prefs: () =>
        {
            PlayerPrefs.SetInt("pl_weapon", 1);
            PlayerPrefs.SetInt("weapon_1", 2);
            PlayerPrefs.SetInt("weapon_2", 1);
        }, extras: () => Scenes.Button(GameObject.Find("_camera_hud").transform, 20, new Vector3(0.6f, 0.4f, 1)).vOffset = new Vector2(2, 0));
        // The saved weapon_1 = 2 shows up as the _2 suffix of the transport and detonator paths.
        // The launcher path has no suffix, and its clone hangs under the locator gun.
        Assert.Same(Host.resources["weapons/launcher/w_l_plasma"], Player.uS.launcherPrefab);
        Assert.Same(Host.resources["weapons/transport/w_t_plasma_2"], Player.uS.transportPrefab);
        Assert.Same(Host.resources["weapons/detonator/w_d_plasma_2"], Player.uS.detonatorPrefab);
        var gun = Player.cS.locatorGun;
        Assert.Same(gun, Player.uS.launcher.transform.parent);
        Assert.Equal("w_l_plasma(Clone)", Player.uS.launcher.name);

        // Button 20 was placed on the HUD in extras. Tapping it switches to weapon 2, whose
        // weapon_2 = 1 loads beam_1, and the old launcher is gone, so the gun holds one child.
        Stages.Tap(20);
        Host.Run(0.5f);
        Assert.Equal(2, Global.use.weaponCurrent);
        Assert.Same(Host.resources["weapons/transport/w_t_beam_1"], Player.uS.transportPrefab);
        Assert.Equal("w_l_beam(Clone)", Assert.Single(gun.Cast<Transform>()).name);
        Assert.True(Player.uS.bCanAttack);

        // Slot 5 is unlocked and picked by hand, then WeaponInit runs as a coroutine; that weapon
        // has no transport yet can still attack.
        Global.use.weaponStatus[5] = 1;
        Global.use.weaponSelected = 5;
        Player.StartCoroutine_Auto(Player.WeaponInit(true));
        Host.Run(1f);
        Assert.Null(Player.uS.transportPrefab);
        Assert.True(Player.uS.bCanAttack);
    }

    /// <summary>
    /// An arc of the given length on a sphere of Level.Radius spans distance / Level.Radius
    /// radians. The resulting unit vector therefore tilts that far from +Y toward +Z.
    /// </summary>
    static Vector3 Ahead(float distance) => new Vector3(0, Mathf.Cos(distance / Level.Radius), Mathf.Sin(distance / Level.Radius));

    /// <summary>A weak enemy that does not heal, at the given distance ahead of the player.</summary>
    static kb Prey(float distance)
    {
        var enemy = Level.Enemy(Ahead(distance));
        var cs = enemy.GetComponent<kb>();
        cs.health_start = 5;
        cs.hp_regen_start = 0;
        return cs;
    }

    [Fact]
    public void AnEnemyInTheSensorIsTargetedAimedAtShotByAFlyingChargeAndKilled()
    {
        kb enemy = null;
        Level.Load(extras: () => enemy = Prey(3));
        // The enemy is targeted right after loading. Within two seconds the launcher aims within
        // 5° of it and a magma charge is in flight, and two more seconds kill it.
        Assert.Same(enemy.transform, Player.uS.myTarget);
        var launcher = Player.uS.launcher.transform;
        Host.Run(2f);
        Assert.True(Vector3.Angle(launcher.forward, Player.uS.vTargetPos - launcher.position) < 5);
        Assert.Contains(Host.objects, o => o.name == "w_t_magma(Clone)");
        Host.Run(2f);
        Assert.True(enemy.CompareTag("Corpse"));
        Assert.Equal(0, enemy.health_cur);

        // The transport prefab itself is given the explosion effect. A charge is then made two
        // units up, facing outward with no enemy around, and must burst farther than Level.Radius
        // + 4 from the origin.
        var charge = (GameObject)Host.resources["weapons/transport/w_t_magma"];
        charge.GetComponent<WpnTransport>().fxPrefab = Level.ExplosionFx;
        ((GameObject)Object.Instantiate(charge, Level.Surface(Vector3.up, 2), Quaternion.LookRotation(Vector3.up))).SendMessage("OnCreate", Player.transform);
        Assert.True(EnemyTests.Until(() => Host.objects.Any(o => o.name == "explosion_fx(Clone)" && o.transform.position.magnitude > Level.Radius + 4), 2));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void ABeamHitsItsTargetAtOnce()
    {
        kb enemy = null;
        Level.Load(prefs: () =>
        {
            PlayerPrefs.SetInt("pl_weapon", 2);
            PlayerPrefs.SetInt("weapon_2", 1);
        }, extras: () => enemy = Prey(3));
        // Steps at most 100 frames of 0.05 seconds, five seconds in all, until the first damage
        // lands. A beam leaves no live transport object behind, only an active bolt.
        for (var i = 0; i < 100 && enemy.health_cur == enemy.health_max; i++) Host.Step(0.05f);
        Assert.True(enemy.health_cur < enemy.health_max);
        Assert.DoesNotContain(Host.objects, o => o.name == "w_t_beam_1(Clone)" && !o.destroyed);
        Assert.Contains(Common.tesla.bolts, b => b.bActive);
    }

    [Fact]
    public void WithThePredictionPerkTheAimLeadsAMovingTarget()
    {
        BrainEnemy enemy = null;
        Level.Load(prefs: () =>
        {
            PlayerPrefs.SetInt("perk_25", 1);
            PlayerPrefs.SetInt("perk_51", 0);
        }, extras: () => enemy = Level.Enemy(Ahead(5)));
        // With perk_25 on, after one second the enemy's myState is 1 and the lead vector is
        // non-zero and points along the enemy's forward.
        Host.Run(1f);
        Assert.Equal(1, enemy.GetComponent<UnitInit>().myState);
        Assert.True(Player.uS.vPrediction.magnitude > 0.01f);
        Assert.True(Vector3.Dot(Player.uS.vPrediction, enemy.transform.forward) > 0);
    }
}
