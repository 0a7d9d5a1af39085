/*
 * Holds a unit's health, cargo and scale data and handles damage messages. OnDamage,
 * OnPlayerDamage and OnKamikaze all go through GetDamage. There, player-tagged units take damage
 * scaled by armor, health drops, an attacked flag is held for a while, and OnDeath is sent at zero
 * health. HealthRegen, run as a coroutine, heals once per second; CommonInit applies scale and
 * caches collider size.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class kb : MonoBehaviour
{
	private Transform myTransform;
	[NonSerialized] public bool dead;

	public int cargo_start;
	[NonSerialized] public int cargo_max;
	[NonSerialized] public int cargo_cur;

	public float health_start = 100.0f;
	[NonSerialized] public float health_max;
	[NonSerialized] public float health_cur;

	public float hp_regen_start = 1.0f;
	[NonSerialized] public float hp_regen_rate;

	[NonSerialized] public bool aggro;
	[NonSerialized] public bool attacked;

	public int level = 1;
	public int bonusQuota = 12;

	public Transform AnimationNode;
	[NonSerialized] public Animator animS;

	public float animationScale = 1.0f;
	public float unitScale = 1.0f;
	public float explosionScale = 1.0f;
	[NonSerialized] public float unitCenter;
	[NonSerialized] public float unitSize;
	[NonSerialized] public float kamikazed;

	public Transform locatorTurret;
	public Transform locatorRadar;
	public Transform locatorGun;
	public float fireOffset = 0.6f;

	public Transform additiveComponent;
	public Color cAdditive = Color.white;

	[NonSerialized] public bool spawned;
	[NonSerialized] public Transform owner;

	public float voicePitch;
	public GameObject controlledSpawner;

	public cEvent[] events;

	public IEnumerator Attacked()
	{
		// The shared timer resets before the early exit, so a hit while already attacked restarts
		// the countdown. attacked stays true until aggro_timer seconds after the last hit.
		t = 0;
		if(attacked)yield break;
		attacked = true;

		while(t<Global.use.aggro_timer)
		{
			t+=Time.deltaTime;
			yield return null;	
		}
		attacked = false;
	}

	float t;
	public void CommonInit()
	{
		myTransform = transform;
		myTransform.localScale = Vector3.one*unitScale;

		animS = AnimationNode.GetComponent(typeof(Animator)) as Animator;

		// Unit center height and diameter come from the SphereCollider.
		SphereCollider c = myTransform.GetComponent(typeof(SphereCollider)) as SphereCollider;
		unitCenter = c.center.y;
		unitSize = c.radius*2;

		if(additiveComponent)Common.tool.MeshColor(additiveComponent, cAdditive);
	}

	public void OnCollect(Transform _t)
	{
		// Only units with nonzero cargo capacity collect.
		if(cargo_max != 0)_t.GetComponent<CollectableInit>().Collect(myTransform);
	}

	public void OnSpawned(Transform _owner)
	{
		spawned = true;
		owner = _owner;
	}

	public void OnPlayerDamage(float _damage)
	{GetDamage(_damage, true);}
	public void OnDamage(float _damage)
	{GetDamage(_damage, false);}

	public void OnKamikaze(int _damage)
	{
		// Strength is scaled by level (level 0 counts as 1) and by the remaining health fraction.
		// For example, damage 10, level 3 and half health gives 15. All current health is then
		// dealt.
		kamikazed = _damage*(level == 0 ? 1 : level)*health_cur/health_max;
		GetDamage(health_cur, false);
	}

	public void GetDamage(float _damage, bool _player)
	{
		if(health_cur>0)
		{
			if(myTransform.CompareTag("Player"))
			{
				Global.use._damageVisor.GetComponent<DamageVisor>().OnDamage();
				_damage *= Global.use.armorMod;
			}
			
			else if(voicePitch != 0 && UnityEngine.Random.value <= 0.4f)
					Common.sound.OnTakeDamage(voicePitch, myTransform.position, false);

			// Health never goes below 0; once it reaches 0, the outer check ignores later hits.
			health_cur = Mathf.Max(0.0f, health_cur-_damage);

			// The attacked timer is only started on an active object.
			if(gameObject.active)StartCoroutine(Attacked());

			// OnDeath fires at zero health unless the unit is tagged Corpse.
			if(health_cur == 0 && !myTransform.CompareTag("Corpse"))
				myTransform.SendMessage("OnDeath", _player ? true : false, SendMessageOptions.DontRequireReceiver);
		}
	}

	public IEnumerator HealthRegen()
	{
		while(true)
		{
			// Heals hp_regen_rate per second, at full rate while aggro or attacked and otherwise
			// scaled by nonAggroRegenModifier. It pauses at time scale 0, and dead units never
			// heal.
			if(Common.tool.gameTimeScale != 0 && health_cur < health_max && health_cur > 0)
				health_cur = Mathf.Clamp(health_cur+hp_regen_rate*(aggro || attacked ? 1.0f : Global.use.nonAggroRegenModifier), 0.0f, health_max);

			yield return new WaitForSeconds(1f);
		}
	}
}
