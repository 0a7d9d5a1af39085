/*
 * Builds single enemies on a loaded level and checks their behaviour against the player: chasing
 * and firing, evading, raising a turret, kamikaze freezing, harvesting and zerg locking. The Unit
 * and Until helpers are shared with BossTests. Unit swaps in the brain asked for, Arm loads
 * weapons by resource name, and Until advances the shared world in 0.05-second frames.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests
{
    static BrainPlayer Player => Global.use.plr_bS;

    static float ToPlayer(Component unit) => Vector3.Distance(unit.transform.position, Global.use._player.position);

    /// <summary>A sturdy enemy on the planet in the given direction, thinking with the brain given.</summary>
    internal static UnitInit Unit(Vector3 direction, Type brain = null)
    {
        var enemy = Level.Enemy(direction);
        enemy.GetComponent<kb>().health_start = 500;
        // Level.Enemy thinks with BrainEnemy; for any other brain, that component is removed at
        // once and the requested type is added in its place.
        if (brain != null && brain != typeof(BrainEnemy))
        {
            Host.DestroyNow(enemy);
            enemy.gameObject.AddComponent(brain);
        }
        return enemy.GetComponent<UnitInit>();
    }

    /// <summary>Arms the unit as its prefab would: a raised gun whose launcher waits the seconds given between shots,
    /// loaded with the named weapon's transport and detonator.</summary>
    static void Arm(UnitInit unit, string weapon, float fireRate)
    {
        unit.GetComponent<kb>().locatorTurret.localPosition = new Vector3(0, 0.6f, 0);
        unit.launcherPrefab = Level.Prefab("enemy_gun", go => ((WpnLauncher)go.AddComponent(typeof(WpnLauncher))).fireRate = fireRate);
        // The paths are built from the weapon name, so "magma" loads w_t_magma and w_d_magma.
        unit.transportPrefab = (GameObject)Host.resources["weapons/transport/w_t_" + weapon];
        unit.detonatorPrefab = (GameObject)Host.resources["weapons/detonator/w_d_" + weapon];
    }

    /// <summary>Steps frames until the condition holds, for at most the seconds given.</summary>
    internal static bool Until(Func<bool> done, float seconds)
    {
        // The condition is checked before each frame and once more at the end, so a condition that
        // already holds steps nothing. A five-second limit allows about 100 frames, and the result
        // is that last check.
        for (var t = 0f; t < seconds && !done(); t += 0.05f) Host.Step(0.05f);
        return done();
    }

    [Theory]
    [InlineData(typeof(BrainEnemy))]
    [InlineData(typeof(BrainDrone))]
    public void AnEnemySeesThePlayerChasesItAndFires(Type brain)
    {
        UnitInit unit = null;
        Level.Load(extras: () =>
        {
            unit = Unit(new Vector3(0, 1, 0.6f), brain);
            unit.sensorDistance_min = 2;
            Arm(unit, "magma", 0.5f);
        });
        Assert.True(unit.cS.aggro);
        Assert.Same(Global.use._player, unit.myMarker);
        Assert.True(ToPlayer(unit) > 4);
        // sensorDistance_min 2 sets how close the unit closes in: it starts over 4 from the player
        // and, 3.5 seconds later, sits between 1.5 and 3, able to attack and having landed a hit.
        Host.Run(3.5f);
        Assert.InRange(ToPlayer(unit), 1.5f, 3);
        Assert.True(unit.bCanAttack);
        Assert.True(Player.cS.health_cur < Player.cS.health_max);
        // Three pushes in one frame leave the evade vector about 0.5 long instead of adding up.
        for (var i = 0; i < 3; i++) unit.SendMessage("OnPush", -Vector3.right);
        Assert.InRange(unit.vDirection_evade.magnitude, 0.49f, 0.501f);
        Assert.Empty(Debug.errors);
    }

    [Theory]
    [InlineData(false, State.Evade)]
    [InlineData(true, State.Move)]
    public void AnEvasiveEnemyDodgesAsideOrACraftCirclesThePlayer(bool craft, State state)
    {
        UnitInit unit = null;
        Level.Load(extras: () =>
        {
            unit = Unit(new Vector3(0, 1, 0.5f));
            var enemy = unit.GetComponent<BrainEnemy>();
            enemy.evasiveAttack = true;
            enemy.craft = craft;
            unit.sensorDistance_min = 1;
        });
        // The state is read right after loading: a plain evasive enemy is already in Evade and a
        // craft is in Move. Its node, 2.5 to 5 from the player, serves as its marker and must move
        // within eight seconds.
        Assert.Equal(state, unit.state);
        Assert.Same(unit.myNode, unit.myMarker);
        Assert.InRange(Vector3.Distance(unit.myNode.position, Global.use._player.position), 2.5f, 5);
        var node = unit.myNode.position;
        Assert.True(Until(() => unit.myNode.position != node, 8));
    }

    [Fact]
    public void ATurretRaisesItsGunAtThePlayerAndLowersItOnceThePlayerDrivesOff()
    {
        UnitInit turret = null;
        Level.Load(extras: () =>
        {
            turret = Unit(new Vector3(-0.3f, 1, 0));
            turret.GetComponent<BrainEnemy>().behavior = Behavior.Turret;
            turret.sensorDistance_max = 4;
        });
        var animation = turret.cS.AnimationNode.animation;
        // The gun comes up at once, but attacking waits about a second for the raise. When a held
        // touch carries the player beyond the 4-unit sensor, "down" plays and the turret loses
        // aggro.
        Assert.True(animation["up"].playing);
        Assert.False(turret.bCanAttack);
        Host.Run(1f);
        Assert.True(turret.bCanAttack);
        Input.SetTouches(new Vector2(208, 128));
        Assert.True(Until(() => animation["down"].playing, 5));
        Input.SetTouches();
        Assert.False(turret.bCanAttack);
        Assert.False(turret.cS.aggro);
        Assert.True(ToPlayer(turret) > 5);
    }

    [Fact]
    public void AKamikazeBlowsUpOnThePlayerAndAFreezingOneFreezesIt()
    {
        UnitInit unit = null;
        Level.Load(extras: () =>
        {
            unit = Unit(new Vector3(0, 1, 0.4f));
            unit.GetComponent<BrainEnemy>().kamikazeDamage = -2;
            unit.sensorDistance_min = 1;
        });
        // A kamikaze damage of −2 is expected to freeze the player at rank 2, halving its top
        // speed, as well as hurting it.
        var speed = Player.uS.mySpeed_max;
        Assert.True(Until(() => unit.CompareTag("Corpse"), 5));
        Host.Run(0.2f);
        Assert.True(unit.cS.kamikazed > 0);
        Assert.True(Player.cS.health_cur < Player.cS.health_max);
        Assert.True(Player.uS.freezed);
        Assert.Equal(2, Player.uS.freeze_rank);
        Assert.Equal(0.5f * speed, Player.uS.mySpeed_max, 3);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void AHarvesterTakesCrystalsHomeAndDropsItsCargoWhenKilled()
    {
        UnitInit unit = null;
        CollectableInit first = null, second = null;
        Level.Load(extras: () =>
        {
            unit = Unit(new Vector3(1, 0.1f, 0));
            unit.GetComponent<BrainEnemy>().behavior = Behavior.Harvester;
            first = StructureTests.Crystal(Scenes.Make("crystal"));
            first.transform.position = Level.Surface(new Vector3(1, 0.1f, 0.4f));
            second = StructureTests.Crystal(Scenes.Make("crystal"));
            second.transform.position = Level.Surface(new Vector3(1, 0.1f, -0.6f));
            GameObject.Find("_camera").GetComponent<Global>().crystalCargoPrefab = Level.Sprite("crystal_cargo");
        });
        // Home is where the unit stood at load. The first crystal, the nearer one, is taken first
        // and its cargo sprite rides under jBody. The unit then unloads within 3.5 of home before
        // fetching the second.
        var home = unit.transform.position;
        Assert.True(Until(() => unit.cS.cargo_cur == 1, 10));
        Assert.True(first.CompareTag("Corpse"));
        Assert.Equal("crystal_cargo(Clone)", Assert.Single(unit.transform.Find("anim_node/jRoot/jBody").Cast<Transform>()).name);
        Assert.True(Until(() => unit.cS.cargo_cur == 0, 10));
        Assert.True(Vector3.Distance(home, unit.transform.position) < 3.5f);
        Assert.True(Until(() => unit.cS.cargo_cur == 1, 10));
        Assert.True(second.CompareTag("Corpse"));
        // Killing it while loaded drops a crystal bonus under the level's _bonuses.
        unit.cS.OnPlayerDamage(1000);
        Host.Run(1f);
        Assert.Contains(Global.use._bonuses.Cast<Transform>(), b => b.name == "bonus_Crystal(Clone)");
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void ADroneHarvesterShowsItsCargoAndAZergLocksASpawnersDronesOnThePlayer()
    {
        UnitInit harvester = null;
        SpawnerInit spawner = null;
        Level.Load(extras: () =>
        {
            harvester = Unit(new Vector3(1, 0.1f, 0), typeof(BrainDrone));
            harvester.GetComponent<BrainDrone>().behavior = Behavior.Harvester;
            StructureTests.Crystal(Scenes.Make("crystal")).transform.position = Level.Surface(new Vector3(1, 0.1f, 0.4f));
            GameObject.Find("_camera").GetComponent<Global>().crystalCargoPrefab = Level.Sprite("crystal_cargo");
            // The drone prefab is a level enemy with its BrainEnemy swapped for BrainDrone, the
            // same swap that Unit makes.
            var drone = Level.Prefab("drone", go =>
            {
                Host.DestroyNow(Level.Enemy(go));
                go.AddComponent(typeof(BrainDrone));
            });
            spawner = SpawnerTests.Spawner(Vector3.forward, drone);
            spawner.numOfLiveChilds = 2;
        });
        Assert.True(Until(() => harvester.cS.cargo_cur == 1, 10));
        Host.Run(0.1f);
        Assert.Equal("crystal_cargo(Clone)", Assert.Single(harvester.transform.Find("anim_node/jRoot/jBody").Cast<Transform>()).name);
        // The spawner keeps two drones alive. OnZerg locks both at once, and within 1.5 seconds
        // both target the player.
        var drones = spawner.childs.Cast<GameObject>().ToList();
        Assert.Equal(2, drones.Count);
        spawner.OnZerg();
        Assert.All(drones, d => Assert.Equal(Behavior.Locked, d.GetComponent<BrainDrone>().behavior));
        Host.Run(1.5f);
        Assert.All(drones, d => Assert.Same(Global.use._player, d.GetComponent<UnitInit>().myTarget));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void AFreezeRayHitSlowsItsTargetForAboutASecondAndTheFrostShows()
    {
        Level.Load(extras: () =>
        {
            var turret = Unit(new Vector3(-0.3f, 1, 0));
            turret.GetComponent<BrainEnemy>().behavior = Behavior.Turret;
            Arm(turret, "beam_1", 5);
        });
        var speed = Player.uS.mySpeed_max;
        // The hit slows the player to 0.75 of its speed. It is still frozen 1.2 seconds later and
        // thawed at full speed by 1.7, and the frost effect under the player is gone 0.6 seconds
        // after that.
        Assert.True(Until(() => Player.uS.freezed, 3));
        Assert.Equal(0.75f * speed, Player.uS.mySpeed_max, 3);
        var frost = Global.use._player.Cast<Transform>().Single(t => t.name == "explosion_fx(Clone)");
        Host.Run(1.2f);
        Assert.True(Player.uS.freezed);
        Host.Run(0.5f);
        Assert.False(Player.uS.freezed);
        Assert.Equal(speed, Player.uS.mySpeed_max);
        Host.Run(0.6f);
        Assert.False(frost);
    }
}
