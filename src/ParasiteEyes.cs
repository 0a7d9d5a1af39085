/*
 * Aims a group of child eye meshes at a world point and spins the group around its own z axis,
 * blinking one random eye at a time. Awake sizes the eye array from the direct child count and
 * finds the camera, Start fills the array with descendants named "eye" and starts the blink loop,
 * and Update eases the look target toward the first touch position.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class ParasiteEyes : MonoBehaviour
{
	#region Variable
	
	Transform myTransform;
	
	float rotationSpeed = 20;
	float rotationAngle;
	
	float eyesSpread = 10;
	
	int eyeCount;
	Transform[] eyes;
	
	Vector3 vGoal;
	Vector3 vCur;
	
	GameObject _camera;
	
	public Vector2 vOffset;
	
	#endregion
	
	//////////////////////////////////////////
	
	public IEnumerator EyeBlinker(Transform t)
	{
		// Squeezes x scale down at 500 per second until it drops below 2, then back up at 300 per
		// second; at 60 fps, 16 goes to 7.67, then to -0.67, which is clamped to 1.
		float scale_def = 16;
		float scale_cur = scale_def;
		Vector3 scale;
		
		while(scale_cur > 2)
		{
			scale_cur -= 500*Time.deltaTime;
			scale_cur = Mathf.Clamp(scale_cur, 1, 18);
		
			scale = t.localScale;
			scale.x = scale_cur;
			t.localScale = scale;
			yield return new WaitForSeconds(Time.deltaTime);
		}
		while(scale_cur < scale_def)
		{
			scale_cur += 300*Time.deltaTime;
			scale_cur = Mathf.Clamp(scale_cur, 1, 18);
			
			scale = t.localScale;
			scale.x = scale_cur;
			t.localScale = scale;
			yield return new WaitForSeconds(Time.deltaTime);
		}
		
		// The last growth step can overshoot 16 (up to the clamp of 18), so the scale is snapped
		// back to exactly 16.
		scale_cur = scale_def;
		scale = t.localScale;
		scale.x = scale_cur;
		t.localScale = scale;
	}
	
	public IEnumerator EyeSelector()
	{
		while(true)
		{			
			// Range with int bounds excludes eyeCount, so any filled slot can be picked; the blink
			// is started without waiting, so blinks can overlap.
			StartCoroutine(EyeBlinker(eyes[UnityEngine.Random.Range(0, eyeCount)]));
			yield return new WaitForSeconds(1f+5f*UnityEngine.Random.value);
		}
	}
	
	//////////////////////////////////////////
	
	public void Awake()
	{
		myTransform = transform;
	
		eyeCount = myTransform.childCount;
		
		eyes = new Transform[eyeCount];
		
		_camera = GameObject.Find("_camera");
	}
	
	public void Start()
	{
		int j = 0;
		
		vCur = Vector3.zero;
		// Until the first touch, the target is the screen centre projected eyesSpread (10) units
		// in front of the camera.
		vGoal = _camera.camera.ScreenToWorldPoint(new Vector3(_camera.camera.pixelWidth/2, _camera.camera.pixelHeight/2, eyesSpread));
		
		for(int i=0; i<gameObject.GetComponentsInChildren(typeof(Transform)).Length; i++)
		if(gameObject.GetComponentsInChildren(typeof(Transform))[i].name == "eye")
		{
			eyes[j] = (Transform) gameObject.GetComponentsInChildren(typeof(Transform))[i];
			Common.tool.MeshCustom(eyes[j], new Vector2(vOffset.x/8, -vOffset.y/8));
			
			j++;
		}
		
		StartCoroutine(EyeSelector());
	}
	
	public void Update()
	{
		if(Common.input.onTouch != 0)
		{
			vGoal = _camera.camera.ScreenToWorldPoint(new Vector3(Common.input.vTouchFirstPos.x, Common.input.vTouchFirstPos.y, eyesSpread));
		}
		// Easing stops within 0.2 units of the goal, so LookAt is skipped once the eyes have
		// settled.
		if(Vector3.Distance(vCur, vGoal) > 0.2f)
		{
			// Each frame covers 12*deltaTime of the remaining gap, about 20% at 60 fps.
			vCur = Vector3.Lerp(vCur, vGoal, 12 * Time.deltaTime);
			myTransform.LookAt(vCur);
		}
		
		rotationAngle += (Time.deltaTime*rotationSpeed);
		if(rotationAngle > 360) rotationAngle -= 360;
		
		// The z angle is written after LookAt, so the steady spin replaces whatever roll LookAt
		// produced.
		Vector3 angles = myTransform.eulerAngles;
		angles.z = rotationAngle;
		myTransform.eulerAngles = angles;
	}
	
	//////////////////////////////////////////
}
