/*
 * Runs a mine-avoidance game. The start trigger scatters numMines pooled mines over the rectangle
 * set by four marker transforms, spacing each from earlier ones by minDistance when a random try
 * succeeds. Each player hit is counted and knocks the bike back. The end trigger compares the hits
 * with a best score in PlayerPrefs and removes the mines. The static self lets Mine and
 * MinefieldStartEnd reach the last started instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class MineField : MonoBehaviour {

	public static MineField self = null;

	void Start () {
		self = this;
	}

	public float getLeft {
		get {
			return leftPoint.position.x;
		}
	}

	public float getRight {
		get {
			return rightPoint.position.x;
		}
	}

	public float getFront {
		get {
			return frontPoint.position.z;
		}
	}

	public float getBack {
		get {
			return backPoint.position.z;
		}
	}

	public Transform leftPoint, rightPoint, frontPoint, backPoint;
	public List<Mine> spawnList = new List<Mine>();
	public int numMines = 200;
	public int numTries = 40;

	bool gameInProgress = false;

	public Mine source_object;
	public float minDistance = 32;
	public GameObject respawnPoint;

	private Vector3 cachedPos = Vector3.zero;

public void clearSpawnList(){
	for (int n = spawnList.Count-1; n >= 0;n--){
		PoolManager.unMake(spawnList[n].gameObject);
	}	


	// The list is replaced rather than emptied after every mine goes back to the pool.
	spawnList = new List<Mine>();
}

	/// <summary>
	/// Picks a random point in the rectangle at frontPoint's height and accepts it only if it is
	/// far enough from every listed mine. The new mine is already listed at source_object's
	/// position, so that spot is excluded too. An accepted point is left in cachedPos.
	/// </summary>
	public bool tryPos(int maxObj){
		float tX = Random.Range (getLeft, getRight);
		float tY = frontPoint.position.y;
		float tZ = Random.Range (getBack, getFront);
		Vector3 tVec = new Vector3(tX, tY, tZ);

		// Squared distances avoid square roots; minDistance 32 compares against 1024.
		float minDist = minDistance * minDistance;
		foreach(Mine m in spawnList){
			float newDist = (tVec - m.transform.position).sqrMagnitude;
			if (newDist < minDist){
				return false;
			}
		}

		cachedPos = tVec;
		return true;
	}

public static Transform _mineParent = null;
/// <summary>
/// Created on first use; being static, it is one parent shared by every MineField.
/// </summary>
public Transform mineParent{
	get{
		if (_mineParent == null){
			_mineParent = (new GameObject("Mine_Parent")).transform;
			_mineParent.transform.position = Vector3.zero;
			_mineParent.transform.localEulerAngles = Vector3.zero;
		}
		return _mineParent;
	}
}

	
public void newSpawn(){
	clearSpawnList();

	for (int i = 0; i < numMines; i++){
		Mine createdObject = PoolManager.make("mine_source").GetComponent<Mine>();

		createdObject.transform.parent = mineParent;
		createdObject.transform.position = source_object.transform.position;
		spawnList.Add(createdObject);

		// A mine that finds no free spot within numTries stays at source_object's position.
		bool placed = false;
		cachedPos = source_object.transform.position;

		for (int n = 0; n < numTries; n++){
			if (placed == false){
				placed = tryPos(i);

				if (placed == true){
					createdObject.transform.position = cachedPos;
				}
			}
		}
	}
}

	bool showedWarning = false;
	int numHits = 0;

public void playerHit(GameObject sourceObj){
	numHits++;

	Instructor.flash(TT.red("Hit a mine!  Total: ") + TT.white(""+numHits));
	if (Motorcycle_Controller.playerCar != null){
     	Motorcycle_Controller.playerCar.hitMine();
        // Aims from the bike toward this MineField's own position, raised to y 20 and set to speed
        // 20; an offset of (0,_,-20) gives about (0,14.1,-14.1).
        Vector3 knockback = (transform.position - Motorcycle_Controller.playerCar.transform.position);
        knockback.y = 20;
        knockback = knockback.normalized * 20f;
        Motorcycle_Controller.playerCar.body.velocity = knockback;
	}
}
	
public void collided(bool isStartTrigger){

	if (isStartTrigger && !gameInProgress) {
		gameInProgress = true;
		numHits = 0;
		newSpawn();
		Instructor.flash("Avoid hidden mines - reach the " + TT.green("goal ramp") + "! ");
	}
	if (!isStartTrigger) {
		if (gameInProgress) {
			gameInProgress = false;

			// -1 means no best score is stored yet; fewer hits is better.
			int minePref = PlayerPrefs.GetInt("best_mine_score", -1);

			if (numHits < minePref || minePref == -1){

				minePref = numHits;			
				PlayerPrefs.SetInt("best_mine_score", minePref);
				PlayerPrefs.Save();

				Instructor.flash(TT.green("New Record!"));
			}else{
				Instructor.flash(TT.green("Finished!"));
			}
			Instructor.flash(TT.white("Score: ")+ TT.green(""+ numHits) + TT.white(" hits!")+ TT.white("  Best: ")+ TT.green(""+ minePref));

			clearSpawnList();
		} else {
			// Shown only once for the life of this instance.
			if (!showedWarning){
				showedWarning = true;
				Instructor.flash("Please start a new game at the other side!");

			}
		}
	}
}

	/// <summary>
	/// Returns the nearest mine that has not gone off, by squared distance. distA of 0 means none
	/// is found yet, and source_object is returned if none qualifies.
	/// </summary>
	public Mine getClosestMine(Vector3 targetPosition){
		Mine tMine = source_object;
		float distA = 0;
		foreach (Mine m in spawnList) {
			if (m != null){
				if (m.asploded == false) {
					float distC = (m.transform.position - targetPosition).sqrMagnitude;
					if (distC < distA || distA == 0) {
						tMine = m;
						distA = distC;
					}
				}
			}
		}
		return tMine;
	}


}
