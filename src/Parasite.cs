/*
 * Drives an enemy that turns its body and tentacles in timed phases and shoots lightning from its
 * eyes while aggressive. Start caches each arm's mesh data, builds the shot and hit effects, and
 * launches Hunter, which loops forever running ChangePhase with the current aggro countdown.
 * ChangePhase starts Rotator coroutines and, for nonzero aggro, Fire, which keeps shooting while
 * onAttack holds. KickBack sets away, so the next phase turns to a camera-relative tilt instead of
 * the target. LateUpdate aims the spinning eyes at the player and scrolls and wobbles the arm
 * meshes.
 */
using System;
using Boo.Lang;
using UnityEngine;
using System.Collections;
using UnityScript.Lang;

[Serializable]
public class cParasiteArm
{
	public Transform transform;
	public Mesh mesh;
	public Vector2[] uvs;
	public Vector3[] vertices;

	/// <summary>
	/// Holds each vertex's original UV x, used as its wobble weight.
	/// </summary>
	public float[] offset;

	public Quaternion rotation;
	public bool active;

	public cParasiteArm(Transform _t, Quaternion _q)
	{
		transform = _t;
		rotation = _q;
		active = false;
	}
}

[Serializable]
public class Parasite : MonoBehaviour
{
	public Transform myTarget;

	private int i;
	private int j;

	private float timerFire;
	private float timerPhase;

	public IEnumerator Fire()
	{
		firing = true;

		Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(fxShot, Color.white, 0, 1f, 0.5f));
		
		while(onAttack)
		{
			// Between shots there is a random 0.15 to 0.35 seconds of game time.
			timerFire = 0.15f+0.2f*UnityEngine.Random.value;
			
			// The ray runs from the eyes toward the world origin. The hit effect sits 1 unit
			// farther out from the origin than the hit point.
			if(Physics.Raycast (eyes.position, -eyes.position, out hit))
			{
				foreach(Transform t in eyes)
				{
					Common.tesla.InitBolt(BoltStyle.BigLightning, t.position, hit.point, 1.0f);
				}

				fxHit.position = hit.point+hit.point.normalized*1.0f;
				fxHit.LookAt(Common.@object._camera.position);

				Common.tool.StartCoroutine_Auto(Common.tool.MeshFlash(fxHit, Color.white, 0, 0.13f, 0));

				hazardZone.position = hit.point;
			}

			while(timerFire>0)
			{
				timerFire-=Common.tool.gameTimeScale * Time.deltaTime;
				yield return null;
			}
		}

		// Once onAttack clears, the hazard zone goes back to the origin and the shot glow fades
		// out.
		hazardZone.position = Vector3.zero;
		Common.tool.StartCoroutine_Auto(Common.tool.MeshColorFade(fxShot, Color.white, 1, 0, 0.5f));
		
		firing = false;
	}

	public void KickBack()
	{
		away = true;
		// Hunter decrements aggro_cur to 0 when the current phase ends, so the next phase is calm
		// and turns toward the tilt.
		aggro_cur = 1;
		Common.sound.OnSound(45, 0.5f+0.05f*UnityEngine.Random.value, eyes.position);
	}
	
	private Quaternion qTilt = Quaternion.identity;
	
	public IEnumerator Rotator(Transform _t, Quaternion _from, Quaternion _to, float _timer)
	{
		float f = 0;
		float t = 0;
		
		while(t<1.0f)
		{
			t+=Common.tool.gameTimeScale * Time.deltaTime*(1f/_timer);
			
			// A cosine ease from 0 to 1, squared, so the turn starts slowly; _timer is its
			// duration in game-time seconds.
			f = 1-0.5f*(1f+Mathf.Cos(t*Mathf.PI));
			
			_t.localRotation = Quaternion.Slerp(_from, _to, f*f);
			yield return null;
		}
	}
	
	private Quaternion eyesRotation = Quaternion.identity;
	
	private Transform myTransform;
	private Transform hazardZone;	
	private Transform eyes;

	private Transform fxShot;
	public Transform fxHitPrefab;
	private Transform fxHit;

	private GameObject tempGO;

	private Quaternion qTarget = Quaternion.identity;

	private bool onAttack;
	private bool firing;
	private bool away;

	private RaycastHit hit;
	
	private Transform armsRoot;
	private cParasiteArm[] arms;
	
	public void Awake()
	{
		myTransform = transform;
		eyes = myTransform.Find("eyes");
		armsRoot = myTransform.Find("tentacles");
		hazardZone = myTransform.Find("hazardZone");

		hazardZone.parent = null;
	}
	
	public float awaySpeedModifier = 1.0f;
	public int maxAggroLevel;
	public int aggro;
	public int aggro_step = 1;
	public int aggro_cur;

	public IEnumerator ChangePhase(int _aggro)
	{	
		// Aims along the direction from the world origin to the target.
		if(myTarget && !away)
			qTarget = Quaternion.FromToRotation(Vector3.forward, myTarget.position.normalized);
		else
		{
			away = false;
			
			qTilt = Quaternion.Euler(!onAttack ? -50 : -140, 0, 0);
			qTarget = Common.@object._camera.rotation*qTilt;
		}

		// The angle in degrees doubles as duration. A 90° turn takes 9 s when calm (with modifier
		// 1) and 2.7 s when aggressive.
		timerPhase = Quaternion.Angle(myTransform.rotation, qTarget);
		
		if(timerPhase>7f)
		{	
			timerPhase*=_aggro == 0 ? 0.1f/awaySpeedModifier : 0.03f;
			StartCoroutine_Auto(Rotator(myTransform, myTransform.rotation, qTarget, timerPhase));
		
			// The for header starts each arm's Rotator after the body computes qTarget. Each arm
			// turns to its rest rotation rolled randomly, up to ±30° when calm or ±5° when
			// aggressive.
			for(i=0;i<6;StartCoroutine_Auto(Rotator(arms[i].transform, arms[i].transform.localRotation, qTarget, timerPhase)), i++)
			{
				qTarget = arms[i].rotation*Quaternion.Euler(0, 0, (_aggro == 0 ? 60f : 10f)*(0.5f-UnityEngine.Random.value));
			}

			// Waits one extra second after the turn; small turns of 7° or less just wait 1.66 s.
			timerPhase+=1;
		}

		else timerPhase = 1.66f;

		// Fire is not restarted while a previous Fire loop is still running.
		if(_aggro != 0 && !firing)StartCoroutine_Auto(Fire());

		while(timerPhase>0)
		{
			timerPhase-=Common.tool.gameTimeScale * Time.deltaTime;
			yield return null;
		}
	}

	public IEnumerator Hunter()
	{
		while(true)
        {
			// Once the countdown passes zero, aggro grows by aggro_step up to maxAggroLevel and
			// restarts it. With step 1 the phases run 0, then 1,0, then 2,1,0, so each cycle has
			// aggro attacking phases.
			if(aggro_cur<0)
			{
				aggro = Mathf.Min(maxAggroLevel, aggro+aggro_step);
				aggro_cur = aggro;
			}

			onAttack = aggro_cur == 0 ? false : true;
			
			// respective amount of lerped phase changes
			yield return StartCoroutine_Auto(ChangePhase(aggro_cur));

			// decrease aggro level but still may be less than zero to indicate the more pissed state
			aggro_cur-=1;

			yield return null;
		}
	}
	
	public void Start()
	{
		int armIndex = 0;
		arms = new cParasiteArm[6];
		
		// Fills the six-slot array from the tentacle children and keeps each arm's rest rotation
		// and mesh arrays.
		foreach(Transform t in armsRoot)
		{
			arms[armIndex] = new cParasiteArm(t, t.localRotation);

			arms[armIndex].mesh = arms[armIndex].transform.GetComponent<MeshFilter>().mesh;
			arms[armIndex].uvs = arms[armIndex].mesh.uv;
			arms[armIndex].vertices = arms[armIndex].mesh.vertices;
			arms[armIndex].offset = new float[arms[armIndex].uvs.Length];
			
			for(j=0;j<arms[armIndex].uvs.Length;j++)
				arms[armIndex].offset[j] = arms[armIndex].uvs[j].x;
			
			Common.tool.MeshCustom(arms[armIndex].transform, new Vector2(UnityEngine.Random.value, 0f));
			
			armIndex++;
		}
		
		foreach(Transform t in eyes)
		{
			Common.tool.MeshCustom(t, new Vector2(0.375f, -0.5f));			
		}
		
		// The shot effect sits 7 units ahead of the eyes, scaled 8x and starting black until Fire
		// fades it in.
		tempGO = Instantiate(Global.use.explosionFxPrefab, eyes.position+eyes.forward*7f, Quaternion.identity) as GameObject;
		fxShot = tempGO.transform;
		
		fxShot.parent = eyes;
		fxShot.localRotation = Quaternion.identity;
		fxShot.localScale*=8f;
		
		Common.tool.MeshCustom(fxShot, Color.black, new Vector2(0.5f, -0.125f));
		
		fxHit = Instantiate(fxHitPrefab, Vector3.zero, Quaternion.identity) as Transform;
		fxHit.localScale*=1.5f;
		
		Common.tool.MeshCustom(fxHit, new Vector2(0.5f, -0.125f));

		StartCoroutine_Auto(Hunter());
	}
	
	public void ArmsUpdate(cParasiteArm _arm, Vector2 _offset)
	{
		// Arms freeze while game time is stopped.
		if(Common.tool.gameTimeScale == 0) return;

		for(i=0;i<_arm.uvs.Length;i++)
		{
			_arm.uvs[i] = _arm.uvs[i]+_offset;
			
			// Each frame adds originalUVx² * 0.3 * sin(time) to the stored vertex, so vertices
			// with UV x near 0 stay put.
			_arm.vertices[i].x+=_arm.offset[i]*_arm.offset[i]*0.3f*Mathf.Sin(Time.time);
		}
			
		_arm.mesh.uv = _arm.uvs;
		_arm.mesh.vertices = _arm.vertices;
	}
	
	public void LateUpdate()
	{
		eyesRotation = eyesRotation*Quaternion.Euler(0, 0, 20f* Common.tool.gameTimeScale * Time.deltaTime);
		// Eyes face the player while rolling 20° per second of game time.
		eyes.rotation = Quaternion.LookRotation(Global.use._player.position-eyes.position)*eyesRotation;
		
		foreach(cParasiteArm _a in arms)
			ArmsUpdate(_a, new Vector2(0.1f* Common.tool.gameTimeScale * Time.deltaTime, 0));
	}
}
