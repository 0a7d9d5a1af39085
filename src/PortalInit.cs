/*
 * Runs a teleport portal that the player first charges and then holds still in to teleport. Start
 * builds two hidden bars, a capacity bar and a teleport bar. OnTriggerEnter, OnTriggerExit and
 * Online show or fade them. While the player is inside and the portal is not active, Update calls
 * Charge every half second of scaled time; each call moves cargo from the player into the portal
 * until capacity_max is reached, which sets isActive. After that, Update fills teleport_cur, and
 * Beeper speeds up its tone as it fills. When teleport_cur passes teleport_period, Update saves
 * progress, spawns the effects and disables HUD buttons once.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class PortalInit : MonoBehaviour
{
	public int index; //is it me
	public int indexTo; //where to teleport
	public bool isActive; //show teleport panel when activated
	public GameObject portalFx; //if not a style, will be fired by portal, else the portal itself
	public GameObject playerFxPrefab; //on player, also working if no portalFx specified
	public GameObject cameraFxPrefab; //the global fx, also working if no portalFx specified
	public bool offline; //disabled portal
	
	/// <summary>
	/// True only while the player stands in the trigger and the teleport has not fired yet; Update,
	/// Beeper and OnTriggerEnter all test it.
	/// </summary>
	private bool enableOperation;
	private bool barIsVisible;
	private float charging_period=0.5f; //delay in 0,5s
	private float charging_cur;
	private float teleport_period=3.0f; //teleport delay, player must stay here
	private float teleport_cur;
	private float teleport_distance_max=4.0f; //the maximum teleport distance in units
	/// <summary>
	/// Scales teleport speed by how close the player is to the portal centre, worked out each frame
	/// in Update.
	/// </summary>
	private float teleport_distance_mod;

	[NonSerialized] public Transform myTransform;
	public float capacity_max; //add this amount of cargo to open the portal
	private float capacity_cur; //current level of cargo
	private float capacity_portion=1.0f; //charging portion

	public GameObject myCapacityBarPrefab; //the recharge bar
	public GameObject myPortalBarPrefab; //teleport progress bar
	
	private UiBar myCapacityBarScript;
	private UiBar myPortalBarScript;
	public float uiBarOffsetY=0.4f; //for developing purposes
	public bool eventDependent; //need event activation to make this portal operational
	public int openEventsToOpen=1;
	
	private int openEvent_cur;
	
	public virtual IEnumerator OnOpen()
	{
		// Only event-driven portals respond; after a short pause they get exactly one Charge step,
		// which does not cost the player cargo.
		if (!eventDependent)
			yield break;
		yield return new WaitForSeconds (0.5f);
		StartCoroutine(Charge ());
	}
	
	public virtual void OnTriggerEnter(Collider result)
	{
		// The enableOperation test stops a second player collider from restarting the fade-in
		// while the player is already inside.
		if (offline || enableOperation)
			return;

		if(result.CompareTag("Player"))
		{
			enableOperation = true;
			barIsVisible = true;
			if(myCapacityBarScript)
			{
				myCapacityBarScript.t.renderer.enabled = true;
				Common.tool.StartCoroutine(Common.tool.BarFade(myCapacityBarScript, 0, myCapacityBarScript.alpha_min, 0.2f));
			}
			if(myPortalBarScript)
			{
				myPortalBarScript.t.renderer.enabled = true;
				Common.tool.StartCoroutine(Common.tool.BarFade(myPortalBarScript, 0, myPortalBarScript.alpha_min, 0.2f));
			}
		}
	}
	
	public virtual void Online()
	{
		offline = false;
		barIsVisible = true;
		if(myCapacityBarScript)
		{
			myCapacityBarScript.t.renderer.enabled = true;
			Common.tool.StartCoroutine(Common.tool.BarFade(myCapacityBarScript, 0, myCapacityBarScript.alpha_min, 0.2f));
		}
		if(myPortalBarScript)
		{
			myPortalBarScript.t.renderer.enabled = true;
			Common.tool.StartCoroutine(Common.tool.BarFade(myPortalBarScript, 0, myPortalBarScript.alpha_min, 0.2f));
		}
	}

	public virtual IEnumerator OnTriggerExit(Collider result)
	{
		if (offline)
			yield break;
			
		// Leaving resets both charge and teleport progress. The two fades run one after the other
		// (0.4 s), and the bars count as hidden only after both, unless the player came back.
		if(result.CompareTag("Player"))
		{
			enableOperation = false;
			teleport_cur = 0;
			charging_cur = 0;
			if(myCapacityBarScript)
			{
				yield return Common.tool.StartCoroutine(Common.tool.BarFade(myCapacityBarScript, myCapacityBarScript.alpha_min, 0, 0.2f));
				// If the player came back in during the fade, OnTriggerEnter has already shown the
				// bars again, so hiding them here would leave them invisible while in use.
				if (enableOperation) yield break;
				myCapacityBarScript.t.renderer.enabled = false;
			}
			if(myPortalBarScript)
			{
				yield return Common.tool.StartCoroutine(Common.tool.BarFade(myPortalBarScript, myPortalBarScript.alpha_min, 0, 0.2f));
				if (enableOperation) yield break;
				myPortalBarScript.t.renderer.enabled = false;
			}
			barIsVisible = false;
			
		}
	}

	public virtual void Awake()
	{
		myTransform = transform;
		charging_cur = 0;
	}

	public virtual IEnumerator Charge()
	{
		// Each call adds one capacity_portion, moves only while there is room, and is clamped to
		// capacity_max. For example, with capacity_max 5 it takes five calls, about 2.5 s inside
		// the trigger.
		if (capacity_cur< capacity_max)
		{
			if(!eventDependent)
			{
				// When the player has less than one portion of cargo, nothing is charged and the
				// portal stays closed.
				if (Global.use.plr_bS.cS.cargo_cur < capacity_portion)
					yield break;
				
				Global.use.plr_bS.cS.cargo_cur = (int)Mathf.Max(Global.use.plr_bS.cS.cargo_cur  - capacity_portion, (float)0);
			}
			capacity_cur +=  capacity_portion;
			capacity_cur = Mathf.Min(capacity_cur, capacity_max);
			Common.sound.OnSound(16, 0.95f + UnityEngine.Random.value * 0.1f, myTransform.position);
		}
		
		// Reached both on the call that fills the last portion and on any later call once full;
		// the 0.75 s pause lets the sound and effects play before the portal goes active.
		if (capacity_cur >= capacity_max)
		{
			// wait a bit for a fx
			yield return new WaitForSeconds(0.75f);
			isActive = true; //ready to execute
		}
	}
	
	public virtual void Start()
	{
		if(Common.@object.soundOn)
			StartCoroutine(Beeper ());
		
		// Skips charging completely, so Update goes straight to the teleport branch.
		if (Global.use.allPortalsAreActive) isActive = true; //super effect
		
		if(offline)
			Common.tool.MeshColor(myTransform.Find("portal_panel"), Color.black);
		
		GameObject _g = null;
		if(myCapacityBarPrefab)
		{
			_g = Instantiate(myCapacityBarPrefab, myTransform.position, Quaternion.identity) as GameObject;
			myCapacityBarScript = _g.GetComponent(typeof(UiBar)) as UiBar;
			myCapacityBarScript.t.parent = myTransform;
			myCapacityBarScript.t.name = "ui_capacityBar";
			myCapacityBarScript.t.localRotation = Quaternion.identity;
			Common.tool.BarMeshColor(myCapacityBarScript, 0);
			myCapacityBarScript.t.renderer.enabled = false;
		}
		
		if(myPortalBarPrefab)
		{
			_g = Instantiate(myPortalBarPrefab, myTransform.position, Quaternion.identity) as GameObject;
			myPortalBarScript = _g.GetComponent(typeof(UiBar)) as UiBar;
			myPortalBarScript.t.parent = myTransform;
			myPortalBarScript.t.name = "ui_teleportbar";
			myPortalBarScript.t.localRotation = Quaternion.identity;
			Common.tool.BarMeshColor(myPortalBarScript, 0);
			// The teleport bar is placed once at a fixed offset with zero fill before being
			// hidden; Update later refreshes it only in the active branch.
			Global.use.UiBarUpdate (myTransform, -6.0f, myPortalBarScript, 0, true);
			myPortalBarScript.t.renderer.enabled = false;
		}

	}
	
	public virtual IEnumerator Beeper()
	{
		AudioSource source = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
		source.clip = Common.sound.sounds[14];
		source.loop = true;
		source.playOnAwake = false;
		var period = source.clip.length; //timing
		var pitch = 0.1f; //original
		var beepIsOn = false;
		
		while(true)
	    {
			// Tone and volume follow teleport progress: at a quarter of teleport_period the pitch
			// is 0.2 + 0.8 * 0.25 = 0.4 and the volume 0.475.
			if(isActive && enableOperation)
			{
				if(!beepIsOn)
					source.Play();
				
				beepIsOn = true;
				
				pitch = 0.2f + 0.8f * (teleport_cur/teleport_period);
				source.pitch = pitch;
				source.volume = 0.3f + 0.7f*(teleport_cur/teleport_period);
			}
			else
			{
				if(beepIsOn)
				{
					source.Stop();
					beepIsOn=false;
				}
			}
			// Waits one clip length stretched by pitch plus 0.1 s. While silent, the pitch keeps
			// its last value; at the starting 0.1 the check repeats every 0.1 + 10 × clip length
			// seconds.
			yield return new WaitForSeconds (0.1f + period/pitch);
		}
	}

	
	public virtual void Update ()
	{
		if (!isActive)
		{
			if(myCapacityBarScript && myCapacityBarScript.t && barIsVisible)
			{
				// Shows charge as a percentage, for example capacity_cur 2 of capacity_max 5 gives
				// 40.
				Global.use.UiBarUpdate (myTransform, uiBarOffsetY, myCapacityBarScript, capacity_cur*100/capacity_max, true);
				if(!eventDependent)
				{
					if(enableOperation)
					{
						// Leftover time is kept by subtracting the period rather than resetting
						// it, so the charge rate does not drift with frame timing.
						charging_cur += Time.deltaTime * Common.tool.gameTimeScale;
						if(charging_cur > charging_period)
						{
							charging_cur -= charging_period;
							StartCoroutine(Charge());
						}
					}
				}
			}
		}
		else
		{
			if(!barIsVisible)
				return;
			
			if(Common.tool.gameTimeScale != 0)
			Global.use.UiBarUpdate (myTransform, -6.0f, myPortalBarScript, teleport_cur*100/teleport_period, true);
			if(enableOperation)
			{
				// The factor is |4 − distance| / 4. At the centre it is 1; at 1 unit away it is
				// 0.75, so the 3 s teleport_period takes 4 s of scaled time.
				teleport_distance_mod =  Mathf.Abs(teleport_distance_max - Vector3.Distance(myTransform.position, Global.use._player.position)) / teleport_distance_max;
				teleport_cur += Time.deltaTime * Common.tool.gameTimeScale * teleport_distance_mod;
				// A dead player, tagged Corpse, never teleports even with a full bar.
				if(teleport_cur > teleport_period && !Global.use._player.CompareTag("Corpse"))
				{
					// The saved portal index only ever rises, and nothing is saved in the tutorial
					// level.
					if(Application.loadedLevelName != "tutorial" && indexTo > Common.@object.portalIndex)
						PlayerPrefs.SetInt("portalIndex", indexTo);
					// Cleared so this block runs once; the player must leave and re-enter before
					// it can run again.
					enableOperation = false;
					
					if(playerFxPrefab)
						Instantiate (playerFxPrefab, Global.use._player.position + Global.use._player.up*0.5f, Quaternion.identity);
					
					if(cameraFxPrefab)
						Instantiate(cameraFxPrefab, myTransform.position, Quaternion.identity);
					
					// The effect variant passed to FxStart depends on the loaded level.
					if(portalFx)
					if(Application.loadedLevelName=="tutorial")//alternative close anim.
						portalFx.GetComponent<Teleporter>().StartCoroutine(portalFx.GetComponent<Teleporter>().FxStart(4));
					else if(Application.loadedLevel==26)//alternative close anim.
						portalFx.GetComponent<Teleporter>().StartCoroutine(portalFx.GetComponent<Teleporter>().FxStart(5));
					else
						portalFx.GetComponent<Teleporter>().StartCoroutine(portalFx.GetComponent<Teleporter>().FxStart(0));
					
					Common.@object._hud.BroadcastMessage("ButtonDisable", 0);
					Common.@object._hud.BroadcastMessage("ButtonDisable", 3);
					Common.sound.OnSound(17, 0.2f + UnityEngine.Random.value * 0.05f);
				}
			}
		}
	}

	public virtual void Main() {}

}
