/*
 * Seeds a saved top-five table and a finished run in PlayerPrefs, loads the score scene and checks
 * the result. The run should be inserted in rank order with its time stored beside it, the
 * new-score flag should be cleared, and the board should build one formatted row for each non-zero
 * place.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ScoreTests
{
    [Fact]
    public void ANewRunTakesItsPlaceAmongTheFiveAndTheRowsReadAsFormatted()
    {
        Stages.Fresh(new Dictionary<string, System.Action> { ["score"] = () => Stages.Score() });
        var saved = new[] { 900, 500, 300, 0, 0 };
        for (var i = 0; i < 5; i++)
        {
            PlayerPrefs.SetInt("score_p_" + i, saved[i]);
            PlayerPrefs.SetInt("score_r_" + i, 2);
            PlayerPrefs.SetInt("score_z_" + i, 4);
        }
        PlayerPrefs.SetInt("g_newScore", 1);
        PlayerPrefs.SetInt("pl_bounty", 400);
        PlayerPrefs.SetInt("pl_rank", 3);
        PlayerPrefs.SetInt("pl_sector", 5);
        PlayerPrefs.SetInt("pl_time", 3725);
        PlayerPrefs.SetInt("pl_clonesUsed", 2);
        Host.LoadScene("score");
        Host.Run(1.5f);

        // 400 falls between 500 and 300, so it takes index 2, 300 moves down to index 3 and the
        // last 0 drops off the end.
        Assert.Equal(new[] { 900, 500, 400, 300, 0 }, Enumerable.Range(0, 5).Select(i => PlayerPrefs.GetInt("score_p_" + i)));
        Assert.Equal(3725, PlayerPrefs.GetInt("score_t_2"));
        Assert.Equal(0, PlayerPrefs.GetInt("g_newScore"));
        Assert.True(PlayerPrefs.HasKey("score"));
        var rows = GameObject.Find("hall").transform.Cast<Transform>().Where(t => t.name == "score_row(Clone)").ToList();
        Assert.Equal(4, rows.Count);
        string Text(Transform row, string part) => row.Find("anim_node/" + part).GetComponent<TextMesh>().text;
        Assert.Equal(new[] { "____900", "____500", "____400", "____300" }, rows.Select(r => Text(r, "score")));
        Assert.Equal("3.", Text(rows[2], "place"));
        var s = Common.perks.strings;
        // The time of 3725 seconds splits into 1 hour, 2 minutes and 5 seconds, which gives "1 : 2
        // : 5"; rank 3 and sector 5 come from the run's prefs.
        Assert.Equal(s[8] + 3 + s[10] + "1 : 2 : 5" + s[9] + 5 + s[12] + 1, Text(rows[2], "sector"));
        // Only the new run's row, the third, keeps full width.
        Assert.Equal(1f, rows[2].localScale.x);
        Assert.Equal(0.86f, rows[0].localScale.x);
        Assert.Equal("HALL OF FAME", Stages.Title);
    }
}
