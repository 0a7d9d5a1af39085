// The engine's part that scene and prefab files would play: builds the few objects a scene or
// prefab holds, so that the stand-in engine can run their scripts.
using System;
using System.Linq;
using UnityEngine;

static class Scenes
{
    /// <summary>The build's scene list: the menu first, the 27 sectors at their portal indices, then the rest.</summary>
    public static readonly string[] Build = new[] { "menu" }.Concat(Enumerable.Range(1, 27).Select(i => "sector" + i))
        .Concat(new[] { "map", "tutorial", "score", "options", "prologue", "epilogue" }).ToArray();

    /// <summary>A fresh engine whose build holds the scenes above; the builder makes each scene that is loaded.</summary>
    public static void Fresh(Action<string> builder)
    {
        Host.Reset();
        Host.scenes.AddRange(Build);
        Host.sceneBuilder = builder;
    }

    public static GameObject Make(string name, Transform parent = null, int layer = 0)
    {
        var go = new GameObject(name) { layer = layer };
        if (parent) go.transform.parent = parent;
        return go;
    }

    /// <summary>A unit quad facing -z with its uvs, as sprites and HUD planes use.</summary>
    public static Mesh Quad()
    {
        var mesh = new Mesh();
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

    /// <summary>The "_immortal" prefab: Common, SoundManager (immortal), InputController, PerkSystem and Tesla.</summary>
    public static GameObject Immortal()
    {
        using (Host.Prefab())
        {
            var go = new GameObject("immortal");
            go.AddComponent(typeof(Common));
            ((SoundManager)go.AddComponent(typeof(SoundManager))).immortal = true;
            go.AddComponent(typeof(InputController));
            go.AddComponent(typeof(PerkSystem));
            go.AddComponent(typeof(Tesla));
            return go;
        }
    }

    /// <summary>The common ground of every scene, with the controller on "_camera" and the HUD camera at (0, 0, -100) looking along +z.</summary>
    public static T Ground<T>(GameObject immortal) where T : MonoBehaviour
    {
        var camera = Make("_camera");
        camera.transform.position = new Vector3(0, 0, -20);
        camera.AddComponent(typeof(Camera));
        var controller = (T)camera.AddComponent(typeof(T));
        typeof(T).GetField("immortal").SetValue(controller, immortal);
        Visual(Make("_skybox"));
        var hud = Make("_camera_hud");
        hud.transform.position = new Vector3(0, 0, -100);
        hud.AddComponent(typeof(Camera));
        Make("_world");
        var splash = Visual(Make("splash", hud.transform, 12));
        splash.transform.localPosition = new Vector3(0, 0, 0.5f);
        splash.AddComponent(typeof(BoxCollider));
        splash.AddComponent(typeof(Splash));
        Make("pf_fx_screen", hud.transform);
        return controller;
    }
}
