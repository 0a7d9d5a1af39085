// The engine's part that scene and prefab files would play: builds the few objects a scene or
// prefab holds, so that the stand-in engine can run their scripts. The start and the tests use it.
using System;
using System.Linq;
using UnityEngine;

public static class Scenes
{
    /// <summary>The build's scene list: the prologue first, the 27 sectors at their portal indices, then the rest.</summary>
    public static readonly string[] Build = new[] { "prologue" }.Concat(Enumerable.Range(1, 27).Select(i => "sector" + i))
        .Concat(new[] { "menu", "map", "tutorial", "score", "options", "epilogue" }).ToArray();

    /// <summary>A fresh engine whose build holds the scenes above; the builder makes each scene that is loaded.</summary>
    public static void Fresh(Action<string> builder)
    {
        Host.Reset();
        Host.scenes.AddRange(Build);
        Host.sceneBuilder = builder;
    }

    /// <summary>An object made as a scene holds it: a child sits at its parent's origin until it is placed.</summary>
    public static GameObject Make(string name, Transform parent = null, int layer = 0)
    {
        var go = new GameObject(name) { layer = layer };
        if (!parent) return go;
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        return go;
    }

    /// <summary>A unit quad facing -z with its uvs, as sprites and HUD planes use.</summary>
    public static Mesh Quad()
    {
        var mesh = new Mesh { name = "quad" };
        mesh.vertices = new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0) };
        mesh.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
        mesh.triangles = new[] { 0, 2, 1, 2, 3, 1 };
        return mesh;
    }

    /// <summary>Gives the object a quad mesh and a renderer with its own material.</summary>
    public static GameObject Visual(GameObject go)
    {
        ((MeshFilter)go.AddComponent(typeof(MeshFilter))).sharedMesh = Quad();
        ((Renderer)go.AddComponent(typeof(MeshRenderer))).material = new Material();
        return go;
    }

    /// <summary>Gives the object an Animation holding clips of these names, each a second long.</summary>
    public static Animation Clips(GameObject go, params string[] names)
    {
        var animation = (Animation)go.AddComponent(typeof(Animation));
        foreach (var name in names) animation.AddClip(name, 1f);
        return animation;
    }

    /// <summary>The "_immortal" prefab: Common (for Android), SoundManager (immortal), InputController, PerkSystem and Tesla.</summary>
    public static GameObject Immortal()
    {
        using (Host.Prefab())
        {
            var go = new GameObject("immortal");
            ((Common)go.AddComponent(typeof(Common))).platform = Platform.Android;
            ((SoundManager)go.AddComponent(typeof(SoundManager))).immortal = true;
            go.AddComponent(typeof(InputController));
            go.AddComponent(typeof(PerkSystem));
            go.AddComponent(typeof(Tesla));
            return go;
        }
    }

    /// <summary>The common ground of every scene, with the controller on "_camera"; the HUD camera sits at the origin looking along +z,
    /// so that a HUD object's local position is also its place in the world, as the scripts take it to be.</summary>
    public static T Ground<T>(GameObject immortal) where T : MonoBehaviour
    {
        var camera = Make("_camera");
        camera.transform.position = new Vector3(0, 0, -20);
        camera.AddComponent(typeof(Camera));
        var controller = (T)camera.AddComponent(typeof(T));
        typeof(T).GetField("immortal").SetValue(controller, immortal);
        Visual(Make("_skybox"));
        var hud = Make("_camera_hud");
        hud.AddComponent(typeof(Camera));
        Make("_world");
        var splash = Visual(Make("splash", hud.transform, 12));
        splash.transform.localPosition = new Vector3(0, 0, 0.5f);
        splash.AddComponent(typeof(BoxCollider));
        splash.AddComponent(typeof(Splash));
        Make("pf_fx_screen", hud.transform);
        return controller;
    }

    /// <summary>The HUD's texts: "text_dynamic" with its title and "text_description" TextHUD objects, and the "hint" HintHUD.</summary>
    public static void TextPanel(Transform parent)
    {
        var panel = Make("text_dynamic", parent);
        panel.transform.localPosition = new Vector3(0, 0.4f, 1);
        Clips(panel, "shake", "pingpong", "pong");
        panel.AddComponent(typeof(TextDynamic));
        foreach (var name in new[] { "text_title", "text_description" })
        {
            var text = Visual(Make(name, panel.transform));
            text.AddComponent(typeof(TextMesh));
            text.AddComponent(typeof(TextHUD));
        }
        var hint = Visual(Make("hint", parent));
        hint.AddComponent(typeof(TextMesh));
        hint.AddComponent(typeof(HintHUD));
    }

    /// <summary>A ButtonInit button on layer 12 under the HUD: a box collider, idle/active/shake clips and its "root" icon.</summary>
    public static ButtonInit Button(Transform hud, int index, Vector3 localPosition)
    {
        var go = Make("button_" + index, hud, 12);
        go.transform.localPosition = localPosition;
        go.transform.localScale = Vector3.one * 0.1f;
        go.AddComponent(typeof(BoxCollider));
        Clips(go, "idle", "active", "shake");
        Visual(Make("root", go.transform));
        var button = (ButtonInit)go.AddComponent(typeof(ButtonInit));
        button.buttonIndex = index;
        button.isActive = true;
        return button;
    }

    /// <summary>Lays the buttons out in a row across the HUD, a unit in front of its camera.</summary>
    public static void Buttons(Transform hud, params int[] indices)
    {
        for (var i = 0; i < indices.Length; i++)
            Button(hud, indices[i], new Vector3(-0.6f + 1.2f * i / Math.Max(1, indices.Length - 1), -0.2f, 1));
    }

    /// <summary>The menu: the common ground, keeping a saved game, its buttons, the texts and the help overlay.</summary>
    public static Startup Menu(GameObject immortal)
    {
        var startup = Ground<Startup>(immortal);
        startup.continueLastGame = true;
        var hud = GameObject.Find("_camera_hud").transform;
        Buttons(hud, 1, 2, 5, 6, 7, 9, 11, 12);
        TextPanel(hud);
        Visual(Make("help_screen", hud)).transform.localPosition = new Vector3(0, 0, 0.6f);
        return startup;
    }

    /// <summary>Where a button shows on the screen, through the HUD camera.</summary>
    public static Vector2 ScreenPoint(int buttonIndex)
    {
        var button = Host.objects.Select(o => o.GetComponent<ButtonInit>()).First(b => b && b.buttonIndex == buttonIndex);
        return GameObject.Find("_camera_hud").camera.WorldToScreenPoint(button.transform.position);
    }

    /// <summary>A finger down at the point for two frames, then lifted.</summary>
    public static void Tap(Vector2 point, float frame = 0.02f)
    {
        Input.SetTouches(point);
        Host.Step(frame);
        Host.Step(frame);
        Input.SetTouches();
        Host.Step(frame);
    }
}
