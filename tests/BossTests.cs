/*
 * Drives the boss level's parasite and babe, each built by a helper the way its prefab holds it,
 * through Level.Load. Each test then steps time and checks the cargo hand-off, portal charging,
 * the babe's state changes, the parasite's aggro and its lightning strike. Until comes from
 * EnemyTests, so every wait advances 0.05-second frames up to a limit and fails the assertion if
 * the condition never holds.
 */
using UnityEngine;
using Xunit;

public class BossTests
{
    static BrainPlayer Player => Global.use.plr_bS;

    static bool Until(System.Func<bool> done, float seconds) => EnemyTests.Until(done, seconds);

    /// <summary>The parasite as the boss level holds it, hanging above the planet in the given direction and watching the
    /// player: its "eyes" with two "eye" sprites, six "tentacles" meshes and its "hazardZone".</summary>
    static Parasite Parasite(Vector3 direction)
    {
        var go = Scenes.Make("parasite");
        go.transform.position = Level.Surface(direction, 6);
        go.transform.rotation = Quaternion.FromToRotation(Vector3.forward, direction);
        var eyes = Scenes.Make("eyes", go.transform);
        for (var i = 0; i < 2; i++) Scenes.Visual(Scenes.Make("eye", eyes.transform));
        var arms = Scenes.Make("tentacles", go.transform);
        for (var i = 0; i < 6; i++) Scenes.Visual(Scenes.Make("tentacle", arms.transform));
        Scenes.Make("hazardZone", go.transform);
        var parasite = (Parasite)go.AddComponent(typeof(Parasite));
        parasite.fxHitPrefab = Level.ExplosionFx.transform;
        parasite.maxAggroLevel = 3;
        // The player is found by name, so this helper only works once Level.Load has made
        // "unit_player"; every test here calls it from the extras callback.
        parasite.myTarget = GameObject.Find("unit_player").transform;
        return parasite;
    }

    /// <summary>The babe as its prefab holds it: a unit on layer 14 that carries two, with BrainBabe and its cargo bar.</summary>
    static UnitInit Babe(Vector3 direction)
    {
        var babe = EnemyTests.Unit(direction, typeof(BrainBabe));
        babe.tag = "Untagged";
        babe.gameObject.layer = 14;
        babe.GetComponent<kb>().cargo_start = 2;
        babe.GetComponent<BrainBabe>().myBarPrefab = Level.Bar;
        return babe;
    }

    /// <summary>
    /// This is saved before the level loads, so the player begins with five cargo; right after
    /// loading the first test expects the player at three and the babe at its starting two.
    /// </summary>
    static void Loaded() => PlayerPrefs.SetInt("pl_cargo_cur", 5);

    [Fact]
    public void TheBabeTakesThePlayersCargoBringsThePortalOnlineChargesItAndGuardsIt()
    {
        UnitInit babe = null;
        Parasite parasite = null;
        Level.Load(prefs: Loaded, extras: () =>
        {
            // The parasite sits almost opposite the babe and is expected to build no aggro. The
            // portal is moved close to the babe and switched offline, so the babe has to bring it
            // online.
            parasite = Parasite(new Vector3(0, -1, 0.2f));
            babe = Babe(new Vector3(0.1f, 1, 0));
            var spot = new Vector3(0, 1, 0.4f);
            var portal = GameObject.Find("portal_out");
            portal.transform.position = Level.Surface(spot);
            portal.transform.rotation = Quaternion.FromToRotation(Vector3.up, spot);
            portal.GetComponent<PortalInit>().offline = true;
        });
        var portal = GameObject.Find("portal_out").GetComponent<PortalInit>();
        Assert.Equal(2, babe.cS.cargo_cur);
        Assert.Equal(3, Player.cS.cargo_cur);
        // The order matters: the portal comes online within five seconds with the babe beside it,
        // then within eight the babe turns to Evade and the player's cargo is all gone.
        Assert.True(Until(() => !portal.offline, 5));
        Assert.True(Vector3.Distance(babe.transform.position, portal.transform.position) < 2);
        Assert.True(Until(() => babe.state == State.Evade, 8));
        Assert.Equal(0, Player.cS.cargo_cur);
        Host.Run(3.5f);
        Assert.True(portal.isActive);
        Assert.True(Vector3.Distance(babe.transform.position, portal.transform.position) < 2.5f);
        Assert.Equal(0, parasite.aggro_cur);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void UnderTheParasiteTheBabeRunsOffShootsItAndThenFollowsThePlayer()
    {
        Parasite parasite = null;
        UnitInit babe = null;
        Level.Load(prefs: Loaded, extras: () =>
        {
            parasite = Parasite(new Vector3(0.1f, 1, 0));
            babe = Babe(new Vector3(0.1f, 1, 0));
        });
        Assert.True(Until(() => babe.state == State.Attack, 2));
        // The babe aims at the parasite's "eyes" child. The fight costs the babe one of its two
        // cargo and raises the parasite's aggro to one, after which the babe heads Home.
        Assert.Same(parasite.transform.Find("eyes"), babe.myTarget);
        Assert.True(Until(() => babe.cS.cargo_cur == 1, 8));
        Assert.Equal(1, parasite.aggro_cur);
        Assert.Equal(State.Home, babe.state);
        // A held touch drives the player away until the babe trails by more than 8.5. Three
        // seconds after release, the babe waits within 7.5 of the player.
        Input.SetTouches(new Vector2(208, 128));
        Assert.True(Until(() => Vector3.Distance(babe.transform.position, Global.use._player.position) > 8.5f, 5));
        Input.SetTouches();
        Host.Run(3f);
        Assert.Equal(State.Wait, babe.state);
        Assert.True(Vector3.Distance(babe.transform.position, Global.use._player.position) < 7.5f);
        // Three pushes in one frame still leave the evade vector about 0.5 long, so the pushes do
        // not add up.
        for (var i = 0; i < 3; i++) babe.SendMessage("OnPush", -Vector3.right);
        Assert.InRange(babe.vDirection_evade.magnitude, 0.49f, 0.501f);
    }

    [Fact]
    public void TheParasitesAggroRisesItStrikesTheGroundUnderItsEyesAndAKilledEnemysKickbackCalmsIt()
    {
        Parasite parasite = null;
        kb enemy = null;
        var under = new Vector3(0, 1, 0.5f);
        Level.Load(extras: () =>
        {
            parasite = Parasite(under);
            enemy = Level.Enemy(new Vector3(-1, 0, 0.5f)).GetComponent<kb>();
            // Killing this enemy fires a ParasiteKickback event, which is what lowers the aggro
            // later on.
            enemy.events = new[] { new cEvent { type = GameEventType.OnDeath, action = GameEventAction.ParasiteKickback } };
            Babe(new Vector3(-1, 0, -0.5f)).GetComponent<BrainBabe>().myBarPrefab = null;
        });
        var hazard = GameObject.Find("hazardZone").transform;
        Assert.Equal(0, parasite.aggro);
        // Aggro climbs one step at a time, to 1 within four seconds and to 2 within five more. 0.3
        // seconds later the hazard zone sits within 0.5 of the ground under the parasite, with an
        // active bolt ending on it.
        Assert.True(Until(() => parasite.aggro == 1, 4));
        Assert.True(Until(() => parasite.aggro == 2, 5));
        Host.Run(0.3f);
        Assert.True(Vector3.Distance(Level.Surface(under), hazard.position) < 0.5f);
        Assert.Contains(Common.tesla.bolts, b => b.bActive && b.to == hazard.position);
        // The kickback from this kill brings aggro_cur down to 1, and the hazard zone returns to
        // the origin within two seconds.
        enemy.OnPlayerDamage(10000);
        Host.Run(0.3f);
        Assert.Equal(1, parasite.aggro_cur);
        Assert.True(Until(() => hazard.position == Vector3.zero, 2));
        Assert.Empty(Debug.errors);
    }
}
