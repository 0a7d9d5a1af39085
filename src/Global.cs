/*
 * Keeps one scene's player progression (bounty, kills and rank, rage, XP, clones, weapon slots)
 * and saves and restores it through PlayerPrefs. It also provides the world helpers units call
 * every frame: ground raycasts, surface orientation, turret and gun tracking, explosions and bonus
 * drops. Awake must run first: it registers the single instance in use, sizes the weapon array,
 * finds scene objects and creates the container objects. Start then launches the looping
 * coroutines: billboard facing, spawnpoint building, the game-time counter, ambient sound and the
 * optional d-pad. Scene changes go through Splasher, which stores a code in loadNonPlayable, and
 * OnFadedIn, which reads that code and the pl_dead flag to choose the next scene.
 */
using System;

using Boo.Lang.Runtime;

using UnityEngine;

using UnityScript.Lang;

[Serializable()]
public class Global : MonoBehaviour
{
    /// <summary>
    /// Prefab that Awake instantiates and names "_immortal" when no object with that name exists in
    /// the scene yet.
    /// </summary>
    public GameObject immortal;

    /// <summary>
    /// Points to the first Global whose Awake ran; any later instance only logs a warning and
    /// leaves its own fields unset.
    /// </summary>
    public static Global use;

    /// <summary>
    /// Stays false until SpawnPointsBuild has finished placing every spawnpoint.
    /// </summary>
    [NonSerialized]
    public bool nodesEnabled;

    [NonSerialized]
    public bool debugDraw;

    [NonSerialized]
    public bool allPortalsAreActive;

    [NonSerialized]
    public bool noMoreEnemies;

    /// <summary>
    /// Multiplier applied to bounty, kill and XP gains; StartSetup replaces the constructor's 1
    /// with the stored "megaXP" preference.
    /// </summary>
    [NonSerialized]
    public int megaXP;

    [NonSerialized]
    public float aggro_timer;

    /// <summary>
    /// GainBounty, GainKill and GainXP do nothing while this is false.
    /// </summary>
    [NonSerialized]
    public bool playerIsOn;

    /// <summary>
    /// Float because GainKill can add fractional amounts, for example 1.25 per kill while rage is
    /// active.
    /// </summary>
    [NonSerialized]
    public float kills;

    /// <summary>
    /// Kills needed per rank step; the goal is kills_step * (1 + rank), so rank 2 needs 30 kills.
    /// </summary>
    private int kills_step;

    private int kills_goal;

    [NonSerialized]
    public float scoreMod;

    [NonSerialized]
    public float armorMod;

    [NonSerialized]
    public float xpMod;

    /// <summary>
    /// Sized weaponsCount + 1 in Awake; only the first weaponsCount entries are saved and loaded,
    /// and the extra last slot is the one the tutorial selects.
    /// </summary>
    [NonSerialized]
    public int[] weaponStatus;

    [NonSerialized]
    public int weaponCurrent;

    [NonSerialized]
    public int weaponSelected;

    [NonSerialized]
    public int bounty;

    /// <summary>
    /// GainBounty adds the larger of this value and 10% of value * bountyBonus before multipliers
    /// are applied.
    /// </summary>
    [NonSerialized]
    public float bountyBonus;

    [NonSerialized]
    public int rank;

    [NonSerialized]
    public int experience_max;

    [NonSerialized]
    public int experience_cur;

    [NonSerialized]
    public int clones;

    [NonSerialized]
    public int clonesUsed;

    [NonSerialized]
    public int clonePriceMod;

    /// <summary>
    /// GainKill sets this to 1 + rage_speed; Update counts it down and clears rage_cur once it
    /// reaches zero or below.
    /// </summary>
    [NonSerialized]
    public float rage_timer;

    [NonSerialized]
    public float rage_speed_max;

    /// <summary>
    /// Upper bound for rage_cur, which also multiplies non-bonus bounty in GainBounty.
    /// </summary>
    [NonSerialized]
    public int rage_max;

    [NonSerialized]
    public int rage_cur;

    [NonSerialized]
    public float rage_speed;

    [NonSerialized]
    public float rage_modifier;

    [NonSerialized]
    public float magnetDistance_start;

    [NonSerialized]
    public float magnetDistance;

    [NonSerialized]
    public float sensorBonus;

    /// <summary>
    /// Created empty in Awake.
    /// </summary>
    public System.Collections.ArrayList sensorTargets;

    public float nonAggroRegenModifier;

    /// <summary>
    /// Container objects built in Awake; spawnpoint visuals go under _statics and dropped bonuses
    /// under _bonuses.
    /// </summary>
    [NonSerialized]
    public Transform _statics;

    [NonSerialized]
    public Transform _anchors;

    [NonSerialized]
    public Transform _bonuses;

    [NonSerialized]
    public Transform _charges;

    [NonSerialized]
    public Transform _billboards;

    [NonSerialized]
    public Transform _markers;

    [NonSerialized]
    public Transform _player;

    [NonSerialized]
    public Transform _glow;

    [NonSerialized]
    public Transform _arrow;

    [NonSerialized]
    public Transform _damageVisor;

    /// <summary>
    /// A tilt of 20 degrees about X, applied in Update on top of this object's rotation to orient
    /// _glow.
    /// </summary>
    private Quaternion qGlow;

    [NonSerialized]
    public BrainPlayer plr_bS;

    [NonSerialized]
    public float gameTime;

    [NonSerialized]
    public float rankQuota;

    [NonSerialized]
    public int playerLevel;

    [NonSerialized]
    public bool cameraFocus;

    /// <summary>
    /// Awake overwrites this from the "c_height" preference, or with 8 when that key is absent;
    /// SavePlayerStatus writes it back.
    /// </summary>
    public float cameraHeight_cur;

    [NonSerialized]
    public float cameraHeight_focus;

    [NonSerialized]
    public float cameraHeight_mem;

    /// <summary>
    /// Read from the "gameTimeSlowScale" preference in StartSetup.
    /// </summary>
    private float timeSlowScale;

    public GameObject spriteZ;

    public GameObject explosionPrefab;

    public GameObject explosionFxPrefab;

    public GameObject pickupPrefab;

    public GameObject spawnPrefab;

    public GameObject textXpPrefab;

    public GameObject radarMarkerPrefab;

    public GameObject bonusPrefab;

    public GameObject crystalPrefab;

    public GameObject crystalCargoPrefab;

    public GameObject nodePrefab;

    public Transform myAnchorPrefab;

    private Transform myTransform;

    private Vector2 v2Temp;

    private Vector3 v3Temp;

    private GameObject tempGO;

    public Texture2D gradientTexture;

    /// <summary>
    /// The raycasts in PointOnGround, HitOnGround and OrientOnSurface only test layers in this
    /// mask.
    /// </summary>
    private LayerMask layerMask;

    public GameObject dPadPrefab;

    /// <summary>
    /// One entry per child of "_spawnpoints" tagged Spawnpoint, filled by SpawnPointsBuild.
    /// </summary>
    [NonSerialized]
    public cSpawnpoint[] spawnpoints;

    /// <summary>
    /// Position of "portal_in" when that object exists, otherwise the zero vector.
    /// </summary>
    [NonSerialized]
    public Vector3 vPlayerStartPos;

    private float bonusRandom;

    private Vector3 vNormal;

    private Vector3 vDirection_RY;

    private float angle;

    /// <summary>
    /// Set to 0 by OrientOnSurface when neither raycast finds the world, so the unit's position is
    /// left unchanged that frame.
    /// </summary>
    private int enableMove;

    /// <summary>
    /// Shared hit buffer for OrientOnSurface; its second raycast overwrites whatever the first one
    /// stored.
    /// </summary>
    private RaycastHit hit;

    private float heightCoeff;

    public Global()
    {
        // These defaults are set before Unity deserializes the component, so public serialized
        // fields such as nonAggroRegenModifier can still be replaced by values saved in the scene.
        this.megaXP = 1;
        this.aggro_timer = 2f;
        this.kills_step = 10;
        this.scoreMod = 0.5f;
        this.armorMod = 1f;
        this.bountyBonus = 1f;
        this.experience_max = 100;
        this.clonePriceMod = 50;
        this.rage_speed_max = 0.5f;
        this.rage_max = 7;
        this.rage_modifier = 1.2f;
        this.magnetDistance_start = 1f;
        this.sensorBonus = 1f;
        this.nonAggroRegenModifier = 5f;
        this.qGlow = Quaternion.Euler(new Vector3(20, 0, 0));
        this.rankQuota = 0.2f;
        this.cameraHeight_focus = 7f;
        this.layerMask = 256;
        this.vPlayerStartPos = Vector3.zero;
        this.enableMove = 1;
    }

    /// <summary>
    /// Pins the d-pad to a fixed screen anchor, converted to world space by the HUD camera at depth
    /// 0.4, then fades its alpha and scale every frame for as long as the coroutine runs.
    /// </summary>
    public virtual System.Collections.IEnumerator dPad(Transform _t)
    {
        Common.input.vAnchorPos = Common.input.vDpadPosFixed;
        Common.input.vAnchorPosWorld = Common.@object._hud.camera.ScreenToWorldPoint(new Vector3(Common.input.vAnchorPos.x, Common.input.vAnchorPos.y, 0.4f));
        Transform tMarker = _t.Find("d_pad_marker");
        // The pad's UV offset is 0 or 0.125 horizontally depending on anchoredOn; the marker uses
        // 0.25.
        Common.tool.MeshCustom(_t, new Vector2((!Common.@object.anchoredOn ? 0 : 1f) * 0.125f, -0.75f));
        Common.tool.MeshCustom(tMarker, new Vector2(0.25f, -0.75f));
        Mesh mesh = ((MeshFilter)_t.GetComponent(typeof(MeshFilter))).mesh;
        Mesh meshMarker = ((MeshFilter)tMarker.GetComponent(typeof(MeshFilter))).mesh;
        Color[] cols = mesh.colors;
        float alpha_cur = 0;
        float alpha_goal = default(float);
        float scale_cur = 0;
        float scale_goal = default(float);
        // Scales with the HUD aspect ratio: 0.12 at an aspect of 1.5, about 0.142 at 16:9.
        var scale_default = 0.12f * Common.@object._hud.camera.aspect / 1.5f;
        if (Common.@object.anchoredOn)
            _t.localPosition = Common.input.vAnchorPosWorld;
        while (true)
        {
            _t.localPosition = Common.input.vAnchorPosWorld;
            // The marker eases toward 0.47 times the first touch offset instead of jumping to it.
            tMarker.localPosition = Vector3.Lerp(tMarker.localPosition, 0.47f * Common.input.vTouchFirst, 5f * Time.deltaTime);
            // Shown only when no fade is running, game time is not stopped, and the pad is
            // anchored or a touch is active.
            if (!Common.@object.onFading && Common.tool.gameTimeScale != 0 && (Common.@object.anchoredOn || (!Common.@object.anchoredOn && Common.input.onTouch != 0)))
            {
                alpha_goal = 0.75f;
                scale_goal = scale_default;
            }
            else
            {
                alpha_goal = 0f;
                scale_goal = scale_default * 0.33f;
            }
            // A lerp factor of 5 * deltaTime gives an exponential approach: at 60 fps each frame
            // closes about 8% of the remaining gap.
            alpha_cur = Mathf.Lerp(alpha_cur, alpha_goal, 5f * Time.deltaTime);
            scale_cur = Mathf.Lerp(scale_cur, scale_goal, 5f * Time.deltaTime);
            var i = 0;
            while (i < cols.Length)
            {
                // Multiplying the colour by alpha_cur scales RGB as well as alpha, so the pad
                // darkens as it fades.
                cols[i] = new Color(1f, 1f, 1f, 1f) * alpha_cur;
                ++i;
            }
            mesh.colors = cols;
            meshMarker.colors = cols;
            _t.localScale = new Vector3(1f, 1f, 1f) * scale_cur;
            yield return null;
        }
    }
    public virtual float ToFloat(int n)
    {
        return (float) n;
    }

    /// <summary>
    /// Waits 0.2 s, then places every child of "_spawnpoints" on the world mesh. It counts the
    /// tagged children first so the array can be allocated, then fills it in a second pass, and
    /// finally sets nodesEnabled.
    /// </summary>
    public virtual System.Collections.IEnumerator SpawnPointsBuild()
    {
        yield return new WaitForSeconds(0.2f);
        var worldCollider = (MeshCollider) Common.@object._world.collider;
        var worldMesh = worldCollider.sharedMesh;
        var triangles = worldMesh.triangles;
        var colors = worldMesh.colors;
        var group = GameObject.Find("_spawnpoints").transform;
        if (group.childCount != 0)
        {
            var i = 0;
            var enumerator = UnityRuntimeServices.GetEnumerator(group);
            while (enumerator.MoveNext())
            {
                var t = (Transform) enumerator.Current;
                // Only tagged children are counted, so untagged children are placed and decorated
                // but never recorded.
                if (t.CompareTag("Spawnpoint")) ++i;
            }
            SpawnpointInit script = null;
            RaycastHit hit = default(RaycastHit);
            Color cColor = default(Color);
            this.spawnpoints = new cSpawnpoint[i];
            i = 0;
            var childEnumerator = UnityRuntimeServices.GetEnumerator(group.transform);
            while (childEnumerator.MoveNext())
            {
                var child = (Transform) childEnumerator.Current;
                // Every child must carry SpawnpointInit, because the script is used without a null
                // check.
                script = (SpawnpointInit) child.GetComponent(typeof(SpawnpointInit));
                if (!script.floating)
                {
                    // Casts from the child toward the world's position and leaves the point 0.1
                    // back along that ray from the hit.
                    child.position = this.PointOnGround(child.position, Common.@object._world.position, 0.1f);
                }
                // With the world at the origin, the target is the origin, so the ray points from
                // the child toward the centre; its normal then sets the child's tilt.
                hit = this.HitOnGround(child.position, Common.@object._world.position * -1f);
                child.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
                if (script.spawnpointVisualPrefab)
                {
                    this.tempGO = (GameObject) UnityEngine.Object.Instantiate(script.spawnpointVisualPrefab, child.position, child.rotation);
                    // Each index triangleIndex*3 + k selects one vertex of the hit triangle, and
                    // the three vertex colours are summed at 0.6 each. Three grey 0.5 vertices
                    // give 0.9, so this is 1.8 times their average.
                    cColor = 0.6f * colors[triangles[hit.triangleIndex * 3 + 0]] + 0.6f * colors[triangles[hit.triangleIndex * 3 + 1]] + 0.6f * colors[triangles[hit.triangleIndex * 3 + 2]];
                    Common.tool.MeshColor(this.tempGO.transform, cColor);
                    this.tempGO.transform.parent = this._statics.transform;
                    this.tempGO.transform.localScale = this.tempGO.transform.localScale * script.scaleCoeff;
                }
                if (child.CompareTag("Spawnpoint"))
                {
                    // A separate counter keeps the array dense: it advances only for tagged
                    // children, matching the size found in the first pass.
                    this.spawnpoints[i] = new cSpawnpoint(script.spawnerIndex, child.position, child.rotation);
                    ++i;
                }
            }
        }
        // Spawnpoint markers are removed after placement unless debug drawing is on.
        if (!this.debugDraw) UnityEngine.Object.Destroy(group.gameObject);
        this.nodesEnabled = true;
    }

    /// <summary>
    /// Linear multiplier of 1 + 0.2 * (level - 1): level 1 gives 1 and level 6 gives 2.
    /// </summary>
    public virtual float LevelUp(int _level)
    {
        return 1 + this.rankQuota * (_level - 1);
    }

    /// <summary>
    /// Writes uvs plus the offset into uvs_res and assigns that array to the mesh, so uvs_res must
    /// be at least as long as uvs.
    /// </summary>
    public virtual void MeshOffset(Transform _t, UiBar _script, Vector2 _offset)
    {
        var i = 0;
        while (i < _script.uvs.Length)
        {
            _script.uvs_res[i] = _script.uvs[i] + _offset;
            ++i;
        }
        ((MeshFilter)_t.GetComponent(typeof(MeshFilter))).mesh.uv = _script.uvs_res;
    }

    public virtual void UiBarUpdate(Transform _unit, float _offsetY, UiBar _script, float _value_cur, bool _cameraLook)
    {
        // Animate the bar by shifting its UVs
        if (Mathf.Abs(_script.value_lerp - _value_cur) > 0.05f)
        {
            // _value_cur is a percentage; once the lerp is within 0.05 of it the UVs stop being
            // rewritten. At 50 the x offset is (1 - 0.5) * 5 = 2.5, at 100 it is 0.
            _script.value_lerp = Mathf.Lerp(_script.value_lerp, _value_cur, 8f * Time.deltaTime);
            this.MeshOffset(_script.t, _script, new Vector2(((1f - (_script.value_lerp / 100)) * 5), 0));
        }
        // When the bar does not look at the camera itself, it sits _offsetY along the unit's up
        // axis and copies the camera's rotation.
        if (_unit && !_cameraLook)
        {
            _script.t.position = _unit.position + _unit.up * _offsetY;
            _script.t.rotation = Common.@object._camera.rotation;
        }
    }

    /// <summary>
    /// Twice per second, turns billboards toward the camera when the dot product of the player's
    /// and the billboard's positions exceeds 0.5. That value depends on both distance from the
    /// origin and angle: two positions 10 units out at 90 degrees give 0, in the same direction
    /// 100.
    /// </summary>
    public virtual System.Collections.IEnumerator FacerCoroutine()
    {
        while (true)
        {
            var enumerator = UnityRuntimeServices.GetEnumerator(this._billboards);
            while (enumerator.MoveNext())
            {
                var child = (Transform) enumerator.Current;
                if (Vector3.Dot(this._player.position, child.position) > 0.5f)
                {
                    child.LookAt(Common.@object._camera);
                }
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Sound is checked only once, at start. Each cycle waits _period plus up to _periodD seconds,
    /// then plays at a random point exactly 3 units from this object. Start's call (2, 23) waits 2
    /// to 25 s at pitch 0.15 to 0.4.
    /// </summary>
    public virtual System.Collections.IEnumerator AmbientEmitter(int _index, float _pitch, float _pitchD, float _period, float _periodD, float _volume)
    {
        if (!Common.@object.soundOn)
        {
            yield break;
        }
        while (true)
        {
            yield return new WaitForSeconds(_period + UnityEngine.Random.value * _periodD);
            Common.sound.OnSound(_index, _pitch + UnityEngine.Random.value * _pitchD, false, _volume, this.myTransform.position + (UnityEngine.Random.onUnitSphere * 3f));
        }
    }

    /// <summary>
    /// Blocks player attacks, cuts game time to 0.01 and stores _param in loadNonPlayable, where
    /// OnFadedIn reads it, before starting the splash fade.
    /// </summary>
    public virtual void Splasher(int _param)
    {
        this.plr_bS.uS.bCanAttack = false;
        Common.tool.gameTimeScale = 0.01f;
        Common.@object.loadNonPlayable = _param;
        ((Splash)Common.@object._splash.GetComponent(typeof(Splash))).StartCoroutine_Auto(((Splash)Common.@object._splash.GetComponent(typeof(Splash))).Fader(1));
    }

    /// <summary>
    /// Game time is truncated to whole seconds. The weapon loop stores weaponsCount entries, so the
    /// extra tutorial slot is never written.
    /// </summary>
    public virtual void SavePlayerStatus()
    {
        PlayerPrefs.SetFloat("c_height", this.cameraHeight_cur);
        PlayerPrefs.SetInt("pl_level", this.plr_bS.cS.level);
        PlayerPrefs.SetInt("pl_cargo_cur", this.plr_bS.cS.cargo_cur);
        PlayerPrefs.SetInt("pl_xp", this.experience_cur);
        PlayerPrefs.SetInt("pl_bounty", this.bounty);
        PlayerPrefs.SetInt("pl_rank", this.rank);
        PlayerPrefs.SetFloat("pl_kills", this.kills);
        PlayerPrefs.SetInt("pl_perks", Common.perks.perkPoints);
        PlayerPrefs.SetInt("pl_clones", this.clones);
        PlayerPrefs.SetInt("pl_clonesUsed", this.clonesUsed);
        PlayerPrefs.SetInt("pl_time", (int) this.gameTime);
        PlayerPrefs.SetInt("g_hotkeysOn", !Common.@object.hotkeysOn ? 0 : 1);
        PlayerPrefs.SetInt("pl_weapon", this.weaponCurrent);
        var i = 0;
        while (i < Common.perks.weaponsCount)
        {
            PlayerPrefs.SetInt("weapon_" + i, this.weaponStatus[i]);
            ++i;
        }
        Common.perks.SavePerks();
    }

    /// <summary>
    /// The tutorial always starts from a fresh state and records sector 0. Other levels record
    /// their level index as pl_sector and read every stat back, with missing keys reading as 0.
    /// plr_bS must already be set by Awake.
    /// </summary>
    public virtual void LoadPlayerStatus()
    {
        if (Application.loadedLevelName == "tutorial")
        {
            PlayerPrefs.SetInt("pl_sector", 0);
            this.plr_bS.cS.level = 1;
            this.plr_bS.cS.cargo_cur = 0;
            this.experience_cur = 0;
            this.bounty = 0;
            this.rank = 0;
            this.kills = 0f;
            this.clones = 0;
        }
        else
        {
            PlayerPrefs.SetInt("pl_sector", Application.loadedLevel);
            this.plr_bS.cS.level = PlayerPrefs.GetInt("pl_level");
            this.plr_bS.cS.cargo_cur = PlayerPrefs.GetInt("pl_cargo_cur");
            this.experience_cur = PlayerPrefs.GetInt("pl_xp");
            this.bounty = PlayerPrefs.GetInt("pl_bounty");
            this.rank = PlayerPrefs.GetInt("pl_rank");
            this.kills = PlayerPrefs.GetFloat("pl_kills");
            this.clones = PlayerPrefs.GetInt("pl_clones");
            this.clonesUsed = PlayerPrefs.GetInt("pl_clonesUsed");
            this.gameTime = PlayerPrefs.GetInt("pl_time");
            Common.@object._hud.BroadcastMessage("OnBounty", SendMessageOptions.DontRequireReceiver);
            this.StartCoroutine_Auto(this.OnStartMessages());
        }
        Common.@object._hud.BroadcastMessage("OnRank", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Two seconds in, levels other than index 0 show message level + 20. Three seconds later,
    /// message 18 shows when no clones remain in the Paid version; otherwise message 19 shows the
    /// count out of 3.
    /// </summary>
    public virtual System.Collections.IEnumerator OnStartMessages()
    {
        yield return new WaitForSeconds(2f);
        if (Application.loadedLevel != 0) Common.msg.AddMessage(Application.loadedLevel + 20, " ");
        yield return new WaitForSeconds(5f);
        if (this.clones == 0 && Common.@object.version == VersionType.Paid) Common.msg.AddMessage(18, " "); else Common.msg.AddMessage(19, " " + this.clones + "/3");
    }

    /// <summary>
    /// Spawner events are applied only when the unit controls a spawner, while portal and parasite
    /// events do not need one.
    /// </summary>
    public virtual void OnEvent(kb _cS, GameEventAction _event)
    {
        if (_event == GameEventAction.OpenPortal) GameObject.Find("portal_out").GetComponent<PortalInit>().StartCoroutine_Auto(GameObject.Find("portal_out").GetComponent<PortalInit>().OnOpen());
        if (_cS.controlledSpawner)
        {
            if (_event == GameEventAction.StopSpawner) _cS.controlledSpawner.GetComponent<SpawnerInit>().OnStop();
            if (_event == GameEventAction.SpawnerZerg) _cS.controlledSpawner.GetComponent<SpawnerInit>().OnZerg();
        }
        if (_event == GameEventAction.ParasiteKickback)
        {
            this.tempGO = GameObject.Find("parasite");
            if (this.tempGO) this.tempGO.GetComponent<Parasite>().KickBack();
        }
    }

    /// <summary>
    /// Does not save after a death, or while weaponCurrent equals weaponsCount, which is the slot
    /// Awake selects in the tutorial.
    /// </summary>
    public virtual void OnApplicationQuit()
    {
        if (PlayerPrefs.GetInt("pl_dead") == 0 && this.weaponCurrent != Common.perks.weaponsCount) this.SavePlayerStatus();
    }

    /// <summary>
    /// Code 4 returns to the menu and code 5 saves and opens the epilogue; both mark the tutorial
    /// as finished. A recorded death spends one clone: with 1 clone left the level reloads with 0,
    /// but with 0 left the count drops to -1, is clamped back to 0 and the score scene follows.
    /// Otherwise progress is saved and the map loads.
    /// </summary>
    public virtual void OnFadedIn()
    {
        if (Common.@object.loadNonPlayable == 4)
        {
            if (!PlayerPrefs.HasKey("finishedTutorial")) PlayerPrefs.SetInt("finishedTutorial", 1);
            Common.@object.loadNonPlayable = 0;
            Application.LoadLevel("menu");
        }
        else if (Common.@object.loadNonPlayable == 5)
        {
            if (!PlayerPrefs.HasKey("finishedTutorial")) PlayerPrefs.SetInt("finishedTutorial", 1);
            Common.@object.loadNonPlayable = 2;
            this.SavePlayerStatus();
            PlayerPrefs.SetInt("g_newScore", 1);
            Application.LoadLevel("epilogue");
        }
        else if (PlayerPrefs.GetInt("pl_dead") != 0)
        {
            --this.clones;
            ++this.clonesUsed;
            if (this.clones >= 0)
            {
                this.SavePlayerStatus();
                Application.LoadLevel(Application.loadedLevel);
            }
            else
            {
                this.clones = 0;
                this.SavePlayerStatus();
                PlayerPrefs.SetInt("g_newScore", 1);
                Application.LoadLevel("score");
            }
        }
        else
        {
            this.SavePlayerStatus();
            Application.LoadLevel("map");
        }
    }

    public virtual void StartSetup()
    {
        // The ternary followed by != 0 reduces to a plain GetInt != 0 test.
        this.debugDraw = (PlayerPrefs.GetInt("gameDebug") == 0 ? 0 : 1) != 0;
        this.allPortalsAreActive = (PlayerPrefs.GetInt("allPortalsAreActive") == 0 ? 0 : 1) != 0;
        this.noMoreEnemies = (PlayerPrefs.GetInt("noMoreEnemies") == 0 ? 0 : 1) != 0;
        this.megaXP = PlayerPrefs.GetInt("megaXP");
        this.timeSlowScale = PlayerPrefs.GetFloat("gameTimeSlowScale");
    }

    /// <summary>
    /// A "_immortal" object is created from the prefab or, if one already exists, reinitialised;
    /// this happens before Common.perks.weaponsCount is read below.
    /// </summary>
    public virtual void Awake()
    {
        var common = GameObject.Find("_immortal");
        if (!common)
        {
            common = (GameObject) UnityEngine.Object.Instantiate(immortal, Vector3.zero, Quaternion.identity);
            common.transform.name = "_immortal";
        }
        else common.GetComponent<Common>().Reinit();
        this.myTransform = this.transform;
        if (global::Global.use)
        {
            Debug.LogWarning("Only one instance of the Global script in a scene is allowed");
        }
        else
        {
            global::Global.use = this;
            this.weaponStatus = new int[Common.perks.weaponsCount + 1];
            if (Application.loadedLevelName == "tutorial")
            {
                // In the tutorial the selected weapon is the extra last slot, index weaponsCount,
                // and every status entry is zero.
                this.weaponCurrent = this.weaponStatus.Length - 1;
                var i = 0;
                while (i < weaponStatus.Length)
                {
                    this.weaponStatus[i] = 0;
                    ++i;
                }
            }
            else
            {
                this.weaponCurrent = PlayerPrefs.GetInt("pl_weapon");
                var j = 0;
                while (j < Common.perks.weaponsCount)
                {
                    this.weaponStatus[j] = PlayerPrefs.GetInt("weapon_" + j);
                    ++j;
                }
            }
            this.weaponSelected = this.weaponCurrent;
            this.StartSetup();
            this.tempGO = GameObject.Find("portal_in");
            // The lookups below use GameObject.Find by exact name, so each of these scene objects
            // must exist or the dereferences fail.
            if (this.tempGO) this.vPlayerStartPos = this.tempGO.transform.position;
            var world = GameObject.Find("_world").transform;
            this._player = GameObject.Find("unit_player").transform;
            this._glow = GameObject.Find("_glow").transform;
            this._arrow = GameObject.Find("path_arrow").transform;
            this._damageVisor = myTransform.Find("_damageVisor");
            // The visor is found as a child of this object and then detached to the scene root.
            this._damageVisor.parent = null;
            this.plr_bS = (BrainPlayer)(this._player.GetComponent(typeof(BrainPlayer)));
            // rank may still be 0 here; GainKill recomputes the goal, so a rank loaded later is
            // used from the next kill on.
            this.kills_goal = this.kills_step * (1 + this.rank);
            this.tempGO = new GameObject();
            this._statics = this.tempGO.transform;
            this._statics.name = "_statics";
            // Each container is created inactive so that anything parented to it starts hidden.
            this._statics.gameObject.active = false;
            this.tempGO = new GameObject();
            this._anchors = this.tempGO.transform;
            this._anchors.name = "_anchors";
            this._anchors.gameObject.active = false;
            this.tempGO = new GameObject();
            this._bonuses = this.tempGO.transform;
            this._bonuses.name = "_bonuses";
            this._bonuses.gameObject.active = false;
            this.tempGO = new GameObject();
            this._charges = this.tempGO.transform;
            this._charges.name = "_charges";
            this._charges.gameObject.active = false;
            this.tempGO = new GameObject();
            this._billboards = this.tempGO.transform;
            this._billboards.name = "_billboards";
            this._billboards.gameObject.active = false;
            this.tempGO = new GameObject();
            this._markers = this.tempGO.transform;
            this._markers.name = "_markers";
            this._markers.gameObject.active = false;
            this.sensorTargets = new System.Collections.ArrayList();
            this.cameraHeight_cur = !PlayerPrefs.HasKey("c_height") ? 8f : PlayerPrefs.GetFloat("c_height");
        }
    }

    public virtual System.Collections.IEnumerator Timer()
    {
        while (true)
        {
            // Adds a second only when game time is running at the moment of the check, so gameTime
            // counts polled seconds rather than exact elapsed time.
            if (Common.tool.gameTimeScale != 0) this.gameTime += 1;
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Fades the splash in, unlocks the exit portal for levels below the recorded progress, and
    /// treats the tutorial as level 1. It clears the death flag so OnFadedIn and OnApplicationQuit
    /// don't act on a previous death, then launches the coroutines.
    /// </summary>
    public virtual void Start()
    {
        Common.input.dPadEnabled = true;
        ((Splash)Common.@object._splash.GetComponent(typeof(Splash))).StartCoroutine_Auto(((Splash)Common.@object._splash.GetComponent(typeof(Splash))).Fader(0));
        Common.@object.levelCurrent = Application.loadedLevel;
        if (Common.@object.levelCurrent < Common.@object.levelProgress)
            GameObject.Find("portal_out").GetComponent<PortalInit>().isActive = true;
        else if (Application.loadedLevelName == "tutorial")
            Common.@object.levelCurrent = 1;
        PlayerPrefs.SetInt("pl_dead", 0);
        this.StartCoroutine_Auto(this.FacerCoroutine());
        this.StartCoroutine_Auto(this.SpawnPointsBuild());
        this.StartCoroutine_Auto(this.Timer());
        Common.sound.OnSound(11, 0.35f + UnityEngine.Random.value * 0.1f, true, 0.8f);
        this.StartCoroutine_Auto(this.AmbientEmitter(12, 0.15f, 0.25f, 2f, 23f, 0.5f));
        if (Common.@object.dPadOn && this.dPadPrefab)
        {
            this.tempGO = (GameObject) UnityEngine.Object.Instantiate(this.dPadPrefab, Vector3.zero, Quaternion.identity);
            this.StartCoroutine_Auto(this.dPad(this.tempGO.transform));
        }
    }

    public virtual void GainBounty(int _value)
    {
        this.GainBounty(_value, false, false);
    }

    public virtual void GainBounty(int _value, bool _bonus)
    {
        this.GainBounty(_value, _bonus, false);
    }

    /// <summary>
    /// Worked example with value 10, bountyBonus 1, bonusModifier 1.5 and rage_cur 3: 10 + max(1,
    /// 1) = 11, times 1.5 is 16 after truncation, and the bounty rises by 16 * 3 = 48, capped at
    /// 999999. Bonus gains ignore rage and _noModifier skips bonusModifier.
    /// </summary>
    public virtual void GainBounty(int _value, bool _bonus, bool _noModifier)
    {
        if (this.playerIsOn)
        {
            _value = (int) ((!_noModifier ? Common.perks.bonusModifier : 1f) * (_value + Mathf.Max(this.bountyBonus, _value * this.bountyBonus * 0.1f)));
            this.bounty = Mathf.Min(this.bounty + this.megaXP * Mathf.Max(1, !_bonus ? this.rage_cur : 1) * _value, 999999);
            Common.@object._hud.BroadcastMessage("OnBounty");
            var xpText = (GameObject)UnityEngine.Object.Instantiate(this.textXpPrefab, this._player.position + this._player.up * 2, this._player.rotation);
            // The floating text shows the rage multiplier only when rage actually multiplied the
            // gain.
            if (!_bonus && this.rage_cur > 1) xpText.GetComponent<TextSprite>().OnSendValue("^" + _value + "*" + this.rage_cur); else xpText.GetComponent<TextSprite>().OnSendValue("^" + _value);
        }
    }

    /// <summary>
    /// Rank is capped at 15. A normal rank-up carries surplus kills over (rank 1, goal 20, 23 kills
    /// leaves 3 kills at rank 2), while instantRank discards them; the goal is then recomputed for
    /// the new rank.
    /// </summary>
    public virtual void GainRank(bool instantRank)
    {
        if (this.rank < 15)
        {
            if (instantRank)
            {
                this.kills = 0f;
            }
            else
            {
                this.kills -= this.kills_goal;
            }
            this.rank = Mathf.Min(this.rank + 1, 15);
            Common.msg.AddMessage(rank, " " + rank);
            this.plr_bS.OnRankUp();
            Common.@object._hud.BroadcastMessage("OnRank");
        }
        this.kills_goal = this.kills_step * (1 + this.rank);
    }

    public virtual void GainKill(float _value)
    {
        if (this.playerIsOn)
        {
            // Active rage, any rage_cur above 0, makes each kill count 1.25 times.
            this.kills += this.megaXP * _value * (this.rage_cur <= 0 ? 1f : 1.25f);
            this.rage_timer = 1f + this.rage_speed;
            if (this.rage_cur < this.rage_max)
            {
                this.rage_cur = this.rage_cur + 1;
                this.plr_bS.OnBarBlink(Bar.Rage);
            }
            this.kills_goal = this.kills_step * (1 + this.rank);
            // A single kill triggers at most one rank-up, even if kills exceed several goals.
            if (this.kills >= this.kills_goal) this.GainRank(false);
        }
    }

    /// <summary>
    /// Multiplies by player level (0 treated as 1) before the next overload divides by it again, so
    /// only the bonus term depends on level. With level 3, value 10 and xpMod 2: 30, then 30 +
    /// max(2, 6) = 36, then 36 / 3 = 12.
    /// </summary>
    public virtual void GainXP(int _value)
    {
        _value = (int) (_value * (this.plr_bS.cS.level == 0 ? 1f : this.plr_bS.cS.level));
        this.GainXP(this._player, _value);
    }

    public virtual void GainXP(Transform _t, int _value)
    {
        if (this.playerIsOn)
        {
            _value = (int) ((this.megaXP * (_value + Mathf.Max(this.xpMod, _value * this.xpMod * 0.1f))) / (this.plr_bS.cS.level == 0 ? 1f : this.plr_bS.cS.level));
            this.experience_cur = this.experience_cur + _value;
            if (this.textXpPrefab && _value != 0)
            {
                this.plr_bS.OnBarBlink(Bar.Xp);
                var xpText = (GameObject) UnityEngine.Object.Instantiate(this.textXpPrefab, _t.position, _t.rotation);
                xpText.GetComponent<TextSprite>().OnSendValue("#" + _value);
            }
            // The experience check runs on every call, including when the gain truncates to zero.
            this.plr_bS.StartCoroutine_Auto(this.plr_bS.OnExperienceCheck());
        }
    }

    /// <summary>
    /// Spawns two quads after 0.1 s. The UV column is _type and the row is 3 or 4 (Range's int
    /// upper bound is exclusive) plus 2 * i, so the second quad uses rows 5 or 6. Each quad gets a
    /// random roll around its view axis.
    /// </summary>
    public virtual System.Collections.IEnumerator ExplosionFx(Vector3 _pos, float _scale, int _type)
    {
        var i = 0;
        yield return new WaitForSeconds(0.1f);
        while (i < 2)
        {
            var stepY = UnityEngine.Random.Range(3, 5);
            Vector2 vFxOffset = new Vector2(_type, stepY + 2 * i);
            // LookRotation receives the camera's position, so it is treated as a direction from
            // the origin.
            var fx = (GameObject)UnityEngine.Object.Instantiate(this.explosionFxPrefab, _pos, Quaternion.LookRotation(Common.@object._camera.position));
            Common.tool.MeshCustom(fx.transform, new Vector2(vFxOffset.x * 0.125f, -vFxOffset.y * 0.125f));
            Vector2 vRandom = UnityEngine.Random.insideUnitCircle * 5;
            Vector3 vUp = new Vector3(vRandom.x, vRandom.y, 0).normalized;
            vUp = fx.transform.TransformDirection(vUp);
            fx.transform.rotation = Quaternion.LookRotation(Common.@object._camera.position, vUp);
            Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(fx.transform, Color.white, 2f, 0, 0.4f));
            // With _scale 2 on the second pass, ScaleAndKill receives 2, 2 * 7.8 = 15.6 and 1.0.
            Common.tool.ScaleAndKill(fx.transform, _scale<=1f?1f:_scale, (_scale<=0.5f?0.5f:_scale)*(6.8f+i), 0.8f + i*0.2f);
            i = i + 1;
        }
    }

    public virtual void Explosion(Transform _t, float _scale, bool _craft, float _kamikazed, int _level)
    {
        // The blast centre is lifted half a scale unit along the transform's up axis.
        var pos = _t.position + _t.up * 0.5f * _scale;
        this.Explosion(pos, _scale, _craft, _kamikazed, _level);
    }

    public virtual void Explosion(Vector3 _pos, float _scale, bool _craft, float _kamikazed, int _level)
    {
        // Kamikaze blasts play at pitch 0.3 to 0.9 instead of 1 to 1.6, use the second effect
        // column, and draw their effects 1.5 times larger.
        Common.sound.OnSound(5, (_kamikazed <= 0 ? 1f : 0.3f) + 0.6f*UnityEngine.Random.value, _pos);
        this.StartCoroutine_Auto(this.ExplosionFx(_pos, _scale * (_kamikazed <= 0 ? 1 : 1.5f), _kamikazed <= 0 ? 0 : 1));
        this.tempGO = (GameObject) UnityEngine.Object.Instantiate(this.explosionPrefab, _pos, Quaternion.identity);
        this.tempGO.transform.localScale = this.tempGO.transform.localScale * _scale;
        // Only kamikaze blasts hurt the player, and only within _scale + 1 of a point half a unit
        // above the player; the damage equals _kamikazed.
        if (this._player && Vector3.Distance(_pos, this._player.position + this._player.up * 0.5f) < _scale + 1 && _kamikazed != 0) this.plr_bS.cS.OnDamage(_kamikazed);
    }

    public virtual int GetBonusType()
    {
        this.bonusRandom = UnityEngine.Random.value;
        // Below 0.555 gives type 2 (55.5%), below 0.855 type 3 (30%), below 0.965 type 1 (11%),
        // and anything above type 5 (3.5%).
        return this.bonusRandom >= 0.555f ? this.bonusRandom >= 0.855f ? this.bonusRandom >= 0.965f ? 5 : 1 : 3 : 2;
    }

    public virtual int GetClonePrice()
    {
        // playerLevel^1.5 * clonePriceMod: level 4 costs 8 * 50 = 400.
        return (int) (Mathf.Pow(this.playerLevel, 1.5f) * this.clonePriceMod);
    }

    /// <summary>
    /// Type 0 means no drop. Otherwise, after 0.33 s the prefab is spawned with its up axis along
    /// _pos measured from the origin, parented to _bonuses and halved in size.
    /// </summary>
    public virtual System.Collections.IEnumerator Bonus(int _type, Vector3 _pos)
    {
        if (_type == 0)
        {
            yield break;
        }
        yield return new WaitForSeconds(0.33f);
        GameObject bonus = (GameObject) UnityEngine.Object.Instantiate(Common.perks.bonuses[_type], _pos, Quaternion.FromToRotation(Vector3.up, _pos));
        Common.sound.OnSound(18, 0.9f + UnityEngine.Random.value*0.2f);
        bonus.transform.parent = this._bonuses.transform;
        bonus.transform.localScale = bonus.transform.localScale * 0.5f;
    }

    public virtual void PlaceUIBar(Transform _my, Transform _you, float _offsetY)
    {
        _my.position = _you.position + _you.up * _offsetY;
        // Copies this object's rotation, not the camera's as UiBarUpdate does.
        _my.rotation = this.myTransform.rotation;
    }

    public virtual void ResetLocalTransform(Transform _my)
    {
        _my.localPosition = Vector3.zero;
        _my.localRotation = Quaternion.identity;
        _my.localScale = Vector3.one;
    }

    public virtual System.Collections.IEnumerator PointBelow(Transform _t)
    {
        yield return new WaitForSeconds(0.5f);
        // Casts from 4 units above to 4 below the transform, so the surface must lie within that
        // 8-unit span to get a real hit.
        _t.position = this.PointOnGround(_t.position + (_t.up * 4f), _t.position + (_t.up * -4), 0);
    }

    /// <summary>
    /// The raycast's result is ignored: on a miss the default RaycastHit supplies Vector3.zero as
    /// the point. A non-zero _height backs off along the ray, so a cast from (0,10,0) to the origin
    /// hitting (0,5,0) with height 0.1 returns (0,5.1,0).
    /// </summary>
    public virtual Vector3 PointOnGround(Vector3 _from, Vector3 _to, float _height)
    {
        RaycastHit hit = default(RaycastHit);
        Physics.Raycast(_from, _to - _from, out hit, 16, layerMask);
        return _height == 0 ? hit.point : hit.point + (_to - _from).normalized * -_height;
    }

    public virtual RaycastHit HitOnGround(Vector3 _from, Vector3 _to)
    {
        RaycastHit hit = default(RaycastHit);
        // Limited to 10 units; a miss returns a default RaycastHit.
        Physics.Raycast(_from, _to - _from, out hit, 10, layerMask);
        return hit;
    }

    /// <summary>
    /// Snaps or eases a unit onto the ground and then turns it toward _vDirection about its own up
    /// axis. The local-normal ray is used only when _bByNormal is set; otherwise, or when that ray
    /// misses, the radial direction from the origin serves as the normal.
    /// </summary>
    public virtual void OrientOnSurface(bool _bByNormal, Transform _my, float _myHeight, Vector3 _vDirection)
    {
        this.enableMove = 1;
        if (Physics.Raycast(_my.position + _my.up, -_my.up, out this.hit, 2, this.layerMask) && _bByNormal != false)
            this.vNormal = this.hit.normal;
        else
        {
            this.vNormal = _my.position.normalized;
            // Cast from 2 units out along the radial normal, so hit.distance - 2 below is the
            // unit's current height above the ground.
            if (!Physics.Raycast(_my.position + this.vNormal * 2, -this.vNormal, out hit, 10, layerMask))
            {
                this.enableMove = 0;
                print("CANT FIND THE WORLD");
            }
        }

        if (enableMove != 0)
        if (_bByNormal)
            _my.position = hit.point + vNormal * _myHeight;
        else
        {
            // Thinner units settle faster: height 1 gives 4, height 4 is clamped to 2 and height
            // 0.25 to 8.
            this.heightCoeff = Mathf.Clamp(4 / _myHeight, 2f, 8f);
            _my.position = hit.point + vNormal * Mathf.Lerp((hit.distance - 2f), _myHeight, this.heightCoeff * Common.tool.gameTimeScale * Time.deltaTime);
        }

        // Aligning up with the normal discards the heading, so the next lines restore it by
        // projecting _vDirection onto the local XZ plane and yawing by the signed angle.
        if (vNormal != _my.up) _my.rotation = Quaternion.FromToRotation(Vector3.up, this.vNormal);

        this.vDirection_RY = _my.InverseTransformPoint(_my.position + _vDirection);
        this.vDirection_RY.y = 0;
        this.angle = Vector3.Angle(this.vDirection_RY, Vector3.forward);
        if (angle > 0.1f) _my.Rotate(0, Mathf.Sign(vDirection_RY.x) * angle, 0, Space.Self);
    }

    public virtual void TrackTurret(Transform _turret, Vector3 _target, float _tracking)
    {
        this.TrackTurret(_turret, null, _target, _tracking, 0);
    }

    /// <summary>
    /// Yaws the turret toward the target's XZ projection at up to _tracking degrees per second of
    /// game time. The gun tracks twice as fast, aiming at the target when it is within 30 degrees
    /// of yaw, otherwise at a level point 5 units ahead. The gun moves before the turret does.
    /// </summary>
    public virtual void TrackTurret(Transform _turret, Transform _gun, Vector3 _target, float _tracking, float _limit)
    {
        var _vDirection = _turret.InverseTransformPoint(_target);
        _vDirection.y = 0;
        var angle = Vector3.Angle(_vDirection, Vector3.forward);
        if (_gun)
        {
            if (angle < 30)
                this.TrackGun(_gun, _target, _tracking * 2, _limit);
            else
                this.TrackGun(_gun, _turret.TransformPoint(new Vector3(0, 0, 5)), _tracking * 2, _limit);
        }
        _tracking *= Common.tool.gameTimeScale * Time.deltaTime;
        // The step is the smaller of the remaining angle and the tracking step: 10 degrees
        // remaining at 90 deg/s and a 0.02 s frame turns 1.8 degrees.
        if (angle > 0.1f) _turret.Rotate(0, Mathf.Sign(_vDirection.x) * (angle <= _tracking ? angle : _tracking), 0, Space.Self);
    }

    public virtual void TrackGun(Transform _gun, Vector3 _target, float _tracking, float _limit)
    {
        var vDirection = _gun.InverseTransformPoint(_target);
        // Dropping x leaves the target's projection onto the gun's local YZ plane, so only pitch
        // changes.
        vDirection.x = 0;
        var angle = Vector3.Angle(vDirection, Vector3.forward);
        var vAngle = _gun.localEulerAngles.x;
        _tracking *= Common.tool.gameTimeScale * Time.deltaTime;
        if (angle > 0.1f)
        {
            vAngle -= Mathf.Sign(vDirection.y) * (angle <= _tracking ? angle : _tracking);
            // Comparing cosines accepts Euler angles stored as 0 to 360: with _limit 30, 340 gives
            // 0.94 > 0.866 and is applied, while 325 gives 0.82 and is rejected. With _limit 0 the
            // gun never moves.
            if (Mathf.Cos(vAngle * Mathf.Deg2Rad) > Mathf.Cos(_limit * Mathf.Deg2Rad))
            {
                Vector3 euler = _gun.localEulerAngles;
                euler.x = vAngle;
                _gun.localEulerAngles = euler;
            }
        }
    }

    public virtual void Update()
    {
        this._glow.rotation = myTransform.rotation * qGlow;
        // Rage decays at rage_speed in game time; a kill refills the timer before it runs out,
        // keeping rage_cur.
        if (this.rage_timer > 0)
        {
            this.rage_timer -= Common.tool.gameTimeScale * Time.deltaTime * this.rage_speed;
            if (this.rage_timer <= 0) this.rage_cur = 0;
        }
    }

    public virtual void Main()
    {
        
    }
}
