/*
 * Either turns the player's minimap icon with the car's heading each frame or, when DoRotate is
 * off, fixes the icon once and tells MinimapCamera to rotate the map instead.
 */
using UnityEngine;

public class PlayerMinimapIcon : MonoBehaviour
{
	public bool DoRotate;

	public float AdjusmentFactor = 45f;

	private Transform playerCarTransform;
	private Transform _transform;

	private void Start()
	{
		MinimapCamera.Instance.DoRotate = !this.DoRotate;
		this._transform = base.transform;
		if (this.DoRotate)
		{
			return;
		}

		Vector3 euler = new Vector3(0f, 180f, this.FixAngle(this.AdjusmentFactor));

		this._transform.localRotation = Quaternion.Euler(euler); 
	}

	private void Update()
	{
		if (!this.DoRotate)
		{
			return;
		}

		if (!StateManager.shouldThingsTick)
		{
			return;
		}

		if (this.playerCarTransform == null)
		{
			this.playerCarTransform = Motorcycle_Controller.playerCar.transform;
		}
		Vector3 euler = new Vector3(0f, 180f, this.FixAngle(this.playerCarTransform.eulerAngles.y + this.AdjusmentFactor));

		this._transform.localRotation = Quaternion.Euler(euler);   
	}

	private float FixAngle(float Angle)
	{
		// Wraps the angle into [-180, 180): 225 becomes -135, and -90 first wraps to 270 and then
		// returns as -90.
		Angle -= 360f * Mathf.FloorToInt(Angle / 360f);
		if (Angle >= 180f)
		{
			Angle = -(180f - (Angle - 180f));
		}
		return Angle;
	}
}
