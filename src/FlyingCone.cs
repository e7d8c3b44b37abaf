/*
 * A pooled effect object that, once launched by doBlip, drifts with a velocity pulled slightly
 * down each frame, spins, shrinks, and returns to the pool after m_TimeoutTime seconds.
 */
using UnityEngine;

public class FlyingCone : Poolable{

	private float _endTime = 0;
	public float m_TimeoutTime = 5f;

	private Vector3 _velocity = Vector3.zero;
	private Vector3 _rotation = Vector3.zero;

	public override void resetPoolable()
	{
		base.resetPoolable();
	}

	public void doBlip(Vector3 inPos, Vector3 inVelocity, Vector3 inRotation){
		resetPoolable();	
		_velocity = inVelocity;
		_rotation = inRotation;
		_endTime = Time.time + m_TimeoutTime;

		transform.localScale = Vector3.one;
		transform.position = inPos;
	}

	void Update(){
		_velocity += Vector3.up * -(Time.deltaTime) * 0.1f;
		transform.position += _velocity;

		transform.localEulerAngles += _rotation;
		// Shrinks by deltaTime*0.5 each frame, about 0.8% per frame at 60 fps.
		transform.localScale *= 1f - Mathf.Clamp01(Time.deltaTime * 0.5f);

		if (Time.time > _endTime){
			PoolManager.unMake(gameObject);
		}
	}
}
