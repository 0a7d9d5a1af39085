/*
 * Sets up a structure and handles its death. Awake caches the transform and the kb component, and
 * Start and every other method depend on both. Start levels the structure up, fills its health and
 * starts the optional tesla bolt loop. OnDeath tags the object "Corpse", which ends that loop. It
 * then fires death events and drops a crystal or pays XP and bounty. Unless the structure was
 * spawned, it then runs KillMe.
 */
using System;
using UnityEngine;
using System.Collections;

using Boo.Lang;

[Serializable]
public class StructureInit : MonoBehaviour {
	private Transform myTransform;
	public Mesh deadMesh;
	public Mesh deadCollider;
	public bool boltOnDeath;
	public bool crystalCollector;
	public float crystalOffsetY;
	public Transform teslaTarget;
	public Vector3 teslaOffset;
	public Color cColor;
	private kb cS;
	public float explosionOffsetY;
	public float bonusChance;
	public GameObject fxShotPrefab;
	public GameObject fxHitPrefab;
	public virtual void LevelUp() {
		cS.level = cS.level + Common.@object.levelCurrent;
		cS.health_max = Mathf.Round(cS.health_start * Global.use.LevelUp(cS.level));
		cS.hp_regen_rate = Mathf.Round(100 * cS.hp_regen_start * Global.use.LevelUp(cS.level)) * 0.01f;
	}
	public virtual void EventCheck(GameEventType _type) {
		if (cS.events.Length == 0) return;
		foreach (cEvent eventItem in cS.events) {
			if (eventItem.type == _type) Global.use.OnEvent(cS, eventItem.action);
		};
	}
	public virtual void OnDeath(bool killedByPlayer) {
		this.gameObject.tag = "Corpse";
		EventCheck(GameEventType.OnDeath);
		if (Global.use._player) Global.use._player.SendMessage("OnSensorUpdate", SendMessageOptions.DontRequireReceiver);
		kb playerInfo = null;
		if (Global.use._player) playerInfo = (kb)Global.use._player.GetComponent(typeof(kb));
		GameObject crystal = null;
		// A crystal collector only drops a scaled-up crystal; it never pays XP or bounty.
		if (crystalCollector) {
			if (Global.use.crystalPrefab) crystal = (GameObject)GameObject.Instantiate(Global.use.crystalPrefab, myTransform.position + myTransform.up * crystalOffsetY, myTransform.rotation);
			if (crystal) crystal.transform.localScale = crystal.transform.localScale * 1.2f;
		}
		else if (cS.bonusQuota != 0) {
			// XP and the bonus drop are given only while there is a player and the structure's
			// level plus 3 exceeds the player's level; bounty is paid regardless.
			if (playerInfo && 3 + cS.level - playerInfo.level > 0) {
				Global.use.GainXP(myTransform, cS.level * cS.bonusQuota);
				// The bonus drops when the random value is at most bonusChance, so 0.3 gives about
				// a 30% chance.
				if (!(UnityEngine.Random.value > bonusChance)) Global.use.StartCoroutine_Auto(Global.use.Bonus(Global.use.GetBonusType(), myTransform.position + myTransform.up * 0.25f));
			}
			Global.use.GainBounty(cS.level * cS.bonusQuota);
		}
		// Spawned structures are never exploded or removed by KillMe from here.
		if (!cS.spawned) StartCoroutine_Auto(KillMe(2f));
		// The bolt runs 13 units further along the direction from the world origin to the
		// structure.
		if (boltOnDeath) Common.tesla.InitBolt(BoltStyle.BigLightning, myTransform.position, myTransform.position + myTransform.position.normalized * 13f);
	}
	/// <summary>
	/// The collider is removed at once. The mesh swap, or the deactivation, comes after a 0.4 s
	/// wait, so the destroy delay given by time counts from after that wait.
	/// </summary>
	public virtual IEnumerator KillMe(float time) {
		Global.use.Explosion(myTransform.position + myTransform.up * explosionOffsetY, cS.explosionScale, false, 0, cS.level);
		UnityEngine.Object.Destroy(this.collider);
		yield return new WaitForSeconds(0.4f);
		// When a MeshCollider is still present, or there is no dead mesh, the object is hidden and
		// destroyed instead.
		if (deadMesh && !(MeshCollider)GetComponent(typeof(MeshCollider))) {
			MeshFilter mf = (MeshFilter)GetComponent(typeof(MeshFilter));
			mf.mesh = deadMesh;
			Common.tool.MeshColor(myTransform, cColor);
			if (cS.additiveComponent) UnityEngine.Object.Destroy(cS.additiveComponent.gameObject);
			if (deadCollider) {
				this.gameObject.AddComponent("MeshCollider");
				MeshCollider mc = (MeshCollider)GetComponent(typeof(MeshCollider));
				mc.sharedMesh = deadCollider;
				mc.convex = true;
				// The new collider is convex and on layer 8, so the wreck stays solid.
				this.gameObject.layer = 8;
			}
		}
		else {
			this.gameObject.SetActiveRecursively(false);
			UnityEngine.Object.Destroy(this.gameObject, time);
		}
	}
	/// <summary>
	/// Both bolt endpoints are computed once, so later movement of the structure or the target is
	/// not followed.
	/// </summary>
	public virtual IEnumerator TeslaGenerator() {
		Vector3 vFrom = myTransform.TransformPoint(teslaOffset);
		Vector3 vTo = teslaTarget.position + teslaTarget.up * 0.4f;
		// A random delay of up to 1 s staggers several generators. Bolts then come every 0.15–0.35
		// s, and none are drawn while gameTimeScale is 0.
		yield return new WaitForSeconds(UnityEngine.Random.value);
		while (!myTransform.CompareTag("Corpse")) {
			if (Common.tool.gameTimeScale != 0) Common.tesla.InitBolt(BoltStyle.Lightning, vFrom, vTo);
			yield return new WaitForSeconds(0.15f + 0.2f * UnityEngine.Random.value);
		}
	}
	public virtual void Awake() {
		myTransform = this.transform;
		cS = (kb)GetComponent(typeof(kb));
	}
	public virtual void Start() {
		cS.CommonInit();
		LevelUp();
		Common.tool.MeshColor(myTransform, cColor);
		// Health is filled only after LevelUp has set the new maximum.
		cS.health_cur = cS.health_max;
		Global.use.StartCoroutine_Auto(Global.use.PointBelow(myTransform));
		if (teslaTarget) StartCoroutine_Auto(TeslaGenerator());
	}
	public virtual void Main() {
	}
}
