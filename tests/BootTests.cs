/*
 * Boots the menu scene and then the map scene. It checks that the first boot makes exactly one
 * persistent "_immortal" object with its service components and every default preference set, and
 * that loading the map keeps that same object while Common's skybox reference moves to the new
 * scene's "_skybox". No errors may be logged along the way.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void TheFirstSceneMakesOneImmortalThatLaterScenesReinitialise()
    {
        var immortal = Scenes.Immortal();
        // Every scene load runs this builder: "menu" grounds a Startup with the immortal, and any
        // other scene name grounds a Finish.
        Scenes.Fresh(name =>
        {
            if (name == "menu") Scenes.Ground<Startup>(immortal);
            else Scenes.Ground<Finish>(immortal);
        });
        Host.LoadScene("menu");
        Host.Step(0.02f);

        var made = Host.objects.Where(o => o.name == "_immortal").ToList();
        var one = Assert.Single(made);
        Assert.NotNull(one.GetComponent<Common>());
        Assert.NotNull(one.GetComponent<SoundManager>());
        Assert.NotNull(one.GetComponent<InputController>());
        Assert.NotNull(one.GetComponent<PerkSystem>());
        Assert.NotNull(one.GetComponent<Tesla>());
        foreach (var key in new[] { "g_detailOn", "g_soundOn", "g_musicOn", "g_dPadOn", "g_hotkeysOn", "g_anchoredOn", "g_invertCameraOn" })
            Assert.Equal(1, PlayerPrefs.GetInt(key));
        Assert.Equal(1, PlayerPrefs.GetInt("portalIndex"));
        Assert.Equal(3, PlayerPrefs.GetInt("pl_clones"));

        Application.LoadLevel("map");
        Host.Step(0.02f);
        Host.Step(0.02f);

        Assert.Same(one, Assert.Single(Host.objects, o => o.name == "_immortal"));
        Assert.Same(GameObject.Find("_skybox").transform, Common.@object._skybox);
        Assert.Empty(Debug.errors);
    }
}
