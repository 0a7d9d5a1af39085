/*
 * Plays a named animation clip when asked, each clip only once; Start sets "shake" to double speed
 * and "pingpong" to 1.2 times speed.
 */
using System;
using UnityEngine;

[Serializable]
public class TextDynamic : MonoBehaviour
{
	#region Variable
	
	Transform myTransform;

	#endregion
	
	//////////////////////////////////////////
	
	public void OnTextDynamic(string s)
	{
		animation.Play(s);
	}
	
	//////////////////////////////////////////
	
	public void Awake()
	{
		myTransform = transform;
	}
	
	public void Start()
	{
		animation.wrapMode = WrapMode.Once;
		
		animation["shake"].speed = 2;
		animation["pingpong"].speed = 1.2f;
	}
	
	//////////////////////////////////////////
}
