/*
 * Spawns copies of childPrefab and keeps the live ones in the childs list. Awake sets up state,
 * Start calls Placer, which snaps the spawner to the ground, waits for nodes, builds its
 * spawnpoint list and then runs SpawnCounter. SpawnCounter calls Cleanup and then Spawn, first
 * every 0.1 s until forceSpawnCount children exist, then once per spawner_period of scaled time. A
 * child is placed at a free or random matching spawnpoint, at the first child of a mother spawner,
 * or at a random point around the spawner. numOfLiveChilds_res caps the live count; wave,
 * progressive, chain and helper modes change that cap or the active state.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class mySpawnpoint
{
	public Vector3 position;
	public Quaternion rotation;
	public GameObject owner;
    public mySpawnpoint ( Vector3 pos, Quaternion rot)
	{
		position = pos;
		rotation = rot;
		owner = null;
	}
	
}

[Serializable]
public class SpawnerInit : MonoBehaviour
{
	public int spawnerIndex; //link with nodes index
	public int forceSpawnCount; //skip timer and time checking
	public bool waveSpawner;
	public bool progressiveSpawner; //will increase maximum live childs by "progressiveStep" every turn
	public int progressiveStep=1; //work in conjunction with progressiveSpawner parameter. adds this rate to current numOfLiveChilds
	public int numOfChildsAtStart=1;

	private int numOfChilds_cur=1;
	public int numOfLiveChilds=3; //number of the childs at the same time
	/// <summary>
	/// Live-child cap that Spawn actually checks; numOfLiveChilds is only its upper bound.
	/// </summary>
	private int numOfLiveChilds_res;
	public bool busySpawn; //allow spawns to busy the place for a while do invisible trespassers by timer
	public float busyModifier; //power of busy interval
	public bool chainSpawner;

	public bool guardSpawner; //don't set it manually, only via scriptable. spawns enemies closely and the enemy (if it will be still alive) will walking around the home
	public float guardDistance;
	public bool childsLockedOnPlayer;
	private kb targetScript;
	public int spawnerIndex_max;
	
	public GameObject childPrefab;
	public Transform motherSpawner; //wanna be closely to each other?
	private SpawnerInit motherScript;
	public int numOfChilds=6; //-1 - inf
	private int childsSpawned;
	public bool isActive;
	private bool firstSpawn;
	private bool isHelper;
	private float timer;
	public float spawner_period=1;
	public float spawnRadius=1; //big numbers can produce enemies outside of map and they will die probably...
	[NonSerialized] public ArrayList childs;
	private Transform myTransform;
	private mySpawnpoint[] mySpawnpoints;
	private GameObject tempGO;
	private GameObject child_cur;
	
	public virtual void GetNodeList()
	{
		// Builds the list in two passes, counting matches and then filling an array of exactly
		// that size. Each call replaces the array, so all owners start empty again.
		if(Global.use.spawnpoints.Length != 0)
		{
			var nbrOfGoalNodes = 0;

			foreach(cSpawnpoint node in Global.use.spawnpoints)
			{
				if(spawnerIndex == node.index)
					nbrOfGoalNodes ++;
			}
			mySpawnpoints = new mySpawnpoint[nbrOfGoalNodes];
			var c = 0;
			foreach(cSpawnpoint n in Global.use.spawnpoints)
			{
				if(spawnerIndex == n.index)
				{
					mySpawnpoints[c] = new mySpawnpoint(n.position, n.rotation);
					c++;
				}
			}
		}
	}

	public virtual IEnumerator Placer()
	{
		/*auto-tune*/ if (childPrefab.CompareTag("Enemy"))
					{
							if(isActive)
							isActive = (Global.use.noMoreEnemies)?false:true;
					}
		
		// isActive is saved and held false during the delay, the ground snap and the wait for
		// nodes, then restored.
		var wasActive = isActive;
		isActive = false;
		yield return new WaitForSeconds(0.4f);
		myTransform.position = Global.use.PointOnGround(myTransform.position, Common.@object._world.position, 0.5f);
		while(!Global.use.nodesEnabled){yield return new WaitForSeconds(0.1f);}

		// A spawner with a mother takes its positions from the mother's children, so it needs no
		// node list.
		if(!motherSpawner)
			GetNodeList();
		
		isActive = wasActive;

		StartCoroutine(SpawnCounter());
	}
	
	public virtual void OnStartFromHelper(GameObject g)
	{
			numOfLiveChilds_res = numOfLiveChilds;
			isHelper = true;
			childPrefab = g;
			isActive = true;
	}
	
	public virtual void OnStop()
	{
		// A cap of zero makes childs.Count < cap false, so Spawn places nothing more, while
		// existing children still get cleaned up.
		numOfLiveChilds_res = 0;
	}

	public virtual void OnZerg()
	{
		foreach(GameObject g in childs)
		{
			if(g.CompareTag("Enemy"))
			{
				g.SendMessage("SetPlayerLock");
			}
		}
	}

	public virtual void Awake()
	{
		myTransform = transform;
		
		if(motherSpawner)
			motherScript = motherSpawner.GetComponent(typeof(SpawnerInit)) as SpawnerInit;
		
		// final init for numOfLiveChilds_res
		numOfLiveChilds_res = progressiveSpawner ? numOfChildsAtStart : numOfLiveChilds;

		childs = new ArrayList();
		childsSpawned = 0;
	}


	public virtual void Start()
	{
		if(!Global.use.debugDraw)
		renderer.enabled = false;
		//tune self orientaion for horizontal surface
		myTransform.rotation = Quaternion.FromToRotation(Vector3.up, myTransform.position - Common.@object._world.position);
		
		StartCoroutine(Placer());
	}
	
	public virtual int GetIndex()
	{
	int i = -1;
	float n;
	float c = 0;
	
	if(busySpawn)
        {
        	// Only points with no live owner qualify; the one with the highest random score in [1,
        	// 2) wins. When all points are taken, −1 is returned and Spawn skips this tick.
        	for(int j=0;j<mySpawnpoints.Length;j++)
			if(!mySpawnpoints[j].owner)//no owner?
            {
        	mySpawnpoints[j].owner = null;
        	n = UnityEngine.Random.value + 1;
        	if(c < n)
        		{
        			c = n;
        			i = j;
        		}
        	}
	}
	else
		i = UnityEngine.Random.Range(0, mySpawnpoints.Length);
		return i;
	}
	
	public virtual void Spawn()
	{
	  // A negative numOfChilds means no total limit. Once the total is used up, the spawner
	  // switches off only after its last child is gone.
	  if(childsSpawned < numOfChilds || numOfChilds < 0)
	  {
		var j = default(int);	
		var spawnPos = new Vector3(0, 0, 0);
		var spawnRot = new Quaternion(0, 0, 0, 0);
		
		if(childPrefab && childs.Count < numOfLiveChilds_res)
		{
			if(motherSpawner)
			{
				// Copies the pose of the mother's first listed child; with no mother children
				// nothing spawns.
				if(motherScript.childs.Count != 0)
					foreach(GameObject g in motherScript.childs)
					{
						spawnPos = g.transform.position;
						spawnRot = g.transform.rotation;
						break;
					}
				else
					return;
			}
			else if(mySpawnpoints != null && mySpawnpoints.Length !=0)
			{
				j = GetIndex();
				
				if(j<0)
					return;
				
				spawnPos = mySpawnpoints[j].position;
				spawnRot = mySpawnpoints[j].rotation;
			
			}
			else
			{
				spawnPos = myTransform.position + (UnityEngine.Random.onUnitSphere * spawnRadius);
				spawnRot = Quaternion.identity;
			}
			

			if(Global.use.spawnPrefab)
			{
				Instantiate(Global.use.spawnPrefab, spawnPos, Quaternion.identity);
			}
			firstSpawn = true;
			
			childsSpawned ++;
			
			tempGO = Instantiate(childPrefab, spawnPos, spawnRot) as GameObject;
			tempGO.SendMessage("OnSpawned", myTransform);
			
			// Collectables are parented to the spawner; other children get the guard and
			// player-lock messages.
			if(tempGO.CompareTag("Collectable"))
				tempGO.transform.parent = myTransform;
			else
			{
				if(guardSpawner)
					tempGO.SendMessage("SetAsGuard", guardDistance);

				if(childsLockedOnPlayer)
					tempGO.SendMessage("SetPlayerLock");
			}

			if(isHelper)
			{			
				tempGO.name = "beacon";
				Global.use.plr_bS.uS.OnRadarTarget(spawnPos);
			}
			
			childs.Add(tempGO);
			
			//rememeber our node owners
			if(!motherSpawner && mySpawnpoints != null && mySpawnpoints.Length !=0)
				mySpawnpoints[j].owner = tempGO;
		}
	  }
	  else
	  {
		if(childs.Count == 0)
			isActive = false;
	  }
	}
	
	public virtual GameObject CorpseCheck()
	{
			child_cur = null;
				
			if(childs.Count != 0)
			{
				foreach(GameObject child in childs)
				{
					// Leaves the found corpse in child_cur; the loop in Cleanup relies on this to
					// know what to remove.
					if(child.CompareTag("Corpse"))
					{
						child_cur = child;
						return child_cur;
					}
				}
			}
			return null;
	}

	public virtual void Progressive()
	{
		if(progressiveSpawner)
		{
			// final calc for numOfLiveChilds_res
			numOfChilds_cur = Mathf.Min(numOfChilds_cur + progressiveStep, numOfLiveChilds); // allow progressive spawn to cur, but not over the max
			numOfLiveChilds_res = numOfChilds_cur;
		}
		else
			numOfLiveChilds_res = numOfLiveChilds;
	}

	public virtual void OnChildDown()
	{
		if(busySpawn)
			timer = spawner_period * busyModifier;
		Cleanup();
	}

	public virtual void Cleanup()   
	{
		// Nothing is cleaned until something has spawned; a finished wave also clears firstSpawn.
		if(!firstSpawn)
			return;
			
		//'cleanup'
		while(CorpseCheck())
		{	
			child_cur.SendMessage("KillMe", 2.0f);
			childs.Remove(child_cur);
			
			if(isHelper)
			{
				(GameObject.Find("helper").GetComponent(typeof(Helper)) as Helper).OnHelperOff();
			}
			
			// A chain spawner moves on to the next spawnerIndex and reloads its points; once the
			// index has reached spawnerIndex_max, a removed corpse switches the spawner off.
			if(chainSpawner)
				if(spawnerIndex < spawnerIndex_max)
				{
					spawnerIndex ++;
					GetNodeList();
				}
			else
				isActive = false;
		}

		if(waveSpawner)
		{
			if(childs.Count == 0)
			{
				firstSpawn = false;
				Progressive();
			}
			else if(childs.Count >= numOfLiveChilds_res)
				numOfLiveChilds_res = 0;
		}
		else
			if(progressiveSpawner)
				Progressive();
	
	}
	
	public virtual IEnumerator SpawnCounter()
	{
		// The fast phase keeps polling every 0.1 s while inactive; it ends only once
		// forceSpawnCount children have spawned.
		while(myTransform && childsSpawned < forceSpawnCount)
		{
			if(isActive)
				if(Common.tool.gameTimeScale != 0)
				{
					Cleanup();
					Spawn();
				}
			yield return new WaitForSeconds(0.1f);
		}

		{
			while(myTransform)
			{
				while(timer < spawner_period)
				{
					timer += Common.tool.gameTimeScale*Time.deltaTime;
					yield return null;
				}
				// Subtracting keeps any overshoot, so the average interval stays at
				// spawner_period.
				timer -=spawner_period;
				if(isActive)
					if(Common.tool.gameTimeScale != 0)
					{
						Cleanup();
						Spawn();
					}
				yield return null;
			}
		}
	}

	public virtual void Main() {}
}
