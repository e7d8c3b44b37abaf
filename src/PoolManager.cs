/*
 * Keeps named prefabs from Resources ready for reuse. init creates a holder object and fills one
 * list per name in pooledNames with poolMax inactive copies. make hands out a spare copy or clones
 * the first one, and falls back to loading from Resources for names that aren't pooled.
 * killGameObject parks an object under the holder when its list has room and destroys it
 * otherwise. unMake only queues objects, so they are killed in this component's next Update rather
 * than at the call. All state is static, and a name's index in pooledNames is also its list's
 * index in pooledObjects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : MonoBehaviour
{
    public static PoolManager self;
    /// <summary>
    /// When true, pools aren't built, and make returns a new empty GameObject instead of a spawned
    /// prefab.
    /// </summary>
    public static bool disableMe = false;
    
    static List<GameObject> waitingList = new List<GameObject> ();

    public static List<string> pooledNames;
    public static bool useCache = true;

    public static GameObject poolHolder;
    public static List< List<GameObject> > pooledObjects = new List<List<GameObject>>();
    public static GameObject foop;

    /// <summary>
    /// With 1, each list holds only its template. make then always clones it, and killGameObject
    /// destroys returned objects because the list is already full.
    /// </summary>
    public static int poolMax = 1;
    static bool didInit = false;

    void Start ()
    {
        self = this;

        clearPools();
        didInit = false;
        init ();
    }

    public static void unMake(GameObject inObject){
        // Duplicates are ignored, so an object queued twice is killed only once.
        if(!waitingList.Contains(inObject)){
            waitingList.Add(inObject);
        }
    }
    void Update(){
        // Objects destroyed since they were queued compare equal to null and are skipped; the
        // queue is then emptied.
        foreach( GameObject g in waitingList ){
            if(g != null){
                killGameObject(g);
            }
        }
        for(int i=waitingList.Count-1; i > -1; i--){
            waitingList.RemoveAt(i);
        }
    }

    public static void init ()
    {
        if(!disableMe){
            // The holder is created once, and the pools are built only at that moment.
            if (poolHolder == null) {
                poolHolder = new GameObject();
                poolHolder.transform.localPosition= new Vector3(0,0,0);
                poolHolder.name="OUTILS_1POOL_HOLDER";
                makePools ();
            }
        } else {
            Debug.Log("Pool Manager is disabled");
        }
    }

    public static void cleanup ()
    {
        clearPools ();
    }

    public static void clearPools ()
    {
        if(!didInit){return;}
        if(pooledObjects == null){return;}
        if(!disableMe){
            while (pooledObjects.Count > 0) {
                if(pooledObjects[0] != null){
                    while (pooledObjects[0].Count > 0) {
                        if (pooledObjects[0][0] != null) {
                            killGameObject (pooledObjects[0][0]);
                        }
                        pooledObjects [0].RemoveAt (0);
                    }
                }
                pooledObjects.RemoveAt (0);
            }
        }
    }
    
    public static void makePools ()
    {
        if(!disableMe){
            
            GameObject pooled;
            clearPools();
            // With useCache off no pools exist, so make always loads from Resources.
            if (useCache) {
                
                List< string > p = new List<string>();
                p.Add("puff_source");
                p.Add("puff_source_red");
                p.Add("package_4_collected");
                p.Add("package_4_new");
                p.Add("package_3_collected");
                p.Add("package_3_new");
                p.Add("package_2_collected");
                p.Add("package_2_new");
                p.Add("package_1_collected");
                p.Add("package_1_new");
                p.Add("package_0_collected");
                p.Add("package_0_new");
                p.Add("cone_source");
                p.Add("mine_source");
                p.Add("weapon_missile");
                p.Add("weapon_cannon");
                p.Add("weapon_stopsign");
                p.Add("weapon_oilslick");
                pooledNames = p;
                
                for (int i = 0; i < pooledNames.Count; i++) {
                    pooledObjects.Add (new List<GameObject> ());
                }
                
                for (int i = 0; i < pooledNames.Count; i++) {
                    for (int j = 0; j < poolMax; j++) {
                        
                        pooledObjects [i].Add (pooled = make (pooledNames[i]));
                        pooled.transform.parent = poolHolder.transform;
                        pooled.name.Replace ("_POOL", string.Empty).Replace ("(Clone)", string.Empty).Replace ("_REPOOL", string.Empty);
                        // The "_POOL" suffix marks pooled copies; make and killGameObject strip
                        // it, along with "(Clone)" and "_REPOOL", to recover the base name.
                        pooled.name += "_POOL";
                        
                        pooled.SetActive (false);
                        
                    }
                }
                didInit = true;
            }
        }
    }

    public static GameObject make (string inString)
    {
        GameObject returnMe = null;
        if(!disableMe){
            GameObject returnResult;
            // The pooled path is taken only when the name is listed and the pools have been built.
            if ((pooledNames == null || pooledNames.IndexOf(inString) > -1) && useCache && pooledNames != null && pooledNames.Count > 0 && pooledObjects != null && pooledObjects.Count > 0) {
                
                int poolIndex = pooledNames.IndexOf (inString);
                if ((pooledObjects [poolIndex].Count) > 0 && pooledObjects [poolIndex] [0] != null) {
                    

                    // With more than one entry, the object at index 1 is handed out and removed,
                    // so index 0 always stays as the template; a list of 3 drops to 2.
                    if ((pooledObjects [poolIndex].Count) > 1) {
                        returnResult = pooledObjects [poolIndex] [1];
                        pooledObjects [poolIndex].Remove (returnResult);
                    } else {
                        // Only the template is left, so it is cloned and the list never empties.
                        returnResult = GameObject.Instantiate (pooledObjects [poolIndex] [0]);
                    }
                    if (returnResult != null) {
                        returnResult.name = returnResult.name.Replace ("_POOL", string.Empty).Replace ("(Clone)", string.Empty).Replace ("_REPOOL", string.Empty);
                        returnResult.SetActive (true);
                        returnResult.transform.parent = null;
                        if (returnResult.GetComponent<Poolable> () != null) {
                            returnResult.GetComponent<Poolable> ().resetPoolable ();
                        }
                        returnMe = returnResult;
                    } else {
                        returnMe = inst (inString);
                        Debug.Log ("handled a null reference due to fast restart");
                    }
                } else {
                    returnMe = inst (inString);
                }
                

            } else {
                returnMe = inst (inString);
            }
        } else {
            returnMe = inst("null");
        }
        if(returnMe != null){
            returnMe.SetActive(true);
            // PoolStart is sent to every returned object, pooled or loaded. DontRequireReceiver
            // lets objects without that method pass silently.
            returnMe.SendMessage("PoolStart", true, SendMessageOptions.DontRequireReceiver);
        }
        return returnMe;
    }

    public static GameObject inst (string inString)
    {
        if(!disableMe){
            UnityEngine.Object prefab;
            // The string is a path under a Resources folder; if nothing loads, the error is logged
            // and null is returned.
            prefab = Resources.Load (inString, typeof(GameObject));
            
            if (prefab != null) {
                return ((GameObject)GameObject.Instantiate (prefab));
            } else {
                Debug.Log ("Error spawning " + inString);
                return null;
            }
        } else {
            return new GameObject("PoolManager is Disabled");
        }
    }

    public static void killGameObject (GameObject inObj, bool childrenOnly = false)
    {
        if(inObj != null){
            int poolIndex;
            
            
            string searchName = inObj.name.Replace("_POOL",string.Empty).Replace("(Clone)",string.Empty).Replace("_REPOOL",string.Empty);
            
            // pooledNames stays null while no pools are built (useCache off or the manager disabled): every name is outside them.
            poolIndex = pooledNames != null ? pooledNames.IndexOf(searchName) : -1;
            
            if(poolIndex > -1){
                // An object already in its list is left alone, so repeat kills do nothing.
                if (pooledObjects [poolIndex].IndexOf (inObj) == -1) {
                    
                    int poolCount = pooledObjects [poolIndex].Count;
                    // The object is kept only while its list holds fewer than poolMax entries;
                    // otherwise it is destroyed at once.
                    if (poolCount < poolMax) {
                        pooledObjects [poolIndex].Add (inObj);
                        inObj.SetActive (false);
                        inObj.transform.parent = poolHolder.transform;
                        inObj.name += "_REPOOL";
                    } else {
                        GameObject.DestroyImmediate (inObj);
                    }
                }
            } else {
                // Names outside the pool are destroyed immediately.
                GameObject.DestroyImmediate (inObj);
            }
        }else{
            Debug.Log("PoolManager::KillGameObject - passed a null object");
        }
    }
}
