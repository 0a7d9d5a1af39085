/*
 * Shows a white damage overlay: OnDamage raises the alpha goal to 1, and each frame Update moves
 * the mesh alpha toward that goal.
 */
using System;
using UnityEngine;

[Serializable]
public class DamageVisor : MonoBehaviour
{
	private Transform myTransform;

	public Vector2 vOffset;

	public void OnDamage()
	{alpha_goal = 1f;}

	public float alpha_goal;
	public float alpha_cur;

	public void Awake(){myTransform = transform;}

	public void Start()
	{Common.tool.MeshCustom(myTransform, Color.white, new Vector2(vOffset.x/8, -vOffset.y/8));}

	public void Update()
	{
		if(alpha_cur != alpha_goal)
		{
			// Alpha rises 4 per second until it reaches 1, where the goal drops to 0, then falls 2
			// per second.
			alpha_cur+=(alpha_goal != 1f ? -2*Time.deltaTime : 4*Time.deltaTime);
			alpha_cur = Mathf.Clamp01(alpha_cur);
		}

		else alpha_goal = 0;

		Common.tool.MeshColor(myTransform, Color.white*alpha_cur);
	}
}
