/*
 * Three serializable data holders: an indexed message string, a hint description and a named text
 * entry, each filled by its constructor.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityScript.Lang;

[Serializable]
public class cMessage {
	public int index;
	public string @add;
	public cMessage(int i, string a) {
		index = i;
		@add = a;
	}
}

[Serializable]
public class cHint {
	public string description;
	public cHint(string _d) {
		description = _d;
	}
}

[Serializable]
public class cText {
	public string name;
	public string description;
	public cText(string n, string d) {
		name = n;
		description = d;
	}
}
