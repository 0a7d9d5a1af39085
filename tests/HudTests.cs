/*
 * Every test loads a fresh level through Level.Load, most with PauseMenu as the extras step so the
 * pause buttons exist before the scene wakes. PlayerPrefs written in the prefs step set the saved
 * state. Each test then drives the level with taps and simulated seconds (Host.Run) and reads the
 * HUD back through the helpers here: buttons from Host.objects, texts by object name, and bar and
 * fade state from renderers, mesh uvs and vertex colours. One test changes Common.version on
 * Stages.Immortal and puts it back to Paid in a finally block.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HudTests
{
    static Transform Hud => GameObject.Find("_camera_hud").transform;
    /// <summary>
    /// The `b &amp;&amp;` test uses Unity's Object-to-bool conversion, so objects without a
    /// ButtonInit are skipped. First throws when no button has the index, which fails the calling
    /// test.
    /// </summary>
    static ButtonInit Button(int index) => Host.objects.Select(o => o.GetComponent<ButtonInit>()).First(b => b && b.buttonIndex == index);
    /// <summary>
    /// Both conditions must hold, because a button can be enabled while its "root" picture is
    /// hidden.
    /// </summary>
    static bool Shown(int index) => !Button(index).isDisabled && Button(index).transform.Find("root").renderer.enabled;

    /// <summary>A pause-menu button, hidden until the pause shows it; the store (8, its weapon in the icon's column) and
    /// the clones (17) carry their three bars.</summary>
    internal static ButtonInit Menu(int index, float x, int weapon = 0)
    {
        // y -0.4 puts the menu row below the top row of buttons 0, 3 and 4, which Level.Hud places
        // at y 0.4.
        var button = Scenes.Button(Hud, index, new Vector3(x, -0.4f, 1));
        button.isDisabled = true;
        // Only the x of vOffset is used, for the weapon number; PauseMenu gives weapon 1 to the
        // store button alone.
        button.vOffset = new Vector2(weapon, 0);
        // Only the store buttons (8 or -8) and the clones button (17) go on to get bars.
        if (index != 8 && index != -8 && index != 17) return button;
        // The bars are named bar0 to bar2 under "root", which is how Bars finds them. Colour gives
        // them white vertex colours.
        for (var i = 0; i < 3; i++) Level.Colour(Scenes.Visual(Scenes.Make("bar" + i, button.transform.Find("root"))));
        ((ButtonBar)button.gameObject.AddComponent(typeof(ButtonBar))).weaponBar = index != 17;
        return button;
    }

    /// <summary>The rest of the level's HUD, hidden at first: the pause menu (store, return, quit, clones and the hotkeys
    /// switch).</summary>
    static void PauseMenu()
    {
        // The five buttons are spaced 0.3 apart, from x -0.6 to 0.6.
        Menu(8, -0.6f, 1);
        Menu(10, -0.3f);
        Menu(11, 0);
        Menu(17, 0.3f);
        Menu(21, 0.6f);
    }

    [Fact]
    public void PauseStopsTimeFocusesTheCameraShowsTheMenuAndHidesTheTankUntilResumed()
    {
        var global = Level.Load(extras: PauseMenu);
        var player = global.plr_bS;
        // The launcher is kept so the test can check that resuming replaces it with a new one.
        var gun = player.uS.launcher;
        void Paused(bool on)
        {
            Assert.Equal(on ? 0f : 1f, Common.tool.gameTimeScale);
            Assert.Equal(on, global.cameraFocus);
            // 8 matches the camera's local y set in Level.Build. The pause lowers it to 7.
            Assert.Equal(on ? 7f : 8f, global.cameraHeight_cur);
            Assert.All(new[] { 8, 10, 11, 17, 21 }, i => Assert.Equal(on, Shown(i)));
            Assert.Equal(on, GameObject.Find("pause_splash").renderer.enabled);
            // The tank's jRoot is deactivated while paused and reactivated on resume.
            Assert.Equal(!on, global._player.Find("tank_anim/jRoot").gameObject.active);
            // Only the first of the player's bars is checked.
            Assert.Equal(!on, player.myBars.Cast<Transform>().First().renderer.enabled);
            Assert.Equal(!on, player.uS.bCanAttack);
        }
        // Button 0 is the pause button; a second tap on it resumes.
        Stages.Tap(0);
        Paused(true);
        Stages.Tap(0);
        Paused(false);
        Assert.NotSame(gun, player.uS.launcher);
        // Unity's bool conversion makes this fail if the new launcher is null or destroyed.
        Assert.True(player.uS.launcher);
        Assert.Empty(Debug.errors);
    }

    static bool[] Bars(int index) => Enumerable.Range(0, 3).Select(i => Button(index).transform.Find("root/bar" + i).renderer.enabled).ToArray();

    [Fact]
    public void TheFirstTapOnAWeaponShowsItsTierAndPriceAndTheSecondBuysIt()
    {
        // Tracing the purchase: 2000 minus the 1299 price leaves the 701 checked after the second
        // tap.
        var global = Level.Load(prefs: () => PlayerPrefs.SetInt("pl_bounty", 2000), extras: PauseMenu);
        Stages.Tap(0);
        Stages.Tap(8);
        Assert.Equal("Core X100", Stages.Title);
        // The first tap only shows the offer, so the weapon status stays 0.
        Assert.Equal("Not installed.\nGet it NOW for 1299 points only!", Stages.Description);
        Assert.Equal(new[] { true, false, false }, Bars(8));
        Assert.Equal(0, global.weaponStatus[1]);

        Stages.Tap(8);
        Assert.Equal(701, global.bounty);
        Assert.Equal(1, global.weaponStatus[1]);
        Assert.Equal(Common.perks.texts[9].description, Stages.Description);
        // The counter text carries a leading space, as " 500" does in another test.
        Assert.Equal(" 701", GameObject.Find("bounty").GetComponent<TextMesh>().text);
        Assert.Equal(new[] { true, false, false }, Bars(8));
        // Resuming equips the bought weapon, and Instantiate adds the "(Clone)" suffix to the
        // launcher's name.
        Stages.Tap(0);
        Assert.Equal(1, global.weaponCurrent);
        Assert.Equal("w_l_plasma(Clone)", global.plr_bS.uS.launcher.name);
        Assert.Empty(Debug.errors);
    }

    [Theory]
    [InlineData(1, 4199, "Core X100", "Deadly Plasma Launcher\nUpgrade for 4200 points.")]
    [InlineData(3, 99999, "Core X1000", "Deadly Plasma Launcher\nThe maximum upgrade is reached.")]
    public void TheStoreSellsNoTierBeyondTheBountyOrPastTheTop(int tier, int bounty, string title, string description)
    {
        var global = Level.Load(prefs: () =>
        {
            PlayerPrefs.SetInt("weapon_1", tier);
            PlayerPrefs.SetInt("pl_bounty", bounty);
        }, extras: PauseMenu);
        Stages.Tap(0);
        Stages.Tap(8);
        Assert.Equal(title, Stages.Title);
        Assert.Equal(description, Stages.Description);
        // Neither case buys anything on the second tap, so the tier and bounty stay at their
        // inputs.
        Stages.Tap(8);
        Assert.Equal(tier, global.weaponStatus[1]);
        Assert.Equal(bounty, global.bounty);
        // With i < tier, tier 1 lights only the first bar and tier 3 lights all three.
        Assert.Equal(Enumerable.Range(0, 3).Select(i => i < tier).ToArray(), Bars(8));
    }

    [Fact]
    public void ThePaidVersionBuysClonesUpToThree()
    {
        var global = Level.Load(prefs: () =>
        {
            // Tracing the taps: 120 points buy two clones at 50 each, taking the count from 1 to 3
            // and leaving 20. The fourth tap buys nothing at the cap.
            PlayerPrefs.SetInt("pl_clones", 1);
            PlayerPrefs.SetInt("pl_bounty", 120);
        }, extras: PauseMenu);
        Stages.Tap(0);
        Stages.Tap(17);
        // The singular title has two spaces, which gives it the same length as the plural one.
        Assert.Equal("YOU HAVE 1 CLONE  LEFT", Stages.Title);
        Assert.Equal("Charge the cell for 50 points.", Stages.Description);
        Assert.Equal(new[] { true, true, false }, Bars(17));
        Stages.Tap(17);
        Assert.Equal("YOU HAVE 2 CLONES LEFT", Stages.Title);
        Stages.Tap(17);
        // This tap comes after the cap of three clones is reached.
        Stages.Tap(17);
        Assert.Equal(3, global.clones);
        Assert.Equal(20, global.bounty);
        Assert.Equal("CLONE CELLS", Stages.Title);
        Assert.Equal(new[] { true, true, true }, Bars(17));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void OtherVersionsAreToldToGetTheFullVersionAndBuyNoClone()
    {
        // Common lives on Stages.Immortal, so the finally block sets the version back to Paid
        // whether or not the asserts pass.
        var common = Stages.Immortal.GetComponent<Common>();
        common.version = VersionType.FreeiOS;
        try
        {
            var global = Level.Load(prefs: () =>
            {
                PlayerPrefs.SetInt("pl_clones", 1);
                PlayerPrefs.SetInt("pl_bounty", 500);
            }, extras: PauseMenu);
            Stages.Tap(0);
            Stages.Tap(17);
            // Even the second tap buys nothing: clones stay at 1 and the bounty at 500.
            Stages.Tap(17);
            Assert.Equal("Do YOU want to charge a cell?\nBuy the FULL version!", Stages.Description);
            Assert.Equal(1, global.clones);
            Assert.Equal(500, global.bounty);
            Assert.Equal(new[] { true, false, false }, Bars(17));
        }
        finally
        {
            common.version = VersionType.Paid;
        }
    }

    [Fact]
    public void QuitFromThePauseMenuSavesTheBountyAsTheAppQuits()
    {
        var global = Level.Load(extras: PauseMenu);
        // Level.Load writes no pl_bounty, so the 100 gained here is what the quit is checked to
        // save.
        global.GainBounty(100, true, true);
        Stages.Tap(0);
        Stages.Tap(11);
        Assert.Equal("QUIT", Stages.Title);
        // The second tap on Quit confirms it, after the first showed "QUIT".
        Stages.Tap(11);
        Assert.True(Application.quitRequested);
        Assert.Equal(100, PlayerPrefs.GetInt("pl_bounty"));
    }

    /// <summary>A bonus of the kind named, dropped on the tank for its magnet to pull in.</summary>
    internal static void Drop(string kind) =>
        Object.Instantiate(Host.resources["bonuses/bonus_" + kind], Level.Surface(Vector3.up, 0.5f), Quaternion.identity);

    /// <summary>
    /// "name" is the message panel's title text that Level.Hud builds.
    /// </summary>
    static string Message => GameObject.Find("name").GetComponent<TextMesh>().text;

    [Fact]
    public void APerkPointOffersAPerkThatTwoTapsMakeActive()
    {
        var global = Level.Load(prefs: () =>
        {
            PlayerPrefs.SetInt("pl_perks", 1);
            // Every perk owned but the health ones, so health grade I is the only one to offer.
            for (var i = 0; i < 52; i++) PlayerPrefs.SetInt("perk_" + i, i == 0 || i > 3 ? 1 : 0);
        }, extras: PauseMenu);
        // Button 3 shows from the start because a perk point is waiting.
        Assert.True(Shown(3));
        Host.Run(13f);
        Assert.Equal("PERK AVAILABLE!", Message);
        // Opening the upgrade pauses time and shows button 4. Its first tap names the perk and its
        // second buys it.
        Stages.Tap(3);
        Assert.True(Shown(4));
        Assert.Equal("UPGRADING", Stages.Title);
        Assert.Equal(0f, Common.tool.gameTimeScale);
        Stages.Tap(4);
        Assert.Equal("DON'T WANNA DIE", Stages.Title);
        Assert.Equal(0, Common.perks.perks[1].active);
        Stages.Tap(4);
        Assert.Equal(1, Common.perks.perks[1].active);
        Assert.Equal(0, Common.perks.perkPoints);
        Assert.Equal(0.1f, Common.perks.mod_health, 3);
        // Worked number: the 100 base health (see the "70/100" status in another test) times 1 +
        // 0.1 gives 110.
        Assert.Equal(110f, global.plr_bS.cS.health_max);
        Assert.Equal(1f, Common.tool.gameTimeScale);
        Assert.False(Shown(4));
        Assert.False(Shown(3));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void ThePerkReminderComesBackAfterARoundItSkippedForOneStillQueued()
    {
        Level.Load(prefs: () => PlayerPrefs.SetInt("pl_perks", 1), extras: PauseMenu);
        // 6.2 seconds is just before the first reminder.
        Host.Run(6.2f);
        // A level and a rank arrive just before the first reminder, so it waits in the queue through the second round.
        Common.msg.AddMessage(0, " 2");
        Common.msg.AddMessage(1, " 1");
        Host.Run(10f);
        // After ten more seconds the queue holds only index 16, the reminder still waiting.
        Assert.Equal(new[] { 16 }, Common.msg.messages.Cast<cMessage>().Select(m => m.index));
        Host.Run(8.5f);
        // The reminder shows 8.5 seconds later, 24.7 seconds after the level settled.
        Assert.Equal("PERK AVAILABLE!", Message);
    }

    [Fact]
    public void TheExperienceBonusPerkRaisesTheXpGainedAsTheBountyBonusPerkRaisesBounty()
    {
        var global = Level.Load(prefs: () =>
        {
            // Perks 43 and 49 are owned and 51 is not.
            PlayerPrefs.SetInt("perk_43", 1);
            PlayerPrefs.SetInt("perk_49", 1);
            PlayerPrefs.SetInt("perk_51", 0);
        });
        Drop("XP");
        Drop("Bounty");
        Host.Run(1.5f);
        // Worked number: (int)(1.4f * 33) = (int)46.2 = 46.
        Assert.Equal((int)(1.4f * (10 * 3 + 3)), global.bounty);
        // Each dropped bonus has the value 10 set in Level.Bonuses.
        Assert.Equal(10 + 1, global.experience_cur);
    }

    [Fact]
    public void MessagesShowOneAtATimeTheCounterAndRankIconFollowAndGainsFloatUp()
    {
        Level.Load(prefs: () =>
        {
            PlayerPrefs.SetInt("pl_xp", 95);
            PlayerPrefs.SetInt("pl_bounty", 500);
            PlayerPrefs.SetInt("pl_rank", 2);
        });
        var counter = GameObject.Find("bounty");
        var icon = counter.transform.Find("icon").GetComponent<MeshFilter>();
        Assert.Equal(" 500", counter.GetComponent<TextMesh>().text);
        // Scaled by 8, the icon's first uv gives the cell (2, -1); it moves to (3, -1) after the
        // rank pickup.
        Assert.Equal(new Vector2(2, -1), icon.mesh.uv[0] * 8);
        Drop("XP");
        Drop("Rank");
        Drop("Bounty");
        Host.Run(0.6f);
        Assert.Equal("LEVEL UP !", Message);
        // 500 plus the 42 shown in the "^42" gain text gives 542.
        Assert.Equal(" 542", counter.GetComponent<TextMesh>().text);
        var gains = Host.objects.Where(o => o.name == "text_xp(Clone)").ToList();
        Assert.Equal(new[] { "#10", "^42" }, gains.Select(o => o.transform.Find("root").GetComponent<TextMesh>().text));
        // Height is measured as distance from the planet's centre at the origin.
        var height = gains[0].transform.position.magnitude;
        Host.Run(1f);
        Assert.True(gains[0].transform.position.magnitude > height + 1);
        Assert.Equal(new Vector2(3, -1), icon.mesh.uv[0] * 8);
        Host.Run(1f);
        // Unity's bool conversion reads destroyed gain texts as false.
        Assert.All(gains, o => Assert.False(o));
        Host.Run(2.5f);
        // The rank message only shows once the level-up message has gone.
        Assert.Equal("iDaSergeant Rank", Message);
        Assert.Empty(Debug.errors);
    }

    static float Alpha(string name) => GameObject.Find(name).renderer.material.color.a;

    [Fact]
    public void ANewTextWaitsForTheOldToFadeOutAHiddenPanelStaysHiddenAndTheHintOutlastsTheFade()
    {
        var global = Level.Load(extras: PauseMenu);
        Stages.Tap(0);
        Stages.Tap(10);
        Assert.Equal("RETURN", Stages.Title);
        // Scenes.Tap lands a tap on button 11 while the title is still fading out.
        Scenes.Tap(Scenes.ScreenPoint(11));
        Assert.Equal("RETURN", Stages.Title);
        // The alpha is below the 0.5 a shown text has, so the old title is mid-fade.
        Assert.InRange(Alpha("text_title"), 0.01f, 0.49f);
        Host.Run(0.6f);
        Assert.Equal("QUIT", Stages.Title);
        Assert.Equal("the game", Stages.Description);
        Assert.Equal(0.5f, Alpha("text_description"));
        Scenes.Tap(Scenes.ScreenPoint(10));
        // This tap resumes the game straight after tapping Return; 0.6 seconds later the panel is
        // empty and hidden.
        Scenes.Tap(Scenes.ScreenPoint(0));
        Host.Run(0.6f);
        Assert.Equal("", Stages.Title);
        Assert.False(GameObject.Find("text_title").renderer.enabled);

        PlayerPrefs.SetInt("pl_dead", 1);
        global.Splasher(0);
        Host.Run(1f);
        var hint = GameObject.Find("hint");
        // hintIndex appears to point one past the hint shown, hence the - 1.
        var text = Common.perks.hints[Common.@object.hintIndex - 1].description;
        Assert.Equal(text, hint.GetComponent<TextMesh>().text);
        Assert.Equal(0.5f, Alpha("hint"));
        Host.Run(1.5f);
        // The hint object is replaced after the fade but keeps its text, and is cleared only 1.5
        // seconds later.
        Assert.NotSame(hint, GameObject.Find("hint"));
        Assert.Equal(text, GameObject.Find("hint").GetComponent<TextMesh>().text);
        Assert.True(GameObject.Find("hint").renderer.enabled);
        Host.Run(1.5f);
        Assert.Equal("", GameObject.Find("hint").GetComponent<TextMesh>().text);
        Assert.False(GameObject.Find("hint").renderer.enabled);
        Assert.Empty(Debug.errors);
    }

    /// <summary>
    /// Offset reads how far a bar's uvs have slid, and Shade reads the alpha of its first vertex
    /// colour.
    /// </summary>
    static float Offset(UiBar bar) => bar.GetComponent<MeshFilter>().mesh.uv[0].x;
    static float Shade(Component c) => c.GetComponent<MeshFilter>().mesh.colors[0].a;

    [Fact]
    public void TheBarsFollowTheTankAndItsTargetBlinkAndHideTheVisorFlashesAndTheStatusReadsOut()
    {
        kb enemy = null;
        var global = Level.Load(prefs: () =>
        {
            PlayerPrefs.SetInt("pl_xp", 50);
        }, extras: () =>
        {
            enemy = Level.Enemy(new Vector3(0, 1, 0.3f)).GetComponent<kb>();
            // The enemy starts at 1000 health and is killed later with exactly its current health.
            enemy.health_start = 1000;
            // The status text and its TankStatus are added to the HUD only in this test.
            Scenes.Visual(Scenes.Make("status", Hud)).AddComponent(typeof(TextMesh));
            GameObject.Find("status").AddComponent(typeof(TankStatus));
        });
        var player = global._player;
        var bars = player.GetComponent<BrainPlayer>().myBars.Cast<Transform>().Select(b => b.GetComponent<UiBar>()).ToArray();
        var target = GameObject.Find("ui_healthbar_enemy").GetComponent<UiBar>();
        var status = GameObject.Find("status").GetComponent<TextMesh>();
        // The bars sit 0.4 above the tank along its up axis.
        Assert.Equal(player.position + player.up * 0.4f, bars[0].transform.position);
        // Health full, XP half, cargo and rage empty: each bar's uvs slide by five widths from full to empty.
        Assert.Equal(new[] { 0, 2.5f, 5, 5 }, bars.Select(b => Mathf.Round(Offset(b) * 10) / 10));
        Assert.True(target.renderer.enabled);
        Assert.Equal(0.4f, Vector3.Distance(enemy.transform.position, target.transform.position), 1);

        player.GetComponent<kb>().OnDamage(30);
        Host.Run(0.25f);
        Assert.Equal(1f, Shade(global._damageVisor));
        Assert.StartsWith("Health   70/100\nRegen    1\nSpd MAX  1.5", status.text);
        Host.Run(0.6f);
        // Worked number: 30 of 100 health lost is 30% of the five widths, 0.3 × 5 = 1.5.
        Assert.Equal(1.5f, Offset(bars[0]), 1);
        Assert.Equal(0f, Shade(global._damageVisor));

        enemy.OnPlayerDamage(enemy.health_cur);
        Host.Run(0.4f);
        // The kill blinks the XP and rage bars and hides the target's.
        Assert.False(target.renderer.enabled);
        Assert.True(Shade(bars[1]) > 0.9f);
        Assert.True(Shade(bars[3]) > 0.9f);
        Assert.Contains("\nKills    1\n", status.text);
        Host.Run(1f);
        // After the blink the XP bar settles at a shade of 0.2.
        Assert.Equal(0.2f, Shade(bars[1]), 2);
        Assert.Empty(Debug.errors);
    }

    /// <summary>A radar light with RadarFX and a particle emitter under the parent.</summary>
    static RadarFX Radar(Transform parent, bool transmitter)
    {
        // The transmitter flag is what separates the HUD light from one mounted on a unit.
        var light = Scenes.Visual(Scenes.Make("radar_fx", parent));
        light.AddComponent(typeof(ParticleEmitter));
        var fx = (RadarFX)light.AddComponent(typeof(RadarFX));
        fx.transmitter = transmitter;
        return fx;
    }

    static Color Tint(RadarFX fx) => fx.renderer.material.GetColor("_TintColor");

    [Fact]
    public void EveryFourSecondsAPingFliesTowardTheRadarTargetAndRadarLightsTintTheirUnits()
    {
        RadarFX hud = null, light = null;
        Level.Load(extras: () =>
        {
            hud = Radar(Hud, true);
            light = Radar(Level.Enemy(Vector3.right).transform, false);
        }, settle: 4.1f);
        var portal = GameObject.Find("portal_out").transform.position;
        var ping = Assert.Single(Host.objects, o => o.name == "radar_marker(Clone)");
        var angle = Vector3.Angle(ping.transform.position, portal);
        Host.Run(1f);
        // Speed 5 squared over the 90 degree arc: 25 degrees a second.
        Assert.Equal(25, angle - Vector3.Angle(ping.transform.position, portal), 0);
        Host.Run(0.4f);
        // The ping is gone 1.4 seconds after it was found.
        Assert.False(ping);
        Host.Run(2.6f);
        // Four seconds after the first ping was found there is again exactly one, the next ping.
        Assert.Single(Host.objects, o => o.name == "radar_marker(Clone)");

        Assert.Equal(Color.green, Tint(hud));
        Assert.Equal(Color.green, Tint(light));
        // The light on the enemy also emits particles, with a minimum emission between 0.4 and 2.
        Assert.True(light.particleEmitter.emit);
        Assert.InRange(light.particleEmitter.minEmission, 0.4f, 2f);
        Assert.Empty(Debug.errors);
    }
}
