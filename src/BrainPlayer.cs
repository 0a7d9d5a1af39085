/*
 * Runs the player unit, wiring its UnitInit and kb components to the shared Global.use and Common
 * state. Awake caches the components and the gun mesh filter. Start loads perks and status and
 * applies them through OnLevelUp, OnPerkUp being the single place that recomputes perk-driven
 * stats. Start also spawns the movement anchor and the UI bars, then starts the coroutines for
 * aiming, weapon setup, the experience check, the sensor loop and the radar. Each frame, Update
 * drives the anchor and unit, fires the launcher when a target is in range, and keeps the bars
 * above their units facing the camera.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using UnityScript.Lang;

[System.Serializable]
public class BrainPlayer : MonoBehaviour {

	/// <summary>
	/// Cached in Awake; the other methods read the player transform through this field.
	/// </summary>
	private Transform myTransform;
	/// <summary>
	/// Set in OnPerkUp to 1 minus the screen perk; it scales lava damage in OnHazard when a nonzero
	/// modifier is passed.
	/// </summary>
	private float screenResistance;
	/// <summary>
	/// Set by OnTriggerStay and cleared at the end of OnHazard, so lava damage is applied at most
	/// once per second while the player stays inside.
	/// </summary>
	private bool onHazard;

	[System.NonSerialized]
	public bool isActive;

	// Common
	[System.NonSerialized]
	public UnitInit uS;
	[System.NonSerialized]
	public kb cS;
	/// <summary>
	/// Launcher component of the mounted weapon, replaced by WeaponInit; Update calls
	/// LauncherUpdate on it.
	/// </summary>
	[System.NonSerialized]
	public WpnLauncher lS;
	private UnitInit tgt_uS;
	/// <summary>
	/// Transport component of the current weapon's transport prefab; GetPrediction returns a zero
	/// vector while it is unset.
	/// </summary>
	private WpnTransport trs_wS;
	/// <summary>
	/// Set from the predict perk in OnPerkUp; a value of zero makes every lead offset zero.
	/// </summary>
	private float prediction_coeff;
	/// <summary>
	/// Mesh filter on the gun node found in Awake; WeaponInit replaces its mesh with the launcher's
	/// mesh.
	/// </summary>
	private MeshFilter launcherMF;
	/// <summary>
	/// Seconds between sensor passes in CommonLoop.
	/// </summary>
	private float sensorPeriod = 1.0F;

	// UI
	public Transform myBars;
	public GameObject myHealthBarPrefab;
	public GameObject myXpBarPrefab;
	public GameObject myCargoBarPrefab;
	public GameObject myRageBarPrefab;
	/// <summary>
	/// Height above a unit at which its bars and the damage visor are placed.
	/// </summary>
	public float uiBarOffsetY = 0.4F;
	private UiBar myHealthBarScript;
	private UiBar myXpBarScript;
	private UiBar myCargoBarScript;
	private UiBar myRageBarScript;
	/// <summary>
	/// A second instance of the health bar prefab, shrunk and hidden in Start, and shown for the
	/// current target.
	/// </summary>
	private UiBar targetHealthBarScript;
	private float targetBar_cur;
	private float targetBar_max;
	/// <summary>
	/// Kept after the target is cleared, so Update can go on drawing this unit's health bar.
	/// </summary>
	private Transform lastTarget;
	private kb targetScript;
	private kb lastTargetScript;
	private float targetLvlIndex;

	private Transform nearestTarget;
	private bool bCorpsesInTargets;
	private float distance_min;
	private float distance_cur;
	
	/// <summary>
	/// Returns 3 plus the target's level minus the player's level, clamped to 0..8, or 0 with no
	/// target script; a target at level 7 against a player at level 5 gives 5.
	/// </summary>
	public virtual int LevelDiff() {
		return !targetScript ? 0 : Mathf.Clamp(3 + targetScript.level - cS.level, 0, 8);
	}
	
	public virtual void OnRankUp()
	{
		// Current health is left as it is, so a rank-up can leave it below the new maximum.
		cS.health_max = (Mathf.Round(cS.health_start * (1 + Common.perks.mod_health) * Global.use.LevelUp(1 + Global.use.rank)));
	}
	
	/// <summary>
	/// Rebuilds each stat here from its start value and the current perk mods, so repeated calls
	/// don't compound the bonuses.
	/// </summary>
	public virtual void OnPerkUp()
	{
		// Health
		cS.health_max = (Mathf.Round(cS.health_start * (1 + Common.perks.mod_health) * Global.use.LevelUp(1 + Global.use.rank)));
		// Speed
		uS.mySpeed_max = uS.mySpeed_start * (1 + Common.perks.mod_speed);
		// Called only while frozen, after mySpeed_max has its new value.
		if (uS.freezed) uS.CorrectFreezeSpeed();
		uS.myAgility = uS.myAgility_start * (1 + Common.perks.mod_agility);
		uS.trackingSpeed = uS.tracking_start * (1 + Common.perks.mod_tracking);
		Global.use.magnetDistance = (Global.use.magnetDistance_start * (1 + Common.perks.mod_magnet));
		cS.cargo_max = (int) (cS.cargo_start * (1 + Common.perks.mod_cargo));
		cS.hp_regen_rate = (cS.hp_regen_start * (1 + Common.perks.mod_regen));
		prediction_coeff = (Common.perks.mod_predict);
		// The rage perk lowers rage_speed; a mod of 0.2 gives 80% of rage_speed_max.
		Global.use.rage_speed = (Global.use.rage_speed_max * (1 - Common.perks.mod_rage));
		screenResistance = (1 - Common.perks.mod_screen);
		uS.damageMultiplier = (1 + Common.perks.mod_damage);
		uS.rofMultiplier = (1 - Common.perks.mod_rof);
		Global.use.sensorBonus = (Common.perks.mod_sensor);
		// Depends on child objects named "magnet" and "sensor", which are rebuilt with the new
		// values.
		myTransform.Find("magnet").GetComponent<MagnetInit>().RebuildMagnet((Global.use.magnetDistance));
		myTransform.Find("sensor").GetComponent<PlayerSensor>().RebuildSensor(Global.use.sensorBonus);
		Global.use.bountyBonus = (Common.perks.mod_bounty);
		Global.use.armorMod = (1 - Common.perks.mod_armor);
		Global.use.xpMod = (Common.perks.mod_xp);
	}
	
	/// <summary>
	/// Start passes false so the health it already has is kept; OnExperienceCheck passes true to
	/// refill health to the new maximum.
	/// </summary>
	public virtual void OnLevelUp(bool restoreHealth)
	{
		OnPerkUp();
		if (restoreHealth) cS.health_cur = cS.health_max;
	}
	
	public virtual IEnumerator OnHazard(float _mod)
	{
		// Damage is 17% of max health times 1.5 when _mod is 0, otherwise times _mod and
		// screenResistance; max 200, _mod 1 and resistance 0.8 give 27.2.
		cS.OnDamage(cS.health_max * 0.17F * (_mod == 0 ? 1.5F : _mod * screenResistance));
		yield return new WaitForSeconds(1.0F);
		onHazard = false;
	}
	
	public virtual void OnTriggerStay(Collider result)
	{
		if (result.CompareTag("Lava")  && !onHazard) {
			// While game time is stopped the flag stays clear, so damage starts as soon as play
			// resumes.
			if (Common.tool.gameTimeScale == 0) return;
			onHazard = true;
			// A lava collider at world x 0 passes 1, which is scaled by screen resistance; any
			// other lava collider passes 0, which uses the fixed 1.5 factor.
			StartCoroutine(OnHazard(result.transform.position.x == 0 ? 1.0F : 0));
		} else if (result.gameObject.layer == 13 || result.gameObject.layer == 14) {
			// Colliders on these layers set an evade direction pointing away from them, but only
			// while the anchor exists.
			if (uS.myAnchor) uS.vDirection_evade = (myTransform.position - result.transform.position).normalized;
		}
	}
	
	/// <summary>
	/// Every 4 seconds until the player is tagged Corpse, launches a radar marker toward
	/// vRadarTarget and checks how long the player has been inactive.
	/// </summary>
	public virtual IEnumerator RadarCycle()
	{
		while (!CompareTag("Corpse")) {
			if (Common.tool.gameTimeScale != 0) {
				GameObject fx = (GameObject) UnityEngine.Object.Instantiate(Global.use.radarMarkerPrefab, cS.locatorRadar.position, Common.@object._camera.rotation);
				fx.GetComponent<RadarMarker>().StartCoroutine(fx.GetComponent<RadarMarker>().OnLaunch(uS.vRadarTarget));
			}
			// In the tutorial, 30 seconds are subtracted so the timer starts over; elsewhere the
			// HUD gets OnInactive only on the first pass, and the message is queued on every cycle
			// after that.
			if (Common.input.inactivePeriod > 30.0F) {
				if (Application.loadedLevelName == "tutorial") {
					Common.input.inactivePeriod -= 30.0F;
				} else {
					if (!Common.input.offline) Common.@object._hud.BroadcastMessage("OnInactive");
					Common.input.offline = true;
					Common.msg.AddMessage(20, " ");
				}
			}
			yield return new WaitForSeconds(4.0F);
		}
	}
	
	public virtual IEnumerator CommonLoop()
	{
		// Stops once the transform is destroyed; with no sensor targets it only clears aggro.
		while (myTransform) {
			if (Global.use.sensorTargets.Count > 0) {
				OnSensorUpdate(); 
			} else if (Global.use.sensorTargets.Count == 0) {
				cS.aggro = false;
			}
			yield return new WaitForSeconds(sensorPeriod);
		}
	}
	
	/// <summary>
	/// Clears the target, its script and aggro, and hides the target bar; it does nothing when
	/// there is no target.
	/// </summary>
	public virtual void SensorNullCheck()
	{
		if (uS.myTarget) {
			uS.myTarget = null;
			targetScript = null;
			cS.aggro = false;
			if (targetHealthBarScript) {
				Common.tool.BarMeshColor(targetHealthBarScript, 0);
				targetHealthBarScript.t.renderer.enabled = false;
			}
		}
	}
	
	public virtual void OnSensorUpdate()
	{
		// Starting at twice the maximum sensor distance lets any target inside that range win the
		// first comparison; targets farther out are never picked.
		distance_min = uS.sensorDistance_max * 2;
		nearestTarget = null;
		bCorpsesInTargets = true;
		
		GameObject o;
		// Removing from the list inside foreach breaks the enumerator, so each removal ends the
		// pass and the scan starts again until a full pass removes nothing.
		while (bCorpsesInTargets) {
			bCorpsesInTargets = false;
			foreach (GameObject _key in Global.use.sensorTargets) { o = _key;
				// Destroyed objects test false here and are removed just like corpses.
				if (o) {
					if (o.CompareTag("Corpse")) {
						Global.use.sensorTargets.Remove(o);
						bCorpsesInTargets = true;
						break;
					}
				} else {
					Global.use.sensorTargets.Remove(o);
					bCorpsesInTargets = true;
					break;
				}
			}
		}
		// With the list empty the current target is dropped, and the search below finds nothing.
		if (Global.use.sensorTargets.Count == 0) SensorNullCheck();


		foreach (GameObject _key in Global.use.sensorTargets) { o = _key;
			distance_cur = Vector3.Distance(o.transform.position, myTransform.position);
			if (distance_min > distance_cur) {
				distance_min = distance_cur;
				if (nearestTarget != o.transform) nearestTarget = o.transform;
			}
		}
		// Target state is rebuilt only when the nearest target changes; keeping the same target
		// leaves it as it is.
		if (nearestTarget && nearestTarget != uS.myTarget) {
			uS.myTarget = nearestTarget;
			cS.aggro = true;
			lastTarget = uS.myTarget;
			// Height of the collider center in the target's local space, times its y scale; OnAim
			// adds it along the target's up axis.
			uS.target_offsetY = uS.myTarget.InverseTransformPoint(uS.myTarget.collider.bounds.center).y * uS.myTarget.localScale.y;
			targetScript = (kb) uS.myTarget.GetComponent(typeof(kb));
			lastTargetScript = targetScript;
			targetLvlIndex = LevelDiff();
			// Colors the target bar by LevelDiff, so targetColors is indexed with values 0..8.
			targetHealthBarScript.barColor = Common.@object.targetColors[LevelDiff()];
			targetHealthBarScript.t.renderer.enabled = true;
			Common.tool.BarMeshColor(targetHealthBarScript, targetHealthBarScript.alpha_min);
		}
	}
	
	/// <summary>
	/// Start runs this once; the loop handles a large gain in a single pass, so current 250 against
	/// max 100 gives two levels, two perk points and 50 left over.
	/// </summary>
	public virtual IEnumerator OnExperienceCheck()
	{
		if (Global.use.experience_cur >= Global.use.experience_max) {
			while (Global.use.experience_cur >= Global.use.experience_max) {
				Global.use.experience_cur -= Global.use.experience_max;
				cS.level += 1;
				Common.perks.perkPoints += 1;
			}
			// Applied once for all the levels gained, with health refilled.
			OnLevelUp(true);
			Common.msg.AddMessage(0, " " + cS.level);
			yield return new WaitForSeconds(1.0F);
			Common.@object._hud.BroadcastMessage("ButtonEnable", 3);
			Common.sound.OnSound(21, 1.5F + 0.5F * UnityEngine.Random.value);
			Global.use.playerLevel = cS.level;
		}
	}
	
	public virtual IEnumerator BarBlink(Transform _t, UiBar _script, float _peakTime)
	{
		// The fades run on Common.tool, so they go on even if this component's coroutines stop;
		// _peakTime also counts the 0.2-second fade-in.
		Common.tool.StartCoroutine(Common.tool.BarFade(_script, _script.alpha_min, _script.alpha_max, 0.2F));
		yield return new WaitForSeconds(_peakTime);
		Common.tool.StartCoroutine(Common.tool.BarFade(_script, _script.alpha_max, _script.alpha_min, 0.5F));
	}
	
	/// <summary>
	/// The player's health bar stays lit for 1 second, the target bar for 0.2 and the other bars
	/// for 0.5.
	/// </summary>
	public virtual void OnBarBlink(Bar _bar)
	{
		if (_bar == Bar.Health) {
			StartCoroutine(BarBlink(myHealthBarScript.t, myHealthBarScript, 1.0F));
		} else if (_bar == Bar.Xp) {
			StartCoroutine(BarBlink(myXpBarScript.t, myXpBarScript, 0.5F));
		} else if (_bar == Bar.Cargo) {
			StartCoroutine(BarBlink(myCargoBarScript.t, myCargoBarScript, 0.5F));
		} else if (_bar == Bar.Rage) {
			StartCoroutine(BarBlink(myRageBarScript.t, myRageBarScript, 0.5F));
		} else if (_bar == Bar.Target) {
			StartCoroutine(BarBlink(targetHealthBarScript.t, targetHealthBarScript, 0.2F));
		}
	}
	
	/// <summary>
	/// The target health bar is not affected.
	/// </summary>
	public virtual void OnHideBars(bool _b)
	{
		myHealthBarScript.t.renderer.enabled = !_b;
		myXpBarScript.t.renderer.enabled = !_b;
		myCargoBarScript.t.renderer.enabled = !_b;
		myRageBarScript.t.renderer.enabled = !_b;
	}
	
	/// <summary>
	/// The Corpse tag is set first, so RadarCycle and OnAim end on their next check. The death flag
	/// is saved to PlayerPrefs, the anchor goes after 0.2 seconds, the bars and model are hidden
	/// after 0.3, and Splasher runs one second after death.
	/// </summary>
	public virtual IEnumerator OnDeath()
	{
		Global.use.playerIsOn = false;
		uS.bCanAttack = false;
		gameObject.tag = "Corpse";
		cS.dead = true;
		Common.@object._hud.BroadcastMessage("ButtonDisable", 0);
		Common.@object._hud.BroadcastMessage("ButtonDisable", 3);
		Destroy(Global.use._arrow.gameObject);
		PlayerPrefs.SetInt("pl_dead", 1);
		Destroy(uS.myAnchor.gameObject, 0.2F);
		Global.use.Explosion(myTransform, cS.unitScale, false, 0, 1);
		yield return new WaitForSeconds(0.3F);
		OnHideBars(true);
		cS.AnimationNode.gameObject.SetActiveRecursively(false);
		yield return new WaitForSeconds(0.7F);
		Global.use.Splasher(0);
	}
	
	/// <summary>
	/// Lead equals the target's forward times its max speed, its state, prediction_coeff and
	/// distance, divided by projectile speed; speed 4, state 1, coeff 0.5, distance 10 and speed 20
	/// with no charge perk give 1 unit ahead. The target must carry a UnitInit.
	/// </summary>
	public virtual Vector3 GetPrediction()
	{
		UnitInit tgt_uS  =  (UnitInit)uS.myTarget.GetComponent(typeof(UnitInit));
		return (!trs_wS ? Vector3.zero : uS.myTarget.forward * tgt_uS.mySpeed_max * tgt_uS.myState * prediction_coeff * Vector3.Distance(myTransform.position, uS.myTarget.position) / (trs_wS.start_speed + trs_wS.start_speed * Common.perks.mod_charge));
	}
	
	/// <summary>
	/// Runs once per physics step; with no target it aims 2 units ahead and 0.73 up, tracking at
	/// half speed.
	/// </summary>
	public virtual IEnumerator OnAim()
	{
		while (!CompareTag("Corpse")) {
			if (uS.myTarget) {
				// Only targets on layer 9 get a lead offset.
				if (uS.myTarget.gameObject.layer == 9) {
					uS.vPrediction = GetPrediction();
				} else {
					uS.vPrediction = Vector3.zero;
				}
				uS.vTargetPos = uS.myTarget.position + uS.myTarget.up * uS.target_offsetY;
				uS.tracking_cur = uS.trackingSpeed;
			} else {
				uS.vTargetPos = myTransform.TransformPoint(new Vector3(0.0F, 0.73F, 2.0F));
				uS.tracking_cur = uS.trackingSpeed * 0.5F;
				uS.vPrediction = Vector3.zero;
			}
			if (uS.freezed) {
				// Each freeze rank cuts tracking by 25%, so rank 2 halves it.
				uS.tracking_cur = uS.tracking_cur * (1 - 0.25F * uS.freeze_rank);
			}
			yield return new WaitForFixedUpdate();
		}
	}
	
	public virtual IEnumerator WeaponInit(bool _onTheFly)
	{
		int  dataID;
		if (_onTheFly) {
			// A weapon switch in mid-play blocks attacks for 0.4 seconds before and 0.4 seconds
			// after the swap.
			uS.bCanAttack = false;
			cS.animS.OnWeaponChange();
			yield return new WaitForSeconds(0.4F);
		}
		
		// A selected slot with status 0 is refused, and the selection reverts to the current
		// weapon.
		if (Global.use.weaponStatus[Global.use.weaponSelected] != 0) Global.use.weaponCurrent = Global.use.weaponSelected;
		else Global.use.weaponSelected = Global.use.weaponCurrent;
		
		// Choosing the last slot clears all three prefabs and does not destroy the mounted
		// launcher.
		if (Global.use.weaponCurrent == UnityScript.Lang.Extensions.get_length(Global.use.weaponStatus) - 1) {
			uS.launcherPrefab = null;
			uS.transportPrefab = null;
			uS.detonatorPrefab = null;
		} else {
			if (uS.launcher) Destroy(uS.launcher);

			// Each slot has three entries and status 1..3 picks one, so slot 2 at status 3 gives
			// 8.
			dataID = (Global.use.weaponCurrent * 3 + Global.use.weaponStatus[Global.use.weaponCurrent] - 1);

			uS.launcherPrefab = (GameObject)Resources.Load("weapons/launcher/" + Common.perks.weapons[dataID].launcher);
			uS.transportPrefab = (GameObject)Resources.Load("weapons/transport/" + Common.perks.weapons[dataID].transport);
			uS.detonatorPrefab = (GameObject)Resources.Load("weapons/detonator/" + Common.perks.weapons[dataID].detonator);
			
			// If the transport prefab fails to load, trs_wS keeps the previous weapon's transport.
			if (uS.transportPrefab) trs_wS = (WpnTransport) uS.transportPrefab.GetComponent(typeof(WpnTransport));

			if (uS.launcherPrefab) {
				uS.launcher = (GameObject) Instantiate(uS.launcherPrefab, cS.locatorGun.position, Quaternion.identity);
				uS.launcher.transform.parent = cS.locatorGun;
				// Parenting first and then resetting the local transform puts the launcher exactly
				// on the gun locator.
				Global.use.ResetLocalTransform(uS.launcher.transform);

				lS = (WpnLauncher) uS.launcher.GetComponent(typeof(WpnLauncher));
				launcherMF.mesh = lS.launcherMesh;
				lS.myUnit = myTransform;
				lS.uS = uS;
			}
		}

		if (_onTheFly) {
			yield return new WaitForSeconds(0.4F);
			uS.bCanAttack = true;
		}
	}
	
	/// <summary>
	/// Needs UnitInit and kb on this object, a scene object named playerMarker, and the turret node
	/// at this exact path.
	/// </summary>
	public virtual void Awake()
	{
		myTransform = transform;
		uS = (UnitInit) GetComponent(typeof(UnitInit));
		cS = (kb) GetComponent(typeof(kb));
		uS.bCanAttack = true;
		uS.inRange = true;
		uS.myMarker = GameObject.Find("playerMarker").transform;
		
		uS.myHeight_cur = uS.myHeight_default;
		Transform _turretCompound = myTransform.Find("tank_anim/jRoot/jBase/jTurretAnim/jTurret/jGun/jGunAnim");
		launcherMF = (MeshFilter) _turretCompound.GetComponent(typeof(MeshFilter));
	}
	
	public virtual void Start()
	{
		// OnLevelUp runs only after these three initialization calls.
		cS.CommonInit();
		Common.perks.Initialization();
		Global.use.LoadPlayerStatus();
		
		Global.use.playerIsOn = true;
		uS.closingDistance = uS.sensorDistance_min;
		cS.animS.OnStart();
		OnLevelUp(false);
		
		uS.StartCoroutine(uS.StartInit());
		StartCoroutine(OnAim());
		StartCoroutine(WeaponInit(false));
		StartCoroutine(OnExperienceCheck());
		
		Global.use.playerLevel = cS.level;
		
		Vector3 startPos;
		// A zero vector means no stored start position, so the player's current position is used
		// instead.
		if (Global.use.vPlayerStartPos.magnitude != 0) startPos = Global.use.vPlayerStartPos;
		else startPos = myTransform.position;
		
		uS.myAnchor = (Transform) Instantiate(Global.use.myAnchorPrefab, startPos, myTransform.rotation);
		uS.myAnchor.parent = Global.use._anchors.transform;
		if (!Global.use.debugDraw) uS.myAnchor.renderer.enabled = false;
		
		uS.vDirection_evade = Vector3.zero;
		uS.stayOnSurface = true;
		uS.vRadarTarget = GameObject.Find("portal_out").transform.position;
		
		GameObject  tmpHUD = null;


		// Update moves this parent above the player facing the camera; the target bar is not
		// parented here, so it can follow the target.
		GameObject _barsG = new GameObject();
		myBars = _barsG.transform;
		myBars.name = "unit_player_bars";
		// Create bars
		if (myHealthBarPrefab) {
			tmpHUD = (GameObject)Instantiate(myHealthBarPrefab, Vector3.zero, Quaternion.identity);
			myHealthBarScript = (UiBar)tmpHUD.GetComponent(typeof(UiBar));
			myHealthBarScript.t.parent = myBars;
			// Each bar starts at full alpha and fades to its minimum over 0.5 seconds.
			Common.tool.StartCoroutine(Common.tool.BarFade(myHealthBarScript, myHealthBarScript.alpha_max, myHealthBarScript.alpha_min, 0.5F));		

			tmpHUD = (GameObject)Instantiate(myHealthBarPrefab, Vector3.zero, Quaternion.identity);
			targetHealthBarScript = (UiBar)tmpHUD.GetComponent(typeof(UiBar));
			targetHealthBarScript.t.name = "ui_healthbar_enemy";
			targetHealthBarScript.t.localScale = targetHealthBarScript.t.localScale * 0.7F;
			targetHealthBarScript.alpha_min = targetHealthBarScript.alpha_min * 0.8F;
			targetHealthBarScript.t.renderer.enabled = false;
		}
		if (myXpBarPrefab) {
			tmpHUD = (GameObject)Instantiate(myXpBarPrefab, Vector3.zero, Quaternion.identity);
			myXpBarScript = (UiBar)tmpHUD.GetComponent(typeof(UiBar));
			myXpBarScript.t.parent = myBars;
			Common.tool.StartCoroutine(Common.tool.BarFade(myXpBarScript, myXpBarScript.alpha_max, myXpBarScript.alpha_min, 0.5F));
		}
		if (myCargoBarPrefab) {
			tmpHUD = (GameObject)Instantiate(myCargoBarPrefab, Vector3.zero, Quaternion.identity);
			myCargoBarScript = (UiBar)tmpHUD.GetComponent(typeof(UiBar));
			myCargoBarScript.t.parent = myBars;
			Common.tool.StartCoroutine(Common.tool.BarFade(myCargoBarScript, myCargoBarScript.alpha_max, myCargoBarScript.alpha_min, 0.5F));
		}
		if (myRageBarPrefab) {
			tmpHUD = (GameObject)Instantiate(myRageBarPrefab, Vector3.zero, Quaternion.identity);
			myRageBarScript = (UiBar)tmpHUD.GetComponent(typeof(UiBar));
			myRageBarScript.t.parent = myBars;
			Common.tool.StartCoroutine(Common.tool.BarFade(myRageBarScript, myRageBarScript.alpha_max, myRageBarScript.alpha_min, 0.5F));
		}
		
		// Started after the bars exist, because OnSensorUpdate writes to the target bar on its
		// first pass.
		StartCoroutine(CommonLoop());
		if (cS.locatorRadar) StartCoroutine(RadarCycle());

		isActive = true;
	}
	
	public virtual void Update()
	{
		if (uS.myAnchor) uS.AnchorUpdate();
		uS.UnitUpdate();
		// Fires only when there is a target, attacking is allowed and the target is in range.
		if (uS.myTarget && uS.bCanAttack && uS.inRange) lS.LauncherUpdate();
		
		if (uS.myTarget) targetLvlIndex = LevelDiff();
		Global.use._damageVisor.position = myTransform.position + myTransform.up * uiBarOffsetY;
		Global.use._damageVisor.rotation = Common.@object._camera.rotation;
		
		if (Common.tool.gameTimeScale != 0) {
			// Bars take a percentage from 0 to 100; the rage timer is capped at 1, which gives
			// 100.
			Global.use.UiBarUpdate(myTransform, uiBarOffsetY, myCargoBarScript, cS.cargo_cur * 100 / cS.cargo_max, true);
			Global.use.UiBarUpdate(myTransform, uiBarOffsetY, myXpBarScript, Global.use.experience_cur * 100 / Global.use.experience_max, true);
			Global.use.UiBarUpdate(myTransform, uiBarOffsetY, myHealthBarScript, cS.health_cur * 100 / cS.health_max, true);
			Global.use.UiBarUpdate(myTransform, uiBarOffsetY, myRageBarScript, Mathf.Min(Global.use.rage_timer, 1) * 100, true);
			// A live target gets the bar over its own transform; otherwise it stays on lastTarget,
			// and with neither, a null call is made with zero values.
			if (uS.myTarget && !uS.myTarget.CompareTag("Corpse") && targetScript) {
				Global.use.UiBarUpdate(uS.myTarget, uiBarOffsetY, targetHealthBarScript, targetScript.health_cur * 100 / targetScript.health_max, false);
			} else if (lastTarget) {
				Global.use.UiBarUpdate(lastTarget, uiBarOffsetY, targetHealthBarScript, lastTargetScript.health_cur * 100 / lastTargetScript.health_max, false);
			} else {
				Global.use.UiBarUpdate(null, 0, targetHealthBarScript, 0, false);
			}
			
			myBars.position = myTransform.position + myTransform.up * uiBarOffsetY;
			myBars.rotation = Common.@object._camera.rotation;
		}
		// The sound object follows the player's position with the camera's rotation.
		Common.@object._sound.position = myTransform.position;
		Common.@object._sound.rotation = Common.@object._camera.rotation;
	}

	public virtual void Main() { 
	}
}
