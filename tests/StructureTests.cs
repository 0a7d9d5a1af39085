/*
 * Builds structures and crystals the way their prefabs would and checks them inside a loaded
 * level. It covers a structure's stats, its tesla arc, its payout and wreck on death, a
 * collector's crystal drop, the cargo or bounty a touched crystal gives, and a spawner of crystals
 * that the player collects.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StructureTests
{
    /// <summary>Gives the object what a crystal prefab holds: a sprite that fades in, with a trigger, tagged "Collectable" on
    /// layer 15, filling cargo.</summary>
    internal static CollectableInit Crystal(GameObject go)
    {
        Level.Colour(Scenes.Visual(go));
        go.tag = "Collectable";
        go.layer = 15;
        ((SphereCollider)go.AddComponent(typeof(SphereCollider))).isTrigger = true;
        var crystal = (CollectableInit)go.AddComponent(typeof(CollectableInit));
        crystal.canCargo = crystal.canBlend = true;
        return crystal;
    }

    /// <summary>A structure on the planet in the given direction, as its prefab holds it: a body on layer 9 with a sphere
    /// collider, kb (its own animation node) and StructureInit with the wreck's meshes.</summary>
    static StructureInit Structure(Vector3 direction)
    {
        var go = Scenes.Visual(Scenes.Make("tower", null, 9));
        Level.Colour(go);
        go.transform.position = Level.Surface(direction);
        go.transform.rotation = Quaternion.FromToRotation(Vector3.up, direction);
        go.AddComponent(typeof(SphereCollider));
        ((kb)go.AddComponent(typeof(kb))).AnimationNode = go.transform;
        var structure = (StructureInit)go.AddComponent(typeof(StructureInit));
        // The same mesh serves as deadMesh and deadCollider, so after death the collider can be
        // checked by identity.
        structure.deadMesh = structure.deadCollider = new Mesh { name = "wreck", vertices = Scenes.Quad().vertices };
        return structure;
    }

    [Fact]
    public void AStructureScalesWithTheLevelArcsAtItsTargetPaysOnDeathAndLeavesItsWreck()
    {
        StructureInit tower = null;
        Level.Load(extras: () =>
        {
            tower = Structure(new Vector3(1, 1, 0));
            tower.teslaOffset = new Vector3(0, 2, 0);
            tower.teslaTarget = Scenes.Make("stone").transform;
            tower.teslaTarget.position = Level.Surface(new Vector3(1, 1, 0.4f));
        });
        var cs = tower.GetComponent<kb>();
        Assert.Equal(4, cs.level);
        Assert.Equal(160, cs.health_max);
        Assert.Equal(160, cs.health_cur);
        Assert.Equal(1.6f, cs.hp_regen_rate, 4);
        // The arc should end 0.4 above the target along the target's up. It should start at the
        // tesla offset's two units along the tower's up, which is Level.Surface at height 2.
        var to = tower.teslaTarget.position + tower.teslaTarget.up * 0.4f;
        Assert.True(EnemyTests.Until(() => Common.tesla.bolts.Any(b => b.bActive && b.from == Level.Surface(new Vector3(1, 1, 0), 2) && b.to == to), 1));

        // A single hit of 1000 kills the tower at once: the tag turns to Corpse, and experience
        // and bounty are paid in the same call.
        cs.OnPlayerDamage(1000);
        Assert.True(tower.CompareTag("Corpse"));
        Assert.Equal(48, Global.use.experience_cur);
        Assert.True(Global.use.bounty > 0);
        Host.Run(0.5f);
        // Half a second later the body has become the wreck: the mesh matches by name prefix, the
        // MeshCollider holds deadCollider, the layer is 8 and the sphere collider is gone.
        Assert.StartsWith("wreck", tower.GetComponent<MeshFilter>().sharedMesh.name);
        Assert.Same(tower.deadCollider, tower.GetComponent<MeshCollider>().sharedMesh);
        Assert.Equal(8, tower.gameObject.layer);
        Assert.Null(tower.GetComponent<SphereCollider>());
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void ACrystalCollectorDropsACrystalInsteadOfPaying()
    {
        StructureInit tower = null;
        Level.Load(extras: () =>
        {
            tower = Structure(Vector3.right);
            tower.crystalCollector = true;
            GameObject.Find("_camera").GetComponent<Global>().crystalPrefab = Level.Prefab("crystal", go => Crystal(go));
        });
        tower.GetComponent<kb>().OnPlayerDamage(1000);
        var crystal = GameObject.Find("crystal(Clone)");
        // The collector's drop is a clone of the crystal prefab scaled to 1.2, and no bounty or
        // experience is paid.
        Assert.Equal(Vector3.one * 1.2f, crystal.transform.localScale);
        Assert.Equal(0, Global.use.bounty);
        Assert.Equal(0, Global.use.experience_cur);
    }

    [Theory]
    [InlineData(true, 1, 0, 1, true)]
    [InlineData(true, 0, 2, 5, false)]
    [InlineData(true, 1, 5, 5, false)]
    [InlineData(false, 10, 0, 0, true)]
    public void TouchingACrystalFillsTheCargoOrPaysBountyWithItsPickupEffect(bool cargo, int value, int held, int after, bool taken)
    {
        CollectableInit crystal = null;
        Level.Load(prefs: () => PlayerPrefs.SetInt("pl_cargo_cur", held), extras: () =>
        {
            crystal = Crystal(Scenes.Make("crystal"));
            crystal.transform.position = Level.Surface(Vector3.up, 0.3f);
            crystal.canCargo = cargo;
            crystal.value = value;
        }, settle: 1f);
        Assert.Equal(after, Global.use.plr_bS.cS.cargo_cur);
        // Bounty is paid only by a crystal that does not fill cargo.
        Assert.Equal(!cargo, Global.use.bounty > 0);
        Assert.Equal(taken, crystal.CompareTag("Corpse"));
        // The pickup effect must exist and be showing exactly when the crystal is taken.
        Assert.Equal(taken, GameObject.Find("pickup_fx(Clone)") && GameObject.Find("pickup_fx(Clone)").renderer.enabled);
        Host.Run(2f);
        // A taken crystal is destroyed within two seconds, while an untaken one stays.
        Assert.Equal(taken, !crystal);
        Assert.Empty(Debug.errors);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ASpawnersCrystalsLieUnderItAndAreReplacedAsThePlayerTakesThem(bool cargo)
    {
        SpawnerInit spawner = null;
        Level.Load(extras: () =>
        {
            spawner = SpawnerTests.Spawner(Vector3.up, Level.Prefab("crystal", go => Crystal(go).canCargo = cargo));
            spawner.spawnerIndex = 9;
            spawner.spawnRadius = 0.3f;
            spawner.numOfChilds = 3;
        });
        var crystal = (GameObject)spawner.childs[0];
        Assert.Same(spawner.transform, crystal.transform.parent);
        // The player takes the first crystal within two seconds, and it has already left childs.
        Assert.True(EnemyTests.Until(() => crystal.CompareTag("Corpse"), 2));
        Assert.Empty(spawner.childs);
        Host.Run(6f);
        Assert.False(crystal);
        // Six seconds later all three crystals have been taken, giving three cargo when they fill
        // cargo and none otherwise, and the spawner is inactive.
        Assert.Equal(cargo ? 3 : 0, Global.use.plr_bS.cS.cargo_cur);
        Assert.False(spawner.isActive);
        Assert.Empty(Debug.errors);
    }
}
