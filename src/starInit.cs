/*
 * Applies a color and a texture offset to this mesh once, then removes itself. The offset is given
 * in eighths of the texture, with y negated.
 */
using UnityEngine;

[System.Serializable]
public class StarInit : MonoBehaviour {
	
	public Color cColor = new Color(1f,1f,1f,0.1f);
	public Vector2 vOffset;
	
	private Transform myTransform;
	
	public virtual void Awake () {
		myTransform = transform;
	}
	public virtual void Start () {
		Common.tool.MeshCustom(myTransform,cColor, new Vector2(vOffset.x/8f,-vOffset.y/8f));
		Destroy(this);
	}
}
