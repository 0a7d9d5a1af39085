/*
 * Central game-wide MonoBehaviour that does three jobs: it persists options and player progress in
 * PlayerPrefs, it sets up shared scene state, and it offers coroutine helpers that fade, tint,
 * move, scale and destroy objects over time. Awake reads options, builds the portal table and
 * caches sibling components into static fields so other scripts can reach them. It loads fonts for
 * the chosen localization and then calls Reinit, which finds named scene objects and derives level
 * progress from the saved portal index. Reinit depends on that order: it reads portals, sound and
 * tesla, which Awake must set first. The fade and move coroutines advance a 0-to-1 progress value
 * by deltaTime divided by a duration, and most shape it through FadeEase before applying it.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Common : MonoBehaviour
{
    /// <summary>
    /// Scratch loop counter shared by ResetPlayerStatus, BarMeshColor and MeshColor; after each of
    /// those loops it is left holding the loop's end count.
    /// </summary>
    private int i;
    public static Common tool;
    public static Common @object;
    public static SoundManager sound;
    /// <summary>
    /// Unlike the other statics, this is assigned in Reinit from the HUD camera object, not in
    /// Awake.
    /// </summary>
    public static Messager msg;
    public static PerkSystem perks;
    public static InputController input;
    public static Tesla tesla;
    [NonSerialized]
    public int portalIndex;
    [NonSerialized]
    public bool needRateScreen = true;
    [NonSerialized]
    public float gameTimeScale_default = 1f;
    [NonSerialized]
    public float gameTimeScale = 1f;
    [NonSerialized]
    public float gameTimeScaleOpposite = 1f;
    [NonSerialized]
    public int levelProgress;
    [NonSerialized]
    public int levelCurrent;
    [NonSerialized]
    public int levelSelected;
    [NonSerialized]
    public bool levelPlayable;
    [NonSerialized]
    public int hintIndex;
    /// <summary>
    /// Chooses which font and font material Awake loads: Japan and Korean have their own resources,
    /// and every other value falls back to the English ones.
    /// </summary>
    public Localization localization;
    public bool mouseControlled;
    public RateScreen rateScreen;
    public VersionType version;
    public Platform platform;
    [NonSerialized]
    public Font font;
    [NonSerialized]
    public Material fontMaterial;
    [NonSerialized]
    public bool detailOn;
    [NonSerialized]
    public bool soundOn;
    [NonSerialized]
    public bool musicOn;
    [NonSerialized]
    public bool dPadOn;
    [NonSerialized]
    public bool hotkeysOn;
    [NonSerialized]
    public bool anchoredOn;
    [NonSerialized]
    public bool invertCameraOn;
    [NonSerialized]
    public int currentLanguageIndex;
    [NonSerialized]
    public bool onFading;
    [NonSerialized]
    public Transform _skybox;
    [NonSerialized]
    public Transform _hud;
    [NonSerialized]
    public Transform _world;
    [NonSerialized]
    public Transform _sound;
    [NonSerialized]
    public Transform _camera;
    [NonSerialized]
    public Transform _splash;
    [NonSerialized]
    public int loadNonPlayable;
    [NonSerialized]
    public Vector3 vButtonColliderSize = new Vector3(1.2f, 1.2f, 1f);
    /// <summary>
    /// Nine fixed colors: one grey, then three green, two yellow, two orange and one red entry,
    /// looked up by index elsewhere.
    /// </summary>
    [NonSerialized]
    public Color[] targetColors = new[] { new Color(0.502f, 0.502f, 0.502f), new Color(0.353f, 1f, 0f), new Color(0.353f, 1f, 0f), new Color(0.353f, 1f, 0f), new Color(1f, 0.965f, 0f), new Color(1f, 0.965f, 0f), new Color(1f, 0.541f, 0f), new Color(1f, 0.541f, 0f), new Color(1f, 0.1f, 0.1f) };
    [NonSerialized]
    public cPortal[] portals;

    /// <summary>
    /// Fills all 54 slots so that slot n holds a cPortal whose first argument is n. From 1 on, odd
    /// slots take (n, (n+1)/2, n, (n+1)/2) and even slots take (n, n/2, n+1, n/2+1); for example
    /// slot 4 is (4, 2, 5, 3). Slot 0 repeats the 27 used by slot 53.
    /// </summary>
    public virtual void InitPortals ()
    {
        portals = new cPortal[54];
        portals[0] = new cPortal(0, 27, 0, 27);
        portals[1] = new cPortal(1, 1, 1, 1);
        portals[2] = new cPortal(2, 1, 3, 2);
        portals[3] = new cPortal(3, 2, 3, 2);
        portals[4] = new cPortal(4, 2, 5, 3);
        portals[5] = new cPortal(5, 3, 5, 3);
        portals[6] = new cPortal(6, 3, 7, 4);
        portals[7] = new cPortal(7, 4, 7, 4);
        portals[8] = new cPortal(8, 4, 9, 5);
        portals[9] = new cPortal(9, 5, 9, 5);
        portals[10] = new cPortal(10, 5, 11, 6);
        portals[11] = new cPortal(11, 6, 11, 6);
        portals[12] = new cPortal(12, 6, 13, 7);
        portals[13] = new cPortal(13, 7, 13, 7);
        portals[14] = new cPortal(14, 7, 15, 8);
        portals[15] = new cPortal(15, 8, 15, 8);
        portals[16] = new cPortal(16, 8, 17, 9);
        portals[17] = new cPortal(17, 9, 17, 9);
        portals[18] = new cPortal(18, 9, 19, 10);
        portals[19] = new cPortal(19, 10, 19, 10);
        portals[20] = new cPortal(20, 10, 21, 11);
        portals[21] = new cPortal(21, 11, 21, 11);
        portals[22] = new cPortal(22, 11, 23, 12);
        portals[23] = new cPortal(23, 12, 23, 12);
        portals[24] = new cPortal(24, 12, 25, 13);
        portals[25] = new cPortal(25, 13, 25, 13);
        portals[26] = new cPortal(26, 13, 27, 14);
        portals[27] = new cPortal(27, 14, 27, 14);
        portals[28] = new cPortal(28, 14, 29, 15);
        portals[29] = new cPortal(29, 15, 29, 15);
        portals[30] = new cPortal(30, 15, 31, 16);
        portals[31] = new cPortal(31, 16, 31, 16);
        portals[32] = new cPortal(32, 16, 33, 17);
        portals[33] = new cPortal(33, 17, 33, 17);
        portals[34] = new cPortal(34, 17, 35, 18);
        portals[35] = new cPortal(35, 18, 35, 18);
        portals[36] = new cPortal(36, 18, 37, 19);
        portals[37] = new cPortal(37, 19, 37, 19);
        portals[38] = new cPortal(38, 19, 39, 20);
        portals[39] = new cPortal(39, 20, 39, 20);
        portals[40] = new cPortal(40, 20, 41, 21);
        portals[41] = new cPortal(41, 21, 41, 21);
        portals[42] = new cPortal(42, 21, 43, 22);
        portals[43] = new cPortal(43, 22, 43, 22);
        portals[44] = new cPortal(44, 22, 45, 23);
        portals[45] = new cPortal(45, 23, 45, 23);
        portals[46] = new cPortal(46, 23, 47, 24);
        portals[47] = new cPortal(47, 24, 47, 24);
        portals[48] = new cPortal(48, 24, 49, 25);
        portals[49] = new cPortal(49, 25, 49, 25);
        portals[50] = new cPortal(50, 25, 51, 26);
        portals[51] = new cPortal(51, 26, 51, 26);
        portals[52] = new cPortal(52, 26, 53, 27);
        portals[53] = new cPortal(53, 27, 53, 27);
    }
    /// <summary>
    /// Returns 0 when the key was never saved; ResetPlayerStatus writes 1 here.
    /// </summary>
    public virtual int GetPortalIndex() => !PlayerPrefs.HasKey("portalIndex") ? 0 : PlayerPrefs.GetInt("portalIndex");

    /// <summary>
    /// Also runs from Awake after the statics are cached, because sound and tesla are used below.
    /// </summary>
    public virtual void Reinit()
    {
        useGUILayout = false;
        gameTimeScale = gameTimeScale_default;
        gameTimeScaleOpposite = gameTimeScale_default;
        portalIndex = GetPortalIndex();
        // A saved index beyond the 54-entry table would throw on lookup, so it falls back to
        // progress 0 instead.
        if (portalIndex >= portals.Length)
        {
            levelProgress = 0;
        }
        else
        {
            // Slot 0 is treated as no progress rather than read from the table.
            levelProgress = portalIndex == 0 ? 0 : portals[portalIndex].sceneFromLevel;
        }
        // GameObject.Find returns null for a missing name, which makes .transform throw, so the
        // scene must contain all five objects.
        _skybox = GameObject.Find("_skybox").transform;
        _hud = GameObject.Find("_camera_hud").transform;
        _world =  GameObject.Find("_world").transform;
        _camera = GameObject.Find("_camera").transform;
        _splash = GameObject.Find("splash").transform;
        msg = (Messager) _hud.GetComponent(typeof (Messager));
        _skybox.renderer.enabled = true;
        sound.OnAudio();
        tesla.PoolInit();
        hintIndex = PlayerPrefs.GetInt("hintIndex");
    }

    /// <summary>
    /// Clears the saved hintIndex on every launch, so Reinit later reads 0.
    /// </summary>
    public virtual void Awake()
    {
        useGUILayout = false;
        PlayerPrefs.SetInt("hintIndex", 0);
        LoadOptions();
        InitPortals();
        _sound = transform;
        sound = (SoundManager) GetComponent(typeof (SoundManager));
        input = (InputController) GetComponent(typeof (InputController));
        tool = (Common) GetComponent(typeof (Common));
        @object = (Common) GetComponent(typeof (Common));
        perks = (PerkSystem) GetComponent(typeof (PerkSystem));
        tesla = (Tesla) GetComponent(typeof (Tesla));
        // Allocates the bolt array before Reinit calls tesla.PoolInit.
        tesla.bolts = new cBolt[tesla.boltMaxCount];
        if (localization == Localization.Japan)
        {
            print("Localization.Japan");
            fontMaterial = (Material) Resources.Load("fonts/_resultFontJP", typeof (Material));
            font = (Font) Resources.Load("fonts/iDaTankJP", typeof (Font));
        }
        else if (localization == Localization.Korean)
        {
            print("Localization.Korean");
            fontMaterial = (Material) Resources.Load("fonts/_resultFontK", typeof (Material));
            font = (Font) Resources.Load("fonts/iDaTankK", typeof (Font));
        }
        else
        {
            print("Localization.English");
            font = (Font) Resources.Load("fonts/iDaTank", typeof (Font));
            fontMaterial = (Material) Resources.Load("fonts/_resultFont", typeof (Material));
        }
        Reinit();
    }

    /// <summary>
    /// Waits one second, then broadcasts the perk text at _index to every component under the HUD
    /// transform.
    /// </summary>
    public virtual IEnumerator ShowStartText (int _index)
    {
        yield return new WaitForSeconds(1f);
        _hud.BroadcastMessage("OnShowText", perks.texts[_index]);
    }

    public virtual void ResetSavedData()
    {
        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// The presence of g_detailOn marks a first run; when it is absent, all seven flags are written
    /// as on. g_language gets no default, so GetInt yields 0 for it.
    /// </summary>
    public virtual void LoadOptions()
    {
        if (!PlayerPrefs.HasKey("g_detailOn"))
        {
            PlayerPrefs.SetInt("g_detailOn", 1);
            PlayerPrefs.SetInt("g_soundOn", 1);
            PlayerPrefs.SetInt("g_musicOn", 1);
            PlayerPrefs.SetInt("g_dPadOn", 1);
            PlayerPrefs.SetInt("g_hotkeysOn", 1);
            PlayerPrefs.SetInt("g_anchoredOn", 1);
            PlayerPrefs.SetInt("g_invertCameraOn", 1);
        }
        detailOn = PlayerPrefs.GetInt("g_detailOn") != 0;
        soundOn = PlayerPrefs.GetInt("g_soundOn") != 0;
        musicOn = PlayerPrefs.GetInt("g_musicOn") != 0;
        dPadOn = PlayerPrefs.GetInt("g_dPadOn") != 0;
        hotkeysOn = PlayerPrefs.GetInt("g_hotkeysOn") != 0;
        anchoredOn = PlayerPrefs.GetInt("g_anchoredOn") != 0;
        invertCameraOn = PlayerPrefs.GetInt("g_invertCameraOn") != 0;
        currentLanguageIndex = PlayerPrefs.GetInt("g_language");
    }

    /// <summary>
    /// Writes the same keys LoadOptions reads, storing each flag as 1 or 0.
    /// </summary>
    public virtual void SaveOptions()
    {
        PlayerPrefs.SetInt("g_detailOn", !detailOn ? 0 : 1);
        PlayerPrefs.SetInt("g_soundOn", !soundOn ? 0 : 1);
        PlayerPrefs.SetInt("g_musicOn", !musicOn ? 0 : 1);
        PlayerPrefs.SetInt("g_dPadOn", !dPadOn ? 0 : 1);
        PlayerPrefs.SetInt("g_hotkeysOn", !hotkeysOn ? 0 : 1);
        PlayerPrefs.SetInt("g_anchoredOn", !anchoredOn ? 0 : 1);
        PlayerPrefs.SetInt("g_invertCameraOn", !invertCameraOn ? 0 : 1);
        PlayerPrefs.SetInt("g_language", currentLanguageIndex);
    }

    /// <summary>
    /// Restores new-game values: starts at portal 1, unlocks only weapon_0 and locks weapons 1 to
    /// weaponsCount-1, then has the perk system reset its own data.
    /// </summary>
    public virtual void ResetPlayerStatus()
    {
        PlayerPrefs.SetFloat("c_height", 8f);
        PlayerPrefs.SetInt("portalIndex", 1);
        PlayerPrefs.SetInt("pl_dead", 0);
        PlayerPrefs.SetInt("pl_level", 1);
        PlayerPrefs.SetInt("pl_cargo_cur", 0);
        PlayerPrefs.SetInt("pl_bounty", 0);
        PlayerPrefs.SetInt("pl_rank", 0);
        PlayerPrefs.SetFloat("pl_kills", 0f);
        PlayerPrefs.SetInt("pl_xp", 0);
        PlayerPrefs.SetInt("pl_perks", 0);
        PlayerPrefs.SetInt("pl_clones", 3);
        PlayerPrefs.SetInt("pl_clonesUsed", 1);
        PlayerPrefs.SetInt("pl_time", 0);
        PlayerPrefs.SetInt("pl_weapon", 0);
        PlayerPrefs.SetInt("weapon_0", 1);
        i = 1;
        while (i < perks.weaponsCount)
        {
            PlayerPrefs.SetInt("weapon_" + i, 0);
            i = checked(i + 1);
        }
        perks.ResetPerks();
    }

    /// <summary>
    /// Takes RGB from the bar's barColor for every vertex and scales only the alpha. For example, a
    /// base alpha of 0.8 with _mod 0.5 gives 0.4. The result is then written back to the mesh.
    /// </summary>
    public virtual void BarMeshColor (UiBar _script, float _mod)
    {
        i = 0;
        while (i < _script.cols_res.Length)
        {
            _script.cols_res[i].r = _script.barColor.r;
            _script.cols_res[i].g = _script.barColor.g;
            _script.cols_res[i].b = _script.barColor.b;
            _script.cols_res[i].a = _script.cols[i].a * _mod;
            i = checked(i + 1);
        }
        _script.mesh.colors = _script.cols_res;
    }

    /// <summary>
    /// With _time 2 and deltaTime 0.02, t grows by 0.01 per frame, so the fade takes about 100
    /// frames. Mathf.Lerp clamps t, so an overshoot on the last frame still lands on _endAlpha.
    /// </summary>
    public virtual IEnumerator BarFade (UiBar _script, float _startAlpha, float _endAlpha, float _time)
    {
        float t = 0;
        while (t < 1f)
        {
            // Stops quietly if the bar was destroyed mid-fade, since a destroyed object compares
            // false.
            if (!_script)
                yield break;
            t += Time.deltaTime * (1f / _time);
            BarMeshColor(_script, Mathf.Lerp(_startAlpha, _endAlpha, t));
            yield return null;
        }
    }

    /// <summary>
    /// Linear overload: it runs the eased version with EaseType.None and finishes when that
    /// finishes.
    /// </summary>
    public virtual IEnumerator FadeAlpha (Material mat, float start, float end, float timer)
    {
        yield return StartCoroutine_Auto(FadeAlpha(mat, start, end, timer, EaseType.None));
    }

    public virtual IEnumerator FadeAlpha (Material mat, float start, float end, float timer, EaseType easeType)
    {
        // Exits without fading unless the object's runtime type is exactly Material.
        if (!FadeCheckType(mat))
            yield break;
        float t = 0;
        while (t < 1f)
        {
            t += Time.deltaTime * (1f / timer);
            var color = mat.color;
            color.a = Mathf.Lerp(start, end, FadeEase(t, easeType));
            mat.color = color;
            yield return null;
        }
    }

    public virtual IEnumerator FadeColors (Material mat, Color start, Color end, float timer)
    {
        yield return StartCoroutine_Auto(FadeColors(mat, start, end, timer, EaseType.None));
    }

    public virtual IEnumerator FadeColors (Material mat, Color start, Color end, float timer, EaseType easeType)
    {
        if (!FadeCheckType(mat))
            yield break;
        float t = 0;
        while (t < 1f)
        {
            t += Time.deltaTime * (1f / timer);
            mat.color = Color.Lerp(start, end, FadeEase(t, easeType));
            yield return null;
        }
    }

    /// <summary>
    /// The total timer is split evenly across the segments. Each segment blends color i into the
    /// next one and wraps, so the last color fades back into the first. For example, 3 colors over
    /// 3 seconds give segments 0→1, 1→2 and 2→0 of 1 second each; without repeat the loop stops
    /// once i wraps to 0.
    /// </summary>
    public virtual IEnumerator FadeColors (Material mat, Color[] colorRange, float timer, bool repeat)
    {
        if (!FadeCheckType(mat))
            yield break;
        if (colorRange.Length < 2)
        {
            Debug.LogError("Error: color array must have at least 2 entries");
            yield break;
        }
        timer /= colorRange.Length;
        var i = 0;
        while (true)
        {
            float t = 0;
            while (t < 1f)
            {
                t += Time.deltaTime * (1f / timer);
                mat.color = Color.Lerp(colorRange[i], colorRange[checked(i + 1) % colorRange.Length], t);
                yield return null;
            }
            i = checked(i + 1) % colorRange.Length;
            if (!repeat && i == 0)
            {
                break;
            }
        }
    }

    /// <summary>
    /// None returns t unchanged. In uses 1-cos(t·π/2), which starts slowly; Out uses sin(t·π/2),
    /// which starts fast; any other type uses SmoothStep. At t = 0.5, In gives about 0.29 and Out
    /// about 0.71.
    /// </summary>
    private float FadeEase (float t, EaseType easeType) => easeType != EaseType.None ? easeType != EaseType.In ? easeType != EaseType.Out ? Mathf.SmoothStep(0f, 1f, t) : Mathf.Lerp(0f, 1f, Mathf.Sin(t * Mathf.PI * 0.5f)) : Mathf.Lerp(0f, 1f, 1f - Mathf.Cos(t * Mathf.PI * 0.5f)) : t;

    /// <summary>
    /// Compares the exact runtime type, so a subclass of Material would also be rejected, with the
    /// error logged.
    /// </summary>
    private bool FadeCheckType (object mat)
    {
        if (!RuntimeServices.EqualityOperator(UnityRuntimeServices.GetTypeOf(mat), typeof (Material)))
        {
            Debug.LogError(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Error: object is a ", UnityRuntimeServices.GetTypeOf(mat)), ". It must be a Material"));
            return false;
        }
        return true;
    }

    /// <summary>
    /// The easing follows the direction of travel. When rising (_start &lt; _end), the fade-in
    /// eases In and the return eases Out; when falling, it is the other way round. The transform is
    /// re-checked before each phase because it may be destroyed during a wait.
    /// </summary>
    public virtual IEnumerator Blink (Transform _t, float _start, float _end, float _fadeInTime, float _fadeOutTime, float _peakTime, OrientType _orientType)
    {
        if (_orientType == OrientType.CameraFace && _t)
            _t.LookAt(_camera);
        if (_t)
            yield return StartCoroutine_Auto(FadeAlpha(_t.renderer.material, _start, _end, _fadeInTime, _start >= _end ? EaseType.Out : EaseType.In));
        yield return new WaitForSeconds(_peakTime);
        if (_t)
            yield return StartCoroutine_Auto(FadeAlpha(_t.renderer.material, _end, _start, _fadeOutTime, _start <= _end ? EaseType.Out : EaseType.In));
    }

    /// <summary>
    /// Fades the material's alpha from 0 up to 0.5, holds for _peakTime, fades back down and then
    /// destroys the object, if it still exists.
    /// </summary>
    public virtual IEnumerator FlashAndKill (Transform _t, float _fadeInTime, float _fadeOutTime, float _peakTime)
    {
        if (_t)
            yield return StartCoroutine_Auto(FadeAlpha(_t.renderer.material, 0f, 0.5f, _fadeInTime, EaseType.In));
        yield return new WaitForSeconds(_peakTime);
        if (_t)
            yield return StartCoroutine_Auto(FadeAlpha(_t.renderer.material, 0.5f, 0f, _fadeOutTime, EaseType.Out));
        if (_t)
            Destroy(_t.gameObject);
    }

    public virtual IEnumerator MeshAlphaFade (Transform _t, float _start, float _end, float _time)
    {
        yield return StartCoroutine_Auto(MeshAlphaFade(_t, _start, _end, _time, EaseType.None));
    }

    /// <summary>
    /// Meshes without vertex colors get an all-white array first. The Alpha blend in MeshColor only
    /// edits existing entries, so on an empty array it would change nothing.
    /// </summary>
    public virtual IEnumerator MeshAlphaFade (Transform _t, float _start, float _end, float _time, EaseType easeType)
    {
        float t = 0;
        var mesh = _t.GetComponent<MeshFilter>().mesh;
        if (mesh.colors.Length == 0)
        {
            print("No vertex color data in mesh " + mesh.name + " ... building");
            var colors = new Color[mesh.vertexCount];
            for (var index = 0; index < colors.Length; index = checked(index + 1))
                colors[index] = Color.white;
            mesh.colors = colors;
        }
        while (t < 1f)
        {
            t += Time.deltaTime * (1f / _time);
            if (_t)
                MeshAlpha(_t, Mathf.Lerp(_start, _end, FadeEase(t, easeType)));
            yield return null;
        }
    }

    public virtual IEnumerator MeshColorFade (Transform _t, Color _c, float _start, float _end, float _time)
    {
        yield return StartCoroutine_Auto(MeshColorFade(_t, _c, _start, _end, _time, EaseType.None));
    }

    /// <summary>
    /// Each frame scales _c by the eased factor and copies only RGB onto a fresh copy of the mesh
    /// colors, so per-vertex alpha is kept. For example, red at factor 0.5 writes (0.5, 0, 0).
    /// </summary>
    public virtual IEnumerator MeshColorFade (Transform _t, Color _c, float _start, float _end, float _time, EaseType easeType)
    {
        float t = 0;
        var mesh = _t.GetComponent<MeshFilter>().mesh;
        if (mesh.colors.Length == 0)
        {
            print("No vertex color data in mesh " + mesh.name + " ... building");
            var colors = new Color[mesh.vertexCount];
            for (var index = 0; index < colors.Length; index = checked(index + 1))
                colors[index] = Color.white;
            mesh.colors = colors;
        }
        while (t < 1f)
        {
            t += Time.deltaTime * (1f / _time);
            if (_t)
                MeshColorForceReplace(mesh, mesh.colors, _c * Mathf.Lerp(_start, _end, FadeEase(t, easeType)));
            yield return null;
        }
    }

    public virtual IEnumerator MeshFlashAndKill (Transform _t, Color _c, float _fadeInTime, float _fadeOutTime, float _peakTime)
    {
        yield return StartCoroutine_Auto(MeshFlash(_t, _c, _fadeInTime, _fadeOutTime, _peakTime));
        if (_t)
            Destroy(_t.gameObject);
    }

    /// <summary>
    /// Ramps the tint from black to full _c with In easing, holds it, then ramps back to black with
    /// Out easing.
    /// </summary>
    public virtual IEnumerator MeshFlash (Transform _t, Color _c, float _fadeInTime, float _fadeOutTime, float _peakTime)
    {
        yield return StartCoroutine_Auto(MeshColorFade(_t, _c, 0f, 1f, _fadeInTime, EaseType.In));
        yield return new WaitForSeconds(_peakTime);
        if (_t)
            yield return StartCoroutine_Auto(MeshColorFade(_t, _c, 1f, 0f, _fadeOutTime, EaseType.Out));
    }

    /// <summary>
    /// Repeats flash-and-wait cycles while the transform exists, turning it to face the camera at
    /// the start of each cycle.
    /// </summary>
    public virtual IEnumerator MeshBlinker (Transform _t, Color _c, float _fadeInTime, float _fadeOutTime, float _peakTime, float _waitTime)
    {
        while (_t)
        {
            _t.LookAt(_camera);
            yield return StartCoroutine_Auto(MeshFlash(_t, _c, _fadeInTime, _fadeOutTime, _peakTime));
            yield return new WaitForSeconds(_waitTime);
        }
    }

    public virtual void MeshColor (Transform _t, Color _color) => MeshColor(_t, _color, BlendType.Replace);

    public virtual void MeshColorAdd (Transform _t, Color _color) => MeshColor(_t, _color, BlendType.Additive);

    public virtual void MeshColorMul (Transform _t, Color _color) => MeshColor(_t, _color, BlendType.Modulate);

    public virtual void MeshAlpha (Transform _t, float _alpha) => MeshColor(_t, new Color(1f, 1f, 1f, _alpha), BlendType.Alpha);

    /// <summary>
    /// Replace overwrites each vertex color, Additive adds _color, Modulate multiplies component by
    /// component, and Alpha sets only alpha. Any other blend value writes the colors back
    /// unchanged. mesh.colors returns a copy, so the final assignment is what applies the change.
    /// </summary>
    public virtual void MeshColor (Transform _t, Color _color, BlendType _blend)
    {
        var mesh = _t.GetComponent<MeshFilter>().mesh;
        var colors = mesh.colors;
        if (_blend == BlendType.Replace)
        {
            i = 0;
            while (i < colors.Length)
            {
                colors[i] = _color;
                i = checked(i + 1);
            }
        }
        else if (_blend == BlendType.Additive)
        {
            i = 0;
            while (i < colors.Length)
            {
                colors[i] = colors[i] + _color;
                i = checked(i + 1);
            }
        }
        else if (_blend == BlendType.Modulate)
        {
            i = 0;
            while (i < colors.Length)
            {
                colors[i] = colors[i] * _color;
                i = checked(i + 1);
            }
        }
        else if (_blend == BlendType.Alpha)
        {
            i = 0;
            while (i < colors.Length)
            {
                colors[i].a = _color.a;
                i = checked(i + 1);
            }
        }
        mesh.colors = colors;
    }

    /// <summary>
    /// Edits _cols in place, leaving alpha untouched, and assigns it to the mesh; callers should
    /// pass a copy such as mesh.colors.
    /// </summary>
    public virtual void MeshColorForceReplace (Mesh _mesh, Color[] _cols, Color _color)
    {
        for (var index = 0; index < _cols.Length; index = checked(index + 1))
        {
            _cols[index].r = _color.r;
            _cols[index].g = _color.g;
            _cols[index].b = _color.b;
        }
        _mesh.colors = _cols;
    }

    /// <summary>
    /// Alpha of the multiplier is forced to 1, so vertex alpha is never changed.
    /// </summary>
    public virtual void MeshColorForceMultiply (Mesh _mesh, Color[] _cols, Color _color)
    {
        _color.a = 1f;
        for (var index = 0; index < _cols.Length; index = checked(index + 1))
        {
            _cols[index] = _cols[index] * _color;
        }
        _mesh.colors = _cols;
    }

    /// <summary>
    /// Moves the UVs by a share of _offset each frame, adding up to about _offset over _time. For
    /// example, (1,0) over 2 seconds at deltaTime 0.5 adds 0.25 per frame over 4 frames. The last
    /// frame can overshoot slightly because t is not clamped.
    /// </summary>
    public virtual IEnumerator MeshOffset (Transform _t, Vector2 _offset, float _time)
    {
        float t = 0;
        var mesh = _t.GetComponent<MeshFilter>().mesh;
        while (t < _time)
        {
            t += Time.deltaTime;
            MeshCustomUV(mesh, _offset * Time.deltaTime / _time);
            yield return null;
        }
    }

    public virtual void MeshCustom (Transform _t, Color _color) => MeshCustom(_t, _color, Vector2.zero);

    public virtual void MeshCustom (Transform _t, Vector2 _offset) => MeshCustom(_t, Color.white, _offset);

    /// <summary>
    /// Skips the UV pass for a zero offset and the color pass for opaque white, since multiplying
    /// by white changes nothing.
    /// </summary>
    public virtual void MeshCustom (Transform _t, Color _color, Vector2 _offset)
    {
        var mesh = _t.GetComponent<MeshFilter>().mesh;
        if (_offset.magnitude != 0)
            MeshCustomUV(mesh, _offset);
        if (_color != new Color(1f, 1f, 1f, 1f))
            MeshCustomColor(mesh, _color);
    }

    public virtual void MeshCustomUV (Mesh _mesh, Vector2 _offset)
    {
        var uvs = _mesh.uv;
        for (var index = 0; index < uvs.Length; index = checked(index + 1))
        {
            uvs[index] = uvs[index] + _offset;
        }
        _mesh.uv = uvs;
    }

    /// <summary>
    /// The shift is the whole-number part of the first UV and is applied only when a component is
    /// above 1. For example, (2.3, 0.4) gives a shift of (2, 0), which is subtracted from every UV;
    /// a first UV of (1.5, 0.5) is left alone.
    /// </summary>
    public virtual void MechCorrectUV (Transform _t)
    {
        var mesh = _t.GetComponent<MeshFilter>().mesh;
        var uvs = mesh.uv;
        var shift = new Vector2(Mathf.Floor(uvs[0].x), Mathf.Floor(uvs[0].y));
        if (shift.x > 1f || shift.y > 1f)
        {
            for (var index = 0; index < uvs.Length; index = checked(index + 1))
            {
                uvs[index] = uvs[index] - shift;
            }
            mesh.uv = uvs;
        }
    }

    /// <summary>
    /// Starts from white when the mesh has no vertex colors, so the multiply produces _color
    /// itself.
    /// </summary>
    public virtual void MeshCustomColor (Mesh _mesh, Color _color)
    {
        var colors = _mesh.colors;
        if (colors.Length == 0)
        {
            colors = new Color[_mesh.vertexCount];
            for (var index = 0; index < colors.Length; index = checked(index + 1))
            {
                colors[index] = Color.white;
            }
        }
        for (var index = 0; index < colors.Length; index = checked(index + 1))
        {
            colors[index] = colors[index] * _color;
        }
        _mesh.colors = colors;
    }

    /// <summary>
    /// CameraSpace copies the camera's rotation and CameraFace points the object at the camera;
    /// other values leave rotation unchanged.
    /// </summary>
    public virtual void SetOrient (Transform _t, OrientType _orientType)
    {
        if (_orientType == OrientType.CameraSpace)
            _t.rotation = _camera.rotation;
        else if (_orientType == OrientType.CameraFace)
            _t.LookAt(_camera);
    }

    /// <summary>
    /// Each frame places _t at _offset in _t2's local space, stopping once either object is
    /// destroyed.
    /// </summary>
    public virtual IEnumerator ObjectAttach (Transform _t, Transform _t2, Vector3 _offset, OrientType _orientType)
    {
        while (_t && _t2)
        {
            _t.position = _t2.TransformPoint(_offset);
            SetOrient(_t, _orientType);
            yield return null;
        }
    }

    public virtual IEnumerator ObjectMove (Transform _t, Vector3 _to, float _time, OrientType _orientType)
    {
        yield return StartCoroutine_Auto(ObjectMove(_t, _to, _time, _orientType, EaseType.None));
    }

    /// <summary>
    /// The start position is captured once, so other movement of _t during the tween is overwritten
    /// each frame.
    /// </summary>
    public virtual IEnumerator ObjectMove (Transform _t, Vector3 _to, float _time, OrientType _orientType, EaseType easeType)
    {
        float t = 0;
        var from = _t.position;
        while (t < 1f && _t)
        {
            t += Time.deltaTime * (1f / _time);
            _t.position = Vector3.Lerp(from, _to, FadeEase(t, easeType));
            SetOrient(_t, _orientType);
            yield return null;
        }
    }

    /// <summary>
    /// Clamp01 keeps the final frame from scaling past _to when t overshoots 1.
    /// </summary>
    public virtual IEnumerator ObjectScale (Transform _t, float _from, float _to, float _timer)
    {
        float t = 0;
        while (t < 1f && _t)
        {
            t += Time.deltaTime * (1f / _timer);
            _t.localScale = Vector3.one * (_from + (_to - _from) * Mathf.Clamp01(t));
            yield return null;
        }
    }

    /// <summary>
    /// Fire-and-forget form with no twist; it starts the coroutine below.
    /// </summary>
    public virtual void ScaleAndKill (Transform _t, float _from, float _to, float _timer) => StartCoroutine_Auto(ScaleAndKill(_t, _from, _to, _timer, 0f));

    /// <summary>
    /// _twist is a yaw rate in degrees per second. The object is destroyed after the scale
    /// finishes, but only if it still exists.
    /// </summary>
    public virtual IEnumerator ScaleAndKill (Transform _t, float _from, float _to, float _timer, float _twist)
    {
        float t = 0;
        while (t < 1f && _t)
        {
            t += Time.deltaTime * (1f / _timer);
            _t.localScale = Vector3.one * (_from + (_to - _from) * Mathf.Clamp01(t));
            if (_twist != 0)
                _t.Rotate(0f, _twist * Time.deltaTime, 0f);
            yield return null;
        }
        if (_t)
            Destroy(_t.gameObject);
    }
}
