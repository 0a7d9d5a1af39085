/*
 * Caches a bar's mesh colors and UVs in Awake and allocates working arrays of matching length, so
 * later code can change them without reallocating.
 */
using System;
using UnityEngine;

[Serializable]
public class UiBar : MonoBehaviour {
	[NonSerialized]
	public Transform t;
	public Color barColor;
	[NonSerialized]
	public float value_lerp;
	[NonSerialized]
	public float value_max;
	public float alpha_min;
	public float alpha_max;
	[NonSerialized]
	public float alpha_cur;
	[NonSerialized]
	public float alpha_goal;
	[NonSerialized]
	public Mesh mesh;
	[NonSerialized]
	public Color[] cols;
	[NonSerialized]
	public Color[] cols_res;
	[NonSerialized]
	public Vector2[] uvs;
	[NonSerialized]
	public Vector2[] uvs_res;
	public UiBar() {
		this.barColor = Color.white;
		this.value_lerp = -1f;
		this.alpha_min = 0.2f;
		this.alpha_max = 1f;
		this.alpha_cur = 0.1f;
		this.alpha_goal = 0.5f;
	}
	public virtual void Awake() {
		t = this.transform;
		// In Unity, MeshFilter.mesh returns a per-object copy, so color and UV edits do not reach
		// the shared mesh asset.
		mesh = this.GetComponent<MeshFilter>().mesh;
		cols = mesh.colors;
		cols_res = new Color[cols.Length];
		uvs = this.GetComponent<MeshFilter>().mesh.uv;
		uvs_res = new Vector2[uvs.Length];
	}
	public virtual void Main() {
	}
}
