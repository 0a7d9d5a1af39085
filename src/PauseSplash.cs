/*
 * Shows or hides a translucent pause overlay by fading its alpha between 0 and alpha_max over 0.1
 * s, and on Start widens it by the HUD camera aspect divided by 1.5.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class PauseSplash : MonoBehaviour
{
	#region Variable
	
	Transform myTransform;

	public float alpha_max = 0.25f;

	#endregion
	
	//////////////////////////////////////////

	public IEnumerator OnPause(bool _pause)
	{
		if(_pause)
		{
			myTransform.renderer.enabled = true;
			Common.tool.StartCoroutine(Common.tool.MeshAlphaFade(myTransform, 0, alpha_max, 0.1f, EaseType.In));
		}else{
			// Hiding waits for the fade-out to finish before turning the renderer off, so the fade
			// stays visible.
			yield return Common.tool.StartCoroutine(Common.tool.MeshAlphaFade(myTransform, alpha_max, 0, 0.1f, EaseType.Out));
			myTransform.renderer.enabled = false;
		}
	}
	
	//////////////////////////////////////////
	
	public void Awake()
	{
		myTransform = transform;
	}
	
	public void Start()
	{
		Vector3 scale = myTransform.localScale;
		scale.x = myTransform.localScale.x*(Common.@object._hud.camera.aspect/1.5f);
		myTransform.localScale = scale;
	}
	
	//////////////////////////////////////////
}
