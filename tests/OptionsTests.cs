/*
 * Loads the options scene through Stages and presses its numbered buttons. It checks the flags on
 * Common.@object, the world mesh detail, the music source and what is written to PlayerPrefs.
 * Toggles act at once, while Return and Reset ask first and act on the second tap.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class OptionsTests
{
    static void Load()
    {
        Stages.Fresh(new Dictionary<string, System.Action> { ["options"] = Stages.Options });
        Host.LoadScene("options");
        Host.Run(2.5f);
    }

    [Fact]
    public void EachOptionTogglesAndReturnSavesThemAndGoesToTheMenu()
    {
        Load();
        Assert.Equal("OPTIONS:", Stages.Title);
        var world = GameObject.Find("_world").GetComponent<MeshFilter>();
        // The vertex count with detail on, compared after detail is set to minimum.
        var detailed = world.mesh.vertexCount;
        Assert.True(Common.sound.sources[0].isPlaying);

        Stages.Tap(13);
        Assert.Equal("are set at minimum now", Stages.Description);
        Assert.True(world.mesh.vertexCount < detailed);
        Stages.Tap(14);
        Assert.False(Common.@object.musicOn);
        Assert.False(Common.sound.sources[0].isPlaying);
        Stages.Tap(16);
        Assert.False(Common.@object.soundOn);
        Stages.Tap(19);
        Assert.Equal("D-PAD", Stages.Title);
        Assert.False(Common.@object.dPadOn);
        Stages.Tap(19);
        Assert.Equal("FLOATING TYPE", Stages.Description);
        Stages.Tap(24);
        Assert.Equal("rotation is normal", Stages.Description);
        // Prefs are not written as each toggle happens: g_detailOn still reads 1 after detail was
        // turned off.
        Assert.Equal(1, PlayerPrefs.GetInt("g_detailOn"));
        Stages.Tap(21);
        Assert.False(Common.@object.hotkeysOn);

        Stages.Tap(10);
        Assert.Equal("RETURN", Stages.Title);
        Stages.Tap(10);
        // After the second Return, each option is saved with its last state.
        foreach (var (key, value) in new[] { ("g_detailOn", 0), ("g_musicOn", 0), ("g_soundOn", 0), ("g_dPadOn", 1), ("g_hotkeysOn", 0), ("g_anchoredOn", 0), ("g_invertCameraOn", 0) })
            Assert.Equal(value, PlayerPrefs.GetInt(key));
        Host.Run(2f);
        Assert.Equal(new[] { "options", "menu" }, Stages.Asked);
    }

    [Fact]
    public void ATogglePutsTheOtherButtonsToRestForAMoment()
    {
        Load();
        // The second tap comes with no time between them and leaves music on. After 0.5 s, a tap
        // on the same button turns music off.
        Scenes.Tap(Scenes.ScreenPoint(13));
        Scenes.Tap(Scenes.ScreenPoint(14));
        Assert.True(Common.@object.musicOn);
        Host.Run(0.5f);
        Stages.Tap(14);
        Assert.False(Common.@object.musicOn);
    }

    [Fact]
    public void ResetAsksThenErasesEverything()
    {
        Load();
        PlayerPrefs.SetInt("score", 1);
        Stages.Tap(15);
        Assert.Equal("RESET SAVED DATA", Stages.Title);
        // The first Reset tap only asks. The second removes the score and portalIndex keys.
        Assert.True(PlayerPrefs.HasKey("score"));
        Stages.Tap(15);
        Assert.Equal("RESET COMPLETE", Stages.Title);
        Assert.False(PlayerPrefs.HasKey("score"));
        Assert.False(PlayerPrefs.HasKey("portalIndex"));
    }
}
