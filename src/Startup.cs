using UnityEngine;

[System.Serializable]
public class Startup : MonoBehaviour {

  public GameObject immortal;

  public bool continueLastGame=false;
  public bool debugPlay=false;
  public bool allPortalsAreActive=false;
  public bool noMoreEnemies=false;
  public bool megaXP=false;
  public bool deathPenalty=false;
  public int startLevel=0;
  public float gameTimeSlowScale=0.1f;

  public float waitTime=.5f;
  [System.NonSerialized]
  public bool bLevelStart=false;


  private int portalIndex_cur=0;

  private Transform myTransform;
  private Vector3 vPos_default;

  private float counter = 0.0f;
  private float amplitude = 6.0f;


  /// <summary>
  /// Codes 1 to 4 pick tutorial, score, options and menu. Each branch clears the code first so a
  /// later fade falls through to the normal path. With code 0, a nonzero startLevel jumps straight
  /// to that build index, and anything else opens the map.
  /// </summary>
  public virtual void OnFadedIn() {

    Common.tesla.DisableAllBolts();

    if (Common.@object.loadNonPlayable==1) {

      Common.@object.loadNonPlayable=0;

      Application.LoadLevel("tutorial");

    } else if (Common.@object.loadNonPlayable==2) {

      Common.@object.loadNonPlayable=0;

			Application.LoadLevel("score");

    } else if (Common.@object.loadNonPlayable==3) {

      Common.@object.loadNonPlayable=0;

      Application.LoadLevel("options");

    } else if (Common.@object.loadNonPlayable==4) {

      Common.@object.loadNonPlayable=0;

      Application.LoadLevel("menu");

    } else if (startLevel!=0) {

      // A jump to a level fakes a matching profile. For startLevel 5, level and perks become 5,
      // rank becomes (int)2.5 = 2, and bounty becomes 40000.
      Common.tool.ResetPlayerStatus();

      PlayerPrefs.SetInt("pl_level", startLevel);
      PlayerPrefs.SetInt("pl_perks", startLevel);

      PlayerPrefs.SetInt("pl_rank", (int)(startLevel * 0.5f));
      PlayerPrefs.SetInt("pl_bounty", startLevel * 8000);

      Application.LoadLevel(startLevel);

    } else {

      Application.LoadLevel("map");

    }

  }

  public virtual void Splasher(int _param) {

    Common.@object.loadNonPlayable=_param;
    Common.@object._splash.BroadcastMessage("Fader", 1);

  }


  public virtual int GetCurrentIndex() {
    return PlayerPrefs.GetInt("portalIndex");
  }
  public virtual int GetCurrentLevel() {
    // PlayerPrefs.GetInt gives 0 for a missing key, so with no saved portalIndex this reads
    // portals[0].
    return Common.@object.portals[GetCurrentIndex()].sceneToIndex;
  }


  public virtual void Awake() {

    GameObject immortalInstance=GameObject.Find("_immortal");
    if (!immortalInstance) {

      immortalInstance=(GameObject)Instantiate(immortal, Vector3.zero, Quaternion.identity);
      immortalInstance.transform.name="_immortal";

    } else {

      immortalInstance.SendMessage("Reinit");

    }

    myTransform = transform;
    vPos_default = myTransform.position;

    PlayerPrefs.SetInt("gameDebug", debugPlay ? 1 : 0);
    PlayerPrefs.SetInt("allPortalsAreActive", allPortalsAreActive ? 1 : 0);
    PlayerPrefs.SetInt("noMoreEnemies", noMoreEnemies ? 1 : 0);
    // Stores 10 or 1 rather than a 0/1 flag like its neighbours.
    PlayerPrefs.SetInt("megaXP", megaXP ? 10 : 1);
    PlayerPrefs.SetInt("deathPenalty", deathPenalty ? 1 : 0);
    PlayerPrefs.SetFloat("gameTimeSlowScale", gameTimeSlowScale);

    // Sound, music and detail defaults are written only when no pl_level key exists yet, so a
    // player's saved choices are not overwritten.
    if (!PlayerPrefs.HasKey("pl_level")) {

      PlayerPrefs.SetInt("soundOn", 1);
      PlayerPrefs.SetInt("musicOn", 1);
      PlayerPrefs.SetInt("detailOn", 1);

    }

    // Resets when continuing is turned off, when nothing has been saved, or when the saved player
    // is marked dead.
    if ((!continueLastGame) || (!PlayerPrefs.HasKey("pl_level")) || (PlayerPrefs.GetInt("pl_dead")!=0)) Common.tool.ResetPlayerStatus();

  }

  public virtual void Start() {

    Common.@object._splash.BroadcastMessage("Fader", 0);

  }

  public virtual void LateUpdate() {

    // At 17.7 degrees per second one sine cycle takes about 20 seconds. The z offset swings
    // between -6 and +6 around the start position, and the accelerometer adds a tilt offset scaled
    // by 5.
    counter += 17.7f * Time.deltaTime;
    if (counter > 360) counter -= 360;
    myTransform.position = vPos_default +
     new Vector3(0, 0,
      amplitude * Mathf.Sin(counter * Mathf.Deg2Rad)
    ) + new Vector3(-Common.input.vAccel_res.y, Common.input.vAccel_res.x, -Common.input.vAccel_res.z) * 5;
    Common.@object._skybox.position = myTransform.position;

  }





  public virtual void Main() {
  }
}
