/*
 * Moves a camera object that bobs gently along its z axis, shifts with accelerometer input, glides
 * toward a goal point during a jump, and loads the next scene once a fade finishes. Awake makes
 * sure one "_immortal" object exists. Start asks the splash object to fade with 0. Splasher stores
 * a load mode and asks for fade 1. OnFadedIn then loads the menu when that mode is 4, otherwise
 * the current portal's target scene.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Finish : MonoBehaviour
{
	public float waitTime = 0.5f;
	public bool bLevelStart;
	public GameObject immortal;

	private Transform myTransform;
	private Vector3 vPos_cur; // current position
	private Vector3 vPos_goal; // goal position

	float counter;
	float amplitude = 1f;

	//------------------------------------------
	public virtual void OnFadedIn()
	{
		// Mode 4 goes to the menu, and the mode is reset to 0 so a later fade takes the portal
		// path.
		if (Common.@object.loadNonPlayable == 4)
		{
			Common.@object.loadNonPlayable = 0;
			Application.LoadLevel("menu");
		}
		else Application.LoadLevel(Common.@object.portals[Common.@object.portalIndex].sceneToIndex);
	}
	//------------------------------------------
	public virtual void Splasher( int _param )
	{
		Common.@object.loadNonPlayable = _param;
		Common.@object._splash.BroadcastMessage("Fader", 1);
	}
	//------------------------------------------
	public virtual void Awake()
	{
		// An existing instance is reinitialised instead of spawning a duplicate.
		GameObject io = GameObject.Find("_immortal");
		if (!io)
		{
			io = Object.Instantiate(immortal, Vector3.zero, Quaternion.identity) as GameObject;
			io.transform.name = "_immortal";
		}
		else io.SendMessage("Reinit");

		myTransform = transform;
		// Current and goal both start at the placed position, so the object stays put until
		// SetGoal and OnJump.
		vPos_goal = myTransform.position;
		vPos_cur = vPos_goal;
	}
	//------------------------------------------
	public virtual void Start()
	{
		Common.@object._splash.BroadcastMessage("Fader", 0);

		if (Application.loadedLevelName == "options")
			Common.tool.StartCoroutine_Auto(Common.tool.ShowStartText(14));
	}
	//------------------------------------------
	public virtual void SetGoal( Vector3 _v )
	{
		vPos_goal = _v;
	}
	//------------------------------------------
	public virtual IEnumerator OnJump()
	{
		Splasher(0);

		Vector3 vPos = vPos_cur;
		float time = 0;

		while( true )
		{
			// The Lerp factor grows by 0.33 per second and reaches the goal after about 3 seconds;
			// Lerp clamps it there while the field of view keeps widening.
			time += 0.33f * Time.deltaTime;
			vPos_cur = Vector3.Lerp( vPos, vPos_goal, time );
			camera.fieldOfView = camera.fieldOfView + time * 1.1f;

			yield return null;
		}
	}
	//------------------------------------------
	public virtual void Update()
	{
		// At 17.7 degrees per second one bob cycle takes about 20 seconds.
		counter += 17.7f * Time.deltaTime;
		if( counter > 360 ) counter -= 360;

		myTransform.position = vPos_cur +
			new Vector3(0, 0, amplitude * Mathf.Sin( Mathf.Deg2Rad * counter ) ) +
			new Vector3(-Common.input.vAccel_res.y, Common.input.vAccel_res.x, -Common.input.vAccel_res.z) * 1f;

		Common.@object._skybox.position = myTransform.position;
	}
	//------------------------------------------
	public virtual void Main( )
	{

	}
}
