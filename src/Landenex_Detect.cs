/*
 * Measures how fast the device renders by timing 90 frames once the menu has been up for a second,
 * then picks one of three quality tiers and applies it through the static setQuality. setQuality
 * changes the Unity quality level, texture limit, frame rate, camera far clip, the scripts and
 * light shadows listed on CamEffects, and the shaders of the configured materials. It also saves
 * the tier under the "quality" PlayerPrefs key. popUp sets the static self that setQuality reads,
 * so this menu must have been opened before setQuality is called. The yes and no buttons close the
 * menu and go on to the garage or to the settings menu.
 */
using UnityEngine;

public class Landenex_Detect : LandenexMenu {

	[System.Serializable]
	public class MattSwitch {
		public Material sourceMaterial;
		public Shader goodShader;
		public Shader shitShader;
		
		public int renderQ = 2000;
	}

	public static Landenex_Detect self;
	
	public MattSwitch[] materialSwitches;

	/// <summary>
	/// Holds the last tier passed to setQuality: 0, 1 or 2.
	/// </summary>
	public static int qualityLevel = 0; //0 = high, 1 = med, 2 = low

	public float bgAlpha = 2;
	public float bgAlphaSpeed = 0.2f;
	public UISlider mySlider;

	public GameObject detectingObject;
	public GameObject detectedObject;
	
	public GameObject detectedHi;
	public GameObject detectedMed;
	public GameObject detectedLow;
	
	public bool doneMeasure;
	public int framesCounted;
	
	public float allDeltas;
	public UIWidget backgroundScrollyBit;

	public static bool isActive = false;

	public static void show() {
		LandenexManager.show("landenex_detect");
	}

	public override void safeStart () {
		
		
		
	}
	
	private float timeIPoppedUpAt = 0;
       
	public override void safeUpdate () {
		
		// The first second after popUp is skipped, so no frame times are measured until it has
		// passed.
		if (Time.time < timeIPoppedUpAt + 1f) {
			return;
		}
		
		// The slider fills as frames are counted; for example, 45 frames gives 0.5.
		float p = ((float)framesCounted / 90);
		
		mySlider.value = p;
		
		//locked frame rate = 60
		//we must get 90 frames in a second to detect the fastest then
		
		if (!doneMeasure) {
			framesCounted++;
			// Unscaled time, so the measurement ignores Time.timeScale.
			allDeltas += Time.unscaledDeltaTime;

			CamEffects.currentCamera.farClipPlane = 600;
			
			// The total time for 90 frames picks the tier. At 60 fps they take 1.5 s (tier 0), at
			// 35 fps about 2.6 s (tier 1), and at 25 fps 3.6 s (tier 2).
			if (framesCounted == 90) {
				
				if (allDeltas < 2f) {
					//we are quick enough for 60 fps x 1024
					
					if (Application.platform == RuntimePlatform.WindowsEditor) {
						Debug.Log("EDITOR: SLOW FPS " + allDeltas + "|" + (framesCounted / allDeltas));
					}

					detectedHi.SetActive(true);
					detectedMed.SetActive(false);
					detectedLow.SetActive(false);
					detectingObject.SetActive(false);
					detectedObject.SetActive(true);
					doneMeasure=true;
					
					Landenex_Detect.setQuality(0);
					
				} else if (allDeltas < 3.0f) {
					
					if (Application.platform == RuntimePlatform.WindowsEditor) {
						Debug.Log("EDITOR: MED FPS " + allDeltas + "|" + (framesCounted / allDeltas));
					}
					
					detectedHi.SetActive(false);
					detectedMed.SetActive(true);
					detectedLow.SetActive(false);
					detectingObject.SetActive(false);
					detectedObject.SetActive(true);
					doneMeasure=true;

					Landenex_Detect.setQuality(1);


				} else {
					//slow! use 512
					
					if (Application.platform == RuntimePlatform.WindowsEditor) {
						Debug.Log("EDITOR: SLOW FPS " + allDeltas + "|" + (framesCounted / allDeltas));
					}
					
					detectedHi.SetActive(false);
					detectedMed.SetActive(false);
					detectedLow.SetActive(true);
					detectingObject.SetActive(false);
					detectedObject.SetActive(true);
					doneMeasure=true;
					
					Landenex_Detect.setQuality(2);
					
				}
				
				// Accepts the result automatically in rapid testing.
				if (GameManager.rapidTesting) {
					//demo
					
					buttonPressed("btn_yes");
				}
				
			}
		} else {
			
			// Eases bgAlpha toward 0.1 by a fraction of the gap each frame. With bgAlpha 2, speed
			// 0.2 and 60 fps, the first step is about -0.006, so the fade is slow.
			bgAlpha += (0.1f-bgAlpha) * Time.deltaTime * bgAlphaSpeed;
			
			if( backgroundScrollyBit != null ) {
				backgroundScrollyBit.alpha = bgAlpha;
			}
			
		}
	}
	
	public override void buttonPressed (string inString)
	{
		
		if (inString == "btn_no") {
			Debug.Log("btn_no");
			popDown(false);

			Landenex_Settings.show();
		}
		
		if (inString == "btn_yes") {
			Debug.Log("btn_yes");
			popDown(false);
			Screen_Manager.Instance.GotoGarage();
		}
	}
	
	public static void setQuality(int inVal, bool overrideShitShader = false) {
		
		// Any value other than 0 or 1 falls through to the lowest tier.
		if (inVal == 0) {
			
			if (CamEffects.currentCamera != null) {
				CamEffects.currentCamera.farClipPlane = 600;
			}
			
			QualitySettings.SetQualityLevel( 0 );
			QualitySettings.masterTextureLimit = 0;
			
			RaceSelectorManager.self.showDynStuff();

			// new quality settings
			
			FrameTicker.HQMode = true;
			
			Application.targetFrameRate = 60;
			QualitySettings.vSyncCount = 0;
			
			// save
			
			qualityLevel = 0;
			PlayerPrefs.SetInt ("quality", 0);
			PlayerPrefs.Save();
			
			//scripts on/off
			if (CamEffects.self != null) {
				
				// Tier 0 enables all three script lists with hard shadows. Tier 1 disables only
				// the high-quality list, and tier 2 also turns shadows off.
				foreach (Behaviour b in CamEffects.self.hiQualityScripts) {
					b.enabled = true;
					checkAndSetShadows(b, true);
				}
				
				foreach (Behaviour b in CamEffects.self.medQualityScripts) {
					b.enabled = true;
					checkAndSetShadows(b, true);
				}
				
				foreach (Behaviour b in CamEffects.self.lowQualityScripts) {
					b.enabled = true;
					checkAndSetShadows(b, true);
				}
				
			}
			
			//shaders

			foreach (MattSwitch ms in self.materialSwitches) {
				// self must already be set by popUp, since this loop reads its materialSwitches.
				ms.sourceMaterial.shader = ms.goodShader;
				ms.sourceMaterial.renderQueue = ms.renderQ;
			}
			
			

		} else if (inVal == 1) {
			
			if (CamEffects.currentCamera != null) {
				CamEffects.currentCamera.farClipPlane = 400;
			}

			QualitySettings.SetQualityLevel( 1 );
			QualitySettings.masterTextureLimit = 1;

			RaceSelectorManager.self.showDynStuff();

			// new quality settings
			
			FrameTicker.HQMode = false;
			
			Application.targetFrameRate = 60;
			QualitySettings.vSyncCount = 0;
			
			// save
			
			qualityLevel = 1;
			PlayerPrefs.SetInt ("quality", 1);
			PlayerPrefs.Save();
			
			// scripts off/on
			if (CamEffects.self != null) {
				
				foreach (Behaviour b in CamEffects.self.hiQualityScripts) {
					b.enabled = false;
					checkAndSetShadows(b, true);
				}
				
				foreach (Behaviour b in CamEffects.self.medQualityScripts) {
					b.enabled = true;
					checkAndSetShadows(b, true);
				}
				
				foreach (Behaviour b in CamEffects.self.lowQualityScripts) {
					b.enabled = true;
					checkAndSetShadows(b, true);
				}
				
			}
			
			//shaders

			foreach (MattSwitch ms in self.materialSwitches) {
				ms.sourceMaterial.shader = ms.goodShader;
				ms.sourceMaterial.renderQueue = ms.renderQ;
			}
			
		} else {
			
			if (CamEffects.currentCamera != null) {
				CamEffects.currentCamera.farClipPlane = 228;
			}

			QualitySettings.SetQualityLevel( 2 );
			QualitySettings.masterTextureLimit = 1; 

			RaceSelectorManager.self.hideDynStuff();
			
			// new quality settings
			
			FrameTicker.HQMode = false;
			
			// Outside play mode, for example when called from the editor, the low tier keeps the
			// 60 fps settings.
			if (Application.isPlaying) {
				Application.targetFrameRate = 22;
				QualitySettings.vSyncCount = 2;
			}
			else {
				Application.targetFrameRate = 60;
				QualitySettings.vSyncCount = 0;
			}
			
			// save		
			
			qualityLevel = 2;
			PlayerPrefs.SetInt ("quality", 2);
			PlayerPrefs.Save();
			
			//scripts off/on
			if (CamEffects.self != null) {
				
				foreach (Behaviour b in CamEffects.self.hiQualityScripts) {
					b.enabled = false;
					checkAndSetShadows(b, false);
				}
				
				foreach (Behaviour b in CamEffects.self.medQualityScripts) {
					b.enabled = true;
					checkAndSetShadows(b, false);
				}
				
				foreach (Behaviour b in CamEffects.self.lowQualityScripts) {
					b.enabled = true;
					checkAndSetShadows(b, false);
				}
				
			}

			//shaders
			
			
			foreach (MattSwitch ms in self.materialSwitches) {
				
				// overrideShitShader keeps goodShader in the low tier; tiers 0 and 1 use
				// goodShader regardless of it.
				ms.sourceMaterial.shader = (overrideShitShader ? (ms.goodShader) : (ms.shitShader) );
				ms.sourceMaterial.renderQueue = ms.renderQ;
			}
		}
	}
	
	/// <summary>
	/// Only Light behaviours change: true gives hard shadows and false gives none. Null and other
	/// behaviours are left alone.
	/// </summary>
	public static void checkAndSetShadows(Behaviour b, bool shadowState) {
		if (b!=null) {
			if (b is Light) {
				((Light)b).shadows = ((shadowState) ? (LightShadows.Hard) : (LightShadows.None));
			}
		}
	}
	
	public void destroySubs() {
		// Removing child 0 each time works because DestroyImmediate detaches it at once, so the
		// loop runs childCount times and clears every child.
		for (int i=this.transform.childCount-1; i>=0; i--) {
			DestroyImmediate( this.transform.GetChild(0).gameObject );
		}
	}

	public override void popUp() {
		
		// Accelerometer control defaults to on when the preference was never saved.
		if (PlayerPrefs.GetInt("usingAccelerometer", 1) > 0) {
			CarMain.accelerometerControls = true;
		} else {
			CarMain.accelerometerControls = false;
		}
		
		self = this;
		timeIPoppedUpAt = Time.time;
		
		detectedHi.SetActive(false);
		detectedMed.SetActive(false);
		detectedLow.SetActive(false);
		detectingObject.SetActive(true);
		detectedObject.SetActive(false);
		
		isActive = true;
		
		base.popUp();
		// Restores full scale after base.popUp, which sets it to 0 when animation is enabled.
		base.transform.localScale = Vector3.one;
	}
	
	public override void didPopUp() {
		isActive = true;
	
		if (Landenex_Loading.self != null) {
		 	// Removes the loading screen once this menu is fully up, then frees assets that are no
		 	// longer referenced.
		 	DestroyImmediate(Landenex_Loading.self.gameObject);
		 	Resources.UnloadUnusedAssets();
		}
		
		base.didPopUp();
	}
	
	public override void popDown (bool forced = false)
	{
		isActive = false;
		// Children are destroyed before the base close runs, so they are already gone during the
		// shrink.
		destroySubs();
		base.popDown(forced);
	}
	public override void didPopDown (bool forced = false) {
	
		isActive =false;
		base.didPopDown (forced);
	}
	
}
