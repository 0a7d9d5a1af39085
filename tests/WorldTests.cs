/*
 * Loads a level whose planet WorldInit builds from Stages.World's sphere meshes and height
 * texture. It checks the shaped mesh, its collider, the sky, glow, lava shell and stone cloud, and
 * the props that WorldInit adjusts. A second test turns detail off through g_detailOn and expects
 * the low mesh with no stones.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests
{
    static GameObject Stone(int i) => Level.Sprite("stone_" + i);

    static WorldInit Init => GameObject.Find("_world").GetComponent<WorldInit>();

    [Fact]
    public void ThePlanetIsShapedAndColouredByItsHeightsWithItsColliderSkyLavaStonesAndProps()
    {
        var sky = new Texture2D(1, 1, new[] { Color.white });
        var lava = Level.Sprite("lava");
        GameObject stalactite = null, star = null;
        Level.Load(extras: () =>
        {
            var w = Init;
            w.cSkybox = new Color(0.1f, 0.2f, 0.3f);
            w.skyTex = sky;
            w.cGlow = new Color(0.5f, 0.5f, 1);
            w.glowTextureOffset = new Vector2(2, 3);
            w.bDrawLava = true;
            w.myLavaPrefab = lava.transform;
            w.cLava = Color.red;
            w.numOfStones = 5;
            w.cStones = Color.green;
            // Registers four stone meshes under "stones/" in the host's resources for the five
            // stones.
            for (var i = 0; i < 4; i++) Host.resources["stones/stone_" + i] = Stone(i);
            stalactite = Scenes.Visual(Scenes.Make("stalactite"));
            Level.Colour(stalactite);
            stalactite.transform.position = Level.Surface(Vector3.right, 2);
            stalactite.transform.rotation = Quaternion.FromToRotation(Vector3.up, Vector3.right);
            stalactite.AddComponent(typeof(MeshCollider));
            ((Stalactite)stalactite.AddComponent(typeof(Stalactite))).blendType = BlendType.Modulate;
            star = Scenes.Visual(Scenes.Make("star"));
            var starInit = (StarInit)star.AddComponent(typeof(StarInit));
            starInit.vOffset = new Vector2(2, 3);
        });
        var world = GameObject.Find("_world");
        var mesh = world.GetComponent<MeshFilter>().mesh;
        var sphere = Init.hipolyMesh;
        Assert.Equal(sphere.vertexCount, mesh.vertexCount);
        var vertices = mesh.vertices;
        var uvs = mesh.uv;
        for (var i = 0; i < vertices.Length; i++)
        {
            // Samples the 8-pixel height texture at the vertex's uv; by Stages.Heights, grey lies
            // between 0.3 and 0.65.
            var grey = Init.tex.GetPixel((int)(uvs[i].x * 8), (int)(uvs[i].y * 7)).grayscale;
            // With displaceFactor 0.1, each vertex moves out from the unit sphere by 0.1 × (grey −
            // 0.5): grey 0.3 gives magnitude 0.98 and grey 0.65 gives 1.015.
            Assert.Equal(0.1f * (grey - 0.5f), vertices[i].magnitude - 1, 3);
            // Vertex red is grey cubed, so grey 0.65 gives about 0.275.
            Assert.Equal(Mathf.Pow(grey, 3), mesh.colors[i].r, 3);
        }
        // The mask 1 << 8 hits only layer 8, where Stages.World puts the planet, so the hit must
        // be the planet's MeshCollider near the surface radius.
        Assert.True(Physics.Raycast(new Vector3(0, 20, 0), -Vector3.up, out var hit, 20, 1 << 8));
        Assert.Same(world.GetComponent<MeshCollider>(), hit.collider);
        Assert.InRange(hit.point.y, Level.Radius * 0.97f, Level.Radius * 1.02f);

        var skybox = GameObject.Find("_skybox").renderer.material;
        Assert.Equal(new Color(0.1f, 0.2f, 0.3f), skybox.color);
        Assert.Same(sky, skybox.mainTexture);
        // The glow and the star both get a (2, 3) offset, and both are expected to have a first uv
        // x of 0.25.
        Assert.Equal(0.25f, GameObject.Find("_glow").GetComponent<MeshFilter>().mesh.uv[0].x, 4);
        var shell = GameObject.Find("lava(Clone)");
        // The lava shell sits at 0.95 of the planet radius.
        Assert.Equal(Level.Radius * 0.95f, shell.transform.localScale.x, 4);
        Assert.Equal(Color.red, shell.renderer.material.GetColor("_Color"));

        var cloud = world.transform.Find("_stones");
        Assert.Equal(5, cloud.childCount);
        Assert.Equal(Color.green, cloud.Cast<Transform>().First().GetComponent<MeshFilter>().mesh.colors[0]);
        var turned = cloud.rotation;
        Host.Run(0.5f);
        // Half a second of running must turn the stone cloud.
        Assert.NotEqual(0f, Quaternion.Angle(turned, cloud.rotation));

        // The Stalactite and StarInit components are removed after setup, and the stalactite,
        // placed two units up, must end near the surface with new colours.
        Assert.Null(stalactite.GetComponent<Stalactite>());
        Assert.InRange(stalactite.transform.position.magnitude, Level.Radius * 0.97f, Level.Radius * 1.02f);
        Assert.NotEqual(Color.white, stalactite.GetComponent<MeshFilter>().mesh.colors[0]);
        Assert.Null(star.GetComponent<StarInit>());
        Assert.Equal(0.25f, star.GetComponent<MeshFilter>().mesh.uv[0].x, 4);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void WithoutDetailThePlanetIsTheLowMeshAndHasNoStoneCloud()
    {
        Level.Load(prefs: () => PlayerPrefs.SetInt("g_detailOn", 0), extras: () => Init.numOfStones = 5);
        Assert.Equal(Init.lopolyMesh.vertexCount, GameObject.Find("_world").GetComponent<MeshFilter>().mesh.vertexCount);
        // Even with numOfStones at 5, no "_stones" child is made without detail.
        Assert.Null(GameObject.Find("_world").transform.Find("_stones"));
    }
}
