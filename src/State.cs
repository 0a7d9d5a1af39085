/*
 * Serializable enumeration of unit AI states; UnitInit maps Panic to animation state 2.
 */
using UnityEngine;

[System.Serializable]
public enum State {
	Idle,
	Evade,
	Away,
	Home,
	Attack,
	Wait,
	Move,
	Panic,
}
