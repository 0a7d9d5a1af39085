/*
 * Serializable enumeration of three detail levels: default, low and high.
 */
using UnityEngine;

[System.Serializable]
public enum DetailType {
	Default,
	Low,
	High,
}
