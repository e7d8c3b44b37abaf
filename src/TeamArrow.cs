/*
 * Bobs the object up and down around its starting local position and spins it about the world up
 * axis, both driven by Time.time.
 */
using UnityEngine;

public class TeamArrow : MonoBehaviour
{
	private bool _gotTransform;
	
	private Transform _transform;
	
	private Vector3 _localPosition;
	
	public float sinAmplitude	= 1.0f;

	public float sinPeriod		= 1.0f;

	public float spinSpeed		= 41.0f;
	
	void Update ()
	{
		if (!_gotTransform) {
			_gotTransform  	= true;
			_transform 		= transform;
			_localPosition 	= _transform.localPosition;
		}
		
		// sinPeriod multiplies time and sinAmplitude sets the peak offset. spinSpeed is in degrees
		// per second, so 41 gives one turn about every 8.8 seconds.
		_transform.localPosition = _localPosition + Vector3.up * Mathf.Sin(Time.time * sinPeriod) * sinAmplitude;
		
		_transform.eulerAngles = Vector3.up * Time.time * spinSpeed;
	}

}
