/*
 * Builds the level terrain and its surroundings at startup. Start sets the skybox and glow, then
 * BuildWorld picks a mesh, colors each vertex from a height texture and pushes it along its
 * normal. BuildWorld can also add a lava shell and a stone cloud; only after this does Start add a
 * MeshCollider. GetColor samples those vertex colors under a transform, which Stalactite uses
 * through OnAddColor and OnMulColor. StoneInit scatters stones on a sphere, and RotateCloud spins
 * them each frame while the group exists.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;
using System;

[System.Serializable]
public class WorldInit : MonoBehaviour {
	
	private Transform myTransform;
	private int i;
	
	public Texture2D tex;
	private Color col;
	
	public float slopeModifier = 3f;
	public float displaceFactor = 20;
	public bool  bDisplaceInverse;
	
	public bool  bDrawLava;
	public float lavaLevel = 0.95f;
	
	public int numOfStones;
	public Vector3 vStonesCenter = Vector3.zero;
	public Vector2 stoneSizes = Vector2.one;
	public float stoneCloudRadius = 32;
	
	private Transform[] stones;
	private Transform stoneCloudGroup;
	
	/// <summary>
	/// Holds -1 or 1, set in Start from bDisplaceInverse and used as a sign in BuildWorld.
	/// </summary>
	private int displaceInverse;
	
	private MeshFilter mf;
	
	public Color cPeak;
	public Color cFoot;
	public Color cLava;
	
	public Color cSkybox;
	public Texture2D skyTex;
	public Color cGlow;
	
	public Color cStones;
	public Vector2 glowTextureOffset;
	
	public DetailType detail;
	
	public Transform myLavaPrefab;
	
	public Mesh lopolyMesh;
	public Mesh hipolyMesh;
	
	public bool playable = true; //used for determining time scale factor
	
	private Mesh myMesh;
	
	private float cloudSpeed = 1f;
	private float stoneSpeed = 15;
	
	/// <summary>
	/// Casts from 3 units above to 5 below along the transform's up axis. It then blends the hit
	/// triangle's three vertex colors with fixed weights 0.33, 0.33 and 0.34, not by where the hit
	/// falls. The triangle index is read against myMesh, so BuildWorld must have run first.
	/// </summary>
	public virtual Color GetColor (Transform _t) {
		RaycastHit hit = new RaycastHit ();
		hit = Global.use.HitOnGround (_t.position+_t.up*3,_t.position+_t.up*(-5));
		
		return 	0.33f * myMesh.colors[myMesh.triangles[hit.triangleIndex * 3 + 0]] + 
				0.33f * myMesh.colors[myMesh.triangles[hit.triangleIndex * 3 + 1]] + 
				0.34f * myMesh.colors[myMesh.triangles[hit.triangleIndex * 3 + 2]];
	}
	public virtual void OnMulColor (Transform _t) {//corpse based
		Common.tool.MeshColorMul(_t,GetColor(_t));
	}
	public virtual void OnAddColor (Transform _t) {//projectile based
		Common.tool.MeshColorAdd(_t,GetColor(_t));
	}
	public virtual void BuildWorld () {
		//if detail is set to module, choose lopoly or hipoly mesh depending on situation
		if(detail == DetailType.High)
			mf.mesh = hipolyMesh;
		else if(detail == DetailType.Low)
			mf.mesh = lopolyMesh;
		else //choose automatically
			mf.mesh = Common.@object.detailOn ? hipolyMesh : lopolyMesh;
		
		myMesh = mf.mesh;
		
		Vector3[] vertices = myMesh.vertices;
		Vector3[] normals = myMesh.normals;
		Vector2[] uvs = myMesh.uv;
		Color[] colors = new Color[Extensions.get_length(vertices)];
		
		//lava init
		if(myLavaPrefab && bDrawLava){
			// The prefab field is replaced by the spawned instance, placed on the world and scaled
			// to lavaLevel of its size, for example 0.95.
			myLavaPrefab = (Transform)Instantiate(myLavaPrefab,myTransform.position,myTransform.rotation);
			myLavaPrefab.renderer.material.SetColor("_Color",cLava);
			myLavaPrefab.localScale = myTransform.localScale * lavaLevel;
		}
		for (int wv = 0; wv < Extensions.get_length(vertices); wv++) {
			// u is scaled by width but v by height-1. On a 256-pixel texture, u=0.5 reads column
			// 128 and v=0.5 reads row 127.
			col = tex.GetPixel(
				(int)(uvs[wv].x * tex.width), 
				(int)(uvs[wv].y * (tex.height-1))
			);
			
			// The blend weight is grayscale raised to slopeModifier. With 3, a gray of 0.5 gives
			// 0.125, so most values stay near cFoot and only bright pixels reach cPeak.
			colors[wv] = Color.Lerp(cFoot, cPeak, Mathf.Pow(col.grayscale, slopeModifier));
			// Each vertex moves along its normal by displaceFactor times (gray-0.5), with the sign
			// set by displaceInverse. With factor 20, gray 1 pushes out 10 units, gray 0 pulls in
			// 10, and mid-gray leaves the vertex in place.
			vertices[wv] = vertices[wv] + normals[wv] * displaceInverse * displaceFactor * (col.grayscale-0.5f);
		}
		// The edited arrays take effect only when they are assigned back to the mesh here.
		myMesh.colors = colors;
		myMesh.vertices = vertices;
		if(numOfStones != 0)
			StartCoroutine_Auto(StoneInit());
	}
	public virtual IEnumerator RotateCloud () {
		int vis_count;
		float timeCoeff;
		
		// The loop ends once stoneCloudGroup is destroyed, which StoneInit does when detail is
		// off.
		while(stoneCloudGroup){
			vis_count = 0;
			
			if(playable)
				timeCoeff = Common.tool.gameTimeScale;
			else
				timeCoeff = 1f;
			
	 		stoneCloudGroup.Rotate(-cloudSpeed * timeCoeff * Time.deltaTime,-cloudSpeed * timeCoeff * Time.deltaTime,-cloudSpeed * timeCoeff * Time.deltaTime);
			foreach(Transform sc_child in stones){
				
				// Only stones that are currently rendered spin on their own axes.
				if(sc_child.renderer.isVisible)
					sc_child.Rotate(Vector3.one * timeCoeff * Time.deltaTime * stoneSpeed);
			}
			yield return null;
		}
	}
	public virtual IEnumerator StoneInit () {
		GameObject g;
		GameObject[] stoneList;
		
		if(Common.@object.detailOn){
			if(!stoneCloudGroup){
				
				stoneCloudGroup = new GameObject("_stones").transform;
				stoneCloudGroup.parent = myTransform;
				
				stoneList = new GameObject[4];
				
				// The class field i serves as the counter for both this loop and the placement
				// loop below.
				i=0;
				while(i<4){
					stoneList[i] = (GameObject)Resources.Load("stones/stone_"+i);
					while(!stoneList[i]) yield return null;
					
					i++;
				}
				
				g = null;
				stones = new Transform[numOfStones];
				for(i=0;i<numOfStones;i++){
					
					// Each stone is placed in a random direction at 1 to 1.1 times
					// stoneCloudRadius, for example 32 to 35.2, around the world origin.
					g = (GameObject)Instantiate(
						stoneList[UnityEngine.Random.Range(0,stoneList.Length)],
						UnityEngine.Random.onUnitSphere * (this.stoneCloudRadius * (1+UnityEngine.Random.value*0.1f)), 
						UnityEngine.Random.rotation
					);
					
					stones[i] = g.transform; //keep array of transform to avoid get component
					
					Common.tool.MeshColor(stones[i],cStones);
					
					// Size is a random value between stoneSizes.x and stoneSizes.y, cut to
					// hundredths, so 1.237 becomes 1.23.
					stones[i].localScale = Vector3.one * (Mathf.Floor(100 * UnityEngine.Random.Range(stoneSizes.x,stoneSizes.y))) * 0.01f;
					
					stones[i].localScale =
						new Vector3(
							stones[i].localScale.x,
							stones[i].localScale.y,
							stones[i].localScale.z + 0.01f
						);
					
					stones[i].parent = stoneCloudGroup;
				}
				// Moving the group after the stones are parented carries them all along, centering
				// the sphere on vStonesCenter.
				stoneCloudGroup.position = vStonesCenter;
				
				StartCoroutine_Auto(RotateCloud());
			}
		}else{
			// With detail off, any existing cloud is removed, which also ends RotateCloud.
			if(stoneCloudGroup)	Destroy(stoneCloudGroup.gameObject);
		}
	}
	public virtual void Awake () {
		myTransform = transform;
	}
	
	public virtual void Start () {
		Common.@object._skybox.renderer.material.mainTexture = skyTex;
		Common.@object._skybox.renderer.material.color = cSkybox;
		
		Common.@object.levelPlayable = playable;
		
		if(playable) 
			Common.tool.MeshCustom(Global.use._glow,cGlow, new Vector2(glowTextureOffset.x/8,-glowTextureOffset.y/8));
			
		
		displaceInverse = bDisplaceInverse ? -1 : 1;
		mf = (MeshFilter)GetComponent(typeof(MeshFilter));
		
		if(Application.loadedLevelName=="menu") {//coloring asteroids
			GameObject astRoot = GameObject.Find("asteroids");
			if(astRoot) Common.tool.MeshColor(astRoot.transform, cStones);
		}
		BuildWorld();
		// The collider is added after BuildWorld, so it takes the displaced mesh.
		gameObject.AddComponent("MeshCollider");
	}
}
