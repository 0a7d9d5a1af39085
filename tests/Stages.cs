using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>Builds the scenes beyond the menu, as their scene files would hold them.</summary>
static class Stages
{
    public static readonly GameObject Immortal = Scenes.Immortal();

    /// <summary>The scenes asked for since the last Fresh.</summary>
    public static readonly List<string> Asked = new List<string>();

    /// <summary>A fresh engine that builds the scenes it has builders for; the others are noted and left empty.</summary>
    public static void Fresh(Dictionary<string, Action> builders)
    {
        Asked.Clear();
        Scenes.Fresh(name =>
        {
            Asked.Add(name);
            if (builders.TryGetValue(name, out var build)) build();
        });
    }

    public static string Title => GameObject.Find("text_title").GetComponent<TextMesh>().text;
    public static string Description => GameObject.Find("text_description").GetComponent<TextMesh>().text;

    /// <summary>A tap on the button, then half a second for what it starts.</summary>
    public static void Tap(int button)
    {
        Scenes.Tap(Scenes.ScreenPoint(button));
        Host.Run(0.5f);
    }

    /// <summary>A sphere of the given radius: rings of vertices with normals and uvs, seams doubled.</summary>
    public static Mesh Sphere(int rings, float radius = 1)
    {
        var vertices = new List<Vector3>();
        var uvs = new List<Vector2>();
        var triangles = new List<int>();
        var segments = rings * 2;
        for (var r = 0; r <= rings; r++)
            for (var s = 0; s <= segments; s++)
            {
                float polar = Mathf.PI * r / rings, azimuth = 2 * Mathf.PI * s / segments;
                vertices.Add(radius * new Vector3(Mathf.Sin(polar) * Mathf.Cos(azimuth), Mathf.Cos(polar), Mathf.Sin(polar) * Mathf.Sin(azimuth)));
                uvs.Add(new Vector2((float)s / segments, 1 - (float)r / rings));
            }
        for (var r = 0; r < rings; r++)
            for (var s = 0; s < segments; s++)
            {
                int a = r * (segments + 1) + s, b = a + segments + 1;
                triangles.AddRange(new[] { a, a + 1, b, a + 1, b + 1, b });
            }
        var mesh = new Mesh { name = "sphere" };
        mesh.vertices = vertices.ToArray();
        mesh.uv = uvs.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.normals = vertices.Select(v => v.normalized).ToArray();
        return mesh;
    }

    /// <summary>A height texture: grey from each pixel's place, so the planet has hills and dips.</summary>
    public static Texture2D Heights(int size = 8) =>
        new Texture2D(size, size, Enumerable.Range(0, size * size).Select(i => 0.3f + 0.4f * ((i * 7) % size) / size).Select(g => new Color(g, g, g)).ToArray());

    /// <summary>Turns "_world" into a planet of the given radius that WorldInit builds at its Start.</summary>
    public static WorldInit World(float radius, bool playable)
    {
        var world = GameObject.Find("_world");
        world.layer = 8;
        world.transform.localScale = Vector3.one * radius;
        world.AddComponent(typeof(MeshFilter));
        ((Renderer)world.AddComponent(typeof(MeshRenderer))).material = new Material();
        var init = (WorldInit)world.AddComponent(typeof(WorldInit));
        init.tex = Heights();
        init.hipolyMesh = Sphere(12);
        init.lopolyMesh = Sphere(6);
        init.displaceFactor = 0.1f;
        init.cFoot = Color.black;
        init.cPeak = Color.white;
        init.playable = playable;
        return init;
    }

    /// <summary>The options scene: Finish, the option buttons, the text panel and a planet to rebuild.</summary>
    public static void Options()
    {
        Scenes.Ground<Finish>(Immortal);
        var hud = GameObject.Find("_camera_hud").transform;
        Scenes.Buttons(hud, 13, 14, 16, 19, 24, 21, 15, 10);
        // The toggles stay pressable when off: their isActive only shows the state.
        foreach (var index in new[] { 13, 14, 16, 19, 24, 21 }) GameObject.Find("button_" + index).GetComponent<ButtonInit>().alwaysActive = true;
        Scenes.TextPanel(hud);
        World(5, false);
    }

    /// <summary>The Hall of Fame: Finish, and a Score board holding the text panel, its back plate and the row prefab.</summary>
    public static Score Score()
    {
        Scenes.Ground<Finish>(Immortal);
        var board = Scenes.Make("hall", GameObject.Find("_camera_hud").transform);
        var score = (Score)board.AddComponent(typeof(Score));
        Scenes.TextPanel(board.transform);
        Scenes.Visual(Scenes.Make("back_rect", board.transform));
        using (Host.Prefab())
        {
            var row = new GameObject("score_row");
            var node = Scenes.Make("anim_node", row.transform);
            Scenes.Clips(node, "shake", "pingpong", "pong");
            node.AddComponent(typeof(TextDynamic));
            foreach (var part in new[] { "place", "score", "sector" })
                Scenes.Visual(Scenes.Make(part, node.transform)).AddComponent(typeof(TextMesh));
            Scenes.Visual(Scenes.Make("icon", node.transform));
            score.scorePrefab = row;
        }
        return score;
    }

    /// <summary>The star map: Finish, "map" with its 27 marker nodes (layer 8) in rows before the camera, the path renderers,
    /// the beacon, and the HUD's hyperjump (18) and return (10) buttons with the text panel.</summary>
    public static Map Map()
    {
        Scenes.Ground<Finish>(Immortal);
        var hud = GameObject.Find("_camera_hud").transform;
        var jump = Scenes.Button(hud, 18, new Vector3(0, 0, 1));
        jump.name = "btn_hyperjump";
        Scenes.Button(hud, 10, new Vector3(0.7f, -0.4f, 1));
        Scenes.TextPanel(hud);
        Scenes.Visual(Scenes.Make("beaconFX"));
        var map = Scenes.Make("map");
        map.AddComponent(typeof(LineRenderer));
        map.AddComponent(typeof(AudioSource));
        for (var i = 0; i < 27; i++)
        {
            var node = Scenes.Visual(Scenes.Make("node_" + i, map.transform, 8));
            node.tag = "Marker";
            node.transform.position = new Vector3(-12 + 3 * (i % 9), 5 - 5 * (i / 9), 0);
            node.AddComponent(typeof(SphereCollider));
        }
        var path = Scenes.Make("path", map.transform);
        var script = (Map)map.AddComponent(typeof(Map));
        script.path = (LineRenderer)path.AddComponent(typeof(LineRenderer));
        script.markerPrefab = Level.RadarPing;
        script.fxPrefab = Level.ExplosionFx;
        return script;
    }

    /// <summary>A story scene: StoryFrames with two frames, a rating notice, and the text panel.</summary>
    public static StoryFrames Story()
    {
        var story = Scenes.Ground<StoryFrames>(Immortal);
        var hud = GameObject.Find("_camera_hud").transform;
        Scenes.TextPanel(hud);
        story.frames = Enumerable.Range(0, 2).Select(i => new cFrames
        {
            frame = Scenes.Visual(Scenes.Make("frame_" + i, hud)).transform,
            offset = new Vector2(0.5f, 0),
            time = 0.5f,
            wait = 0.5f
        }).ToArray();
        story.rateScreen = Scenes.Visual(Scenes.Make("rate_screen", hud)).transform;
        return story;
    }
}
