/*
 * Holds a spawnpoint's index, position and rotation as serializable data, all set together through
 * the constructor.
 */
using UnityEngine;

// This script defines a spawnpoint object's properties.

[System.Serializable]
public class cSpawnpoint
{
	public int				index;
	public Vector3			position;
	public Quaternion		rotation;
	
	//---------------------------------------------------------------
	public cSpawnpoint( int i, Vector3 pos, Quaternion rot )
	{
		index = i;
		position = pos;
		rotation = rot;
	}
}
