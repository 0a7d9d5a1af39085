/*
 * Serializable enumeration of six unit behaviors, such as free, harvester, guard and turret.
 */
using UnityEngine;

[System.Serializable]
public enum Behavior {
	Free,
	Harvester,
	Guard,
	Locked,
	Turret,
	Passive,
}
