/*
 * Reads touch or mouse input each frame into smoothed direction vectors, keeps an on-screen anchor
 * point for a virtual pad, and forwards presses and releases to the HUD. Update drives everything:
 * it samples acceleration, picks GetControllerData or GetTouchData by the shared mouseControlled
 * flag, then uses onTouch to manage idle time, anchor placement and HUD messages. ProcessPad turns
 * the first touch's offset from vAnchorPos into a pad vector no longer than 1, so the anchor that
 * Update places on earlier frames feeds the pad on later ones.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityScript.Lang;

[Serializable]
public class InputController : MonoBehaviour {
	[NonSerialized]
	public Vector2 vMouseAxis;
	[NonSerialized]
	public Vector3 vMousePos;
	[NonSerialized]
	public bool vMouseButton0;
	[NonSerialized]
	public bool vMouseButton1;
	[NonSerialized]
	public object vMouseWheel;
	[NonSerialized]
	public float controllerRotation;
	[NonSerialized]
	public Vector3 vTouchFirst;
	[NonSerialized]
	public Vector3 vTouchSecond;
	[NonSerialized]
	public Vector3 vAnchorPos;
	[NonSerialized]
	public Vector3 vAnchorPosWorld;
	[NonSerialized]
	public Vector2 vDpadPosFixed;
	[NonSerialized]
	public bool dPadEnabled;
	[NonSerialized]
	public Vector2 vTouchCenterPos;
	[NonSerialized]
	public Vector2 vTouchFirstPos;
	[NonSerialized]
	public Vector2 vTouchSecondPos;
	[NonSerialized]
	public Vector3 vAccel_res;
	[NonSerialized]
	public int onTouch;
	private float deltaClamp = 16.0f;
	private float clampCoeff = 2.0f;
	/// <summary>
	/// Set in Awake to a quarter of the screen height; both the pad radius and the pad scaling
	/// divisor.
	/// </summary>
	private float resolutionCoeff;
	[NonSerialized]
	public float inactivePeriod;
	[NonSerialized]
	public bool offline;
	private bool landscapeLeft;
	private bool touched;
	private bool touched2;
	/// <summary>
	/// Raycasts in TraceHUD only hit layer 12.
	/// </summary>
	private LayerMask layerMask = (1 << 12);
	private RaycastHit hit;
	private Ray ray;
	private Vector3 vTouchDelta = Vector3.zero;
	/// <summary>
	/// Caps each axis of a raw delta to ±deltaClamp (16) so one large frame delta cannot dominate
	/// the lerp.
	/// </summary>
	public virtual Vector3 GetClampedV3(Vector2 v2) { return new Vector3(Mathf.Clamp(v2.x, -deltaClamp, deltaClamp), Mathf.Clamp(v2.y, -deltaClamp, deltaClamp)); }
	/// <summary>
	/// Screen orientation is reassigned only when the device turns to the side opposite the one
	/// recorded in landscapeLeft, not on every frame.
	/// </summary>
	public virtual void GetOrientation () {
	if (Input.deviceOrientation == DeviceOrientation.LandscapeRight && !landscapeLeft) {
		Screen.orientation = ScreenOrientation.LandscapeRight;
		landscapeLeft = true;
	} else if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft && landscapeLeft) {
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		landscapeLeft = false;
	}
}

public virtual void ProcessPad() {
	// With anchoredOn, a touch farther than resolutionCoeff from the anchor turns the pad off and
	// zeroes its output.
	if (Common.@object.anchoredOn) {
		if ((vTouchFirstPos - (Vector2)vAnchorPos).magnitude > resolutionCoeff) {
			vTouchFirst = Vector3.zero;
			dPadEnabled = false;
		} else {
			// Example: screen height 800 gives resolutionCoeff 200; an offset of 100 px yields
			// 0.88, while 150 px yields 1.32 and is clamped to 1.
			vTouchFirst = Vector3.ClampMagnitude((1.76f * (vTouchFirstPos - (Vector2)vAnchorPos))/resolutionCoeff, 1.0f);
			dPadEnabled = true;
		}
	} else {
		vTouchFirst = Vector3.ClampMagnitude((1.76f * (vTouchFirstPos - (Vector2)vAnchorPos))/resolutionCoeff, 1.0f);
	}
}

public virtual void GetTouchData() {
	onTouch = Input.touchCount;
	if (onTouch != 0) {
		vTouchFirstPos = Input.GetTouch(0).position;
		if (!Common.@object.dPadOn) {
			vTouchFirst = Vector3.Lerp(vTouchFirst, GetClampedV3(Input.GetTouch(0).deltaPosition), clampCoeff * Time.deltaTime);
		} else ProcessPad();
	} else vTouchFirst = Vector3.Lerp(vTouchFirst, Vector3.zero, 8 * Time.deltaTime);
	if (onTouch > 1) {
		vTouchSecondPos = Input.GetTouch(1).position;
		vTouchSecond = Vector3.Lerp(vTouchSecond, GetClampedV3(Input.GetTouch(1).deltaPosition), clampCoeff * Time.deltaTime);
		// During a two-finger gesture each vector keeps only its dominant axis; on a tie x is
		// zeroed.
		if (Mathf.Abs(vTouchFirst.x) > Mathf.Abs(vTouchFirst.y)) vTouchFirst.y = 0;
		else vTouchFirst.x = 0;
		if (Mathf.Abs(vTouchSecond.x) > Mathf.Abs(vTouchSecond.y)) vTouchSecond.y = 0;
		else vTouchSecond.x = 0;
	} else vTouchSecond = Vector3.Lerp(vTouchSecond, Vector3.zero, 8 * Time.deltaTime);
	GetOrientation();
}

public virtual void GetControllerData() {
	// The Fire1 button stands in for a single touch, so onTouch is only ever 0 or 1 here.
	if (Input.GetButton("Fire1"))
		onTouch = 1;
	else onTouch = 0;
	vTouchFirstPos = Input.mousePosition;
	if (onTouch != 0) {
		// Mouse axes are scaled by 8 before clamping to bring them toward touch-delta magnitudes.
		if (!Common.@object.dPadOn) vTouchFirst = Vector3.Lerp(vTouchFirst, GetClampedV3(new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")) * 8.0f), clampCoeff * Time.deltaTime);
		else ProcessPad();
	} else vTouchFirst = Vector3.Lerp(vTouchFirst, Vector3.zero, 8 * Time.deltaTime);
}

public virtual void TraceHUD(Vector3 _from) {
	ray = Common.@object._hud.camera.ScreenPointToRay(_from);
	// A hit within 2 units on the layer gets OnPress; a miss broadcasts OnFirstTouch to the whole
	// HUD instead.
	if (Physics.Raycast(ray, out hit, 2.0f, layerMask)) {
		hit.collider.SendMessage("OnPress", SendMessageOptions.DontRequireReceiver);
	} else Common.@object._hud.BroadcastMessage("OnFirstTouch", SendMessageOptions.DontRequireReceiver);
}

public virtual void GetAcceleration() {
	vAccel_res = Vector3.Lerp(vAccel_res, Input.acceleration, Time.deltaTime * 1);
}

public virtual void Awake() {
	vTouchCenterPos = new Vector2(Screen.width, Screen.height) * 0.5f;
	vDpadPosFixed = new Vector2(Screen.height, Screen.height) * 0.2f;
	resolutionCoeff = Screen.height/4.0f;
}

public virtual void Update() {
	GetAcceleration();
	if (Common.tool.mouseControlled) GetControllerData();
	else GetTouchData();
	// The offline freeze lasts only until the next touch clears the flag below.
	if (offline) Common.tool.gameTimeScale = 0;
	if (onTouch != 0) {
		inactivePeriod = 0;
		offline = false;
	} else inactivePeriod += Common.tool.gameTimeScale * Time.deltaTime;
	if (onTouch != 0) {
		// Runs once per press: places the anchor at the touch point unless it is fixed, then
		// traces the HUD.
		if (!touched) {
			if (!Common.@object.anchoredOn) {
				vAnchorPos = vTouchFirstPos;
				vAnchorPosWorld = Common.@object._hud.camera.ScreenToWorldPoint(new Vector3(vAnchorPos.x, vAnchorPos.y, 0.4f));
			}
			touched = true;
			TraceHUD(vTouchFirstPos);
		}
		if (onTouch > 1) {
			if (!touched2) {
				touched2 = true;
				// The offset captured when the second finger lands keeps the anchor trailing the
				// first finger by the same amount while both stay down.
				vTouchDelta = vTouchFirstPos - (Vector2)vAnchorPos;
				TraceHUD(vTouchSecondPos);
			}
			if (!Common.@object.anchoredOn) {
				vAnchorPos = vTouchFirstPos - (Vector2)vTouchDelta;
				vAnchorPosWorld = Common.@object._hud.camera.ScreenToWorldPoint(new Vector3(vAnchorPos.x, vAnchorPos.y, 0.4f));
			}
		} else touched2 = false;
		// If the first finger drifts more than a third of the screen width from a free anchor, the
		// anchor jumps to the finger.
		if (!Common.@object.anchoredOn && Vector3.Distance(vAnchorPos, vTouchFirstPos) > Screen.width * 0.33f) {
			vAnchorPos = vTouchFirstPos;
			vAnchorPosWorld = Common.@object._hud.camera.ScreenToWorldPoint(new Vector3(vAnchorPos.x, vAnchorPos.y, 0.4f));
		}
	} else if (onTouch == 0 && touched) {
		Common.@object._hud.BroadcastMessage("OnRelease", SendMessageOptions.DontRequireReceiver);
		touched = false;
	}
	
}
public virtual void Main() {
}
}
