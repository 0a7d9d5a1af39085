/*
 * Shows a saved top-five score table and merges the latest run into it. On Start, InitScore reads
 * five saved rows from PlayerPrefs plus a sixth slot holding any pending result, SortScore moves
 * that slot into rank order and writes the top five back, and ShowScore spawns one prefab row per
 * non-zero entry. SortScore records in activeScore where the new entry landed, and ShowScore uses
 * it to make that row shake while the others shrink, so the three calls must run in that order.
 * cScore is the plain record both use.
 */
using System.Collections;

using static Common;

using UnityEngine;

/// <summary>
/// Holds one table row; time and clones are floats here but arrive as ints and are saved back as
/// ints.
/// </summary>
[System.Serializable]
public class cScore {
    public int points;
    public int rank;
    public int sector;
    public float time;
    public float clones;
    public cScore (int p, int r, int s, int t, int c) {
        points = p;
        rank = r;
        sector = s;
        time = t;
        clones = c;
    }
}

public class Score : MonoBehaviour {

    public GameObject scorePrefab;
    Transform backRect;
    public Vector2 vOffsetBackRect;

    /// <summary>
    /// Vertical gap between rows, so the row at i = 2 sits at y = 0.08 - 2 * 0.064 = -0.048.
    /// </summary>
    float scoreSpacing = 0.064f;
    Transform    myTransform;
    Transform    sc_place  = null;
    Transform    sc_icon   = null;
    Transform    sc_score  = null;
    Transform    sc_sector = null;
    Transform    text_dynamic;
    TextMesh     tm_place;
    TextMesh     tm_score;
    TextMesh     tm_sector;
    Vector2      vOffset   = Vector2.zero;

    /// <summary>
    /// Number of rows kept; the scores array has one extra slot past this for the incoming result.
    /// </summary>
    int          num_of_scores = 5;
    /// <summary>
    /// Row that gets the shake; it starts past the shown range so no row is marked until SortScore
    /// sets it.
    /// </summary>
    int          activeScore   = 6;

    Vector3 cStartPos = new Vector3 (0, 0.08f, 0.4f);

    private cScore[] scores;
    private cScore result;
    private int hours;
    private int minutes;
    private int seconds;
    private string time_res;
    private string clones_res;

    /// <summary>
    /// One insertion-sort pass: the entry in the extra slot moves up past every row whose points
    /// are less than or equal to its own, so it ranks above ties. Example: saved 500, 300, 200, 0,
    /// 0 with a new 250 shifts 0, 0, 200 down one slot and stops at 300, giving 500, 300, 250, 200,
    /// 0 with activeScore 2; whatever ends in the extra slot is not saved.
    /// </summary>
    void SortScore () {
        // sorting algorithm
        int j         = num_of_scores;
        cScore result = scores[j];
        int i;
        for (i = j-1; i >= 0 && scores[i].points <= result.points; i--)
            scores[i+1] = scores[i];
        activeScore = i+1;
        scores[activeScore] = result;
        // Time and clones are truncated to whole numbers because they are stored with SetInt.
        for (j = 0; j < num_of_scores; j++) {
            PlayerPrefs.SetInt ("score_p_" + j, scores[j].points);
            PlayerPrefs.SetInt ("score_r_" + j, scores[j].rank);
            PlayerPrefs.SetInt ("score_z_" + j, scores[j].sector);
            PlayerPrefs.SetInt ("score_t_" + j, (int)scores[j].time);
            PlayerPrefs.SetInt ("score_c_" + j, (int)scores[j].clones);
        }
        if (!PlayerPrefs.HasKey("score")) PlayerPrefs.SetInt("score", 1);
    }

    public void ClearScore () {
        for (int i = 0; i < num_of_scores; i++)
            ClearScoreIndex (i);
    }

    /// <summary>
    /// Zeroes all five keys of one slot; zero points later make ShowScore stop at that row.
    /// </summary>
    public void ClearScoreIndex (int _index) {
        PlayerPrefs.SetInt ("score_p_" + _index, 0);
        PlayerPrefs.SetInt ("score_r_" + _index, 0);
        PlayerPrefs.SetInt ("score_z_" + _index, 0);
        PlayerPrefs.SetInt ("score_t_" + _index, 0);
        PlayerPrefs.SetInt ("score_c_" + _index, 0);
    }

    public void InitScore () {
        scores = new cScore[num_of_scores + 1];
        for (int i = 0; i < num_of_scores; i++) {
            // A slot with no saved points gets all five keys written as zero before it is read.
            if (!PlayerPrefs.HasKey ("score_p_" + i))
                ClearScoreIndex(i);
            scores[i] = new cScore(
                PlayerPrefs.GetInt("score_p_" + i),
                PlayerPrefs.GetInt("score_r_" + i),
                PlayerPrefs.GetInt("score_z_" + i),
                PlayerPrefs.GetInt("score_t_" + i),
                PlayerPrefs.GetInt("score_c_" + i));
        }

        // A nonzero g_newScore means a finished run left its result in the pl_ keys; clearing the
        // flag keeps a reload of this screen from inserting the same run again.
        if (PlayerPrefs.GetInt("g_newScore") != 0) {
            scores[num_of_scores] = new cScore(
                PlayerPrefs.GetInt("pl_bounty"),
                PlayerPrefs.GetInt("pl_rank"),
                PlayerPrefs.GetInt("pl_sector"),
                PlayerPrefs.GetInt("pl_time"),
                PlayerPrefs.GetInt("pl_clonesUsed"));
            PlayerPrefs.SetInt ("g_newScore", 0);
            PlayerPrefs.SetInt ("portalIndex", 1);
        } else scores[num_of_scores] = new cScore (0,0,0,0,0);
    }

    /// <summary>
    /// Loops for as long as the coroutine runs, asking the row's children to shake after a random
    /// wait of 0.33 to 3.33 seconds.
    /// </summary>
    IEnumerator Shaker (GameObject _go) {
        while (true) {
            yield return new WaitForSeconds(0.33f + Random.value * 3);
            _go.BroadcastMessage ("OnTextDynamic", "shake");
        }
    }

    void SetFont (TextMesh tm) {
        // Korean text is scaled to 0.6 and every other language to 0.4; all rows share the font
        // and material from tool.
        if ((int)tool.localization == (int)Localization.Korean)
            tm.transform.localScale = new Vector3 (0.6f, 0.6f, 1);
        else
            tm.transform.localScale = new Vector3 (0.4f, 0.4f, 1);
        tm.font = tool.font;
        tm.renderer.material = tool.fontMaterial;
    }

    IEnumerator ShowScore () {
        GameObject scoreRow = null;
        for (int i = 0; i < num_of_scores; i++) {
            // Rows are sorted by points, so the first zero marks the end of real entries.
            if (scores[i].points == 0) break; // no scores left
            scoreRow = (GameObject)Instantiate (scorePrefab, Vector3.zero, Quaternion.identity);
            Transform t = scoreRow.transform;
            t.parent = myTransform;
            t.position = new Vector3 (cStartPos.x, cStartPos.y - i * scoreSpacing, cStartPos.z);
            
            sc_place  = t.Find ("anim_node/place");
            sc_icon   = t.Find ("anim_node/icon");
            sc_score  = t.Find ("anim_node/score");
            sc_sector = t.Find ("anim_node/sector");
            
            tm_place  = (TextMesh)sc_place.GetComponent(typeof(TextMesh));
            tm_score  = (TextMesh)sc_score.GetComponent(typeof(TextMesh));
            tm_sector = (TextMesh)sc_sector.GetComponent(typeof(TextMesh));
            tm_place.text = (i + 1) + ".";
            tm_score.text = "" + scores[i].points;
        
            SetFont (tm_place);
            SetFont (tm_score);
            SetFont (tm_sector);

            // Seconds become hours : minutes : seconds, so 3725 gives 1 : 2 : 5; a zero time shows
            // a blank.
            if (scores[i].time != 0) {
                hours = (int)(scores[i].time / 3600);
                minutes = (int)((scores[i].time % 3600) / 60);
                seconds = (int)((scores[i].time % 3600) % 60);
                time_res = perks.strings[10] + hours + " : " + minutes + " : " + seconds;
            } else time_res = " ";

            // The first else binds to the inner if and the second to the outer one: 0 clones gives
            // a blank, 1 gives strings[11], and 3 gives strings[12] followed by 2.
            if (scores[i].clones != 0)
                if (scores[i].clones == 1)
                    clones_res = perks.strings[11];
            else clones_res = perks.strings[12] + (scores[i].clones-1);
            else clones_res = " ";

            tm_sector.text = perks.strings[8] + scores[i].rank + time_res + perks.strings[9]
                + scores[i].sector + clones_res;

            // Left-pads the score with underscores to seven characters, so 2500 becomes ___2500;
            // longer numbers stay as they are.
            for (int j = tm_score.text.Length; j < 7; j++) tm_score.text = "_" + tm_score.text;

            // The rank selects an achievement whose offset, divided by 8 with y negated, goes to
            // MeshCustom for the icon, the same scaling Start applies to the back rectangle.
            vOffset = perks.achievements[scores[i].rank].offset;
            tool.MeshCustom (sc_icon , new Vector2 (vOffset.x / 8, -vOffset.y / 8));
            if (i == activeScore) {
                StartCoroutine(Shaker(scoreRow));
            } else {
                scoreRow.transform.localScale = new Vector3 (0.86f, 0.86f, 1);
            }
        }
        // The closing text appears one second after all rows are built.
        yield return new WaitForSeconds (1);
        text_dynamic.BroadcastMessage ("OnShowText", perks.texts [12]);
    }

	/// <summary>
	/// Caches child lookups before Start uses backRect and ShowScore uses text_dynamic.
	/// </summary>
	void Awake () {
        myTransform       = transform;
        text_dynamic      = myTransform.Find ("text_dynamic");
        backRect          = myTransform.Find("back_rect");
	}


	void Start () {
        tool.MeshCustom (backRect, new Color(0, 0.2f, 0.35f), new Vector2(vOffsetBackRect.x/8, -vOffsetBackRect.y/8));
        InitScore ();
        SortScore ();
        StartCoroutine(ShowScore ());
	}
}
