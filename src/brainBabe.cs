/// <summary>
/// Drives one unit through the Panic, Wait, Home, Attack and Evade states held in the shared
/// UnitInit, deciding each state on a timed Sensor loop. Awake caches the UnitInit and kb
/// components, and Start then uses them to look up scene objects named "portal_out" and "parasite",
/// create the node, anchor and signal sprite, and start OnAim and Sensor. Sensor picks the state
/// from distance to the player, alignment with the parasite, cargo and portal status, and it moves
/// uS.myNode and uS.myTarget for movement code elsewhere. Update, running every frame, moves cargo
/// from the player through Charge while the player stays close. Shot and EvadeState are the other
/// transitions.
/// </summary>
[System.Serializable]
public class BrainBabe : UnityEngine.MonoBehaviour
{
	private State state;

	private UnityEngine.Transform myTransform;

	private UnityEngine.Transform mySignal;

	public UnityEngine.GameObject myBarPrefab;

	private UiBar myBarScript;

	/// <summary>
	/// Cosine between the unit's and the sound transform's direction from the world origin. Update
	/// uses it to hide the mesh below 0.1.
	/// </summary>
	private float dot;

	/// <summary>
	/// Seconds between Sensor ticks: 1 from the constructor, and 3 once EvadeState runs.
	/// </summary>
	private float period;

	private UnitInit uS;

	private kb cS;

	public BoltStyle trailStyle;

	private float trailScale;

	private bool enableOperation;

	private bool barIsVisible;

	/// <summary>
	/// Close-range time gathered by Update toward the next Charge. Sensor resets it to 0 whenever
	/// the player is 2 or more units away.
	/// </summary>
	private float charging_cur;

	private float charging_period;

	private UnityEngine.GameObject tempGO;

	private PortalInit portalScript;

	private UnityEngine.Transform parasite;

	/// <summary>
	/// vOffset_res is the newly picked pair, and vOffset is its difference from vOffset_prev. Since
	/// both start at zero, the first difference equals the first pick.
	/// </summary>
	private UnityEngine.Vector2 vOffset;

	private UnityEngine.Vector2 vOffset_res;

	private UnityEngine.Vector2 vOffset_prev;

	/// <summary>
	/// Counts Sensor ticks, so that in Panic a signal fires at most every second tick.
	/// </summary>
	private int counter;

	/// <summary>
	/// Stops overlapping Charge runs from starting the "up" transition twice while its animation
	/// plays.
	/// </summary>
	private bool onTransition;

	private UnityEngine.Vector2 vCircle;

	private float angle;

	/// <summary>
	/// Counts consecutive ticks spent within 2 units of an inactive portal. At 2 it acts on the
	/// portal and resets.
	/// </summary>
	private int portalCounter;

	private float to_player;

	public BrainBabe ()
	{
		period = 1f;
		trailStyle = BoltStyle.None;
		trailScale = 1f;
		charging_period = 0.5f;
	}

	public virtual void OnPush (UnityEngine.Vector3 _direction)
	{
		// Removes the part of the push along the unit's local up axis, so that only its local
		// horizontal part is added.
		_direction = myTransform.InverseTransformDirection (_direction);
		_direction.y = 0;
		_direction = myTransform.TransformDirection (_direction);
		// Adds the push to the current evade vector and caps the sum at length 0.5. Example: a
		// sum of (2, 0, 0) becomes (0.5, 0, 0), and (-2, 0, 0) becomes (-0.5, 0, 0).
		uS.vDirection_evade = UnityEngine.Vector3.ClampMagnitude (uS.vDirection_evade + _direction, 0.5f);
	}

	public virtual void OnTriggerStay (UnityEngine.Collider result)
	{
		// On these layers the evade vector is replaced by a unit vector pointing away from the
		// other collider, whereas OnPush adds to it.
		if (result.gameObject.layer == 13 || result.gameObject.layer == 14
		    || result.gameObject.layer == 9)
		    if ((bool)uS.myAnchor)
		        uS.vDirection_evade = (myTransform.position - result.transform.position).normalized;
		return;
	}

	public virtual void OnLevelUp ()
	{
		// Resets all stats to their start values. Start calls this before anything else changes
		// them.
		cS.health_max = cS.health_start;
		cS.hp_regen_rate = cS.hp_regen_start;
		uS.mySpeed_max = uS.mySpeed_start;
		uS.myAgility = uS.myAgility_start;
		uS.trackingSpeed = uS.tracking_start;
		cS.cargo_max = cS.cargo_start;
	}

	public virtual System.Collections.IEnumerator SignalTranslator (UnityEngine.Vector3 _v, float _f, float _t)
	{
		// Movement is measured from the position when the coroutine starts. t grows by _t per
		// scaled second, so _t = 0.75 runs about 1.33 s, and scale goes from 0.5 to 0.5 + _f. The
		// last frame can push t a little past 1.
		UnityEngine.Vector3 p = mySignal.position;
		float t;
				
		t = default(float);
		while (t < 1f) {
			t += Common.tool.gameTimeScale * UnityEngine.Time.deltaTime * _t;
			mySignal.localScale = UnityEngine.Vector3.one * (0.5f + _f * t);
			mySignal.position = p + _v * t;
			yield return null;
		}
		yield break;
	}

	public virtual void Signaller ()
	{
		counter = checked (counter + 1);
		if (uS.state == State.Panic && counter >= 2) {
			counter = 0;
			// Random.Range with ints excludes its max, so y is 3 to 7. Example: with prev (6, 3)
			// and res (6, 5), vOffset is (0, 2), and MeshCustom gets (0, -0.25).
			vOffset_res = new UnityEngine.Vector2 (6f, 3f + (float)UnityEngine.Random.Range (0, 5));
			vOffset = vOffset_res - vOffset_prev;
			vOffset_prev = vOffset_res;
			Common.tool.MeshCustom (mySignal, UnityEngine.Color.white, new UnityEngine.Vector2 (vOffset.x / 8, -vOffset.y / 8));
			Common.tool.StartCoroutine_Auto (Common.tool.MeshFlash (mySignal, UnityEngine.Color.white, 0.2f, 0.7f, 0.6f));
			mySignal.rotation = Common.@object._camera.rotation;
			mySignal.position = myTransform.position;
			StartCoroutine_Auto (SignalTranslator (myTransform.up * 1.2f, 2.7f, 0.75f));
		}
		// In Wait a signal fires on every tick. It starts 1.5 units above the unit and moves 4
		// units toward the player over about one second.
		if (uS.state == State.Wait) {
			vOffset_res = new UnityEngine.Vector2 (6f, 3f + (float)UnityEngine.Random.Range (0, 5));
			vOffset = vOffset_res - vOffset_prev;
			vOffset_prev = vOffset_res;
			Common.tool.MeshCustom (mySignal, UnityEngine.Color.white, new UnityEngine.Vector2 (vOffset.x / 8, -vOffset.y / 8));
			Common.tool.StartCoroutine_Auto (Common.tool.MeshFlash (mySignal, UnityEngine.Color.white, 0.2f, 0.4f, 0.2f));
			mySignal.rotation = Common.@object._camera.rotation;
			mySignal.position = myTransform.position + myTransform.up * 1.5f;
			StartCoroutine_Auto (SignalTranslator (4f * (Global.use._player.position - mySignal.position).normalized, 1f, 1f));
			Common.sound.OnSound (38, 0.7f + UnityEngine.Random.value * 0.1f, myTransform.position);
		}
	}

	public virtual System.Collections.IEnumerator OnAim ()
	{
		for (;;) {
			if ((bool)uS.myTarget) {
				// The aim point sits 2 units along the target's up. With no target, it is 5 units
				// ahead and tracking runs at half speed. Both are refreshed every 0.1 s.
				uS.vTargetPos = uS.myTarget.position + uS.myTarget.up * 2;
				uS.tracking_cur = uS.trackingSpeed;
			} else {
				uS.vTargetPos = myTransform.forward * 5 + myTransform.position;
				uS.tracking_cur = uS.trackingSpeed * 0.5f;
			}
			yield return new UnityEngine.WaitForSeconds (0.1f);
		}
	}

	public virtual void Awake ()
	{
		myTransform = transform;
		charging_cur = 0;
		uS = (UnitInit) GetComponent (typeof(UnitInit));
		cS = (kb) GetComponent (typeof(kb));
		vOffset_prev = vOffset;
	}

	public virtual void Start ()
	{
		cS.CommonInit ();
		tempGO = UnityEngine.GameObject.Find ("portal_out");
		portalScript = (PortalInit) tempGO.GetComponent (typeof(PortalInit));
		tempGO = UnityEngine.GameObject.Find ("parasite");
		parasite = tempGO.transform.Find ("eyes");
		uS.closingDistance = uS.sensorDistance_min;
		cS.animS.OnStart ();
		OnLevelUp ();
		uS.StartCoroutine_Auto (uS.StartInit ());
		StartCoroutine_Auto (OnAim ());
		if ((bool)myBarPrefab) {
			// The bar is parented to the unit. Update only drives the bar and charging while the
			// bar and its transform exist.
			UnityEngine.GameObject instance = UnityEngine.Object.Instantiate (myBarPrefab, myTransform.position, myTransform.rotation)
			                                  as UnityEngine.GameObject;
			myBarScript = (UiBar)instance.GetComponent (typeof(UiBar));
			myBarScript.t.parent = myTransform;
			Common.tool.StartCoroutine_Auto (Common.tool.BarFade (myBarScript, myBarScript.alpha_max, myBarScript.alpha_min, 0.5f));
		}
		cS.unitSize = cS.unitSize * 2;
		uS.myHeight_goal = uS.myHeight_default;
		uS.myNode = UnityEngine.Object.Instantiate (Global.use.nodePrefab.transform, myTransform.position, myTransform.rotation)
		            as UnityEngine.Transform;
		uS.myNode.parent = Global.use._markers.transform;
		uS.myMarker = uS.myNode;
		uS.myAnchor = UnityEngine.Object.Instantiate (Global.use.myAnchorPrefab, myTransform.position, myTransform.rotation) as UnityEngine.Transform;
		uS.myAnchor.parent = Global.use._anchors.transform;
		if (!Global.use.debugDraw)
		    uS.myAnchor.renderer.enabled = false;
		uS.vDirection_evade = UnityEngine.Vector3.zero;
		uS.stayOnSurface = false;
		if (trailStyle != BoltStyle.None)
		    Common.tesla.InitTrail (trailStyle, myTransform, trailScale);
		tempGO = UnityEngine.Object.Instantiate (Global.use.spriteZ, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity) as UnityEngine.GameObject;
		mySignal = tempGO.transform;
		// Sensor starts last, after the node, anchor, portal and parasite references it reads have
		// been set.
		uS.state = State.Panic;
		cS.animS.animSpeedCoeff = 1f;
		StartCoroutine_Auto (Sensor ());
	}

	public virtual System.Collections.IEnumerator Charge ()
	{
		// Takes one cargo from the player, or stops at once if the player has none. Example: with
		// max 3 and the player holding 5, three calls fill the unit and leave the player with 2.
		if (cS.cargo_cur < cS.cargo_max) {
			if (Global.use.plr_bS.cS.cargo_cur < 1)
			    yield break;
			Global.use.plr_bS.cS.cargo_cur = UnityEngine.Mathf.Max (checked (Global.use.plr_bS.cS.cargo_cur - 1), 0);
			cS.cargo_cur = UnityEngine.Mathf.Min (checked (cS.cargo_cur + 1), cS.cargo_max);
			Common.sound.OnSound (22, 1f + UnityEngine.Random.value * 0.1f, myTransform.position);
		}
		// Once full in Panic, the unit plays "up" and waits the clip's length, then enters Home
		// with animation at a third of its speed.
		if (cS.cargo_cur >= cS.cargo_max && uS.state == State.Panic && !onTransition) {
			onTransition = true;
			cS.animS.animation.CrossFade ("up");
			yield return new UnityEngine.WaitForSeconds (cS.animS.animation ["up"].clip.length);
			uS.state = State.Home;
			cS.animS.animSpeedCoeff = 0.33f;
			onTransition = false;
		}
	}

	public virtual UnityEngine.Vector3 GetRandomDirection (float _length)
	{
		// Picks a uniform angle and returns a horizontal X/Z vector of the given length. Sensor
		// passes it through TransformPoint, so the offset is around the unit.
		angle = UnityEngine.Random.value * UnityEngine.Mathf.PI * 2;
		vCircle.x = UnityEngine.Mathf.Cos (angle);
		vCircle.y = UnityEngine.Mathf.Sin (angle);
		return new UnityEngine.Vector3 (vCircle.x, 0, vCircle.y) * _length;
	}

	public virtual System.Collections.IEnumerator BeaconCreate ()
	{
		tempGO = UnityEngine.Object.Instantiate (Global.use.spriteZ, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity)
		         as UnityEngine.GameObject;
		UnityEngine.Transform beacon = tempGO.transform;
		Common.tool.MeshCustom (beacon, UnityEngine.Color.black, new UnityEngine.Vector2 (0.625f, -0.875f));
		Common.tool.StartCoroutine_Auto (Common.tool.MeshColorFade (beacon, UnityEngine.Color.white, 0f, 1f, 2f));
		beacon.parent = myTransform;
		beacon.localPosition = new UnityEngine.Vector3 (0, cS.unitCenter, 0);
		beacon.localScale = beacon.localScale * 3f;
		// Turns the beacon to face the camera every frame for as long as the unit's transform
		// exists.
		while ((bool)myTransform) {
			beacon.rotation = Common.@object._camera.rotation;
			yield return null;
		}
		yield break;
	}

	public virtual void EvadeState ()
	{
		period = 3f;
		// Evade fills cargo, slows the unit to 2 and sends the node one unit above the portal
		// along its up.
		cS.cargo_cur = cS.cargo_max;
		uS.state = State.Evade;
		uS.mySpeed_max = 2f;
		uS.myHeight_goal = 2.2f;
		uS.closingDistance = 0.5f;
		uS.myNode.position = portalScript.myTransform.position + portalScript.myTransform.up;
		uS.myTarget = Global.use._player;
		StartCoroutine_Auto (BeaconCreate ());
	}

	public virtual void Shot ()
	{
		// Acts only in Attack. It fires at a point 6 units in front of the parasite's eyes, uses
		// one cargo without going below 0, and returns to Home.
		if (uS.state == State.Attack) {
			cS.animS.animation.CrossFade ("shot");
			Common.tesla.InitBolt (BoltStyle.BabeShot, uS.myGun.position - uS.myGun.forward * 1f, parasite.position + parasite.forward * 6f);
			Common.sound.OnSound (3, 1.3f + 0.2f * UnityEngine.Random.value, myTransform.position);
			cS.cargo_cur = UnityEngine.Mathf.Max (checked (cS.cargo_cur - 1), 0);
			uS.state = State.Home;
			parasite.root.GetComponent<Parasite> ().KickBack ();
		}
	}

	public virtual System.Collections.IEnumerator Sensor ()
	{
		for (;;) {
			Signaller ();
			to_player = UnityEngine.Vector3.Distance (myTransform.position, Global.use._player.position);
			// Charging happens only within 2 units of the player. Moving away also throws away the
			// time already gathered.
			if (to_player < 2)
			    enableOperation = true;
			else {
				enableOperation = false;
				charging_cur = 0;
			}
			if (uS.state != State.Panic)
			    if (uS.state != State.Attack && uS.state != State.Evade) {
				// A dot above 0.98 means the unit and the parasite lie within about 11.5 degrees
				// of each other as seen from the world origin. Empty cargo sends the unit into
				// Panic; otherwise it attacks from a random point 9 units away.
				if (UnityEngine.Vector3.Dot (myTransform.position.normalized, parasite.position.normalized) > 0.98f)
				    if (cS.cargo_cur == 0) {
					uS.state = State.Panic;
					cS.animS.animSpeedCoeff = 1f;
					uS.myNode.position = myTransform.position;
					uS.myTarget = null;
					portalCounter = 0;
				} else {
					uS.state = State.Attack;
					uS.myTarget = parasite;
					uS.myNode.position = Global.use.PointOnGround (myTransform.TransformPoint (GetRandomDirection (9f)), UnityEngine.Vector3.zero, uS.myHeight_default);
					portalCounter = 0;
				}
				else if (to_player > 8) {
					portalCounter = 0;
					uS.state = State.Wait;
					uS.myNode.position = Global.use._player.position;
					uS.myTarget = Global.use._player;
				} else if (to_player < 6) {
					uS.state = State.Home;
					uS.myNode.position = portalScript.myTransform.position;
					uS.myTarget = portalScript.myTransform;
					// Near an active portal the unit switches to Evade. Near an inactive one,
					// every second tick brings an offline portal online or starts its Charge.
					if (UnityEngine.Vector3.Distance (myTransform.position, portalScript.myTransform.position) < 2)
					    if (portalScript.isActive) {
						EvadeState ();
					} else {
						portalCounter = checked (portalCounter + 1);
						if (portalCounter > 1 && !portalScript.isActive) {
							if (portalScript.offline) {
								portalScript.Online ();
								Common.tool.StartCoroutine_Auto (Common.tool.MeshColorFade (portalScript.myTransform.Find ("portal_panel"), UnityEngine.Color.white,
										0f, 1f, 2f));
							} else {
								portalScript.StartCoroutine_Auto (portalScript.Charge ());
							}
							portalCounter = 0;
						}
					}
				} else {
					portalCounter = 0;
					uS.state = State.Wait;
					uS.myTarget = Global.use._player;
					uS.myNode.position = myTransform.position;
				}
				// These states clear the flag on every tick, and Evade sets it on every tick.
				portalScript.isActive = false;
			} else {
				// Attack and Evade both reach here, but Shot only acts in Attack once the unit is
				// within 2 units of its node.
				if (UnityEngine.Vector3.Distance (myTransform.position, uS.myNode.position) < 2)
				    Shot ();
				if (uS.state == State.Evade)
				    portalScript.isActive = true;
			}
			Global.use.plr_bS.uS.OnRadarTarget (cS.locatorGun.position);
			yield return new UnityEngine.WaitForSeconds (period);
		}
	}

	public virtual void Update ()
	{
		uS.AnchorUpdate ();
		uS.UnitUpdate ();
		if ((bool)myBarScript && (bool)myBarScript.t) {
			// Integer division is done before the float cast. Example: cargo 2 of 3 gives 200/3 =
			// 66, so the bar shows 66 rather than 66.7.
			Global.use.UiBarUpdate (myTransform, 0.4f, myBarScript, (float)(checked (cS.cargo_cur * 100) / cS.cargo_max), true);
			if (enableOperation) {
				charging_cur += UnityEngine.Time.deltaTime * Common.tool.gameTimeScale;
				if (charging_cur > charging_period) {
					// Subtracting instead of zeroing carries leftover time into the next Charge
					// period.
					charging_cur -= charging_period;
					StartCoroutine_Auto (Charge ());
				}
			}
		}
		// Height eases toward the goal and stops once within 0.05, which avoids endless small
		// steps.
		if (!(UnityEngine.Mathf.Abs (uS.myHeight_cur - uS.myHeight_goal) <= 0.05f))
		    uS.myHeight_cur = UnityEngine.Mathf.Lerp (uS.myHeight_cur, uS.myHeight_goal, 1f * Common.tool.gameTimeScale * UnityEngine.Time.deltaTime);
		dot = UnityEngine.Vector3.Dot (myTransform.position.normalized, Common.sound.myTransform.position.normalized);
		// The two branches use strict comparisons, so a dot of exactly 0.1 leaves visibility
		// unchanged.
		if (uS.visible && dot < 0.1f) {
			uS.visible = false;
			uS.smr.enabled = false;
		} else if (!uS.visible && dot > 0.1f) {
			uS.visible = true;
			uS.smr.enabled = true;
		}
	}

	public virtual void Main ()
	{
	}
}
