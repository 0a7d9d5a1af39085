/*
 * Checks that a level starts from the status saved in PlayerPrefs, and that a death with no clones
 * left routes to the score scene. Values are written through the prefs callback of Level.Load and
 * then read back from the loaded level.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
    [Fact]
    public void ALevelStartsFromTheSavedStatus()
    {
        var global = Level.Load(prefs: () =>
        {
            PlayerPrefs.SetInt("pl_level", 4);
            PlayerPrefs.SetInt("pl_xp", 30);
            PlayerPrefs.SetInt("pl_bounty", 500);
            PlayerPrefs.SetInt("pl_rank", 2);
            PlayerPrefs.SetInt("pl_time", 100);
            PlayerPrefs.SetInt("weapon_1", 2);
            PlayerPrefs.SetInt("perk_5", 1);
            PlayerPrefs.SetInt("perk_51", 0);
            PlayerPrefs.SetFloat("c_height", 9);
        });
        Assert.Empty(Debug.errors);
        Assert.Equal(4, global.plr_bS.cS.level);
        Assert.Equal(30, global.experience_cur);
        Assert.Equal(500, global.bounty);
        Assert.Equal(2, global.rank);
        Assert.Equal(2, global.weaponStatus[1]);
        Assert.Equal(1, Common.perks.perks[5].active);
        Assert.Equal(9f, global.cameraHeight_cur);
        // The two spawn points are collected, and their _spawnpoints container no longer exists
        // after the load.
        Assert.Equal(2, global.spawnpoints.Length);
        Assert.Null(GameObject.Find("_spawnpoints"));
        Assert.Equal(3, PlayerPrefs.GetInt("pl_sector"));
        Host.Run(1f);
        Assert.Equal(Common.perks.achievements[23].name, GameObject.Find("name").GetComponent<TextMesh>().text);
        Host.Run(5.5f);
        Assert.Equal(Common.perks.achievements[19].description + " 3/3", GameObject.Find("description").GetComponent<TextMesh>().text);
        // The saved pl_time of 100 carries over. After the further 6.5 s run here, gameTime lies
        // between 107 and 109.
        Assert.InRange(global.gameTime, 107, 109);
    }
}

public class LevelRoutingTests
{
    [Fact]
    public void DeathWithNoCloneLeftGoesToTheScoreOnceTheFadeIsIn()
    {
        var global = Level.Load(prefs: () => PlayerPrefs.SetInt("pl_clones", 0));
        PlayerPrefs.SetInt("pl_dead", 1);
        global.bounty = 77;
        Stages.Asked.Clear();
        // With pl_dead set and no clones, Splasher(0) asks for nothing during the first 1.5 s. The
        // score scene follows within the next second, and the bounty is copied to pl_bounty with
        // g_newScore set.
        global.Splasher(0);
        Host.Run(1.5f);
        Assert.Empty(Stages.Asked);
        Host.Run(1f);
        Assert.Equal(new[] { "score" }, Stages.Asked);
        Assert.Equal(77, PlayerPrefs.GetInt("pl_bounty"));
        Assert.Equal(1, PlayerPrefs.GetInt("g_newScore"));
        Assert.Equal(0, PlayerPrefs.GetInt("pl_clones"));
    }
}
