/*
 * Drives three trail renderers, a particle system and a lens flare behind a bike from its
 * controller's boost state. The static addTo spawns the prefab held by VehicleManager and calls
 * init, which places the trail beside the target transform under the same parent. FixedUpdate does
 * nothing until init has run. Each physics step it works out which layers should show, ramps two
 * 0–1 timers that restart whenever their boost condition switches on, and writes enabled flags
 * only where they differ.
 */
using UnityEngine;

public class BoostTrail : MonoBehaviour {

	bool initialised = false;
	Motorcycle_Controller myController;
	Transform targTransform;

	public TrailRenderer innerRender;
	public TrailRenderer midRender;
	public TrailRenderer outerRender;
	public ParticleSystem particles;
	public LensFlare innerFlare;

	/// <summary>
	/// State from the previous physics step, compared each step to detect the moment a boost starts
	/// so its timer can restart at zero.
	/// </summary>
	bool lastBoost1;
	bool lastBoost2;

	float boostTimerInner;
	float boostTimerOuter;

	public float midTimer = -1.0f;
	public float outerTimer = -1.0f;

	public static GameObject addTo (Motorcycle_Controller inController, GameObject go) {
		return addTo(inController, go.transform);
	}

	public static GameObject addTo (Motorcycle_Controller inController, Transform inTransform) {
		GameObject trail = GameObject.Instantiate(VehicleManager.self.BoostTrailPrefab);
		trail.GetComponent<BoostTrail>().init(inController, inTransform);
		return trail;
	}

	public void init (Motorcycle_Controller inController, Transform inTransform) {
		initialised = true;
		myController = inController;
		targTransform = inTransform;
		transform.parent = targTransform.parent;
		transform.localPosition = targTransform.localPosition;
		transform.localRotation = Quaternion.identity;
	}

	public void FixedUpdate () {
		if (!initialised) {
			return;
		}

		if (myController == null) {
			return;
		}

		// The inner and mid trails follow boosting or temporary flight; the outer tier, particles
		// and stronger flare also need boostLevel above 2.
		bool activeInner = (myController.boosting || myController.temporaryFlight);
		bool activeMid = (myController.boosting && myController.boostLevel > 2);
		bool showInner = false;
		bool showMid = false;
		bool showOuter = false;
		bool emit = false;
		bool showFlare = false;

		// Bikes not cached as near the player show no trails at all.
		if (!myController.cachedNearPlayer) {
			activeInner = false;
			activeMid = false;
		}

		if (activeInner) {
			if (!lastBoost1) {
				boostTimerInner = 0;
			}

			// Ramps from 0 to 1 over one second of continuous boost; after 0.5 s the colour is
			// halfway from blue to yellow and flare brightness is 0.25.
			boostTimerInner = Mathf.Clamp01(boostTimerInner + Time.deltaTime);

			showInner = true;
			showMid = true;

			showFlare = !myController.isAI;

			midRender.startWidth = Random.Range(0.5f, 1.0f);
			midRender.endWidth = Random.Range(0.1f, 0.4f);
			midRender.time = 0.082f;

			// Writing sharedMaterial recolours every renderer that uses this material asset.
			innerRender.sharedMaterial.color = Color.Lerp(Color.blue, Color.yellow, boostTimerInner);

			innerFlare.brightness = boostTimerInner*0.5f;
		}

		if (activeMid) {
			if (!lastBoost2) {
				boostTimerOuter = 0;
			}

			boostTimerOuter = Mathf.Clamp01(boostTimerOuter + Time.deltaTime);


			showOuter = true;
			emit = true;

			outerRender.startWidth = Random.Range(0.24f, 0.5f);
			outerRender.endWidth = Random.Range(0.05f, 0.2f);

			// After scaling, start width falls in 0.96–2.0 and end width in 0.2–0.8.
			outerRender.startWidth *= 4;
			outerRender.endWidth *= 4;

			outerRender.time = 0.088f;

			outerRender.sharedMaterial.color = Color.Lerp(Color.yellow, Color.blue, boostTimerInner*0.7f);

			// Overrides the inner-tier brightness, reaching 0.5 only when both timers are full.
			innerFlare.brightness = boostTimerInner*0.25f + boostTimerOuter*0.25f;
		}


		if (ClearSettings.inScreenieMode) {
			showFlare = false;
		}


		if (innerRender != null && innerRender.enabled != showInner) {
			innerRender.enabled = showInner;
		}

		if (midRender != null && midRender.enabled != showMid) {
			midRender.enabled = showMid;
		}

		if (outerRender != null && outerRender.enabled != showOuter) {
			outerRender.enabled = showOuter;
		}

		if (particles != null && particles.enableEmission != emit) {
			particles.enableEmission = emit;
		}

		if (innerFlare != null && innerFlare.enabled != showFlare) {
			innerFlare.enabled = showFlare;
		}


		// Kept so the next step can detect a fresh start.
		lastBoost1 = activeInner;
		lastBoost2 = activeMid;
	}
}
