/*
 * Places NGUI icons on a minimap for world positions. Markers are grouped by MarkerType, with one
 * MarkerStorage per enum value created in Awake, and a marker's ID is its index in that group's
 * Data list, as returned by CreateMarker. Callers change a marker through the setters by type and
 * ID. On each ticking frame, Update measures every non-disabled marker against the current camera
 * position, shows or hides it, and writes its local position, sprite, color, scale and rotation to
 * its icon object. ZoomIn and ZoomOut change ZoomLevel, which sets both the visible range and the
 * map scale.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds one marker's settings and its icon object. MinimapManager.Update reads these fields each
/// frame and copies them onto the icon, so the setters only change data here.
/// </summary>
public class MarkerData
{
    public GameObject Obj;
    public Vector3 Location;
    public Vector3 Scale;
    public Color Color;
    public bool RotateAway;
    public bool RotateAwayOffScreen;
    public bool AlwaysVisible;
    /// <summary>
    /// Marker rotation in degrees; Update applies it negated, plus the camera yaw, as the icon's z
    /// rotation.
    /// </summary>
    public float angle;
    public MinimapManager.MarkerStates State;
    public MinimapManager.MarkerSprites OffScreenSprite;
    public MinimapManager.MarkerSprites Sprite;
    private UISprite _cachedSprite;

    public MarkerData(GameObject InObj, Vector3 InLocation, Vector3 InScale, Color InColor, bool InAlwaysVisible, bool InRotateAway, bool InRotateAwayOffScreen, MinimapManager.MarkerStates InState, MinimapManager.MarkerSprites InSprite, MinimapManager.MarkerSprites InOffScreenSprite)
    {
        this.Obj = InObj;
        this.Location = InLocation;
        this.Scale = InScale;
        this.Color = InColor;
        this.AlwaysVisible = InAlwaysVisible;
        this.RotateAway = InRotateAway;
        this.RotateAwayOffScreen = InRotateAwayOffScreen;
        this.State = InState;
        this.Sprite = InSprite;
        this.OffScreenSprite = InOffScreenSprite;
        this.angle = 0f;
    }

    public UISprite uiSprite
    {
        get
        {
            // Fetches the UISprite from Obj on every access and stores it in _cachedSprite before
            // returning it.
            return this._cachedSprite = this.Obj.GetComponent<UISprite>();
        }
    }
}

public class MinimapManager : MonoBehaviour
{
	public GameObject IconTemplate;

	public GameObject MinimapContainer;

	/// <summary>
	/// Indexed by (int)MarkerType, so its length must match the enum; Awake fills it before any
	/// create or clear call can work.
	/// </summary>
	private List<MarkerStorage> Markers = new List<MarkerStorage>();

	public List<string> MarkerSpriteNames = new List<string>();

	public float MinimapSize = 120f;

	/// <summary>
	/// The visible world radius is MinimapSize * ZoomLevel; with the defaults that is 120 * 0.488 =
	/// 58.56 units.
	/// </summary>
	public float ZoomLevel = 0.488f;

	public static MinimapManager Instance;

	public Transform PlayerTransform { get; private set; }

	/// <summary>
	/// Scale factor applied to an AlwaysVisible marker while it is pinned to the minimap edge.
	/// </summary>
	public float offScreenMarkerScale = 0.74f;

	private void Awake()
	{
		MinimapManager.Instance = this;
		// Adds one empty MarkerStorage per MarkerType value, in enum order, so (int)type is a
		// valid index into Markers.
		for (int i = 0; i < Enum.GetValues(typeof(MinimapManager.MarkerType)).Length; i++)
		{
			this.Markers.Add(new MarkerStorage());
		}
	}

	public bool UpdatingEnabled { get; private set; }

	public void ToggleScriptActive(bool IsActive)
	{
		this.UpdatingEnabled = IsActive;
	}

	public void SetPlayerTransform(Transform InTransform)
	{
		this.PlayerTransform = InTransform;
	}

	public void ClearAllMarkers()
	{
		for (int i = 0; i < this.Markers.Count; i++)
		{
			this.ClearMarkers((MinimapManager.MarkerType)i);
		}
	}

	public void ClearMarkers(MinimapManager.MarkerType Type)
	{
		// Destroys every icon in the group and empties its list, so IDs in this group start again
		// from 0 on the next CreateMarker.
		foreach (MarkerData markerData in this.Markers[(int)Type].Data)
		{
			UnityEngine.Object.Destroy(markerData.Obj);
		}
		this.Markers[(int)Type].Data.Clear();
	}

	/// <summary>
	/// Replaces the group with Amount hidden default markers. Entries beyond the end of
	/// LocationData, or all of them when it is null, are placed at the origin.
	/// </summary>
	public void CreateMarkerPool(MinimapManager.MarkerType Type, int Amount, List<Vector3> LocationData = null)
	{
		this.ClearMarkers(Type);
		for (int i = 0; i < Amount; i++)
		{
			Vector3 location = Vector3.zero;
			if (LocationData != null && LocationData.Count > i)
			{
				location = LocationData[i];
			}
			this.CreateMarker(Type, location, Vector3.one, Color.white, false, false, false, MinimapManager.MarkerStates.Hidden, MinimapManager.MarkerSprites.Default, MinimapManager.MarkerSprites.DefaultOffScreen);
		}
	}

	public int CreateMarker(MinimapManager.MarkerType Type, Vector3 LocationData)
	{
		return this.CreateMarker(Type, LocationData, Vector3.one, Color.white, false, false, false, MinimapManager.MarkerStates.Hidden, MinimapManager.MarkerSprites.Default, MinimapManager.MarkerSprites.DefaultOffScreen);
	}

	public int CreateMarker(MinimapManager.MarkerType Type, Vector3 LocationData, Vector3 Scale, Color Color, bool AlwaysVisible, bool RotateAway)
	{
		return this.CreateMarker(Type, LocationData, Scale, Color, AlwaysVisible, RotateAway, false, MinimapManager.MarkerStates.Hidden, MinimapManager.MarkerSprites.Default, MinimapManager.MarkerSprites.DefaultOffScreen);
	}

	public int CreateMarker(MinimapManager.MarkerType Type, Vector3 LocationData, Vector3 Scale, Color Color, bool AlwaysVisible, bool RotateAway, bool RotateAwayOffScreen, MinimapManager.MarkerStates State, MinimapManager.MarkerSprites Sprite, MinimapManager.MarkerSprites OffScreenSprite)
	{
		// Clones IconTemplate under MinimapContainer. The returned ID is the new entry's index and
		// stays valid until the group is cleared.
		GameObject Obj = NGUITools.AddChild(this.MinimapContainer, this.IconTemplate);
		this.Markers[(int)Type].Data.Add(new MarkerData(Obj, LocationData, Scale, Color, AlwaysVisible, RotateAway, RotateAwayOffScreen, State, Sprite, OffScreenSprite));
		return this.Markers[(int)Type].Data.Count - 1;
	}

	public void SetMarkerSprite(MinimapManager.MarkerType Type, int ID, MinimapManager.MarkerSprites Sprite)
	{
		this.Markers[(int)Type].Data[ID].Sprite = Sprite;
	}

	public void SetMarkerOffScreenSprite(MinimapManager.MarkerType Type, int ID, MinimapManager.MarkerSprites OffScreenSprite)
	{
		this.Markers[(int)Type].Data[ID].OffScreenSprite = OffScreenSprite;
	}

	public void SetMarkerLocation(MinimapManager.MarkerType Type, int ID, Vector3 Location)
	{
		this.Markers[(int)Type].Data[ID].Location = Location;
	}

	/// <summary>
	/// Bounds check for a type and ID pair, since the setters index directly and throw on a bad ID.
	/// Returns false for a negative type or ID, an ID past the group's end, or any null along the
	/// way.
	/// </summary>
	public bool MarkerIsValid(MinimapManager.MarkerType inType, int inId)
	{
		int typeIndex = (int)inType;

		if (inType < MinimapManager.MarkerType.Waypoint || inId < 0)
		{
			return false;
		}
		if (this.Markers == null)
		{
			return false;
		}

		if (typeIndex >= this.Markers.Count)
		{
			return false;
		}
		if (this.Markers[typeIndex] == null)
		{
			return false;
		}
		if (this.Markers[typeIndex].Data == null)
		{
			return false;
		}
		if (inId >= this.Markers[typeIndex].Data.Count)
		{
			return false;
		}
		if (this.Markers[typeIndex].Data[inId] == null)
		{
			return false;
		}
		return true;
	}

	public void SetMarkerRotation(MinimapManager.MarkerType Type, int ID, float inAngle)
	{
		this.Markers[(int)Type].Data[ID].angle = inAngle;
	}

	public void SetMarkerScale(MinimapManager.MarkerType Type, int ID, Vector3 Scale)
	{
		this.Markers[(int)Type].Data[ID].Scale = Scale;
	}

	public void SetMarkerColor(MinimapManager.MarkerType Type, int ID, Color Color)
	{
		this.Markers[(int)Type].Data[ID].Color = Color;
	}

	public void SetMarkerRotateAway(MinimapManager.MarkerType Type, int ID, bool RotateAway)
	{
		this.Markers[(int)Type].Data[ID].RotateAway = RotateAway;
	}

	public void SetMarkerRotateAwayOffScreen(MinimapManager.MarkerType Type, int ID, bool RotateAwayOffScreen)
	{
		this.Markers[(int)Type].Data[ID].RotateAwayOffScreen = RotateAwayOffScreen;
	}

	public void SetMarkerAlwaysVisible(MinimapManager.MarkerType Type, int ID, bool AlwaysVisible)
	{
		this.Markers[(int)Type].Data[ID].AlwaysVisible = AlwaysVisible;
	}

	/// <summary>
	/// Stores the state and mirrors it on the icon: Hidden and Disabled deactivate the object, and
	/// Visible activates it. Update calls this every frame for non-disabled markers, so a state set
	/// here lasts only until the next range check.
	/// </summary>
	public void SetMarkerState(MinimapManager.MarkerType Type, MinimapManager.MarkerStates State, int ID)
	{
		this.Markers[(int)Type].Data[ID].State = State;
		switch (State)
		{
		case MinimapManager.MarkerStates.Hidden:
		case MinimapManager.MarkerStates.Disabled:
			this.Markers[(int)Type].Data[ID].Obj.SetActive(false);
			break;
		case MinimapManager.MarkerStates.Visible:
			this.Markers[(int)Type].Data[ID].Obj.SetActive(true);
			break;
		}
	}

	private void Update()
	{
		if (!StateManager.shouldThingsTick)
		{
			return;
		}

		// Distances are measured from the active camera, not from PlayerTransform.
		Vector3 position = CamEffects.currentCamera.transform.position;
		float sinYaw = 0f;
		float cosYaw = 0f;
		float cameraYaw = 0f;
		// Yaw is read only when the minimap camera rotates. Otherwise cameraYaw stays 0 and the
		// rotation step below is skipped.
		if (MinimapCamera.Instance.DoRotate)
		{
			cameraYaw = MinimapCamera.Instance.SelfCamera.transform.rotation.eulerAngles.y;
			sinYaw = Mathf.Sin(cameraYaw * Mathf.Deg2Rad);
			cosYaw = Mathf.Cos(cameraYaw * Mathf.Deg2Rad);
		}
		for (int i = 0; i < this.Markers.Count; i++)
		{
			List<MarkerData> data = this.Markers[i].Data;
			for (int j = 0; j < data.Count; j++)
			{
				MarkerData markerData = data[j];
				// Disabled markers are skipped entirely, so their icon keeps its current active
				// state.
				if (markerData.State != MinimapManager.MarkerStates.Disabled)
				{
					float sqrDistance = Vector3.SqrMagnitude(position - markerData.Location);
					// The range check compares squares. With the defaults sqrRange is about 3429,
					// so a marker 60 units away (3600) is out of range.
					float sqrRange = Mathf.Pow(this.MinimapSize * this.ZoomLevel, 2f);
					bool outOfRange = sqrDistance >= sqrRange;
					if (!outOfRange || markerData.AlwaysVisible)
					{
						// An AlwaysVisible marker beyond range is pinned to the edge: its distance
						// is clamped to the range, and it uses the off-screen sprite and the
						// reduced scale.
						bool pinnedToEdge = markerData.AlwaysVisible && outOfRange;
						if (markerData.AlwaysVisible)
						{
							sqrDistance = Mathf.Clamp(sqrDistance, 0f, sqrRange);
						}
						float distance = Mathf.Sqrt(sqrDistance);
						this.SetMarkerState((MinimapManager.MarkerType)i, MinimapManager.MarkerStates.Visible, j);
						Vector3 offset = (markerData.Location - position).normalized;
						// The offset length is distance / ZoomLevel. With the defaults, a marker
						// 30 units away lands about 61.5 units from the centre, and a clamped one
						// at 58.56 lands at 120, which equals MinimapSize.
						offset.Scale(Vector3.one * distance / this.ZoomLevel);
						if (MinimapCamera.Instance.DoRotate)
						{
							Vector3 unrotated = offset;
							// Rotates the x,z offset by the camera yaw so that icons turn with a
							// rotating minimap.
							offset.x = cosYaw * unrotated.x - sinYaw * unrotated.z;
							offset.z = sinYaw * unrotated.x + cosYaw * unrotated.z;
						}
						// The world z axis becomes the UI's vertical axis.
						offset.y = offset.z;
						markerData.Obj.transform.localPosition = offset;
						UISprite uiSprite = markerData.uiSprite;
						// MarkerSpriteNames is indexed by the MarkerSprites value, so it must list
						// names in enum order and cover every value in use.
						string markerSpriteName = this.MarkerSpriteNames[(int)(pinnedToEdge ? markerData.OffScreenSprite : markerData.Sprite)];
						// Sprite name and color are written only when they differ, so the widget
						// is not changed on every frame.
						if (uiSprite.spriteName != markerSpriteName)
						{
							uiSprite.spriteName = markerSpriteName;
						}
						if (markerData.Color.r != uiSprite.color.r || markerData.Color.g != uiSprite.color.g || markerData.Color.b != uiSprite.color.b || markerData.Color.a != uiSprite.color.a)
						{
							uiSprite.color = markerData.Color;
						}
						Vector3 scale = markerData.Scale;
						if (pinnedToEdge)
						{
							scale *= this.offScreenMarkerScale;
						}
						markerData.Obj.transform.localScale = scale;
						// The icon's z rotation is cameraYaw minus the marker's angle; cameraYaw
						// is 0 when the minimap does not rotate.
						markerData.Obj.transform.localEulerAngles = Vector3.forward * (markerData.angle * -1f + cameraYaw);
					}
					else
					{
						this.SetMarkerState((MinimapManager.MarkerType)i, MinimapManager.MarkerStates.Hidden, j);
					}
				}
			}
		}
	}

	/// <summary>
	/// Raises ZoomLevel by 0.5 while it is below 3, which widens the visible range. From the
	/// default 0.488, the highest reachable value is 3.488.
	/// </summary>
	public void ZoomOut()
	{
		float zoomStep = 0.5f;
		if (this.ZoomLevel < 3f)
		{
			this.ZoomLevel += zoomStep;
		}
	}

	/// <summary>
	/// Lowers ZoomLevel by 0.5 only if the result stays above 0.24. From 0.988 it goes to 0.488;
	/// from 0.488 it stays put, since 0.488 - 0.5 is negative.
	/// </summary>
	public void ZoomIn()
	{
		float zoomStep = 0.5f;
		if (this.ZoomLevel - zoomStep > 0.24f)
		{
			this.ZoomLevel -= zoomStep;
		}
	}

	/// <summary>
	/// Each value indexes a group in Markers, and Awake creates one group per value.
	/// </summary>
	public enum MarkerType
	{
		Waypoint,
		Collectable,
		LandingZone,
		ng_tex_4star_fourstar
	}

	/// <summary>
	/// Hidden and Disabled both deactivate the icon, but Update skips only Disabled markers.
	/// </summary>
	public enum MarkerStates
	{
		Hidden,
		Visible,
		Disabled
	}

	/// <summary>
	/// Values index MarkerSpriteNames. Default and DefaultOffScreen are the sprites used by the
	/// short CreateMarker overloads and by CreateMarkerPool.
	/// </summary>
	public enum MarkerSprites
	{
		Default,
		DefaultOffScreen,
		Waypoint,
		Collectable,
		LandingZone,
		ng_tex_4star_fourstar,
		ng_tex_4star_nostar,
		ng_tex_4star_onestar,
		ng_tex_4star_threestar,
		ng_tex_4star_twostar,
		ng_tex_4star_twostar_other,
		ng_tex_onestar_getstar,
		ng_tex_onestar_gotstar,
		ng_tex_star_reserved,
		ng_tex_icon_garage,
		ng_tex_icon_home,
		icon_garage_flag_PSD,
		ng_tex_car_team,
		ng_tex_car_other,
		ng_tex_car_contraband,
		circle_green,
		circle_red
	}
}
