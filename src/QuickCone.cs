/*
 * When a non-AI motorcycle enters this trigger, a flying cone spawns at this spot with a slightly
 * jittered launch direction and a random spin, and this static cone is destroyed. Each direction
 * component varies by at most ±0.0124, so x falls between -0.1372 and -0.1124. Each spin component
 * lies between -0.25 and 0.25.
 */
using System;
using UnityEngine;

public class QuickCone : MonoBehaviour
{
	void OnTriggerEnter(Collider coll){
        Motorcycle_Controller motorcycleController = Motorcycle_Controller.getMCFromParent(coll.transform);
        if(motorcycleController!=null && !motorcycleController.isAI){
            Vector3 direction = new Vector3(-0.1248f + (0.5f -UnityEngine.Random.value)*0.0248f, 0.1f + (0.5f -UnityEngine.Random.value)*0.0248f, -0.084f + (0.5f -UnityEngine.Random.value)*0.0248f);
            Vector3 rotation = new Vector3(rv(),rv(),rv()) * 0.5f;
            Puff.makeCone (transform.position,direction,rotation);
            GameObject.Destroy(this.gameObject);
        }
        
    }
    private float rv ()
    {
        return 0.5f - UnityEngine.Random.value;
    }
}
