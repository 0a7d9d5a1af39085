/*
 * Runs a twelve-step tutorial driven by currentIndex, which indexes the helpers array built in
 * Start. The index advances from three places: leaving the trigger at step 0, entering it at step
 * 8 or 10, and OnHelperOff. Each advance broadcasts OnHelperOn from the root. That moves this
 * object to the step's position, resets the radar or keeps it, starts or stops the spawner, and
 * shows the step's text. Step 4 also runs a repeating self-targeting loop and reacts to pause.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class cHelper 
{
	public Vector3 pos;
	public bool beaconLocker;
	public GameObject prefab;
	public string description;
	public cHelper(Vector3 p, bool bl, GameObject pf, string d)
	{
		pos = p;
		beaconLocker = bl;
		prefab = pf;
		description = d;
	}
}

[System.Serializable]
public class Helper : MonoBehaviour
{
	private Transform root;
	private Collider col;
	
	public GameObject spawner;
	private GameObject portal;
	
	public GameObject prefabBeacon;
	public GameObject prefabTarget;
	public GameObject prefabCrystal;
	private Transform myTransform;
	
	public int currentIndex;
	public cHelper[] helpers;

	public void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player") {
			// Only the steps placed at the portal position (8 and 10) advance on entry.
			if (currentIndex == 8 || currentIndex == 10) {
				currentIndex++;
				myTransform.position = Vector3.zero;
				root.BroadcastMessage("OnHelperOn");
			}
		}
	}
	
	public void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player" && currentIndex == 0) {
			currentIndex++;
			myTransform.position = Vector3.zero;
			root.BroadcastMessage("OnHelperOn");
		}
	}
	
	public IEnumerator OnHelperOn()
	{
		// The step's position comes from helpers, so the trigger follows the tutorial.
		myTransform.position = helpers[currentIndex].pos;
		
		// Reset Radar if current position is not a 'BeaconLocker'
		if (!helpers[currentIndex].beaconLocker) Global.use._player.SendMessage("OnRadarReset");
		
		if (helpers[currentIndex].prefab) spawner.BroadcastMessage("OnStartFromHelper", helpers[currentIndex].prefab);
		else spawner.SendMessage("OnStop");

		// The text waits 0.66 seconds, after the spawner has been told.
		yield return new WaitForSeconds(0.66f);

		// Step 0 shows tutorial text 12 instead of text 0 when anchoredOn is set, so tutorial
		// needs at least 13 entries.
		if (Common.@object.anchoredOn && currentIndex == 0) root.BroadcastMessage("OnShowHelper", Common.perks.tutorial[12]);
		else root.BroadcastMessage("OnShowHelper", helpers[currentIndex].description);

		root.BroadcastMessage("ResetButton", 10);
	}
	
	public IEnumerator OnPause(bool _pause)
	{
		// tempIndex lets the text be shown again only if the step did not change during the 0.5
		// second wait.
		int tempIndex = currentIndex;
		if (currentIndex == 4) {
			if (_pause) root.BroadcastMessage("ButtonEnable", -8);
			else {
				// Resuming at step 4 with zero bounty finishes the step; OnHelperOff moves it to
				// step 5.
				if (Global.use.bounty == 0) OnHelperOff();
				root.BroadcastMessage("ButtonDisable", -8);
			}
		}
		if (_pause) yield break;
		yield return new WaitForSeconds(0.5f);
		// The bounds check covers the index moving past the last step.
		if (tempIndex == currentIndex && currentIndex < helpers.Length) root.BroadcastMessage("OnShowHelper", helpers[currentIndex].description);
	}
	
	public IEnumerator SelfTargeting()
	{
		// Each 0.33 seconds sends a radar target 0.5 units in front of the player, and stops once
		// the step leaves 4.
		while (currentIndex == 4) {
			Global.use._player.SendMessage("OnRadarTarget", Global.use._player.position + Global.use._player.forward * 0.5f);
			yield return new WaitForSeconds(0.33f);
		}
	}

	public void OnHelperOff()
	{
		currentIndex++;
		// Past step 11 nothing is broadcast, so the tutorial simply ends.
		if (currentIndex < helpers.Length) root.BroadcastMessage("OnHelperOn");
		if (currentIndex == 4) StartCoroutine(SelfTargeting());
	}
	
	public void HelperInit ()
	{
		helpers = new cHelper[12];
		helpers[0] = new cHelper(Global.use._player.position, false, null, Common.perks.tutorial[0]);
		helpers[1] = new cHelper(Vector3.zero, true, prefabBeacon, Common.perks.tutorial[1]);
		helpers[2] = new cHelper(Vector3.zero, true, prefabBeacon, Common.perks.tutorial[2]);
		helpers[3] = new cHelper(Vector3.zero, true, prefabBeacon, Common.perks.tutorial[3]);
		helpers[4] = new cHelper(Vector3.zero, false, null, Common.perks.tutorial[4]);
		helpers[5] = new cHelper(Vector3.zero, true, prefabTarget, Common.perks.tutorial[5]);
		helpers[6] = new cHelper(Vector3.zero, true, prefabTarget, Common.perks.tutorial[6]);
		helpers[7] = new cHelper(Vector3.zero, true, prefabTarget, Common.perks.tutorial[7]);
		// Steps 8 and 10 use portal, so Awake must have found portal_out before this runs.
		helpers[8] = new cHelper(portal.transform.position, false, null, Common.perks.tutorial[8]);
		helpers[9] = new cHelper(Vector3.zero, true, prefabCrystal, Common.perks.tutorial[9]);
		helpers[10] = new cHelper(portal.transform.position, false, null, Common.perks.tutorial[10]);
		helpers[11] = new cHelper(Vector3.zero, false, null, Common.perks.tutorial[11]);
	}
	
	public void Awake()
	{
		root = transform.root;
		myTransform = transform;
		portal = GameObject.Find("portal_out");
		col = (SphereCollider)GetComponent(typeof(SphereCollider));
	}
	
	public void Start()
	{
		HelperInit();
	}
	
	public void Main() {}
}
