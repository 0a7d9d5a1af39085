using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LightningTests
{
    static Tesla Pool => Common.tesla;

    static Mesh Ribbon(cBolt bolt) => bolt.t.GetComponent<MeshFilter>().sharedMesh;

    [Fact]
    public void ABoltTakesAFreePooledBoltBuildsItsRibbonThenFadesBackToThePool()
    {
        Level.Load();
        var from = Level.Surface(Vector3.up, 2);
        Pool.InitBolt(BoltStyle.Spark, from, from + Vector3.right * 5);
        Pool.InitBolt(BoltStyle.Lightning, from, from + Vector3.forward * 5);
        var spark = Pool.bolts[0];
        Assert.True(spark.bActive && spark.builded && Pool.bolts[1].bActive);
        Assert.True(spark.t.renderer.enabled);
        Assert.Equal(from, spark.t.position);

        var mesh = Ribbon(spark);
        var v = mesh.vertices;
        var colors = mesh.colors;
        Assert.Equal(22, v.Length);
        Assert.Equal(60, mesh.triangles.Length);
        Assert.Equal(Vector3.zero, (v[0] + v[1]) / 2);
        Assert.Equal(Vector3.right * 5, (v[20] + v[21]) / 2);
        Assert.Equal(2f, (v[0] - v[1]).magnitude, 3);
        Assert.Equal(0.66f, (v[20] - v[21]).magnitude, 3);
        Assert.Equal(new Color(0, 0, 0, 0), colors[0]);
        Assert.Equal(new Color(0, 0, 0, 0), colors[21]);
        var fade = 1 - 0.5f * Time.deltaTime / 0.4f;
        var mid = Color.Lerp(new Color(0.784f, 0.847f, 0.988f), new Color(0, 0.119f, 0.388f), 5 / 11f) * fade;
        Assert.Equal(mid.g, colors[10].g, 3);
        Assert.Equal(mid.b, colors[10].b, 3);
        Assert.Equal(1f, colors[10].a);

        Host.Run(0.5f);
        Assert.False(spark.bActive);
        Assert.False(spark.t.renderer.enabled);
        Pool.InitBolt(BoltStyle.Lightning, from, from + Vector3.right * 5);
        Assert.True(spark.bActive);
        Pool.InitBolt(BoltStyle.Lightning, -from, -from + Vector3.right * 5);
        Assert.False(Pool.bolts[1].bActive);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void ATrailFollowsItsParentAndFadesBackToThePoolWhenTheParentIsGone()
    {
        Level.Load();
        var shot = Scenes.Make("shot").transform;
        shot.position = Level.Surface(Vector3.up, 1);
        Pool.InitTrail(BoltStyle.Trail, shot);
        var trail = Pool.bolts[0];
        Assert.True(trail.trail && trail.builded);
        for (var i = 0; i < 8; i++)
        {
            shot.position += Vector3.right * 0.5f;
            Host.Step(0.05f);
            Assert.Equal(shot.position, trail.t.position);
        }
        Assert.Equal(shot.position, trail.nodes[1].point);
        Assert.Equal(shot.position + Vector3.right * 0.5f, trail.nodes[0].point);
        Assert.Equal(shot.position - Vector3.right * 2f, trail.nodes[5].point);
        var v = Ribbon(trail).vertices;
        Assert.Equal(new Vector3(-2, 0, 0), (v[10] + v[11]) / 2);

        Object.Destroy(shot.gameObject);
        Host.Run(0.5f);
        Assert.False(trail.bActive);
        Assert.False(trail.t.renderer.enabled);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void MenuTentaclesDrawSynapsesThatReshapeEveryFewSecondsAndStay()
    {
        Stages.Fresh(new Dictionary<string, System.Action>
        {
            ["menu"] = () =>
            {
                Scenes.Menu(Stages.Immortal);
                var tentacles = Scenes.Make("tentacles");
                Scenes.Make("tip", tentacles.transform).transform.position = new Vector3(0, 9, 0);
                Scenes.Make("tip", tentacles.transform).transform.position = new Vector3(10, 0, 0);
                tentacles.AddComponent(typeof(MenuTentacles));
            }
        });
        Host.LoadScene("menu");
        Host.Step(0.05f);
        var synapses = Pool.bolts.Where(b => b.bActive).ToArray();
        Assert.Equal(2, synapses.Length);
        Assert.All(synapses, s => Assert.InRange(s.selfRebuildTime, 3, 33));
        var shapes = synapses.Select(s => s.nodes.Select(n => n.point).ToArray()).ToArray();

        Host.Run(36f);
        for (var i = 0; i < 2; i++)
        {
            var s = synapses[i];
            Assert.True(s.bActive && s.selfRebuild && s.t.renderer.enabled);
            Assert.NotEqual(shapes[i][1], s.nodes[1].point);
            Assert.Equal(shapes[i][0], s.nodes[0].point);
            Assert.Equal(shapes[i].Last(), s.nodes.Last().point);
        }
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void ATeslaStoneZapsThePlayerInRange()
    {
        var top = Vector3.zero;
        var global = Level.Load(extras: () =>
        {
            // The stone's ray sees layer 9 only, where units stand; it sits on a ledge above the tank.
            GameObject.Find("unit_player").layer = 9;
            var stone = Scenes.Make("tesla_stone").transform;
            stone.position = Level.Surface(new Vector3(0.1f, 1, 0), 3);
            stone.rotation = Quaternion.FromToRotation(Vector3.up, stone.position);
            top = stone.position + stone.up * 2.1f;
            stone.gameObject.AddComponent(typeof(TeslaStone));
        });
        var player = global._player;
        var health = global.plr_bS.cS.health_cur;
        Host.Run(3f);
        Assert.True(global.plr_bS.cS.health_cur < health);
        Assert.Contains(Pool.bolts, b => b.bActive && b.from == top && b.to == player.position + player.up);
        Assert.Empty(Debug.errors);
    }
}
