/*
 * Builds spawners, spawn points and alien prefabs inside a loaded level, then steps the host clock
 * to check how a spawner places, counts, replaces and stops its children. Each test configures its
 * spawner in Level.Load's extras callback, then alternates Host.Run with kills and reads the
 * spawner's childs list through Children. StructureTests reuses Spawner for crystal spawners.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SpawnerTests
{
    /// <summary>An alien prefab, behaving as given.</summary>
    static GameObject Alien(Behavior behavior) => Level.Prefab("alien", go => Level.Enemy(go).behavior = behavior);

    /// <summary>A spawner as a level holds it: a marker above the planet in the given direction that places copies of the
    /// child at the spawn points of its index, one a second.</summary>
    internal static SpawnerInit Spawner(Vector3 direction, GameObject child)
    {
        var go = Scenes.Visual(Scenes.Make("spawner"));
        // The marker sits at height 2 in the given direction, while Point puts spawn points at
        // height 4.
        go.transform.position = Level.Surface(direction, 2);
        var spawner = (SpawnerInit)go.AddComponent(typeof(SpawnerInit));
        spawner.childPrefab = child;
        // The spawner is switched on here, so it starts spawning with no further setup; tests
        // expect it to turn itself off once it has finished.
        spawner.isActive = true;
        return spawner;
    }

    /// <summary>A spawn point of the given index, as "_spawnpoints" holds them, on the planet in the given direction.</summary>
    static void Point(int index, Vector3 direction)
    {
        // Spawn points hang under "_spawnpoints" with the Spawnpoint tag and an index that AtPoint
        // later matches against Global.use.spawnpoints.
        var point = Scenes.Make("spawnpoint", GameObject.Find("_spawnpoints").transform);
        point.tag = "Spawnpoint";
        point.transform.position = Level.Surface(direction, 4);
        ((SpawnpointInit)point.AddComponent(typeof(SpawnpointInit))).spawnerIndex = index;
    }

    static List<GameObject> Children(SpawnerInit spawner) => spawner.childs.Cast<GameObject>().ToList();

    /// <summary>Kills each child as a player's detonator would.</summary>
    static void Kill(IEnumerable<GameObject> children)
    {
        // The sequence is copied first so that deaths cannot change it mid-loop; 10000 damage is
        // used as a lethal hit, and the 0.1 second run lets the deaths take effect.
        foreach (var child in children.ToList()) child.GetComponent<kb>().OnPlayerDamage(10000);
        Host.Run(0.1f);
    }

    static bool Near(GameObject a, GameObject b) => Vector3.Distance(a.transform.position, b.transform.position) < 0.3f;

    static bool AtPoint(GameObject child, int index) =>
        Global.use.spawnpoints.Any(p => p.index == index && Vector3.Distance(p.position, child.transform.position) < 0.3f);

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ASpawnerPlacesItsChildrenAtItsSpawnPointsAndReplacesTheDeadUpToItsLimit(bool spawnEffect)
    {
        SpawnerInit spawner = null;
        Level.Load(extras: () =>
        {
            // Clearing spawnPrefab runs the same checks with no spawn effect object.
            if (!spawnEffect) GameObject.Find("_camera").GetComponent<Global>().spawnPrefab = null;
            spawner = Spawner(Vector3.right, Alien(Behavior.Turret));
            // Two children are alive at a time and three are allowed in all, which leaves room for
            // exactly one replacement after the first loss.
            spawner.numOfLiveChilds = 2;
            spawner.numOfChilds = 3;
        });
        Host.Run(2f);
        var children = Children(spawner);
        Assert.Equal(2, children.Count);
        Assert.All(children, c => Assert.True(AtPoint(c, 0)));
        Assert.All(children, c => Assert.Same(spawner.transform, c.GetComponent<kb>().owner));
        Kill(children.Take(1));
        Host.Run(1f);
        // The dead child is replaced within a second and has already left childs.
        Assert.Equal(2, Children(spawner).Count);
        Assert.DoesNotContain(children[0], Children(spawner));
        Host.Run(2f);
        // Unity's bool conversion is false for a destroyed object, so two seconds later the dead
        // child must be gone.
        Assert.False(children[0]);
        Kill(Children(spawner));
        Host.Run(2f);
        // With three already spawned, the limit blocks any further replacement and the spawner
        // switches itself off.
        Assert.Empty(Children(spawner));
        Assert.False(spawner.isActive);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void AProgressiveWaveSpawnerGrowsEachWaveOnceTheLastIsCleared()
    {
        SpawnerInit spawner = null;
        Level.Load(extras: () =>
        {
            spawner = Spawner(Vector3.right, Alien(Behavior.Turret));
            spawner.waveSpawner = spawner.progressiveSpawner = true;
            spawner.numOfChilds = -1;
        });
        var waves = new List<int>();
        for (var i = 0; i < 4; i++)
        {
            Host.Run(4f);
            waves.Add(Children(spawner).Count);
            Kill(Children(spawner));
        }
        // Each four-second run ends with the whole wave killed; the wave size grows by one each
        // time and stops growing at three.
        Assert.Equal(new[] { 1, 2, 3, 3 }, waves);
    }

    [Fact]
    public void AChainSpawnerMovesToTheNextPointsAfterEachLossAndStopsAtItsLast()
    {
        SpawnerInit spawner = null;
        Level.Load(extras: () =>
        {
            // Adds a second spawn point with index 1; the level already holds the points of index
            // 0.
            Point(1, new Vector3(-1, 0, 0.5f));
            spawner = Spawner(Vector3.right, Alien(Behavior.Turret));
            spawner.numOfLiveChilds = 1;
            spawner.chainSpawner = true;
            spawner.spawnerIndex_max = 1;
        });
        Host.Run(1.5f);
        Assert.True(AtPoint(Children(spawner).Single(), 0));
        Kill(Children(spawner));
        Host.Run(1.5f);
        Assert.True(AtPoint(Children(spawner).Single(), 1));
        Kill(Children(spawner));
        Host.Run(2f);
        // After the loss at the last index no new child appears and the spawner deactivates.
        Assert.Empty(Children(spawner));
        Assert.False(spawner.isActive);
    }

    [Fact]
    public void AChildSpawnerPlacesItsChildrenAtItsMothersFirstLiveChild()
    {
        SpawnerInit mother = null, spawner = null;
        Level.Load(extras: () =>
        {
            mother = Spawner(Vector3.right, Alien(Behavior.Turret));
            mother.numOfLiveChilds = 2;
            spawner = Spawner(Vector3.forward, Alien(Behavior.Turret));
            spawner.motherSpawner = mother.transform;
            spawner.numOfLiveChilds = 4;
        });
        Host.Run(2f);
        var first = Children(mother)[0];
        Assert.NotEmpty(Children(spawner));
        // Every child of this spawner sits at the mother's first child rather than at a spawn
        // point.
        Assert.All(Children(spawner), c => Assert.True(Near(first, c)));
        Kill(new[] { first });
        Host.Run(1f);
        // After that child dies, the newest spawn goes to whichever child is now first in the
        // mother's list.
        Assert.True(Near(Children(mother)[0], Children(spawner).Last()));
    }

    [Fact]
    public void AGuardSpawnersChildWandersOffWaitsAndComesBackHome()
    {
        SpawnerInit spawner = null;
        Level.Load(extras: () =>
        {
            spawner = Spawner(Vector3.right, Alien(Behavior.Free));
            spawner.numOfLiveChilds = 1;
            spawner.guardSpawner = true;
            spawner.guardDistance = 1;
        }, settle: 2.5f);
        var guard = Children(spawner).Single().GetComponent<UnitInit>();
        var home = guard.transform.position;
        // EnemyTests.Until polls for up to five seconds at each step: the guard must stop more
        // than guardDistance from home, then turn for home and arrive within one unit.
        Assert.True(EnemyTests.Until(() => guard.state == State.Wait, 5));
        Assert.True(Vector3.Distance(home, guard.transform.position) > 1);
        Assert.True(EnemyTests.Until(() => guard.state == State.Home, 5));
        Assert.True(EnemyTests.Until(() => Vector3.Distance(home, guard.transform.position) < 1, 5));
    }

    [Fact]
    public void KillingALeaderStopsItsSpawnerAndSendsTheChildrenAtThePlayer()
    {
        SpawnerInit spawner = null;
        kb leader = null;
        Level.Load(extras: () =>
        {
            spawner = Spawner(Vector3.right, Alien(Behavior.Free));
            spawner.numOfLiveChilds = 2;
            leader = Level.Enemy(new Vector3(-1, 0, 0.5f)).GetComponent<kb>();
            leader.controlledSpawner = spawner.gameObject;
            // Both actions fire on the leader's death: one stops the spawner and the other sets
            // its children on the player.
            leader.events = new[] { GameEventAction.StopSpawner, GameEventAction.SpawnerZerg }
                .Select(a => new cEvent { type = GameEventType.OnDeath, action = a }).ToArray();
        }, settle: 3f);
        var children = Children(spawner);
        Assert.Equal(2, children.Count);
        Assert.All(children, c => Assert.False(c.GetComponent<kb>().aggro));
        leader.OnPlayerDamage(10000);
        Host.Run(1.5f);
        Assert.All(children, c => Assert.Same(Global.use._player, c.GetComponent<UnitInit>().myTarget));
        Kill(children.Take(1));
        Host.Run(2f);
        // The stopped spawner does not replace the killed child, so one remains.
        Assert.Single(Children(spawner));
    }
}
