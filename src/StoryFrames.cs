/*
 * Plays a story as a series of picture frames with captions, and the player can tap to skip. Start
 * runs ShowRateScreen, which may show and fade a rate screen. It then broadcasts "Fader" with 0
 * and starts Story. Story reveals each frame in turn with its caption and pans it with MeshOffset.
 * After the last frame it shows a closing caption and calls Splasher(1). A tap in Update calls
 * Splasher early. OnFadedIn then loads the score scene when textOffsetIndex is above 30 and the
 * menu otherwise. Update eases the transform toward a goal that Story pushes forward after each
 * frame.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class cFrames {

  public Transform frame;
  public Vector2 offset;
  public float time;
  public float wait;

}

[System.Serializable]
public class StoryFrames : MonoBehaviour {

  public GameObject immortal;

  public Transform rateScreen;
  private float showRateScreen_time=3.5f;

  private Transform myTransform;

  private Vector3 vPos_cur;
  private Vector3 vPos_goal;

  private float counter=0;
  private float amplitude=0.05f;

  private bool forceSkip=false;

  public cFrames[] frames;
  /// <summary>
  /// Index of the first caption in Common.perks.texts. Frame i shows texts[27 + i]. The epilogue
  /// moves this to 38, which also sends OnFadedIn to the score scene.
  /// </summary>
  private int textOffsetIndex=27;
  private bool skipEnabled=true;

  public virtual void OnFadedIn() {

    if (textOffsetIndex>30) {

			PlayerPrefs.SetInt("g_newScore", 1);

      Application.LoadLevel("score");

    } else Application.LoadLevel("menu");

  }
  public virtual void Splasher(int _param) {

    Common.@object.loadNonPlayable=_param;
    Common.@object._splash.BroadcastMessage("Fader", 1);

  }

  public virtual void Awake() {

    // The epilogue cannot be skipped by touch.
    if (Application.loadedLevelName=="epilogue") {

						textOffsetIndex=38;
						skipEnabled=false;

    }

    GameObject immortalInstance=GameObject.Find("_immortal");
    if (!immortalInstance) {

      immortalInstance=(GameObject)Instantiate(immortal, Vector3.zero, Quaternion.identity);
      immortalInstance.transform.name="_immortal";

    } else {

      immortalInstance.SendMessage("Reinit");

    }

    myTransform = transform;
    vPos_goal = myTransform.position;
    vPos_cur = vPos_goal;

    // All frames start hidden, and Story reveals them one by one.
    for (int i = 0; i < frames.Length; i++) {
      frames[i].frame.renderer.enabled=false;
    }

  }

  public virtual IEnumerator ShowRateScreen() {

    // With the rate screen turned off, the object is destroyed so the check below skips straight
    // to the fade-in and the story.
    if ((Common.tool.rateScreen == RateScreen.None) && (rateScreen)) {

      Destroy(rateScreen.gameObject);
      rateScreen = null;

    }

    if (rateScreen)
   {

      // Widens the screen by the camera aspect relative to 1.5. At an aspect of 1.78, x grows by
      // about 1.19.
      float scaleX = this.rateScreen.localScale.x * (Common.@object._hud.camera.aspect / 1.5f);
      Vector3 scale = this.rateScreen.localScale;
      scale.x = scaleX;
      this.rateScreen.localScale = scale;
      rateScreen.renderer.enabled=true;

      yield return new WaitForSeconds(showRateScreen_time);

      yield return Common.tool.StartCoroutine_Auto(Common.tool.MeshAlphaFade(rateScreen, 1, 0, 1, EaseType.In));

      rateScreen.renderer.enabled=false;

    }

    Common.@object._splash.BroadcastMessage("Fader", 0);
    StartCoroutine_Auto(Story());

  }

  public virtual void Start() {

    StartCoroutine_Auto(ShowRateScreen());

  }

  public virtual IEnumerator MeshColorFade(Transform _t, Color _c, float _start, float _end, float _time) {

    float t = 0;

    // The mesh is fetched once. The _t check guards each step in case the transform is destroyed
    // during the fade.
    Mesh mesh = _t.GetComponent<MeshFilter>().mesh;
    while (t < 1) {

      // Progress rises by gameTimeScale*deltaTime/_time. At a scale of 1 and a _time of 2, the
      // fade lasts about 2 seconds. Mathf.Lerp clamps t, so the last step's overshoot past 1 still
      // gives _end.
      t += Common.tool.gameTimeScale*Time.deltaTime * (1 / _time);

      if (_t) Common.tool.MeshColorForceMultiply(mesh, mesh.colors, _c * Mathf.Lerp(_start, _end, t));
      yield return null;

    }

  }
  public virtual IEnumerator FadeOut(Transform _t) {

    // Dims the frame from full white to half over 2 seconds, then hides it.
    yield return StartCoroutine_Auto(MeshColorFade(_t, Color.white, 1,0.5f, 2));
    _t.renderer.enabled=false;

  }

  public virtual IEnumerator Story() {

    int i = 0;

    yield return new WaitForSeconds(3);
    
    for (i = 0; i < frames.Length; i++) {

      frames[i].frame.renderer.enabled=true;
      Common.@object._hud.BroadcastMessage("OnShowText", Common.perks.texts[textOffsetIndex + i]);
      // Each frame pans by its offset over its time and then holds for its wait.
      yield return Common.tool.StartCoroutine_Auto(Common.tool.MeshOffset(frames[i].frame, frames[i].offset, frames[i].time));
      yield return new WaitForSeconds(frames[i].wait);
      vPos_goal.z += 0.4f;
      // Started without yield, so the next frame appears while this one is still fading.
      StartCoroutine_Auto(FadeOut(frames[i].frame));

    }

    // After a tap has already called Splasher, this stops the closing caption and a second fade.
    // The loop itself still runs to its end.
    if (forceSkip) yield break;

    Common.@object._hud.BroadcastMessage("OnShowText", Common.perks.texts[37]);
    yield return new WaitForSeconds(2);
    Splasher(1);

  }

  public virtual void Update() {

    // The forceSkip check makes one touch trigger the fade only once.
    if ((skipEnabled) && (Common.input.onTouch!=0) && (!forceSkip)) {
      forceSkip=true;
      Splasher(1);
    }

    counter += 17.7f * Time.deltaTime;
    if (counter > 360) counter -= 360;
    // Lerping by deltaTime each frame closes roughly that fraction of the gap, so the camera eases
    // toward each 0.4 step in z.
    vPos_cur = Vector3.Lerp(vPos_cur, vPos_goal, 1.0f * Time.deltaTime);

    // Uses a much smaller bob (0.05) and tilt scale (0.05) than the menu camera in Startup.
    myTransform.position = vPos_cur +
     new Vector3(0, 0,
      amplitude * Mathf.Sin(counter * Mathf.Deg2Rad)
    ) + new Vector3(-Common.input.vAccel_res.y, Common.input.vAccel_res.x, -Common.input.vAccel_res.z) * 0.05f;
    Common.@object._skybox.position = myTransform.position;
  }





  public virtual void Main() {
  }
}
