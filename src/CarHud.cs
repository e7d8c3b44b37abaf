/*
 * Makes a car's HUD follow its target object each frame, shows the icon for the weapon the car
 * holds, and destroys itself once the target is gone.
 */
using UnityEngine;

public class CarHud : MonoBehaviour {

	public Motorcycle_Controller myController;
	public GameObject targObject;

	public GameObject icon_missile;
	public GameObject icon_cannon;
	public GameObject icon_stopsign;
	public GameObject icon_oilslick;
	public GameObject icon_boost;

	/// <summary>
	/// Each icon is set on or off, so any weapon type lights only its own icon, and weapon_none,
	/// which hideWeaponIcons passes, lights none.
	/// </summary>
	public void showWeaponIcon(Competitor.WeaponType type) {
		icon_missile.SetActive(type == Competitor.WeaponType.weapon_missile);
		icon_cannon.SetActive(type == Competitor.WeaponType.weapon_cannon);
		icon_stopsign.SetActive(type == Competitor.WeaponType.weapon_stopsign);
		icon_oilslick.SetActive(type == Competitor.WeaponType.weapon_oilslick);
		icon_boost.SetActive(type == Competitor.WeaponType.weapon_boost);
	}

	public void hideWeaponIcons() {
		showWeaponIcon(Competitor.WeaponType.weapon_none);
	}

	void LateUpdate() {
		// The HUD is not parented to its car, so it goes when the car is destroyed.
		if (targObject == null) {
			Destroy(gameObject);
			return;
		}
		transform.position = targObject.transform.position;
	}
}
