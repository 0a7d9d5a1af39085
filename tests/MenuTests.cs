/*
 * Tests the main menu scene through Stages, which records every scene asked for but builds only
 * the menu. Buttons are pressed by number. Many of them show a title and description on the first
 * tap and act on the second. Boot writes prefs before the load, lets a setup callback change
 * Common right after it, and then runs 2.5 s. A Probe added to the HUD camera records the touch
 * messages sent there.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Records the HUD messages that reach it, as a HUD object would receive them.</summary>
public class Probe : MonoBehaviour
{
    /// <summary>
    /// Message names in the order they arrived.
    /// </summary>
    public List<string> heard = new List<string>();

    public void OnFirstTouch() => heard.Add("OnFirstTouch");
    public void OnRelease() => heard.Add("OnRelease");
}

public class MenuTests
{
    static List<string> asked => Stages.Asked;
    static string Title => Stages.Title;
    static string Description => Stages.Description;
    static void Tap(int button) => Stages.Tap(button);

    /// <summary>The menu, loaded over the prefs written first; any other scene is noted as asked for and left empty.</summary>
    static void Boot(System.Action<Common> setup = null, System.Action prefs = null)
    {
        Stages.Fresh(new Dictionary<string, System.Action> { ["menu"] = () => Scenes.Menu(Stages.Immortal) });
        prefs?.Invoke();
        Host.LoadScene("menu");
        // Setup runs after the load but before any time passes, so its changes are in place for
        // the first update.
        setup?.Invoke(Common.tool);
        Host.Run(2.5f);
    }

    /// <summary>A saved game that has reached the portal given.</summary>
    static void Saved(int portalIndex)
    {
        PlayerPrefs.SetInt("pl_level", 1);
        PlayerPrefs.SetInt("portalIndex", portalIndex);
    }

    /// <summary>
    /// The alpha of the splash mesh's first vertex colour. It is 1 once the fade is fully in and 0
    /// once it is out.
    /// </summary>
    static float SplashAlpha => GameObject.Find("splash").GetComponent<MeshFilter>().mesh.colors[0].a;

    [Theory]
    [InlineData(4, 0, "menu")]
    [InlineData(0, 3, "sector3")]
    public void StartupRoutesEachCodeOnceTheFadeIsIn(int code, int startLevel, string scene)
    {
        // Changing startLevel on Startup decides where code 0 leads.
        Boot(setup: _ => GameObject.Find("_camera").GetComponent<Startup>().startLevel = startLevel);
        asked.Clear();
        GameObject.Find("_camera").SendMessage("Splasher", code);
        Host.Run(0.9f);
        // Nothing is asked for while the fade runs. The scene follows within the next second: code
        // 4 leads back to the menu, while code 0 with startLevel 3 leads to sector3 and stores 3
        // as pl_level.
        Assert.Empty(asked);
        Host.Run(1f);
        Assert.Equal(new[] { scene }, asked);
        Assert.Equal(0, Common.@object.loadNonPlayable);
        if (startLevel != 0) Assert.Equal(startLevel, PlayerPrefs.GetInt("pl_level"));
    }

    [Fact]
    public void TheSplashShowsAHintAndFadesInBeforeOnFadedInAndFadesTheNextSceneIn()
    {
        Boot();
        Assert.False(GameObject.Find("splash").renderer.enabled);
        GameObject.Find("_camera").SendMessage("Splasher", 4);
        Host.Run(0.5f);
        // hintIndex already points one past the hint being shown.
        var hint = Common.perks.hints[Common.@object.hintIndex - 1].description;
        Assert.Equal(hint, GameObject.Find("hint").GetComponent<TextMesh>().text);
        Assert.True(Common.@object.onFading);
        // Half a second in, alpha lies between 0.25 and 0.45, and by 1.2 s it is 1. At 1.5 s the
        // menu has been reloaded with the splash still showing, and 2.2 s later the splash has
        // faded out and is hidden.
        Assert.InRange(SplashAlpha, 0.25f, 0.45f);
        Host.Run(0.7f);
        Assert.Equal(1f, SplashAlpha);
        Host.Run(0.3f);
        Assert.Equal("menu", Application.loadedLevelName);
        Assert.True(GameObject.Find("splash").renderer.enabled);
        Host.Run(2.2f);
        Assert.Equal(0f, SplashAlpha);
        Assert.False(GameObject.Find("splash").renderer.enabled);
        Assert.False(Common.@object.onFading);
    }

    [Fact]
    public void ATapReachesTheButtonUnderItAndAMissOrALiftTellsTheHud()
    {
        Boot();
        var probe = (Probe)GameObject.Find("_camera_hud").AddComponent(typeof(Probe));
        Tap(5);
        Assert.Equal("TRAINING", Title);
        Assert.Equal("mission", Description);
        // A tap on a button still sends OnRelease to the HUD camera. A tap on empty screen at
        // (900, 600) sends OnFirstTouch and then OnRelease.
        Assert.Equal(new[] { "OnRelease" }, probe.heard);
        Scenes.Tap(new Vector2(900, 600));
        Assert.Equal(new[] { "OnRelease", "OnFirstTouch", "OnRelease" }, probe.heard);
    }

    [Fact]
    public void StartIsInactiveUntilTheTutorialIsFinished()
    {
        Boot();
        Tap(1);
        // Without finishedTutorial, Start shows an empty title, and a second tap does not reach
        // the map.
        Assert.Equal("", Title);
        Tap(1);
        Host.Run(2f);
        Assert.DoesNotContain("map", asked);
    }

    [Fact]
    public void StartWithASavedGameAsksTwiceThenResetsAndGoesToTheMap()
    {
        Boot(prefs: () =>
        {
            PlayerPrefs.SetInt("finishedTutorial", 1);
            Saved(7);
        });
        // With a saved game, Start takes four taps: START, ALERT! and DANGER! come first. Only the
        // fourth tap resets portalIndex from 7 to 1 and leads to the map.
        Tap(1);
        Assert.Equal("START", Title);
        Tap(1);
        Assert.Equal("ALERT!", Title);
        Tap(1);
        Assert.Equal("DANGER!", Title);
        Assert.Equal(7, PlayerPrefs.GetInt("portalIndex"));
        Tap(1);
        Assert.Equal(1, PlayerPrefs.GetInt("portalIndex"));
        Host.Run(2f);
        Assert.Contains("map", asked);
    }

    [Fact]
    public void ContinueNeedsASecondPortalAndThenGoesToTheMap()
    {
        Boot();
        Tap(2);
        Assert.Equal("", Title);
        // Continue shows nothing on a fresh boot. A saved portalIndex of 2 enables it, and the map
        // is reached with that index kept.
        Boot(prefs: () => Saved(2));
        Tap(2);
        Assert.Equal("CONTINUE", Title);
        Tap(2);
        Host.Run(2f);
        Assert.Contains("map", asked);
        Assert.Equal(2, PlayerPrefs.GetInt("portalIndex"));
    }

    [Theory]
    [InlineData(5, 2, "tutorial")]
    [InlineData(12, 1, "options")]
    public void TrainingAndOptionsLeadToTheirScenes(int button, int taps, string scene)
    {
        Boot();
        // Training needs two taps and Options needs one before its scene is asked for.
        for (var i = 0; i < taps; i++) Tap(button);
        Host.Run(2f);
        Assert.Contains(scene, asked);
    }

    [Fact]
    public void HallOfFameNeedsAScoreAndThenGoesToTheScoreScene()
    {
        Boot();
        Tap(9);
        Assert.Equal("", Title);
        // Hall of fame stays silent until a score key exists.
        Boot(prefs: () => PlayerPrefs.SetInt("score", 1));
        Tap(9);
        Assert.Equal("ENTER", Title);
        Tap(9);
        Host.Run(2f);
        Assert.Contains("score", asked);
    }

    [Fact]
    public void HelpOpensTheOverlayAndATapOnItClosesIt()
    {
        Boot();
        var help = GameObject.Find("help_screen");
        Tap(6);
        Host.Run(1f);
        Assert.True(help.renderer.enabled);
        Assert.True(GameObject.Find("splash").renderer.enabled);
        // While help is open, a tap closes it instead of pressing the button underneath: button 5
        // shows no title, and the help screen and splash are hidden 1.5 s later.
        Tap(5);
        Assert.Equal("", Title);
        Host.Run(1.5f);
        Assert.False(help.renderer.enabled);
        Assert.False(GameObject.Find("splash").renderer.enabled);
        // With a score saved, button 7 opens the help screen too.
        Boot(prefs: () => PlayerPrefs.SetInt("score", 1));
        Tap(7);
        Host.Run(1f);
        Assert.True(GameObject.Find("help_screen").renderer.enabled);
    }

    [Fact]
    public void QuitAsksThenQuitsButIsNotOfferedOnIOS()
    {
        Boot();
        Tap(11);
        Assert.Equal("QUIT", Title);
        Assert.False(Application.quitRequested);
        Tap(11);
        Assert.True(Application.quitRequested);
        // On iOS the quit button is not created.
        Boot(setup: common => common.platform = Platform.iOS);
        Assert.Null(GameObject.Find("button_11"));
    }

    [Fact]
    public void QuitDisarmsReturnSoReturnAsksAgain()
    {
        Boot();
        var hud = GameObject.Find("_camera_hud").transform;
        // A return button is added to the HUD for this test, and 1 s is run before it is tapped.
        Scenes.Button(hud, 10, new Vector3(0.3f, 0.3f, 1));
        Host.Run(1f);
        Tap(10);
        Assert.Equal("RETURN", Title);
        Tap(11);
        Assert.Equal("QUIT", Title);
        // Arming quit disarms return, so return asks again instead of acting. No menu request
        // follows the first recorded scene.
        Tap(10);
        Assert.Equal("RETURN", Title);
        Host.Run(2f);
        Assert.DoesNotContain("menu", asked.Skip(1));
    }

    [Fact]
    public void FullVersionOpensTheStoreForAFreeVersionAndIsGoneFromThePaidOne()
    {
        Boot(setup: common => common.version = VersionType.FreeiOS);
        Scenes.Button(GameObject.Find("_camera_hud").transform, 23, new Vector3(0.3f, 0.3f, 1));
        Host.Run(1f);
        Tap(23);
        Assert.Equal("Get the FULL version", Description);
        Tap(23);
        // The free iOS version shows the offer on the first tap and opens a store address on the
        // second.
        Assert.StartsWith("http://itunes.apple.com/", Application.openedUrl);

        Boot(setup: common => common.version = VersionType.Paid);
        var button = Scenes.Button(GameObject.Find("_camera_hud").transform, 23, new Vector3(0.3f, 0.3f, 1));
        Host.Run(0.5f);
        // In the paid version the added button is destroyed within 0.5 s, so Unity's object check
        // reads false.
        Assert.False(button);
    }
}
