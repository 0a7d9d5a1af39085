/*
 * Covers the effects and audio reached through Common: Tesla's pool of bolts and trails, the
 * sprite effects that tint, scroll and spin their meshes, and SoundManager's sources and
 * one-shots. Bolt meshes are ribbons with two vertices per node. Sprites are checked through their
 * first UV and first colour. Menu scenes are built with Stages.Fresh and level scenes with
 * Level.Load.
 */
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
        // Free bolts are handed out from the start of the pool, so the spark takes slot 0 and the
        // lightning takes slot 1.
        var spark = Pool.bolts[0];
        Assert.True(spark.bActive && spark.builded && Pool.bolts[1].bActive);
        Assert.True(spark.t.renderer.enabled);
        Assert.Equal(from, spark.t.position);

        // Two vertices per node over 11 nodes give 22, and 10 segments of two triangles give 60
        // indices. Vertex positions are offsets from the bolt's start, so the first pair centres
        // on zero and the last on the 5-unit offset. The width tapers from 2 to 0.66, and both
        // ends are transparent.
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
        // The middle pair, node 5 of 11, blends 5/11 of the way between the two colours and has
        // already faded once. For a 0.05-second frame that factor is 1 − 0.5 × 0.05 / 0.4 =
        // 0.9375, while alpha stays at 1.
        var fade = 1 - 0.5f * Time.deltaTime / 0.4f;
        var mid = Color.Lerp(new Color(0.784f, 0.847f, 0.988f), new Color(0, 0.119f, 0.388f), 5 / 11f) * fade;
        Assert.Equal(mid.g, colors[10].g, 3);
        Assert.Equal(mid.b, colors[10].b, 3);
        Assert.Equal(1f, colors[10].a);

        // Half a second fades both bolts out and hides them. The next request reuses slot 0; the
        // one after that writes its start into slot 1, but that bolt is expected to stay inactive.
        Host.Run(0.5f);
        Assert.False(spark.bActive);
        Assert.False(spark.t.renderer.enabled);
        Pool.InitBolt(BoltStyle.Lightning, from, from + Vector3.right * 5);
        Assert.True(spark.bActive);
        Pool.InitBolt(BoltStyle.Lightning, -from, -from + Vector3.right * 5);
        Assert.Equal(-from, Pool.bolts[1].from);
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
        // Node 1 is the shot's position and node 0 lies 0.5 ahead of it. The later nodes fall one
        // frame's move apart, so node 5 is 2 units back, matching vertex pair 10–11 at (−2, 0, 0).
        Assert.Equal(shot.position, trail.nodes[1].point);
        Assert.Equal(shot.position + Vector3.right * 0.5f, trail.nodes[0].point);
        Assert.Equal(shot.position - Vector3.right * 2f, trail.nodes[5].point);
        var v = Ribbon(trail).vertices;
        Assert.Equal(new Vector3(-2, 0, 0), (v[10] + v[11]) / 2);

        // Once the parent is destroyed, the trail fades out within half a second and returns to
        // the pool.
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
        // Each tip gets its own synapse bolt with a rebuild time from 3 to 33 seconds, so 36
        // seconds lets each one reshape at least once.
        var synapses = Pool.bolts.Where(b => b.bActive).ToArray();
        Assert.Equal(2, synapses.Length);
        Assert.All(synapses, s => Assert.InRange(s.selfRebuildTime, 3, 33));
        var shapes = synapses.Select(s => s.nodes.Select(n => n.point).ToArray()).ToArray();
        var meshes = synapses.Select(s => s.mf.sharedMesh).ToArray();

        Host.Run(36f);
        // After a rebuild the inner node moves but both ends stay, and the first mesh tests false
        // because it was destroyed and replaced.
        for (var i = 0; i < 2; i++)
        {
            var s = synapses[i];
            Assert.True(s.bActive && s.t.renderer.enabled);
            Assert.NotEqual(shapes[i][1], s.nodes[1].point);
            Assert.Equal(shapes[i][0], s.nodes[0].point);
            Assert.Equal(shapes[i].Last(), s.nodes.Last().point);
            Assert.False(meshes[i]);
        }
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void ATeslaStoneZapsThePlayerInRange()
    {
        var top = Vector3.zero;
        var global = Level.Load(extras: () =>
        {
            // The stone sits on a ledge above the tank, so its ray meets the tank's body.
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
        // The bolt starts at top, 2.1 units up the stone's axis, and ends one unit above the
        // player along its up.
        Assert.Contains(Pool.bolts, b => b.bActive && b.from == top && b.to == player.position + player.up);
        Assert.Empty(Debug.errors);
    }
}

public class SpriteFxTests
{
    static Color Tint(Transform t) => t.GetComponent<MeshFilter>().sharedMesh.colors[0];

    static Vector2 Uv(Transform t) => t.GetComponent<MeshFilter>().sharedMesh.uv[0];

    [Fact]
    public void SpawnAndPickupSpritesFlashAndGo()
    {
        var global = Level.Load();
        var at = Level.Surface(Vector3.right, 1);
        var spawn = (GameObject)Object.Instantiate(global.spawnPrefab, at, Quaternion.identity);
        var root = spawn.transform.Find("root");
        Host.Step(0.05f);
        Assert.True(spawn.GetComponent<Animation>().IsPlaying("active"));
        var pickup = (GameObject)Object.Instantiate(global.pickupPrefab, at, Quaternion.FromToRotation(Vector3.up, Vector3.right));
        // The pickup is turned so its up points along +X, and spawning moves it 0.2 along that up.
        pickup.SendMessage("Spawn", Color.green);
        Assert.True(at + Vector3.right * 0.2f == pickup.transform.position);
        Assert.True(pickup.renderer.enabled);

        // At 0.3 seconds green has fallen to 0.5 and the scale stands at 0.3 + 1.7 × 0.5 = 1.15;
        // by 0.75 seconds the pickup is destroyed.
        Host.Run(0.3f);
        Assert.Equal(0.5f, Tint(pickup.transform).g, 3);
        Assert.Equal(0.3f + 1.7f * 0.5f, pickup.transform.localScale.x, 3);
        Host.Run(0.45f);
        Assert.False(pickup);
        // The spawn's root is full red at alpha 0.1 at 0.75 seconds. By 1.55 it has moved 2 along
        // x with its red nearly gone, and by 1.7 the spawn is destroyed.
        Assert.Equal(1f, Tint(root).r, 3);
        Assert.Equal(0.1f, Tint(root).a, 3);
        Host.Run(0.8f);
        Assert.Equal(at.x + 2, spawn.transform.position.x, 2);
        Assert.True(Tint(root).r < 0.05f);
        Host.Run(0.15f);
        Assert.False(spawn);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void AnExplosionFacesTheCameraScrollsFlashesAndGoes()
    {
        var global = Level.Load();
        var prefab = Level.Sprite("explosion", typeof(ExplosionFX));
        var fx = prefab.GetComponent<ExplosionFX>();
        fx.cColor = Color.red;
        fx.vOffset = new Vector2(2, 1);
        fx.vScrollOffset = new Vector2(1, 0);
        global.explosionPrefab = prefab;
        var at = Level.Surface(Vector3.up, 1);
        global.Explosion(at, 1, false, 0, 1);
        Host.Step(0.05f);
        var blast = GameObject.Find("explosion(Clone)").transform;
        var camera = Common.@object._camera.position;
        Assert.True(Vector3.Dot(blast.forward, (camera - at).normalized) > 0.999f);
        // In these sprites each vOffset unit is one eighth of the texture, with u growing and v
        // shrinking, so (2, 1) gives (0.25, −0.125). Scrolling at 1 a second adds 0.05 after one
        // step and 0.55 after 0.55 seconds.
        Assert.Equal(0.25f + 0.05f, Uv(blast).x, 3);
        Assert.Equal(-0.125f, Uv(blast).y, 3);

        Host.Run(0.5f);
        Assert.Equal(1f, Tint(blast).r, 2);
        Assert.Equal(0f, Tint(blast).g);
        Assert.Equal(0.25f + 0.55f, Uv(blast).x, 3);
        Host.Run(0.65f);
        Assert.False(blast);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void MenuSpritesTakeTheirTileAndTheEyesFollowTheTouchBlinkAndSpin()
    {
        Transform sprite = null, eyes = null;
        Stages.Fresh(new Dictionary<string, System.Action>
        {
            ["menu"] = () =>
            {
                Scenes.Menu(Stages.Immortal);
                var go = Scenes.Visual(Scenes.Make("glow"));
                Level.Colour(go);
                var simple = (SimpleFxSpriteOffset)go.AddComponent(typeof(SimpleFxSpriteOffset));
                simple.vOffset = new Vector2(4, 2);
                simple.orbit = true;
                sprite = go.transform;
                eyes = Scenes.Make("eyes").transform;
                eyes.position = new Vector3(0, 0, 5);
                for (var i = 0; i < 2; i++) Scenes.Visual(Scenes.Make("eye", eyes)).transform.localScale = new Vector3(16, 16, 1);
                ((ParasiteEyes)eyes.gameObject.AddComponent(typeof(ParasiteEyes))).vOffset = new Vector2(1, 1);
            }
        });
        Host.LoadScene("menu");
        Host.Step(0.05f);
        // vOffset (4, 2) gives UV (0.5, −0.25), and (1, 1) gives (0.125, −0.125).
        Assert.Equal(new Vector2(0.5f, -0.25f), Uv(sprite));
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 0.5f), Tint(sprite));
        Assert.All(eyes.Cast<Transform>(), e => Assert.Equal(new Vector2(0.125f, -0.125f), Uv(e)));

        var spin = (sprite.localEulerAngles.z, eyes.eulerAngles.z);
        var squeezed = 16f;
        // Over six seconds of 0.05-second frames the sprite turns 300°, or 50° a second, and the
        // eyes turn 120°, or 20° a second. At some frame a blink squeezes an eye's width from 16
        // to 2 or less.
        for (var t = 0f; t < 6; t += 0.05f)
        {
            Host.Step(0.05f);
            squeezed = Mathf.Min(squeezed, eyes.Cast<Transform>().Min(e => e.localScale.x));
        }
        Assert.True(squeezed <= 2);
        Assert.Equal(spin.Item1 + 300, sprite.localEulerAngles.z, 0);
        Assert.Equal((spin.Item2 + 120) % 360, eyes.eulerAngles.z, 0);
        // A held touch turns the eyes toward the world point under it at depth 10 within 1.5
        // seconds. Half a second later both eyes are back at full width.
        Input.SetTouches(new Vector2(800, 500));
        Host.Run(1.5f);
        var goal = GameObject.Find("_camera").camera.ScreenToWorldPoint(new Vector3(800, 500, 10));
        Assert.True(Vector3.Dot(eyes.forward, (goal - eyes.position).normalized) > 0.99f);
        Host.Run(0.5f);
        Assert.All(eyes.Cast<Transform>(), e => Assert.Equal(16f, e.localScale.x));
        Assert.Empty(Debug.errors);
    }
}

public class SoundTests
{
    static SoundManager Sound => Common.sound;

    [Theory]
    [InlineData(1)]
    [InlineData(0)]
    public void TheMusicPlaysFromTheStartWhenOnAndTheVolumeFadesInAndOut(int musicOn)
    {
        var music = new AudioClip(100);
        Stages.Fresh(new Dictionary<string, System.Action> { ["menu"] = () => Scenes.Menu(Stages.Immortal) });
        PlayerPrefs.SetInt("g_detailOn", 1);
        PlayerPrefs.SetInt("g_musicOn", musicOn);
        Host.resources["sounds/music/genuine"] = music;
        Host.LoadScene("menu");
        Host.Run(1f);
        // One second in, source 0 plays the loaded clip only when g_musicOn is 1; with music off
        // its clip stays null.
        var source = Sound.sources[0];
        Assert.Equal(musicOn == 1, source.isPlaying);
        Assert.Same(musicOn == 1 ? music : null, source.clip);
        if (musicOn == 0) return;
        // Listener volume reaches about 0.5 after one second and 1 after 2.1 seconds. A Splasher
        // message to the camera brings it to 0 within a second, while the looping source keeps its
        // own 0.33.
        Assert.Equal(0.5f, AudioListener.volume, 1);
        Host.Run(1.1f);
        Assert.Equal(1f, AudioListener.volume, 1);
        GameObject.Find("_camera").SendMessage("Splasher", 4);
        Host.Run(1f);
        Assert.Equal(0f, AudioListener.volume, 1);
        Assert.True(source.loop);
        Assert.Equal(0.33f, source.volume);
    }

    [Fact]
    public void SoundsTakeFreeSourcesOrGoAsOneShotsWhereTheListenerFacesAndNoneWhenSoundIsOff()
    {
        var tap = new AudioClip(0.6f);
        var bang = new AudioClip(1);
        var global = Level.Load(prefs: () =>
        {
            Host.resources["sounds/hud/tapA"] = tap;
            Host.resources["sounds/weapons/explode"] = bang;
        });
        // Source 0 carries music and source 1 the looping ambience, so the five taps fill sources
        // 2 onward, each at pitch 2.
        var ambience = Sound.sources[1];
        Assert.True(ambience.isPlaying && ambience.loop);
        for (var i = 0; i < 5; i++) Sound.OnSound(20, 2);
        Assert.All(Sound.sources.Skip(2), s => Assert.True(s.isPlaying && s.clip == tap && s.pitch == 2));
        Assert.Equal(Sound.sounds[11], ambience.clip);
        Assert.Equal(Sound.sounds[31], Sound.sources[0].clip);

        // A positioned sound becomes a one-shot object at that point, with volume equal to the dot
        // of its direction and the player's. The mirrored point, whose dot would be negative,
        // makes no object.
        var near = global._player.position + global._player.right * 3;
        Sound.OnSound(5, 2, near);
        Sound.OnSound(5, 2, -near);
        var shot = Assert.Single(Host.objects, o => o.name == "One shot audio");
        Assert.Equal(near, shot.transform.position);
        var source = shot.GetComponent<AudioSource>();
        Assert.True(source.isPlaying);
        Assert.Equal(Vector3.Dot(near.normalized, global._player.position.normalized), source.volume, 4);
        // The 0.6-second tap at pitch 2 lasts 0.3 seconds, so by 0.35 every tap source has
        // stopped; the one-shot is destroyed by 0.55.
        Host.Run(0.35f);
        Assert.All(Sound.sources.Skip(2), s => Assert.False(s.isPlaying));
        Host.Run(0.2f);
        Assert.False(shot);

        Common.@object.soundOn = false;
        Sound.OnSound(20, 1);
        Sound.OnSound(5, 1, near);
        Assert.DoesNotContain(Sound.sources, s => s.clip == tap && s.isPlaying);
        Assert.DoesNotContain(Host.objects, o => o.name == "One shot audio");
        Assert.Empty(Debug.errors);
    }
}
