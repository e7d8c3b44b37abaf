/*
 * Builds the road mesh for one road piece in Unity, and does so in edit mode as well as play.
 * updateAll runs the steps in a fixed order. updateBezier samples a cubic curve into spineSegs.
 * updateSides offsets every sample sideways through doSideStrip into point lists for carriageway,
 * lanes, sidewalks, ground, barriers, posts, supports, lights, tunnel rings and triggers.
 * generateStrips joins the surface lists into left-to-right rows, and updateMesh turns the rows
 * and extras into one mesh plus an optional trigger mesh. Pieces linked through nextRoad and
 * lastRoad copy joint positions, rotations and profile values with updateStart and updateEnd, each
 * rebuilding one neighbour without recursing further.
 */
using UnityEngine;
using System.Collections.Generic;
using BralaRa;

namespace BralaRa
{
	/// <summary>
	/// Runs in edit mode, so Reset and the update chain can rebuild geometry while the scene is
	/// being edited.
	/// </summary>
	[ExecuteInEditMode]
	public class MCRoad : MonoBehaviour
	{

		/// <summary>
		/// When true, updateStart, updateEnd, updateAll, updateBezier, updateSides, doSideStrip,
		/// generateStrips, updateMesh, updateLightmap and Reset all return before doing anything.
		/// This freezes the mesh, the point lists and the linked roads.
		/// </summary>
		public bool DISABLE_UPDATES = false;

		/// <summary>
		/// In doSideStrip, when true, interior samples take their right and up axes from a blend of
		/// startRotation and endRotation by c, not from the curve's direction. Twist along the road
		/// then follows the two end rotations.
		/// </summary>
		public bool loop_smoothing = true; // Changes the behaviour of how roads handle end to end transforms when road pieces are linked together.

		public bool force_end_angle = true;

		/// <summary>
		/// Read by worldStartPos and startPos. When true, the road's start is the transform
		/// position and startPos reads as zero. updateAll zeroes the local rotation only when it is
		/// false, through allow_invalid_angles.
		/// </summary>
		public bool standalone_mode = true;
		// standalone mode means that you're not expected to link up road pieces.
		// if set to false, the transform will 0,0,0 and the start and end are offsets instead of absolute values in world space
		// toggling this setting means the start and end points will move so the shape is the same, but the values exposed in the editor will change.
		// if set to false, worldStartPos and worldEndPos will be used instead of transform.position / startPos and endPos


		//  if false, the transform rotation is reset to 0,0,0 on update
		//  same value as standalone_mode
		public bool allow_invalid_angles
		{
			// Reads and writes pass straight through to standalone_mode, so the two flags can
			// never differ.
			get
			{
				return standalone_mode;
			}
			set
			{
				standalone_mode = value;
			}
		}

		/// <summary>
		/// When either flag is true, updateMesh builds a second mesh from the trigger point lists
		/// and puts it on triggerObject. With both false it destroys triggerObject, unless that
		/// object is this road's own GameObject.
		/// </summary>
		public bool useSideColliderLeft = false;
		public bool useSideColliderRight = false;

		/// <summary>
		/// Sets whether the trigger object's MeshRenderer is enabled. updateStart and updateEnd
		/// copy it from the linked road, so one change spreads along the chain as neighbours
		/// update.
		/// </summary>
		public bool renderSideCollider = false;

		/// <summary>
		/// Position in a linked chain, assigned by updateIDs and getIDFromPrevious. During
		/// renumbering, -1 serves as the visited mark.
		/// </summary>
		public int myID = 0;

		//for custom editior
		public bool addBottom = false;
		/// <summary>
		/// addCaps closes the first cross-section with one quad and addEndCaps the last. Either
		/// flag also drops the sidewalk border height to zero at its end of the road in
		/// doSideStrip.
		/// </summary>
		public bool addCaps = false;
		public bool addEndCaps = false;

		public bool showWireframe = true;		

		/// <summary>
		/// Makes Reset place the handles only once per instance. Being private and unmarked, it is
		/// not serialized by Unity.
		/// </summary>
		bool initialSet = false;

		/// <summary>
		/// Chain links. updateStart reads the joint from lastRoad and updateEnd from nextRoad;
		/// updateAll(true) pushes changes one step to each side.
		/// </summary>
		public MCRoad nextRoad;
		public MCRoad lastRoad;

		/// <summary>
		/// These four values are applied to triggerObject in updateMesh, where the layer mask is
		/// turned into a single layer index.
		/// </summary>
		public bool sideColliederTrigger = true;
		public Vector3 sideColliderScale = Vector3.one;
		public LayerMask sideColliderLayer;
		public string sideColliderTag = "Untagged";

		/// <summary>
		/// Set by updateStart together with repositionEndPosition, then consumed once by
		/// updateBezier. That puts endPos back to the value it held before the start was moved.
		/// </summary>
		bool repositionEnd = false;


		// aliases to above and other values to make them easier to access in code
		Quaternion realEnd = Quaternion.identity;
		Quaternion realStart = Quaternion.identity;

		Vector3 repositionEndPosition = Vector3.zero;

		//end aliases

		
		public Quaternion endRotation {
			// Rebuilt on every read from slopeEnd, turnEnd and bankEnd as Euler angles in degrees,
			// so editing those fields changes the end orientation directly.
			get {
				return Quaternion.Euler (new Vector3 (slopeEnd, turnEnd, bankEnd));
			}
			
			// Splits the quaternion into Euler angles and folds each into the -180..180 range with
			// fixAngle. For example, a turn read back as 350 degrees is stored as -10. The bank
			// goes through the logging bankEnd setter.
			set {
				realEnd = value;
				slopeEnd = fixAngle (value.eulerAngles.x);
				turnEnd = fixAngle (value.eulerAngles.y);
				bankEnd = fixAngle (value.eulerAngles.z);
			}
		}
		
		public Quaternion startRotation {
			// Same scheme as endRotation, for the start: built from slopeStart, turnStart and
			// bankStart.
			get {
				return Quaternion.Euler (new Vector3 (slopeStart, turnStart, bankStart));
			}
			// Stores the three Euler angles folded by fixAngle, so a value such as 270 becomes -90
			// in the inspector.
			set {
				
				realStart = value;
				slopeStart = fixAngle (value.eulerAngles.x);
				turnStart = fixAngle (value.eulerAngles.y);
				bankStart = fixAngle (value.eulerAngles.z);
			}
		}
		
		
		public Quaternion startRotationInverse {
			// Combines endRotation with this object's world rotation by passing it through
			// tempTransform. Reading it creates the scratch GameObject if none exists; updateAll
			// later destroys it.
			get {
				tempTransform.rotation = endRotation;
				Quaternion returnRotation = tempTransform.rotation * transform.rotation;
				return returnRotation;
			}
		}

// END aliases

		public void updateIDs ()
		{
			// Marks each road after this one with -1 until the chain ends or reaches a road
			// already marked, which stops circular chains. getIDFromPrevious renumbers only roads
			// holding -1, so this marking is what lets the forward pass reach them.
			for (MCRoad r = nextRoad; r != null && r.myID != -1; r = r.nextRoad) {
				r.myID = -1; // the roads after this one are numbered again too
			}
			// findLowest walks back through lastRoad, also marking with -1. Called on B in a chain
			// A->B->C, it marks C, then B and A, and returns A. A is numbered 0, then the forward
			// pass gives B 1 and C 2 and renames them prefix + "RoadSection_" + id.
			MCRoad this_first = findLowest (this);
			Debug.Log ("First road in chain = " + this_first);

			this_first.myID = 0;

			this_first.getIDFromPrevious ();

		}
		
		/// <summary>
		/// Takes the previous road's id plus one and renames the GameObject, then recurses into
		/// nextRoad while that road still holds -1. A road with no lastRoad keeps its id and name.
		/// In a circular chain the walk stops on returning to a road already renumbered.
		/// </summary>
		public void getIDFromPrevious ()
		{
			
			if (lastRoad != null) {
			
				myID = lastRoad.myID + 1;
				name = prefix + "RoadSection_" + myID;
				
			}
			
			if (nextRoad != null && nextRoad.myID == -1) {
				nextRoad.getIDFromPrevious ();
			}
		}
		
		/// <summary>
		/// Recursively follows lastRoad, setting each visited id to -1. It returns either the road
		/// with no lastRoad or, in a loop, the first road reached that already held -1. inRoad must
		/// not be null.
		/// </summary>
		public MCRoad findLowest (MCRoad inRoad)
		{
			
			if (inRoad.myID == -1) {
				return inRoad; //already been at this road!
			}
			
			inRoad.myID = -1; // set invalid, no need to tag a road twice.
			
			if (inRoad != null && inRoad.lastRoad != null) {
				
				return inRoad.findLowest (inRoad.lastRoad);
				
				
			} else if (inRoad != null && inRoad.lastRoad == null) {
				return inRoad;
			}
			
			return inRoad;
		}
		
// Functions to return information about the start and end of road.
// Because in many cases, it will need to be World to World
		
		public void updateStart ()
		{
			// Snaps this road's start to lastRoad's end: position, rotation and the cross-section
			// values that have to match at the joint. Without lastRoad nothing happens. It
			// finishes with updateAll(false), which rebuilds this road alone.
			if (DISABLE_UPDATES)
				return;

			// This needs to happen at the start of the update process!
			if (lastRoad != null) {
				
				// endPos is captured before worldStartPos moves the start; updateBezier later
				// restores it, so the end keeps its local coordinates.
				repositionEnd = true;
				repositionEndPosition = endPos;
				
				worldStartPos = lastRoad.worldEndPos;
				// Rotation of this road relative to lastRoad. Multiplying by its inverse
				// re-expresses lastRoad's end rotation in this road's frame. When both transforms
				// share a rotation, localRot is the identity and startRotation equals
				// lastRoad.endRotation.
				Quaternion localRot = Quaternion.Inverse (lastRoad.transform.rotation) * transform.rotation;
				
				startRotation = (lastRoad.endRotation) * Quaternion.Inverse (localRot);
				// Copying the end widths, heights and offsets makes this road's first
				// cross-section match lastRoad's last one, so the two meshes meet without a step.
				segmentWidthStart = lastRoad.segmentWidthEnd;
				borderHeightStart = lastRoad.borderHeightEnd;
				borderWidthStart = lastRoad.borderWidthEnd;
				sidewalkOffsetStart = lastRoad.sidewalkOffsetEnd;
				groundHeightStart = lastRoad.groundHeightEnd;
				groundWidthStart = lastRoad.groundWidthEnd;
				groundOffsetStart = lastRoad.groundOffsetEnd;
				
				triggerBottomStart = lastRoad.triggerBottomEnd;
				triggerTopStart = lastRoad.triggerTopEnd;
				
				triggerOffsetStart = lastRoad.triggerOffsetEnd;
				triggerWidthStart = lastRoad.triggerWidthEnd;
				
				tunnelWidthStart = lastRoad.tunnelWidthEnd;
				tunnelHeightStart = lastRoad.tunnelHeightEnd;
				tunnelThicknessStart = lastRoad.tunnelThicknessEnd;
				tunnelOffsetStartX = lastRoad.tunnelOffsetEndX;
				tunnelOffsetStartY = lastRoad.tunnelOffsetEndY;
				
				barrierHeightBottomStart = lastRoad.barrierHeightBottomEnd;
				barrierHeightTopStart = lastRoad.barrierheightTopEnd;
				barrierOffsetStart = lastRoad.barrieroffsetEnd;
				barrierWidthBottomStart = lastRoad.barrierWidthBottomEnd;
				barrierWidthTopStart = lastRoad.barrierWidthTopEnd;
				postOffsetStart = lastRoad.postOffsetEnd;
				
				postHeightBottomStart = lastRoad.postHeightBottomEnd;
				postHeightTopStart = lastRoad.postHeightTopEnd;
				renderSideCollider = lastRoad.renderSideCollider;
				
				updateAll (false); //for updating current road, otherwise is recursive
			}
			
		}
		
		/// <summary>
		/// Mirror of updateStart for the far end. It pulls nextRoad's start position, rotation and
		/// profile into this road's end, then rebuilds only this road with updateAll(false). The
		/// rotation is taken over as it is, without the frame conversion that updateStart applies.
		/// </summary>
		public void updateEnd ()
		{
			
			if (DISABLE_UPDATES)
				return;

			if (nextRoad != null) {

				
				worldEndPos = nextRoad.worldStartPos;
				
				endRotation = nextRoad.startRotation;

				// Overwrites the bank the endRotation setter has just derived, keeping nextRoad's
				// stored value unfolded. For a bankStart of 190, the setter gives -170 and this
				// line puts back 190.
				bankEnd = nextRoad.bankStart; 
				
				segmentWidthEnd = nextRoad.segmentWidthStart;
				borderHeightEnd = nextRoad.borderHeightStart;
				borderWidthEnd = nextRoad.borderWidthStart;
				sidewalkOffsetEnd = nextRoad.sidewalkOffsetStart;
				
				groundHeightEnd = nextRoad.groundHeightStart;
				groundWidthEnd = nextRoad.groundWidthStart;
				groundOffsetEnd = nextRoad.groundOffsetStart;
				
				triggerBottomEnd = nextRoad.triggerBottomStart;
				triggerTopEnd = nextRoad.triggerTopStart;
				
				triggerOffsetEnd = nextRoad.triggerOffsetStart;
				triggerWidthEnd = nextRoad.triggerWidthStart;
				
				tunnelWidthEnd = nextRoad.tunnelWidthStart;
				tunnelHeightEnd = nextRoad.tunnelHeightStart;
				tunnelThicknessEnd = nextRoad.tunnelThicknessStart;
				tunnelOffsetEndX = nextRoad.tunnelOffsetStartX;
				tunnelOffsetEndY = nextRoad.tunnelOffsetStartY;
				
				barrierHeightBottomEnd = nextRoad.barrierHeightBottomStart;
				barrierheightTopEnd = nextRoad.barrierHeightTopStart;
				barrieroffsetEnd = nextRoad.barrierOffsetStart;
				barrierWidthBottomEnd = nextRoad.barrierWidthBottomStart;
				barrierWidthTopEnd = nextRoad.barrierWidthTopStart;
				postOffsetEnd = nextRoad.postOffsetStart;
				
				postHeightBottomEnd = nextRoad.postHeightBottomStart;
				postHeightTopEnd = nextRoad.postHeightTopStart;
				
				renderSideCollider = nextRoad.renderSideCollider;
				
				updateAll (false); // for updating current road, otherwise is recursive		
			}
		}
			
		/// <summary>
		/// Local position of spine sample lengthSegs-1, the one before the end; updateBezier
		/// refreshes it. The initial value is what is read before the first update.
		/// </summary>
		Vector3 _penultimatePos = new Vector3 (0f, 0f, 8f);
		
		public Vector3 penultimatePos {
			get {
				return _penultimatePos;
			}
		}
		
		/// <summary>
		/// World-space form of the penultimate sample, taken through this transform.
		/// </summary>
		public Vector3 penulatimatePosWorld {
			get {
				return transform.TransformPoint (_penultimatePos);
			}
		}
		
		/// <summary>
		/// Local direction and length of the last spine step, from the penultimate sample to
		/// endPos. With the defaults and no update yet, it is (0,0,20)-(0,0,8) = (0,0,12).
		/// </summary>
		public Vector3 exitVector {
			get
			{
				return endPos - _penultimatePos;
			}
		}
		
		/// <summary>
		/// World-space counterpart of exitVector.
		/// </summary>
		public Vector3 exitVectorWorld {
			get {
				return worldEndPos - penulatimatePosWorld;
			}
		}
		
	 // Start position
		
		//aliases
		public Vector3 _startPos = Vector3.zero;
		
		
		/// <summary>
		/// Start point in world space. In standalone mode it is the transform position itself,
		/// because startPos is zero there; otherwise it is the stored local startPos taken through
		/// this transform.
		/// </summary>
		public Vector3 worldStartPos {
			
			get {
				
				if (standalone_mode) {
					return transform.position;
				} else {
					return transform.TransformPoint (startPos);	
				}
				
			}
			
			// In standalone mode a write moves the whole object, carrying endPos and both handles
			// with it since those are local. Otherwise the point is converted to local space and
			// stored through startPos, whose setter also resets this transform to the world
			// origin.
			set {
				
				if (standalone_mode) {
					_startPos = Vector3.zero;
					Debug.Log ("pos being set " + value);
					transform.position = value;
				} else {
					
					startPos = transform.InverseTransformPoint (value);
				}
				
				
			}
			
		}
		
		public Vector3 startPos {
			
			get {
				
				if (standalone_mode) {
					return Vector3.zero; // no startPos needed, the entire object has been moved.
				} else {
					return _startPos;
				}
				
			}
			
			// In standalone mode the value is discarded and a message is logged. Otherwise it is
			// stored, and the transform is forced to the origin with zero world rotation. A
			// warning is logged first when the world scale's length differs from that of (1,1,1),
			// about 1.732.
			set {
				
				if (standalone_mode) {
					_startPos = Vector3.zero;
					
					Debug.Log ("Setting startPos has no effect in standalone mode. Please use worldStartPos");
					
				} else {
					
					_startPos = value;
					
					if (!Mathf.Approximately (transform.lossyScale.magnitude, Vector3.one.magnitude))
						Debug.LogError ("MCRoad: Don't scale me! Please ensure all parents are 1,1,1");
					
					transform.eulerAngles = Vector3.zero;
					transform.position = Vector3.zero;
					
					// or else the road mesh generation will move all child objects as well.
				}
				
				
			}
			
			
		}
		
		// End position
		
		public Vector3 worldEndPos {
			
			// endPos is local in both modes; these accessors only convert through the current
			// transform.
			get {
				return transform.TransformPoint (endPos);
			}
			
			set {
				
				endPos = transform.InverseTransformPoint (value);
			}
			
			
		}
		
		//handles
		public Vector3 worldHandle1PosInverse {
			
			// World-space view of handle1Pos. Reading converts the local handle to world space and
			// writing converts back, so the stored handle stays local.
			get {
				return transform.TransformPoint (handle1Pos);
			}
			
			set {
				
				handle1Pos = transform.InverseTransformPoint (value);
			}
			
		}
		
		public Vector3 worldHandle2PosInverse {
			
			// Same conversion, for handle2Pos.
			get {
				return transform.TransformPoint (handle2Pos);
			}
			
			set {
				
				handle2Pos = transform.InverseTransformPoint (value);
			}
			
		}
		
		/// <summary>
		/// Angles in degrees: slope is rotation about X, turn about Y and bank about Z. They are
		/// read by startRotation and endRotation, and the banks are blended along the road in
		/// doSideStrip.
		/// </summary>
		public float slopeStart;
		public float slopeEnd;
		public float turnStart;
		public float turnEnd;
		public float bankStart;
		public float _bankEnd = 0;
		
		/// <summary>
		/// Wraps _bankEnd and logs each write to the console, including writes made by the
		/// endRotation setter and by updateEnd.
		/// </summary>
		public float bankEnd {
			get {
				return _bankEnd;
			}
			
			set {
				Debug.Log ("such bank");
				_bankEnd = value;
			}
		}

		void Start ()
		{
			
			
			
		}

		/// <summary>
		/// Unity calls Reset when the component is added or reset in the editor. On the first call,
		/// the handles go to 33% and 66% of the start-to-end vector and the spine and side lists
		/// are built; no mesh exists until updateAll runs. With defaults, start (0,0,0) and end
		/// (0,0,20) give handles (0,0,6.6) and (0,0,13.2).
		/// </summary>
		void Reset ()
		{
			// for initial creation stuff

			if (DISABLE_UPDATES)
				return;

			if (!initialSet) {
				initialSet = true;

				Vector3 diff = endPos - startPos; 

				handle1Pos = diff * 0.33f;
				handle2Pos = diff * 0.66f;

				updateBezier ();
				updateSides ();
			}
		}
		
		public string prefix = "rd_"; // string prefix for objects, usefull when replacing already generated roads so that different road systems can't accidentaly overlap.

		/// <summary>
		/// When true, updateMesh finishes by calling updateLightmap, which only raises
		/// awaitingLightmap.
		/// </summary>
		public bool doLightmap = true;
		
		/// <summary>
		/// Full rebuild in dependency order: curve samples, then side lists from them, then rows
		/// from the side lists, then the mesh from the rows and numCubes. With updateConnectedRoads
		/// true it re-snaps the neighbours afterwards. They call updateAll(false), so the update
		/// spreads exactly one road in each direction.
		/// </summary>
		public void updateAll (bool updateConnectedRoads = true)
		{

			if (DISABLE_UPDATES)
				return;
			
			// Outside standalone mode the object's local rotation is held at zero, leaving
			// orientation to startRotation and endRotation.
			if (!allow_invalid_angles) {
				transform.localEulerAngles = Vector3.zero;
			}
			
			Vector3 end_euler_angles = endRotation.eulerAngles;

			if (force_end_angle) {
				end_euler_angles = new Vector3 (end_euler_angles.x, end_euler_angles.y, 0);	
			} else {
				end_euler_angles = new Vector3 (0, end_euler_angles.y, 0);	
			}

			
			updateBezier ();
			updateSides ();

			generateStrips ();

			updateMesh (!updateConnectedRoads);


			if (updateConnectedRoads) {
				// nextRoad first takes its start from this road's end, then refreshes its own end
				// from the road after it. lastRoad then takes its end from this road's start. Each
				// of these calls rebuilds that neighbour's mesh.
				if (nextRoad) {
					nextRoad.updateStart ();
				}
				
				if (nextRoad) {
					nextRoad.updateEnd ();
				}
				
				if (lastRoad) {
					lastRoad.updateEnd ();
				}
				
			}

			// Both branches remove the scratch object, so no tempTransform GameObject stays in the
			// scene after an update; the next read of tempTransform creates a fresh one.
			if (updateConnectedRoads) {
				if (tempTransform != null) {
					DestroyImmediate (tempTransform.gameObject);
				
				}
			} else {
				if (tempTransform != null)
					DestroyImmediate (tempTransform.gameObject);
			}
			
		}
		
		public Vector3 endPos = new Vector3 (0f, 0f, 20f);
		public Vector3 handle1Pos = new Vector3 (0f, 0f, 6f);
		public Vector3 handle2Pos = new Vector3 (0f, 0f, 14f);

		public Vector3 testHandle = Vector3.one;
		//end bezier curve
		
		public void updateBezier ()
		{
			if (DISABLE_UPDATES)
				return;

			// Applies the end position saved by updateStart, once per saving.
			if (repositionEnd) {
				repositionEnd = false;
				endPos = repositionEndPosition;
			}
			
			Vector3 realEndPos = endPos;
			
			// Each handle is passed as an offset from its own endpoint. With the defaults that is
			// start (0,0,0), first handle (0,0,6), second handle (0,0,14)-(0,0,20) = (0,0,-6), and
			// end (0,0,20).
			currentBezier = new MCRoadBez (startPos, handle1Pos - startPos, handle2Pos - realEndPos, realEndPos);
	        spineSegs = new List<Vector3> ();
	        spineUps = new List<Vector3> ();
			spineRights = new List<Vector3> ();
			spineForwards = new List<Vector3> ();
	        // Samples lengthSegs+1 points at time w/lengthSegs, so both ends are included: the
	        // default 8 gives 9 points at 0, 0.125, ..., 1. lengthSegs must be at least 1, since 0
	        // makes the single time 0/0, which is NaN in float.
	        for (int w = 0; w < lengthSegs + 1; w++) {
				float indexF = w;
				float countF = lengthSegs;
				float time = indexF / countF;
	    		
	            Vector3 thisPos = currentBezier.pointAtTime (time);
				
				// Sample lengthSegs-1 is the last one before endPos; it feeds penultimatePos and
				// exitVector.
				if (w == lengthSegs - 1) {
					_penultimatePos = thisPos;
				}
				
	            spineSegs.Add (thisPos);
				
				// The first sample has no previous point, so it takes the transform's world axes.
				if (w == 0) {
					
					spineUps.Add (transform.up);
					spineForwards.Add (transform.forward);
					spineRights.Add (transform.right);
				}
				
				if (w > 0) {
					// Later samples take their forward from the step since the previous sample.
					// Right is the cross product of the two latest forwards, which has zero length
					// where they are parallel, as on a straight stretch.
					Vector3 forward = (thisPos - spineSegs [w - 1]).normalized;
					spineForwards.Add (forward);

					Vector3 right = Vector3.Cross (forward, spineForwards [w - 1]);

					spineRights.Add (right);
					
					float forwardAngle = Vector3.Angle (forward, spineForwards [w - 1]);
					
				}


				
				
			}
		}
		
		[HideInInspector]
		public MCRoadBez currentBezier;
		Transform _tempTransform;
		
		/// <summary>
		/// Created on first read as a new scene GameObject named tempTransform, and reused until
		/// destroyed. doSideStrip writes its rotation and reads its right, forward and up axes to
		/// orient lights, posts and supports.
		/// </summary>
		public Transform tempTransform {
			get {
				
				if (_tempTransform == null) {
					
					_tempTransform = new GameObject("tempTransform").transform;
					
				}
				return _tempTransform;
				
			}
			
		}
		
		public void checkTemp ()
		{
		}
		
		/// <summary>
		/// Folds an angle in degrees into -180..180. Examples: 370 -&gt; 10; -30 -&gt; 330 -&gt;
		/// -30; 200 -&gt; -160; 360 -&gt; 0. Exactly 180 stays 180.
		/// </summary>
		public static float fixAngle (float inAngle)
		{
	
			while (inAngle > 360)
				inAngle -= 360;
	
			while (inAngle < 0)
				inAngle += 360;
	
			if (inAngle > 180) {
				inAngle -= 360;
			}
			return inAngle;
		}
		
		public static Vector3 Forward (Quaternion q)
		{
			// Rotates (0,0,-1) by q: each component is the negative of the usual forward-axis
			// formula, so the identity gives (0,0,-1).
			return new Vector3 (-2 * (q.x * q.z + q.w * q.y), -2 * (q.y * q.z - q.w * q.x), -1 + 2 * (q.x * q.x + q.y * q.y));
		}
		
		// Function to get the up vector of a quaternion.
		// input: quaternion 
		// returns: vector 3
		public static Vector3 Up (Quaternion q)
		{
			// Rotates (0,1,0) by q without building a matrix. The identity gives (0,1,0), and a 90
			// degree turn about Z gives (-1,0,0).
			return new Vector3 (2 * (q.x * q.y - q.w * q.z), 1 - 2 * (q.x * q.x + q.z * q.z), 2 * (q.y * q.z + q.w * q.x));
		}
		
		// Function to get the right vector of a quaternion.
		// input: quaternion 
		// returns: vector 3
		public static Vector3 Right (Quaternion q)
		{
			// Rotates (1,0,0) by q; doSideStrip uses it for the sideways direction. The identity
			// gives (1,0,0), and a 90 degree turn about Y gives (0,0,-1).
			return new Vector3 (1 - 2 * (q.y * q.y + q.z * q.z), 2 * (q.x * q.y + q.w * q.z), 2 * (q.x * q.z - q.w * q.y));
		}
	
		// Segments
		public int lengthSegs = 8;
		
		//carriageway
		[HideInInspector]
		public List<List<Vector3>> leftCarriageSegs = new List<List<Vector3>> ();
		[HideInInspector]
		public List<List<Vector3>> rightCarriageSegs = new List<List<Vector3>> ();
		
		/// <summary>
		/// Number of carriageway strips beside the spine on each side. generateStrips and
		/// updateMesh index the side lists with these counts, so after any numSegs value changes,
		/// updateSides must run before generateStrips.
		/// </summary>
		public int numSegs_CenterLeft = 1;
		public int numSegs_CenterRight = 1;
		
		//lanes
		[HideInInspector]
		public List<List<Vector3>> leftSegs = new List<List<Vector3>> ();
		[HideInInspector]
		public List<List<Vector3>> rightSegs = new List<List<Vector3>> ();
		
		public int numSegs_LaneLeft = 1;
		public int numSegs_LaneRight = 1;
		
		/// <summary>
		/// One curve sample per entry, lengthSegs+1 in all. Every strip list built by updateSides
		/// holds one point per sample, indexed the same way.
		/// </summary>
		[HideInInspector]
		public List<Vector3> spineSegs = new List<Vector3> ();
		[HideInInspector]
		public List<Vector3> spineUps = new List<Vector3> ();
		[HideInInspector]
		public List<Vector3> spineForwards = new List<Vector3> ();
		[HideInInspector]
		public List<Vector3> spineRights = new List<Vector3> ();

		
		[HideInInspector]
		public List<List<Vector3>> leftBorderSegs = new List<List<Vector3>> ();
		[HideInInspector]
		public List<List<Vector3>> rightBorderSegs = new List<List<Vector3>> ();
		
		/// <summary>
		/// Sidewalk columns per side. On a raised side the first and last column add no width,
		/// which forms the vertical step up from the lane and the drop at the outer edge.
		/// </summary>
		public int numSegs_SidewalkLeft = 3;
		public int numSegs_SidewalkRight = 3;
		public bool leftSidewalkRaised = true;
		public bool rightSidewalkRaised = true;
		
		[HideInInspector]
		public List<List<Vector3>> leftGroundSegs = new List<List<Vector3>> ();
		[HideInInspector]
	    public List<List<Vector3>> rightGroundSegs = new List<List<Vector3>> ();
		
		public int numSegs_GroundLeft = 1;
	    public int numSegs_GroundRight = 1;
		/// <summary>
		/// Each end's ground height is applied along the road's tilted up axis when its flag is
		/// true, and along world Y when false; doSideStrip splits the two contributions.
		/// </summary>
		public bool groundRelativeStart = true;
		public bool groundRelativeEnd = true;
		
		[HideInInspector]
		public List<List<Vector3>> leftBarrierTops = new List<List<Vector3>> ();
		[HideInInspector]
		public List<List<Vector3>> leftBarrierBottoms = new List<List<Vector3>> ();
		
		[HideInInspector]
		public List<List<Vector3>> rightBarrierTops = new List<List<Vector3>> ();
		[HideInInspector]
		public List<List<Vector3>> rightBarrierBottoms = new List<List<Vector3>> ();

		/// <summary>
		/// Corner points for every box mesh. For each sample it holds left post, right post and
		/// middle support, in that order and only as enabled, each box as four bottom then four top
		/// corners. updateMesh reads numCubes blocks of 8.
		/// </summary>
		[HideInInspector]
		public List<Vector3> leftPostBottoms = new List<Vector3> ();
		
		[HideInInspector]
		public List<List<Vector3>> leftTriggerTops = new List<List<Vector3>> ();
		[HideInInspector]
		public List<List<Vector3>> leftTriggerBottoms = new List<List<Vector3>> ();
		
		[HideInInspector]
		public List<List<Vector3>> rightTriggerTops = new List<List<Vector3>> ();
		[HideInInspector]
		public List<List<Vector3>> rightTriggerBottoms = new List<List<Vector3>> ();

		/// <summary>
		/// One list per tunnel segment around the ring, each with one point per curve sample.
		/// tunnelStripsOuter holds the matching points scaled out by the thickness.
		/// </summary>
		[HideInInspector]
		public List<List<Vector3>> tunnelStrips = new List<List<Vector3>> ();
		[HideInInspector]
		public List<List<Vector3>> tunnelStripsOuter = new List<List<Vector3>> ();

		
		/// <summary>
		/// Width of each lane strip, blended from start to end along the road.
		/// </summary>
		public float segmentWidthStart = 1.4f;
		public float segmentWidthEnd = 1.4f;
		
		/// <summary>
		/// Width of each carriageway strip beside the spine.
		/// </summary>
		public float carriageWidthStart = 0.2f;
		public float carriageWidthEnd = 0.2f;
		
		/// <summary>
		/// Height of the raised sidewalk, blended along the road.
		/// </summary>
		public float borderHeightStart = 0.2f;
		public float borderHeightEnd = 0.2f;
		public float borderWidthStart = 0.4f;
		public float borderWidthEnd = 0.4f;
		
		public float groundWidthStart = 0.2f;
		public float groundWidthEnd = 0.2f;
		
		public float barrierHeightBottomStart = 0.3f;
		public float barrierHeightBottomEnd = 0.3f;
		
		public float barrierHeightTopStart = 0.3f;
		public float barrierheightTopEnd = 0.3f;
		
		public float barrierWidthBottomStart = 0.05f;
		public float barrierWidthBottomEnd = 0.05f;
		
		public float barrierWidthTopStart = 0.05f;
		public float barrierWidthTopEnd = 0.05f;
		
		/// <summary>
		/// Extra sideways distance that puts posts beyond the barrier line.
		/// </summary>
		public float postOffsetStart = 0.1f; // for squares
		public float postOffsetEnd = 0.1f;
		
		/// <summary>
		/// Side length of the square post section; the corners sit half of it either way of the
		/// post centre.
		/// </summary>
		public float postWidth = 0.1f;
		
		/// <summary>
		/// Post bottom height. The post top height is added to the barrier top height, so the
		/// defaults put post tops at 0.3 - 0.05 = 0.25.
		/// </summary>
		public float postHeightBottomStart = 0;
		public float postHeightBottomEnd = 0;
		
		public float postHeightTopStart = -0.05f;
		public float postHeightTopEnd = -0.05f;
		
		/// <summary>
		/// Counted by updateSides and read by updateMesh to size and fill the box geometry; it has
		/// to equal leftPostBottoms.Count / 8.
		/// </summary>
		private int numCubes;
		
		
		// offsets
		
		public float sidewalkOffsetStart = 0f;
		public float sidewalkOffsetEnd = 0f;
		public float groundOffsetStart = 0f;
		public float groundOffsetEnd = 0f;
		
		public float groundHeightStart = 0f;
		public float groundHeightEnd = 0f;
		
		/// <summary>
		/// These only decide whether updateMesh emits barrier faces; updateSides builds the barrier
		/// lists either way.
		/// </summary>
		public bool barrierLeft = false;
		public bool barrierRight = false;
		public float barrierOffsetStart = 0.2f;
		public float barrieroffsetEnd = 0.2f;
		
		public bool leftBarrierPosts = false;
		public bool rightBarrierPosts = false;
		
		public float triggerBottomStart = 1f;
		public float triggerBottomEnd = 1f;
		
		/// <summary>
		/// Holds the trigger mesh. updateMesh creates it when a side collider is enabled and
		/// destroys it once both are off.
		/// </summary>
		public GameObject triggerObject;
		
		public float triggerWidthStart = 1f;
		public float triggerWidthEnd = 1f;
		
		public float triggerTopStart = 28f;
		public float triggerTopEnd = 28f;
		
		public float triggerOffsetStart = 2f;
		public float triggerOffsetEnd = 2f;
		
		public bool hasTunnel = false;
		/// <summary>
		/// Turns the tunnel ring by half a segment. With 4 segments the corners then sit at 45,
		/// 135, 225 and 315 degrees instead of on the axes.
		/// </summary>
		public bool tunnelHasFlatTop = true;
		public int numTunnelSegments = 4;
		
		public float tunnelWidthStart = 1.44f;
		public float tunnelWidthEnd = 1.44f;
		
		public float tunnelHeightStart = 1f;
		public float tunnelHeightEnd = 1f;
		
		public float tunnelThicknessStart = 0.4f;
		public float tunnelThicknessEnd = 0.4f;
		
		public float tunnelOffsetStartX = 0;
		public float tunnelOffsetEndX = 0;
		
		public float tunnelOffsetStartY = 0.8f;
		public float tunnelOffsetEndY = 0.8f;
		
		public bool hasMiddleSupports = false;
		/// <summary>
		/// Middle supports go on samples where i % spacing == offset. updateSides clamps spacing to
		/// at least 1 and offset to at most spacing; an offset equal to the spacing matches no
		/// sample. Spacing 2 with offset 1 picks samples 1, 3, 5 and 7 of 9.
		/// </summary>
		public int middleSupportSpacing = 2;
		public int middleSupportOffset = 1;//or 0
		
		public bool middleSupportsVertical = true;
		public float middleSupportHeight = 1f;
		public float middleSupportWidth = 0.2f;
		
		public bool hasLightsLeft = false;
		public bool hasLightsRight = false;
		
		/// <summary>
		/// Vertical lights face across the road and are kept upright. Otherwise they look from
		/// their point back toward the spine sample.
		/// </summary>
		public bool lightsVertical = true;
		
		public int lightsSpacing = 2;
		public int lightsOffset = 1;
		
		public float lightsWidthStart = 0.4f;
		public float lightsWidhtEnd = 0.4f;
		
		/// <summary>
		/// Index into myLights of the light being placed; updateSides advances it after each
		/// placement.
		/// </summary>
		private int currentLight = 0;
		
		[HideInInspector]
		public List<GameObject> myLights = new List<GameObject>();
		
		public GameObject prototypeLight;
		
		/// <summary>
		/// Light count from the previous updateSides. Starting at -1, it never equals a count, so
		/// the first run recreates the lights.
		/// </summary>
		private int lastNumLights = -1;
		private int currentNumLights = -1;

		/// <summary>
		/// Numeric kinds for doSideStrip, ordered from the spine outward. doSideStrip tests inTYPE
		/// &gt;= a kind, so each kind includes the width of the kinds inside it. The other kinds
		/// used there are plain numbers: 6 and 7 tunnel, 8 and 9 triggers, 10, 11, 14 and 16
		/// barriers and posts, 18 and 20 supports, 24 lights.
		/// </summary>
		static int TYPE_CENTER = 0;
		static int TYPE_LANE = 1;
		static int TYPE_SIDEWALK = 2;
		static int TYPE_GROUND = 3;


		/// <summary>
		/// One row per curve sample, holding the cross-section points from leftmost to rightmost.
		/// generateStrips fills it and updateMesh reads it.
		/// </summary>
		public List<List<Vector3>> strips = new List<List<Vector3>> ();
		public List<List<Vector3>> trigStrips = new List<List<Vector3>> ();
		
		/// <summary>
		/// Skin type, width and rotation for each strip kind are passed to RoadUVs.setUV while
		/// updateMesh lays out texture coordinates.
		/// </summary>
		public BralaRa.RoadUVs.roadTypes skin_Center = RoadUVs.roadTypes.CENTER;
		public float skinWidth_Center = 0.88f;
		public bool skinRotate_Center = false;

		
		public BralaRa.RoadUVs.roadTypes skin_Lane = RoadUVs.roadTypes.LANE_NOLINES;
		public float skinWidth_Lane = 1f;
		public bool skinDouble_Lane = true;
		public bool skinRotate_Lane = false;

		
		public BralaRa.RoadUVs.roadTypes skin_Step = RoadUVs.roadTypes.PLAIN;
		public float skinWidth_Step = 0.2f;
		public bool skinRotate_Step = true;

		
		public BralaRa.RoadUVs.roadTypes skin_Sidewalk = RoadUVs.roadTypes.LANE_NOLINES;
		public float skinWidth_Sidewalk = 1f;
		public bool skinRotate_Sidewalk = false;
		
		public BralaRa.RoadUVs.roadTypes skin_Ground = RoadUVs.roadTypes.GROUND;
		public float skinWidth_Ground = 1f;
		public bool skinRotate_Ground = false;
		
		public bool rotateOtherSkin = false;
		public BralaRa.RoadUVs.roadTypes skin_other = RoadUVs.roadTypes.PLAIN;
		
		public bool rotateCapsSkin = false;
		public BralaRa.RoadUVs.roadTypes skin_bottomCaps = RoadUVs.roadTypes.WARNING;
		
		public bool rotateCubesSkin = false;
		public BralaRa.RoadUVs.roadTypes skin_cubes = RoadUVs.roadTypes.WARNING;
		
		public bool rotateBarrierSkin = false;
		public BralaRa.RoadUVs.roadTypes skin_barrier = RoadUVs.roadTypes.CENTER;
		
		public bool rotateTunnelSkin = false;
		public BralaRa.RoadUVs.roadTypes skin_tunnel = RoadUVs.roadTypes.WARNING;
		public BralaRa.RoadUVs.roadTypes skin_trigger = RoadUVs.roadTypes.CENTER;
		public bool rotateTriggerSkin = false;

		/// <summary>
		/// Mesh from the last updateMesh. The next run destroys it and gives its name to the
		/// replacement, so meshes do not pile up.
		/// </summary>
		public Mesh lastMesh;

		/// <summary>
		/// lastNumVerts includes the extras (bottom, caps, barriers, tunnel, boxes); lastNumFaces
		/// and lastNumTris count the road surface alone.
		/// </summary>
		public int lastNumFaces;
		public int lastNumTris;
		public int lastNumVerts;

		public bool awaitingLightmap = false;
		
		/// <summary>
		/// Builds one row per sample: left lists from their outermost index down to 0, then the
		/// spine, then right lists from 0 outward, so each row reads left to right. With the
		/// defaults (ground 1, sidewalk 3, lane 1, carriage 1 per side), each row has
		/// 1+3+1+1+1+1+1+3+1 = 13 points. The side lists must already be rebuilt with the current
		/// counts.
		/// </summary>
		public void generateStrips ()
		{
			if (DISABLE_UPDATES)
				return;

			strips = new List<List<Vector3>> ();
			trigStrips = new List<List<Vector3>> ();
			
			for (int y = 0; y < spineSegs.Count; y++) {
				
				
				strips.Add (new List<Vector3> ());
				
				for (int i = numSegs_GroundLeft - 1; i >= 0; i--) {				
					strips [y].Add (leftGroundSegs [i] [y]);
				}
				
				for (int i = numSegs_SidewalkLeft - 1; i >= 0; i--) {				
					strips [y].Add (leftBorderSegs [i] [y]);
				}
				
				for (int i = numSegs_LaneLeft - 1; i >= 0; i--) {				
					strips [y].Add (leftSegs [i] [y]);
				}
				
				for (int i = numSegs_CenterLeft - 1; i >= 0; i--) {				
					strips [y].Add (leftCarriageSegs [i] [y]);
				}
				
				strips [y].Add (spineSegs [y]);
				
				for (int i = 0; i < numSegs_CenterRight; i++) {				
					strips [y].Add (rightCarriageSegs [i] [y]);
				}
				
				for (int i = 0; i < numSegs_LaneRight; i++) {				
					strips [y].Add (rightSegs [i] [y]);
				}
				
				for (int i = 0; i < numSegs_SidewalkRight; i++) {				
					strips [y].Add (rightBorderSegs [i] [y]);
				}
				
				for (int i = 0; i < numSegs_GroundRight; i++) {				
					strips [y].Add (rightGroundSegs [i] [y]);
				}
			}
		}

		public void updateLightmap()
		{
			if (DISABLE_UPDATES)
				return;

            // Only raises a flag, and only while lastMesh refers to a live mesh.
            if (lastMesh != null && !lastMesh.Equals(null))
            {
                awaitingLightmap = true;
            }
		}
		
		/// <summary>
		/// Sizes the vertex, UV and index arrays from the settings, then writes quads in a fixed
		/// order: road surface, tunnel, bottom, start cap, end cap, boxes, barriers. Each quad is
		/// four vertices at locIndex; RoadUVs.setTri and setUV fill its indices and UVs and return
		/// the next slot. The result replaces the MeshFilter and MeshCollider mesh.
		/// </summary>
		public void updateMesh (bool doUVs = false)
		{

			if (DISABLE_UPDATES)
				return;

			// Create new mesh!
			Mesh mesh = new Mesh ();
			
			// Seconds since a fixed UTC instant, used to give new meshes and trigger meshes
			// distinct names.
			System.DateTime epochStart = new System.DateTime (1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
			double timestamp = (System.DateTime.UtcNow - epochStart).TotalSeconds;

			// The replacement keeps the old mesh's name. DestroyImmediate is used because deferred
			// Destroy cannot be called in edit mode.
			if (lastMesh != null)
			{
				mesh.name = lastMesh.name;
				DestroyImmediate(lastMesh);
			}
			else
			{
				mesh.name = "road_" + timestamp;
			}
			
			// Calculate number of segments
			
			int numSeg = numSegs_LaneLeft + 1 + numSegs_LaneRight;
			
			// Points per row, matching the row length generateStrips builds; a row of numSeg
			// points gives numSeg-1 quads.
			numSeg = numSegs_GroundLeft +
				numSegs_SidewalkLeft +
					numSegs_LaneLeft +
					numSegs_CenterLeft +
					1 +
					numSegs_CenterRight +
					numSegs_LaneRight +
					numSegs_SidewalkRight +
					numSegs_GroundRight;		
			
			// Internal variables
			
			int numberOfStrips = spineSegs.Count;
			
			// right now we always have 4 verticies per strip piece
			int numFaces = (numSeg - 1) * (spineSegs.Count - 1);
			// With the defaults, 13 points per row and 9 rows give 12 * 8 = 96 quads, 384
			// vertices, 192 triangles and 576 indices.
			int numVerts = numFaces * 4;
			int numTris = (numFaces) * 2;
			int numIndicies = (numTris) * 3;  // 2 tris per plane, 3 points per tri
			
			int stripIndex = 0;
			int locIndex = 0;
			int triIndex = 0;
			
			// One quad per pair of rows, joining the leftmost and rightmost points underneath.
			if (addBottom) {
				numVerts += (numberOfStrips - 1) * 4 ;
				numIndicies += (numberOfStrips - 1) * (2 * 3) ;
			}
			
			if (addCaps) {
				numVerts += 4;
				numIndicies += (1 * (2 * 3));
			}
			
			if (addEndCaps) {
				numVerts += 4;
				numIndicies += (1 * (2 * 3));
			}


			
			// Vertex and index space for the barrier faces along one side, plus its two end quads.
			if (barrierLeft)
			{
				numVerts += (numberOfStrips - 1) * 4 * 8 + 8;
				numIndicies += ((numberOfStrips - 1) * (2 * 3) * 4) + ((2 * 3) * 2);
			}
			
			if (barrierRight)
			{
				numVerts += (numberOfStrips - 1) * 4 * 8 + 8;
				numIndicies += ((numberOfStrips - 1) * (2 * 3) * 4) + ((2 * 3) * 2);
			}

			// For each ring segment: an inner and an outer quad per pair of rows, plus two quads
			// closing the shell at start and end. With 4 segments and 9 rows that is 4*8*8 + 32 =
			// 288 vertices.
			if (hasTunnel)
			{
				numVerts += (numberOfStrips - 1) * numTunnelSegments * 4 * 2 + numTunnelSegments *4 *2;
				numIndicies +=  (numberOfStrips - 1) * numTunnelSegments * 6 * 2 + numTunnelSegments *6 *2;
			}


			
			// Six faces per box, each with four vertices and two triangles.
			numVerts += 4 * 6 * numCubes;
			numIndicies += 2 * 3 * 6 * numCubes;
			
			Vector2[] UVs = new Vector2[numVerts];
			Vector3[] vertices = new Vector3[numVerts];
			int[] triangles = new int[numIndicies];

			// Calculate mesh
			// {2 sides ranged * 4 points}

			// running total!
			for (int w = 0; w < strips.Count; w++) {
				
				// The last row and the last column start no quad, because a quad needs the next
				// point in both directions.
				bool isEnd = w == strips.Count - 1;
				
				for (int s = 0; s < strips [w].Count; s++) {
					
					bool isWidthEnd = s == strips [w].Count - 1;
					
					// The quad runs from point s of row w to the same point on row w+1, then the
					// next point on row w+1, then back along row w.
					if (!isEnd && !isWidthEnd) {

						int k0 = locIndex;
						int k1 = locIndex + 1;
						int k2 = locIndex + 2;
						int k3 = locIndex + 3;

						
						triIndex = RoadUVs.setTri (locIndex, triIndex, triangles, true); // the square
						vertices [k0] = strips [w + 0] [s + 0];;
						locIndex += 1;
						vertices [k1] = strips [w + 1] [s + 0];;
						locIndex += 1;
						vertices [k2] = strips [w + 1] [s + 1];;
						locIndex += 1;
						vertices [k3] = strips [w + 0] [s + 1];;
						locIndex += 1;
						// Index of the spine point in every row. With the defaults mid is 6, and
						// quads 0..11 come out as: 0 ground, 1-2 sidewalk, 3 step, 4 lane, 5
						// centre left, 6 centre right, 7 lane, 8 step, 9-10 sidewalk, 11 ground.
						// The if chain checks ground first, then step, sidewalk, lane and centre.
						int mid = numSegs_GroundLeft + numSegs_SidewalkLeft + numSegs_LaneLeft + numSegs_CenterLeft;

						bool isLeftTarmac = s < mid - numSegs_CenterLeft;
						bool isRightTarmac  = s > mid + numSegs_CenterRight - 1;

						bool isCenterLeft = s < mid;
						bool isCenterRight = s >= mid;

						// A step quad spans the innermost sidewalk point and the outermost lane
						// point. It gets the step skin only when that side is raised; otherwise it
						// falls through to the sidewalk skin.
						bool isLeftBorderStep = s == mid - numSegs_LaneLeft - numSegs_CenterLeft - 1 && leftSidewalkRaised;
						bool isRightBorderStep = s == mid + numSegs_CenterRight + numSegs_LaneRight && rightSidewalkRaised;

						bool isLeftBorder = s <= mid - numSegs_CenterLeft - numSegs_LaneLeft - 1;
						bool isRightBorder = s >= mid + numSegs_CenterRight + numSegs_LaneRight;

						bool isLeftGround = s < mid - numSegs_LaneLeft - numSegs_CenterLeft - numSegs_SidewalkLeft;
						bool isRightGround = s > mid + numSegs_LaneRight + numSegs_CenterRight + numSegs_SidewalkRight-1;

						if (isLeftGround || isRightGround)
						{
							stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_Ground, false, skinRotate_Ground,0, skinWidth_Ground); // ground
						}
						else if (isLeftBorderStep || isRightBorderStep)
						{
							stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_Step, false, skinRotate_Step, 0, skinWidth_Step ); // step up
						}
						else if (isLeftBorder || isRightBorder)
						{
							stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_Sidewalk , false, skinRotate_Sidewalk, 0, skinWidth_Sidewalk); //sidewalk
						}
						else if (isLeftTarmac || isRightTarmac)
						{
							// With skinDouble_Lane off, the two sides get opposite offsets, and
							// dir makes the left lane width negative; both values are handed to
							// setUV.
							int offset = 0;
							if (!skinDouble_Lane && isRightTarmac)
								offset = 1;
							if (!skinDouble_Lane && isLeftTarmac)
								offset = -1;
							float dir = isLeftTarmac ? -1:1;
							stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_Lane, false, skinRotate_Lane, offset, skinWidth_Lane * dir); //lane left
						}
						else if (isCenterLeft || isCenterRight)
						{
							// The two centre halves share a skin and differ only in the bool
							// handed to setUV.
							if (isCenterLeft)
								stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_Center, false, skinRotate_Center, 0, skinWidth_Center); //left
							else if (isCenterRight)
								stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_Center, true, skinRotate_Center, 0, skinWidth_Center); //right 
						}
						else
						{
							stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_other, false, rotateOtherSkin, 0, 1f); //whatever if we get here
						}

						

						
					}
				}
			}
			
			// Tunnel segments

			if (hasTunnel)
			{
				for (int w = 0; w < numTunnelSegments; w++){
					// Neighbouring segment around the ring, wrapping so the last segment joins the
					// first: with 4 segments, w = 3 gives 0.
					int nextStep = (w+1)%numTunnelSegments;
					
					// Tunnel Inner
					int k0 = locIndex;
					int k1 = locIndex + 1;
					int k2 = locIndex + 2;
					int k3 = locIndex + 3;
					
					for (int i = 0; i < numberOfStrips - 1; i++) {
						
						k0 = locIndex;
						k1 = locIndex + 1;
						k2 = locIndex + 2;
						k3 = locIndex + 3;
						
						
						// The inner and outer shells use opposite windings in setTri.
						triIndex = RoadUVs.setTri (locIndex, triIndex, triangles, false); 
						stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_tunnel, false, rotateTunnelSkin, 0, 1f); // tunnel skin
						
						vertices [k0] = tunnelStrips [w ] [i + 0];;
						locIndex += 1;
						vertices [k1] = tunnelStrips [nextStep ] [i + 0];;
						locIndex += 1;
						vertices [k2] = tunnelStrips [nextStep ] [i + 1];;
						locIndex += 1;
						vertices [k3] = tunnelStrips [w ] [i + 1];;
						locIndex += 1;
						
						
						// Tunnel Outer - Just a copy with a doubled poly
						
						k0 = locIndex;
						k1 = locIndex + 1;
						k2 = locIndex + 2;
						k3 = locIndex + 3;
						
						triIndex = RoadUVs.setTri (locIndex, triIndex, triangles, true); // clockwise
						stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_tunnel , false, rotateTunnelSkin, 0, 1f); // tunnel skin
						
						vertices [k0] = tunnelStripsOuter [w ] [i + 0];;
						locIndex += 1;
						vertices [k1] = tunnelStripsOuter [nextStep ] [i + 0];;
						locIndex += 1;
						vertices [k2] = tunnelStripsOuter [nextStep ] [i + 1];;
						locIndex += 1;
						vertices [k3] = tunnelStripsOuter [w ] [i + 1];;
						locIndex += 1;
						
					}
					// Tunnel convering bottom and top
					
					// Step 1 bottom of tunnel
					k0 = locIndex;
					k1 = locIndex + 1;
					k2 = locIndex + 2;
					k3 = locIndex + 3;
					
					triIndex = RoadUVs.setTri (locIndex, triIndex, triangles, false); 
					stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_tunnel, false, rotateTunnelSkin, 0, 1f); // tunnel skin
					
					vertices [k0] = tunnelStrips [w ] [0];;
					locIndex += 1;
					vertices [k1] = tunnelStripsOuter [w ] [0];;
					locIndex += 1;
					vertices [k2] = tunnelStripsOuter [nextStep ] [0];;
					locIndex += 1;
					vertices [k3] = tunnelStrips [nextStep] [0];;
					locIndex += 1;
					
					// Step 2 near front of tunnel
					k0 = locIndex;
					k1 = locIndex + 1;
					k2 = locIndex + 2;
					k3 = locIndex + 3;
					
					triIndex = RoadUVs.setTri (locIndex, triIndex, triangles, true); // clockwise
					stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_tunnel, false, rotateTunnelSkin, 0, 1f); // tunnel skin
					
					vertices [k0] = tunnelStrips [w ] [numberOfStrips - 1];;
					locIndex += 1;
					vertices [k1] = tunnelStripsOuter [w ] [numberOfStrips - 1];;
					locIndex += 1;
					vertices [k2] = tunnelStripsOuter [nextStep ] [numberOfStrips - 1];;
					locIndex += 1;
					vertices [k3] = tunnelStrips [nextStep] [numberOfStrips - 1];;
					locIndex += 1;
				}
			}
			
			// Caps at front and back
			
			if (addBottom) {
				// Some bottom pieces
				
				for (int i = 0; i < strips.Count - 1; i++) {
					
					int holderIndex = 0;
					// corner1 is the rightmost point; the quad joins the leftmost and rightmost
					// points of rows i and i+1.
					int corner1 = strips [i].Count - 1;
					
					int k0 = locIndex;
					int k1 = locIndex + 1;
					int k2 = locIndex + 2;
					int k3 = locIndex + 3;

					
					
					triIndex = RoadUVs.setTri (locIndex, triIndex, triangles, false); // the bottom quad
					stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_bottomCaps, false, rotateCapsSkin,0, 1f); // ]
					vertices [k0] = strips [i +0] [holderIndex];;
					locIndex += 1;
					vertices [k1] = strips [i +1] [holderIndex];;
					locIndex += 1;
					vertices [k2] = strips [i + 1] [corner1];;
					locIndex += 1;
					vertices [k3] = strips [i + 0] [corner1];;
					locIndex += 1;
				}
			}
			
			if (addCaps) {
				// Bottom front and back of vehicle
				
				int holderIndex = 0;
				int i = 0;
				// The start cap uses the two outermost points on each side of the first row, so a
				// row needs at least two points.
				int corner1 = strips [i].Count - 1;
				
				int k0 = locIndex;
				int k1 = locIndex + 1;
				int k2 = locIndex + 2;
				int k3 = locIndex + 3;


				triIndex = RoadUVs.setTri (locIndex, triIndex, triangles, false); // the bottom quad
				stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_bottomCaps, false, rotateCapsSkin, 0, 1f); // ]
				vertices [k0] = strips [i] [holderIndex + 1];;
				locIndex += 1;
				vertices [k1] = strips [i] [holderIndex];;
				locIndex += 1;
				vertices [k2] = strips [i] [corner1];;
				locIndex += 1;
				vertices [k3] = strips [i] [corner1 - 1];;
				locIndex += 1;
				
			}
			
			if (addEndCaps) {

				// The end cap uses the same points on the last row in reversed order, which
				// reverses its winding relative to the start cap.
				int holderStrip = strips.Count - 1;
				int holderIndex = 0;
				int i = holderStrip;
				int corner1 = strips [i].Count - 1;
				
				int k0 = locIndex;
				int k1 = locIndex + 1;
				int k2 = locIndex + 2;
				int k3 = locIndex + 3;

				triIndex = RoadUVs.setTri (locIndex, triIndex, triangles, false);
				stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_bottomCaps, false, rotateCapsSkin, 0, 1f); // ]
				vertices [k0] = strips [i] [holderIndex];;
				locIndex += 1;
				vertices [k1] = strips [i] [holderIndex + 1];;
				locIndex += 1;
				vertices [k2] = strips [i] [corner1 - 1];;
				locIndex += 1;
				vertices [k3] = strips [i] [corner1];;
				locIndex += 1;
			}
			
			// Create the cubes needed


			
			for (int i = 0; i < numCubes; i++) {
				
				// Box i occupies leftPostBottoms[8i..8i+7]: 0-3 are bottom corners and 4-7 the
				// matching top corners. Each ring is ordered (-right,-forward), (-right,+forward),
				// (+right,+forward), (+right,-forward). Side faces pair bottom corner k with top
				// corner k+4.
				int holder = i * 8;
				
				int k0,k1,k2,k3;
				
				// Bottom
				k0 = locIndex;
				k1 = locIndex + 1;
				k2 = locIndex + 2;
				k3 = locIndex + 3;
				
				triIndex = RoadUVs.setTri (locIndex, triIndex, triangles, false);
				stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_cubes, false, rotateCubesSkin,0, 1f); // ]
				vertices [k0] = leftPostBottoms [holder ];
				locIndex += 1;
				vertices [k1] = leftPostBottoms [holder +1 ];
				locIndex += 1;
				vertices [k2] = leftPostBottoms [holder + 2 ];
				locIndex += 1;
				vertices [k3] = leftPostBottoms [holder + 3 ];
				locIndex += 1;
				
				// Top
				k0 = locIndex;
				k1 = locIndex + 1;
				k2 = locIndex + 2;
				k3 = locIndex + 3;
				
				triIndex = RoadUVs.setTri (locIndex, triIndex, triangles, true);
				stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_cubes, false, rotateCubesSkin,0, 1f); // ]
				vertices [k0] = leftPostBottoms [holder + 4 ];
				locIndex += 1;
				vertices [k1] = leftPostBottoms [holder + 1 + 4 ];
				locIndex += 1;
				vertices [k2] = leftPostBottoms [holder + 2 + 4 ];
				locIndex += 1;
				vertices [k3] = leftPostBottoms [holder + 3 + 4 ];
				locIndex += 1;
				
				// Left
				k0 = locIndex;
				k1 = locIndex + 1;
				k2 = locIndex + 2;
				k3 = locIndex + 3;
				
				triIndex = RoadUVs.setTri (locIndex, triIndex, triangles, true);
				stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_cubes, false, rotateCubesSkin,0, 1f); // ]
				vertices [k0] = leftPostBottoms [holder ];
				locIndex += 1;
				vertices [k1] = leftPostBottoms [holder + 4 ];
				locIndex += 1;
				vertices [k2] = leftPostBottoms [holder + 7 ];
				locIndex += 1;
				vertices [k3] = leftPostBottoms [holder + 3 ];
				locIndex += 1;
				
				// Back
				k0 = locIndex;
				k1 = locIndex + 1;
				k2 = locIndex + 2;
				k3 = locIndex + 3;
				
				triIndex = RoadUVs.setTri (locIndex, triIndex, triangles, true);
				stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_cubes, false, rotateCubesSkin,0, 1f); // ]
				vertices [k0] = leftPostBottoms [holder + 2 ];
				locIndex += 1;
				vertices [k1] = leftPostBottoms [holder + 6 ];
				locIndex += 1;
				vertices [k2] = leftPostBottoms [holder + 5 ];
				locIndex += 1;
				vertices [k3] = leftPostBottoms [holder + 1 ];
				locIndex += 1;
				
				// Right
				k0 = locIndex;
				k1 = locIndex + 1;
				k2 = locIndex + 2;
				k3 = locIndex + 3;
				
				triIndex = RoadUVs.setTri (locIndex, triIndex, triangles, true);
				stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_cubes, false, rotateCubesSkin,0, 1f); // ]
				vertices [k0] = leftPostBottoms [holder + 1 ];
				locIndex += 1;
				vertices [k1] = leftPostBottoms [holder + 5 ];
				locIndex += 1;
				vertices [k2] = leftPostBottoms [holder + 4 ];
				locIndex += 1;
				vertices [k3] = leftPostBottoms [holder ];
				locIndex += 1;
				
				// Front
				k0 = locIndex;
				k1 = locIndex + 1;
				k2 = locIndex + 2;
				k3 = locIndex + 3;
				
				triIndex = RoadUVs.setTri (locIndex, triIndex, triangles, true);
				stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_cubes, false, rotateCubesSkin,0, 1f); // ]
				vertices [k0] = leftPostBottoms [holder + 3 ];
				locIndex += 1;
				vertices [k1] = leftPostBottoms [holder + 7 ];
				locIndex += 1;
				vertices [k2] = leftPostBottoms [holder + 6 ];
				locIndex += 1;
				vertices [k3] = leftPostBottoms [holder + 2 ];
				locIndex += 1;
				
				
			}
			
			// Create the Barrier Long parts that you Normally Hit!
			
			if (barrierRight || barrierLeft) {
				// Do left and right because we now know what they should be, or if they exist at all
				
				int startValue = 0;
				// i from 0 to 3 builds the left barrier's faces and 4 to 7 the right's. The range
				// is narrowed to the enabled sides; left only, for example, runs 0-3.
				int endValue = 8;
				
				if (barrierLeft && barrierRight) {
					startValue = 0;
					endValue = 8;
				}
				
				if (barrierLeft && !barrierRight) {
					startValue = 0;
					endValue = 4;
				}
				
				if (!barrierLeft && barrierRight) {
					startValue = 4;
					endValue = 8;
				}
				
				int k0, k1, k2, k3;
				
				// positions 0,1,2,3 are left and 4,5,6,7 are right
				for (int i=startValue; i<endValue; i++){
					
					bool trigReversed = false;
					
					// defaults for position 0 {left bottom}
					int holder = 0;
		 			int holder2 = 1;
		
					// Get set to the lists to use
					List<List<Vector3>> readList = leftBarrierBottoms;
					List<List<Vector3>> vertList = leftBarrierBottoms;

					// Get set to the position to use
					if (i==1)holder = 0; if (i==1){readList = leftBarrierTops; vertList = leftBarrierTops;} if (i == 1){trigReversed = true;}
					if (i==2){readList = leftBarrierBottoms; vertList = leftBarrierTops;} if (i == 2){trigReversed = true;} if (i == 2) holder2 = 0;
					if (i==3)holder = 1; if (i==3){readList = leftBarrierBottoms; vertList = leftBarrierTops;} if (i == 3){trigReversed = false;} if (i == 3) holder = 1;
					
					if (i==4)holder = 0; if (i==4){readList = rightBarrierBottoms; vertList = rightBarrierBottoms;} if (i == 4){trigReversed = true;}
					if (i==5)holder = 0; if (i==5){readList = rightBarrierTops; vertList = rightBarrierTops;} if (i == 5){trigReversed = false;}
					if (i==6){readList = rightBarrierTops; vertList = rightBarrierBottoms;} if (i == 6){trigReversed = true;} if (i == 6) holder2 = 0;
					if (i==7)holder = 1; if (i==7){readList = rightBarrierBottoms; vertList = rightBarrierTops;} if (i == 7){trigReversed = true;} if (i == 7) holder = 1;
					
					// now loop each item in the list
					for (int z=0; z< numberOfStrips - 1; z++){
						
						k0 = locIndex;
						k1 = locIndex + 1;
						k2 = locIndex + 2;
						k3 = locIndex + 3;
						
						//clockwise
						triIndex = RoadUVs.setTri (locIndex, triIndex, triangles, trigReversed);
						stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_barrier, false, rotateBarrierSkin, 0, 1f); 
						
						vertices [k0] = readList[holder][z];;
						locIndex += 1;
						vertices [k1] = vertList[holder2][z];;
						locIndex += 1;
						vertices [k2] = vertList[holder2][z+1];;
						locIndex += 1;
						vertices [k3] = readList[holder][z+1];;
						locIndex += 1; // Each face has a total of 4 vertices, once we loop to 3 here, 4 more are added for next interation.
						
						
					}
					
					

				}
				
				bool reversePolys = false;
				
				// Bottom and both tops
				// Start
				k0 = locIndex;
				k1 = locIndex + 1;
				k2 = locIndex + 2;
				k3 = locIndex + 3;
				
				if (barrierLeft) {
					stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_barrier, false, rotateBarrierSkin, 0, 1f); // ]
					triIndex = RoadUVs.setTri (locIndex, triIndex, triangles, reversePolys);
					vertices [k0] = leftBarrierBottoms [0] [0]; ;
					locIndex += 1;
					vertices [k1] = leftBarrierTops [0] [0]; ;
					locIndex += 1;
					vertices [k2] = leftBarrierTops [1] [0]; ;
					locIndex += 1;
					vertices [k3] = leftBarrierBottoms [1] [0]; ;
					locIndex += 1;
				}
				
				if (barrierRight) { 
					k0 = locIndex;
					k1 = k0 + 1;
					k2 = k0 + 2;
					k3 = k0 + 3;
					reversePolys = true;
					stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_barrier, false, rotateBarrierSkin, 0, 1f); // ]
					triIndex = RoadUVs.setTri (locIndex,triIndex, triangles, reversePolys); // reverse poly because looped other direction
					vertices [k0] = rightBarrierBottoms [0] [0]; ;
					locIndex += 1;
					vertices [k1] = rightBarrierTops [0] [0]; ;
					locIndex += 1;
					vertices [k2] = rightBarrierTops [1] [0]; ;
					locIndex += 1;
					vertices [k3] = rightBarrierBottoms [1] [0]; ;
					locIndex += 1;
				}
				
				// End
				
				int lastStrip = numberOfStrips - 1;
				
				if (barrierLeft) { 
					k0 = locIndex;
					k1 = k0 + 1;
					k2 = k0 + 2;
					k3 = k0 + 3;
					reversePolys = true;
					stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_barrier, false, rotateBarrierSkin, 0, 1f); // ]
					triIndex = RoadUVs.setTri (locIndex, triIndex, triangles, reversePolys); // reverse poly because looped other direction
					vertices [k0] = leftBarrierBottoms [0] [lastStrip]; ;
					locIndex += 1;
					vertices [k1] = leftBarrierTops [0] [lastStrip]; ;
					locIndex += 1;
					vertices [k2] = leftBarrierTops [1] [lastStrip]; ;
					locIndex += 1;
					vertices [k3] = leftBarrierBottoms [1] [lastStrip]; ;
					locIndex += 1;
				}
				
				if (barrierRight) { 
					k0 = locIndex;
					k1 = k0 + 1;
					k2 = k0 + 2;
					k3 = k0 + 3;
					reversePolys = false;
					stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_barrier, false, rotateBarrierSkin,0, 1f); // ]
					triIndex = RoadUVs.setTri (locIndex, triIndex, triangles, reversePolys);
					vertices [k0] = rightBarrierBottoms [0] [lastStrip]; ;
					locIndex += 1;
					vertices [k1] = rightBarrierTops [0] [lastStrip]; ;
					locIndex += 1;
					vertices [k2] = rightBarrierTops [1] [lastStrip]; ;
					locIndex += 1;
					vertices [k3] = rightBarrierBottoms [1] [lastStrip]; ;
					locIndex += 1;
				}
				
			}
			
			// Now we can Attach them to the mesh, and add them to the object
			mesh.vertices = vertices;
			mesh.triangles = triangles;// we actualy set everything up now
			mesh.uv = UVs;
			
			NormalSolver.RecalculateNormals (mesh, 60);
			
			// The collider shares the freshly built mesh; the components are added the first time
			// they are needed.
			if (GetComponent<MeshCollider> () == null) {
				gameObject.AddComponent<MeshCollider> ();
			}
			GetComponent<MeshCollider> ().sharedMesh = mesh;
			

			
			if (GetComponent<MeshFilter>() == null)
			{
				gameObject.AddComponent<MeshFilter>();
			}

			GetComponent<MeshFilter>().mesh = mesh;
			lastMesh = mesh;

			lastNumFaces = numFaces;
			lastNumTris = numTris;
			lastNumVerts = numVerts;
			
			if (doLightmap)
				updateLightmap ();
			
			if (useSideColliderLeft || useSideColliderRight) {

				Mesh mesh_trig = new Mesh ();
				// The trigger mesh reuses the counters, and numTris here counts indices. Each
				// enabled side adds 16(n-1)+8 vertices and 24(n-1)+12 indices, which for 9 rows is
				// 136 and 204.
				numVerts = 0;
				numTris = 0;

				if (useSideColliderLeft)
				{
					numVerts += (((numberOfStrips - 1) * 2 * 4)*4+16)/2;
					numTris += (((numberOfStrips - 1) * 2 * 3 * 8) + 24)/2;
				}
				
				if (useSideColliderRight)
				{
					numVerts += (((numberOfStrips - 1) * 2 * 4)*4+16)/2;
					numTris += (((numberOfStrips - 1) * 2 * 3 * 8) + 24)/2;
				}
				
				triIndex = 0;
				locIndex = 0;
				stripIndex = 0;
				
				Vector3[] vertices_trig = new Vector3[numVerts];
				UVs = new Vector2[numVerts];
				int[] triangles_trig = new int[numTris];

				int k0, k1, k2, k3;

				// Same eight-face scheme as the barriers, applied to the trigger lists. shouldDo
				// keeps faces 0-3 for the left side and 4-7 for the right.
				for (int i = 0; i < 8; i++) {

					bool trigReversed = false;
					
					// defaults for position 0 {left bottom}
					int holder = 0;
					int holder2 = 1;
					
					// Get set to the lists to use
					List<List<Vector3>> readList = new List<List<Vector3>>();
					List<List<Vector3>> vertList = new List<List<Vector3>>();
					
					bool shouldDo = false;

					// The final else means only the right collider is on, since this block runs
					// with at least one enabled.
					if (useSideColliderLeft && useSideColliderRight) {
						shouldDo = true;
					} else if (useSideColliderLeft) {
						if (i<4) shouldDo = true;
					} else {
						if (i>=4) shouldDo = true;
					}
					
					
					if (useSideColliderLeft) {
						if (i == 0) {readList = leftTriggerBottoms; vertList = leftTriggerBottoms;} if (i == 0){trigReversed = false;}
						if (i == 1) {readList = leftTriggerTops; vertList = leftTriggerTops;} if (i == 1){trigReversed = true;}
						if (i == 2) {readList = leftTriggerBottoms; vertList = leftTriggerTops;} if (i == 2){trigReversed = true;} if (i == 2) holder2 = 0;
						if (i == 3) {readList = leftTriggerBottoms; vertList = leftTriggerTops;} if (i == 3){trigReversed = false;} if (i == 3) holder = 1;
					}
					
					if (useSideColliderRight) {
						
						if (i==4)holder = 0; if (i==4){readList = rightTriggerBottoms; vertList = rightTriggerBottoms;} if (i == 4){trigReversed = true;}
						if (i==5)holder = 0; if (i==5){readList = rightTriggerTops; vertList = rightTriggerTops;} if (i == 5){trigReversed = false;}
						if (i==6){readList = rightTriggerTops; vertList = rightTriggerBottoms;} if (i == 6){trigReversed = true;} if (i == 6) holder2 = 0;
						if (i==7)holder = 1; if (i==7){readList = rightTriggerBottoms; vertList = rightTriggerTops;} if (i == 7){trigReversed = true;} if (i == 7) holder = 1;
					}
					
					// now loop each item in the list
					if (shouldDo)
					{

						for (int z=0; z< numberOfStrips - 1; z++){
							
							k0 = locIndex;
							k1 = locIndex + 1;
							k2 = locIndex + 2;
							k3 = locIndex + 3;
							
							//clockwise
							triIndex = RoadUVs.setTri (locIndex, triIndex, triangles_trig, trigReversed);
							stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_trigger, false, rotateTriggerSkin,0, 1f); 
							
							vertices_trig [k0] = readList[holder][z];;
							locIndex += 1;
							vertices_trig [k1] = vertList[holder2][z];;
							locIndex +=1;
							vertices_trig [k2] = vertList[holder2][z+1];;
							locIndex += 1;
							vertices_trig [k3] = readList[holder][z+1];;
							locIndex += 1; // Each face has a total of 4 vertices, once we loop to 3 here, 4 more are added for next interation.
							
						}
		
		

					}
		
					
				}
				
	
				
				bool reversePolys = false;
				
				// Bottom and both tops
				// Start
				k0 = locIndex;
				k1 = locIndex + 1;
				k2 = locIndex + 2;
				k3 = locIndex + 3;
				
				if (useSideColliderLeft) {
					k0 = locIndex;
					k1 = locIndex +1;
					k2 = locIndex +2;
					k3 = locIndex +3;
					reversePolys = false;
					stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_trigger, false, rotateTriggerSkin, 0, 1f); // ]
					triIndex = RoadUVs.setTri (locIndex, triIndex, triangles_trig, reversePolys);
					vertices_trig [k0] = leftTriggerBottoms [0] [0]; ;
					locIndex += 1;
					vertices_trig [k1] = leftTriggerTops [0] [0];
					locIndex += 1;
					vertices_trig [k2] =  leftTriggerTops [1] [0]; 
					locIndex += 1;
					vertices_trig [k3] = leftTriggerBottoms [1] [0];
					locIndex += 1;
				}
				
				if (useSideColliderRight) { 
					k0 = locIndex;
					k1 = k0 + 1;
					k2 = k0 + 2;
					k3 = k0 + 3;
					reversePolys = true;
					stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_trigger, false, rotateTriggerSkin, 0, 1f); // ]
					triIndex = RoadUVs.setTri (locIndex,triIndex, triangles_trig, reversePolys); // reverse poly because looped other direction
					vertices_trig [k0] = rightTriggerBottoms [0] [0]; ;
					locIndex += 1;
					vertices_trig [k1] = rightTriggerTops [0] [0]; ;
					locIndex += 1;
					vertices_trig [k2] = rightTriggerTops [1] [0]; ;
					locIndex += 1;
					vertices_trig [k3] = rightTriggerBottoms [1] [0]; ;
					locIndex += 1;
				}
				
				// End
				
				int lastStrip = numberOfStrips - 1;
				
				if (useSideColliderLeft) { 
					k0 = locIndex;
					k1 = k0 + 1;
					k2 = k0 + 2;
					k3 = k0 + 3;
					reversePolys = true;
					stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_trigger, false, rotateTriggerSkin, 0, 1f); // ]
					triIndex = RoadUVs.setTri (locIndex, triIndex, triangles_trig, reversePolys); // reverse poly because looped other direction
					vertices_trig [k0] = leftTriggerBottoms [0] [lastStrip]; ;
					locIndex += 1;
					vertices_trig [k1] = leftTriggerTops [0] [lastStrip]; ;
					locIndex += 1;
					vertices_trig [k2] = leftTriggerTops [1] [lastStrip]; ;
					locIndex += 1;
					vertices_trig [k3] = leftTriggerBottoms [1] [lastStrip]; ;
					locIndex += 1;
				}
				
				if (useSideColliderRight) { 
					k0 = locIndex;
					k1 = k0 + 1;
					k2 = k0 + 2;
					k3 = k0 + 3;
					reversePolys = false;
					stripIndex = RoadUVs.setUV (stripIndex, UVs , skin_trigger, false, rotateTriggerSkin,0, 1f); // ]
					triIndex = RoadUVs.setTri (locIndex, triIndex, triangles_trig, reversePolys);
					vertices_trig [k0] = rightTriggerBottoms [0] [lastStrip]; ;
					locIndex += 1;
					vertices_trig [k1] = rightTriggerTops [0] [lastStrip]; ;
					locIndex += 1;
					vertices_trig [k2] = rightTriggerTops [1] [lastStrip]; ;
					locIndex += 1;
					vertices_trig [k3] = rightTriggerBottoms [1] [lastStrip]; ;
					locIndex += 1;
				}
			
				mesh_trig.vertices = vertices_trig;
				mesh_trig.triangles = triangles_trig;
				mesh_trig.name = "trig_ " + timestamp;
				mesh_trig.uv = UVs;
				mesh_trig.RecalculateBounds ();
				mesh_trig.RecalculateNormals ();
				
				if (triggerObject == null) {
					triggerObject = new GameObject ("road_trigger");
				}
				
				MeshFilter tMeshFilter = triggerObject.GetComponent<MeshFilter> ();
				
				if (tMeshFilter == null) {
					tMeshFilter = triggerObject.AddComponent<MeshFilter> ();
				}
				
				// The previous trigger mesh is destroyed before the new one is assigned, so
				// rebuilds do not leave meshes behind.
				if (tMeshFilter.sharedMesh != null) {
					DestroyImmediate (tMeshFilter.sharedMesh); // the last update's trigger mesh
				}
				tMeshFilter.mesh = mesh_trig;
				MeshCollider triggerCollider = triggerObject.GetComponent<MeshCollider>();
				
				if (triggerCollider == null)
				{
					triggerCollider = triggerObject.AddComponent<MeshCollider>();
				}
				
				triggerCollider.sharedMesh = mesh_trig;
				
				int sideLayer = 0; // the layer whose bit the mask holds
				// Shifts the mask right until at most 1 remains, which gives the index of its
				// highest set bit: a mask of 256 stops at 8, and an empty mask gives layer 0.
				while ((sideColliderLayer.value >> sideLayer) > 1) {
					sideLayer++;
				}
				triggerObject.layer = sideLayer;
				
				triggerObject.tag = sideColliderTag;
				
				// GetComponent<Collider> finds the MeshCollider added above.
				triggerObject.GetComponent<Collider>().isTrigger = sideColliederTrigger;

				triggerObject.transform.localScale = sideColliderScale;

				MeshRenderer triggerMeshRenderer = triggerObject.GetComponent<MeshRenderer>();
				
				if (triggerMeshRenderer == null)
				{
					triggerMeshRenderer = triggerObject.AddComponent<MeshRenderer>();
				}
				
				triggerMeshRenderer.enabled = renderSideCollider;
				
				// Parenting and matching position and rotation put the trigger's local-space
				// vertices onto the road.
				triggerObject.transform.parent = transform;
				triggerObject.transform.position = transform.position;
				triggerObject.transform.rotation = transform.rotation;
				
				// The trigger borrows the road's current material through the road's Renderer.
				Renderer triggerRenderer = triggerObject.GetComponent<Renderer>();
				
				Renderer roadRenderer = GetComponent<Renderer>();
				
				// make material match.
				triggerRenderer.sharedMaterial = roadRenderer.sharedMaterial;

			} 
			else if(triggerObject != null && triggerObject != gameObject)
			{
				// With side colliders off, the old trigger object is removed, except when it is
				// the road's own GameObject.
				DestroyImmediate (triggerObject);
			}
			
		}

		/// <summary>
		/// Computes one point of a side line for sample i and appends it to whichList; posts and
		/// supports append four. A sideways distance _up and a height _up2 are built from the
		/// profile, blended between start and end values, then applied along the sample's right and
		/// up axes from its base position. line is the column within its kind, left picks the side
		/// through dir, and inTYPE picks the kind.
		/// </summary>
		public void doSideStrip (int line, int i, bool left, List<Vector3> whichList, float inTYPE = 0, bool isCarriage = false, bool isNormal = false, bool isBorder = false, bool isGround = false)
		{
			if (DISABLE_UPDATES)
				return;

			// Can do left or right now
			float dir = left ? -1 : 1;
				
			// need 0 for first one and 1 for last one.
			// this is the interpolator
			float countF = lengthSegs;
			float indexF = i;
			// Blend factor along the road. Sample 2 of 8 gives c = 0.25 and d = 0.75, so a width
			// blends as 0.25*end + 0.75*start. The clamp keeps c at 1 for indexes past the end.
			float c = indexF / countF;
			
			if (c > 1) {
				c = 1.0f;
			}
			
			float d = 1 - c;
			
			//which offset to use
			float _bank = c * bankEnd + d * bankStart;
			float _width = c * segmentWidthEnd + d * segmentWidthStart;
			float _sidewalk = c * sidewalkOffsetEnd + d * sidewalkOffsetStart;
			float _borderWidth = c * borderWidthEnd + d * borderWidthStart;
			
			
			float _ground = c * groundHeightEnd + d * groundHeightStart;
			float _groundOffset = c * groundOffsetEnd + d * groundOffsetStart;
			float _groundWidth = c * groundWidthEnd + d * groundWidthStart;
			
			float _carriage = c * carriageWidthEnd + d * carriageWidthStart;
			
			float _triggerWidth = c * triggerWidthEnd + d * triggerWidthStart;
			float _offset = c * triggerOffsetEnd + d * triggerOffsetStart;
			float _top = c * triggerTopEnd + d * triggerTopStart;
			float _bottom = c * triggerBottomEnd + d * triggerBottomStart;
			
			float _bottom2 = c * barrierHeightBottomEnd + d * barrierHeightBottomStart;
			float _top2 = c * barrierheightTopEnd + d * barrierHeightTopStart;
			float _offset2 = c * barrieroffsetEnd + d * barrierOffsetStart;
			float _widthBottom = c * barrierWidthBottomEnd + d * barrierWidthBottomStart;
			float _widthTop = c * barrierWidthTopEnd + d * barrierWidthTopStart;
			float _offsetPost = c * postOffsetEnd + d * postOffsetStart;
			
			float _bottomPost = c * postHeightBottomEnd + d * postHeightBottomStart;
			float _topPost = c * postHeightTopEnd + d * postHeightTopStart;
			float _tunnelHeight = c * tunnelHeightEnd + d * tunnelHeightStart;
			float _tunnelWidth = c * tunnelWidthEnd + d * tunnelWidthStart;
			float _tunnelThickness = c * tunnelThicknessEnd + d * tunnelThicknessStart;
			float _tunnelOffsetX = c * tunnelOffsetEndX + d * tunnelOffsetStartX;
			float _tunnelOffsetY = c * tunnelOffsetEndY + d * tunnelOffsetStartY;
			
			float _lightWidth = c * lightsWidhtEnd + d * lightsWidthStart;
			
			// got interpolator
			
			// Work out how far away from spine this piece needs to be.
			
			float _up = 0;
			float _up2 = 0;
			
			int l = line + 1;
			
			if (inTYPE >= TYPE_CENTER) {
				
				if (inTYPE > TYPE_CENTER)
					l = left ? numSegs_CenterLeft : numSegs_CenterRight;
				
				for (int u = 0; u < l; u++) {
					_up += dir * _carriage;
				}
			}
			
			// Workout if we're going to go to the sidewalk or not
			
			l = line + 1;
			
			if (inTYPE >= TYPE_LANE) {
				if (inTYPE > TYPE_LANE)
					l = left ? numSegs_LaneLeft : numSegs_LaneRight;
				
				for (int u = 0; u < l; u++) {
					_up += dir * _width;
				}
				
			}
			
			// then workout how far we're going to go if we're going onto the sidewalk, etc.
			
			
			// border first
			
			l = line + 1;
			
			bool shouldBorder = false;
			
			if (inTYPE >= TYPE_SIDEWALK) {
				
				int lineWidth = left ? numSegs_SidewalkLeft : numSegs_SidewalkRight;
				
				if (left) {
					if (leftSidewalkRaised) {
						if (line == 0 || line < numSegs_SidewalkLeft - 1)
							shouldBorder = true;
						
						if (line == 1 && numSegs_SidewalkLeft == 2)
							shouldBorder = true;
					} else {
						shouldBorder = true;
					}
				}
				
				if (!left) {
					if (rightSidewalkRaised) {
						if (line == 0 || line < numSegs_SidewalkRight - 1)
							shouldBorder = true;
						
						if (line == 1 && numSegs_SidewalkRight == 2)
							shouldBorder = true;
					} else {
						shouldBorder = true;
					}
				}
				
				
				
				if (inTYPE > TYPE_SIDEWALK)
					l = lineWidth;
				
				// Kinds 6 and above count one sidewalk column. On a raised side that adds no
				// width, and otherwise one border width. Barriers, triggers, tunnel and lights are
				// therefore measured from the inner sidewalk edge plus sidewalkOffset.
				if (inTYPE >= 6)
					l = 1;
				
				for (int u = 0; u < l; u++) {
					
					bool shouldAdd = true;
					
					if (left ? leftSidewalkRaised : rightSidewalkRaised) {
						if (u == 0 || u == lineWidth - 1)
							shouldAdd = false;
						
						if (u == 1 && lineWidth == 2)
							shouldAdd = true;
						
					}
					
					if (shouldAdd) {
						_up += dir * _borderWidth;
					}
				}
				
				_up += dir * _sidewalk;
				
				
				
			}
			
			// then ground
			
			l = line + 1;
			
			// Ground columns add their widths beyond the sidewalk, plus groundOffset; kinds 6 and
			// above skip this. With defaults, the first right ground point sits at 1.6 + 0.4 + 0.2
			// = 2.2.
			if (inTYPE >= TYPE_GROUND && inTYPE < 6) {
				if (inTYPE > TYPE_GROUND)
					l = left ? numSegs_GroundLeft : numSegs_GroundRight;
				
				for (int u = 0; u < l; u++) {
					_up += dir * _groundWidth;
				}
				
				_up += dir * _groundOffset;
				
			}
			
			float _bankBorderLeftStart = borderHeightStart;
			float _bankBorderLeftEnd = borderHeightEnd;
			
			// With caps on, the border height is zero at the capped end: c == 0 at the start, d ==
			// 0 at the end.
			if (addCaps && c == 0)
				_bankBorderLeftStart = 0;
			
			if (addEndCaps && d == 0)
				_bankBorderLeftEnd = 0;
			
			
			
			if (inTYPE == TYPE_SIDEWALK && shouldBorder) {
				_up2 = c * _bankBorderLeftEnd + d * _bankBorderLeftStart;
			}
			
			
			
			
			// Ground height here covers the ends whose relative flag is true, along the road's up
			// axis; the inTYPE == 3 block further down adds the other ends along world Y. At c =
			// 0.5, with start 1, end 2, relative start on and relative end off, this gives 0.5
			// along the road's up here and 1 along world Y below.
			if (inTYPE == TYPE_GROUND) {
				float shouldStart = c;
				float shouldEnd = d;
				
				if (!groundRelativeStart)
					shouldEnd = 0.0f;
				
				if (!groundRelativeEnd)
					shouldStart = 0.0f;
				
				_up2 = 0.0f;
				
				_up2 = shouldStart * groundHeightEnd + shouldEnd * groundHeightStart;
				
			}
			
			if (inTYPE == 6 || inTYPE == 7) {
				
				float angle = ((float)line / (float)numTunnelSegments) * Mathf.PI * 2f;
				
				if (tunnelHasFlatTop)
					angle += ((1f / numTunnelSegments) * Mathf.PI * 2f) * 0.5f;
				
				float thisX = Mathf.Cos (angle);
				float thisY = Mathf.Sin (angle);
				
				float thisX2 = (thisX * _up) * _tunnelWidth;
				float thisY2 = (thisY * _up) * _tunnelHeight;
				
				if (inTYPE == 7) {
					// The outer shell scales the inner point by thickness + 1 before the offset;
					// thickness 0.4 turns (1.63, 1.13) into (2.28, 1.58).
					float _thickness = _tunnelThickness + 1.0f; //1 means double size.
					
					thisX2 *= _thickness;
					thisY2 *= _thickness;
					
				}
				
				thisX2 += _tunnelOffsetX;
				thisY2 += _tunnelOffsetY;
				
				_up = thisX2;
				_up2 = thisY2;
				
				
			}

			if (inTYPE == 8) {
				
				for (int u = 0; u < line; u++) {
					_up += dir * _triggerWidth;
				}
				
				_up += dir * _offset;
				_up2 = _bottom;
			}
			
			if (inTYPE == 9) {
				
				for (int u = 0; u < line; u++) {
					_up += dir * _triggerWidth;
				}
				
				_up += dir * _offset;
				_up2 = _top;
			}
			
			if (inTYPE == 10 || inTYPE == 14 || inTYPE == 24) {
				for (int u = 0; u < line; u++) {
					_up += dir * _widthBottom;
				}
				
				_up += dir * _offset2;
				
				
				_up2 = _bottom2;
			}
			
			if (inTYPE == 11 || inTYPE == 16) {
				for (int u = 0; u < line; u++) {
					_up += dir * _widthTop;
				}
				
				_up += dir * _offset2;
				
				
				_up2 = _top2;
			}
			
			// Supports sit on the spine at the blended ground height. Kind 18 is the lower ring:
			// it drops by middleSupportHeight along the road's up, unless supports are vertical,
			// in which case the drop is along world Y further down.
			if (inTYPE == 18 || inTYPE == 20) {
				_up = 0;
				_up2 = _ground;
				if (inTYPE == 18 && !middleSupportsVertical) {
					_up2 -= middleSupportHeight;
				}
			}
			
			// Then do caps if needed!
			
			
			if (inTYPE == 14) {
				// The post bottom goes one postOffset beyond the barrier line, at
				// postHeightBottom; the top (kind 16) adds postHeightTop to the barrier top
				// height. Right-side defaults place both at 1.9.
				_up += dir * _offsetPost;
				_up2 = _bottomPost;
			}
			
			if (inTYPE == 16) {
				_up += dir * _offsetPost;
				_up2 += _topPost;
				
			}
			
			if (inTYPE == 24) {
				// Lights start at the barrier line and move one lights width further out, at zero
				// height: 1.8 + 0.4 = 2.2 with right-side defaults.
				_up += dir * _lightWidth;
				_up2 = 0;
			}
			
			// Now work out the actual position.
			
			// base position, this does not update as the road is turned.
			Quaternion newPosition = Quaternion.identity;
			
			Vector3 basePos = Vector3.zero;
			// This local endPos shadows the field; the field is read as this.endPos for the last
			// sample.
			Vector3 endPos = Vector3.zero;
			
			Vector3 dirX = Right (newPosition);
			Vector3 dirY = transform.up;
			
			// The first and last samples take position and axes straight from the stored start and
			// end values. Interior samples use the spine point and a rotation built from the curve
			// direction.
			if (i == 0) {
				basePos = startPos;
				newPosition = startRotation;
				
				endPos = basePos;
				
				dirX = Right (newPosition);
				dirY = Up (newPosition);
				
				
			} else if (i == spineSegs.Count - 1) {
				basePos = this.endPos;
				endPos = basePos;
				newPosition = endRotation;
				
				dirX = Right (newPosition);
				dirY = Up (newPosition);
				
				
			} else {
				
				// Base Position
				
		     	basePos = spineSegs [i];
				endPos = basePos;	
				
				newPosition = Quaternion.Lerp (startRotation, endRotation, d);
				
				Vector3 toPoint = spineSegs [i + 1] - spineSegs [i];
				toPoint.Normalize ();
				
				// Looks along the step to the next sample with the world up as reference, then
				// adds the blended bank as an Euler rotation built from that direction scaled by
				// _bank.
				newPosition = Quaternion.LookRotation (toPoint, dirY);
				newPosition = newPosition * Quaternion.Euler(toPoint.normalized * _bank);
				
				
				dirX = Right (newPosition);
				
				//loop smoothing code
				if (loop_smoothing) {
					
					// Loop smoothing replaces both axes and the rotation with a blend of the end
					// rotations by c.
					Quaternion loop_smoothing_rot = Quaternion.Lerp (startRotation, endRotation, c);
					
					dirY = Up (loop_smoothing_rot);
					dirX = Right (loop_smoothing_rot);
					
					newPosition = loop_smoothing_rot; // bypass lerp for precision otherwise it might be a epsilon off.
					
				}
			}

			tempTransform.rotation = newPosition; // lights, posts and supports are laid out along the road here
			
			
			Vector3 curDir = dirY;
			
		    // Height is applied along the up axis first; raisedPos keeps that point before the
		    // sideways move, for aiming non-vertical lights.
		    Vector3 offsetVec = dirY * _up2;
			
			endPos = offsetVec + endPos;
			
			Vector3 raisedPos = endPos;
			
			curDir = dirX;
			
	        offsetVec = curDir * _up;
			endPos = offsetVec + endPos;
			
			// Ground ends whose relative flag is false add their height along world Y here,
			// complementing the TYPE_GROUND block above.
			if (inTYPE == 3) {
				
				// Need to work out if spline is over up or down, pick linearly between them!
				
				float shouldStart = c;
				float shouldEnd = d;
				
				if (groundRelativeStart)
					shouldEnd = 0.0f;
				
				if (groundRelativeEnd)
					shouldStart = 0.0f;
				
				_up2 = 0.0f;
				
				_up2 = shouldStart * groundHeightEnd + shouldEnd * groundHeightStart;
				
				endPos = endPos + new Vector3 (0, _up2, 0); // always has terrain on the bottom.
				
			}
			
			if (inTYPE == 24) {
				
				// Lights are moved, not stored: the light at currentLight goes to this point, and
				// updateSides advances currentLight afterwards. myLights must already hold enough
				// objects.
				myLights [currentLight].transform.localPosition = endPos;
				
				// Vertical lights face along tempTransform's right axis, -right on the right side
				// and +right on the left, both toward the road centre. They then lose their local
				// X tilt to stand upright.
				if (lightsVertical) {
					
					if (!left)
						myLights [currentLight].transform.forward = tempTransform.right * -1;
					if (left)
						myLights [currentLight].transform.forward = tempTransform.right * 1;
					myLights [currentLight].transform.localEulerAngles = new Vector3 (0, myLights [currentLight].transform.localEulerAngles.y, myLights [currentLight].transform.localEulerAngles.z);
				} else {
					
					// The light looks from its point back to raisedPos, which for lights is the
					// sample's base point, keeping tempTransform's up.
					Quaternion newRot = Quaternion.LookRotation (raisedPos - endPos, tempTransform.up);
					myLights [currentLight].transform.rotation = newRot;
				}
				
				
			} else if (inTYPE == 18 || inTYPE == 20) {
 
				// posQuarter is half the support width; the four corners follow tempTransform's
				// right and forward axes in the order updateMesh expects.
				float posQuarter = middleSupportWidth * 0.5f;
				
				Vector3 a = endPos, b = endPos, c4 = endPos, d2 = endPos;
				
				// Vertical supports drop the lower ring along world Y and flatten all four corners
				// to that height, so the base is level even on a banked road.
				if (inTYPE == 18 && middleSupportsVertical) {
					
					endPos += -1f  *Vector3.up * middleSupportHeight;
				
					float targetY = endPos.y;
					
					a = endPos + (tempTransform.right * -posQuarter) + tempTransform.forward * -posQuarter;
					b = endPos + (tempTransform.right * -posQuarter) + tempTransform.forward * posQuarter;
					c4 = endPos + (tempTransform.right * posQuarter) + tempTransform.forward * posQuarter;
					d2 = endPos + (tempTransform.right * posQuarter) + tempTransform.forward * -posQuarter;
					
					a.y = targetY;
					b.y = targetY;
					c4.y = targetY;
					d2.y = targetY;
					
					
				} else {
					a = endPos + (tempTransform.right * -posQuarter) + tempTransform.forward * -posQuarter;
					b = endPos + (tempTransform.right * -posQuarter) + tempTransform.forward * posQuarter;
					c4 = endPos + (tempTransform.right * posQuarter) + tempTransform.forward * posQuarter;
					d2 = endPos + (tempTransform.right * posQuarter) + tempTransform.forward * -posQuarter;
				}
				
				
				whichList.Add (a);
				whichList.Add (b);
				whichList.Add (c4);
				whichList.Add (d2);
				
				
				
				
			} else if (inTYPE == 14 || inTYPE == 16) {
				
				// Post corners around the point, half of postWidth each way along tempTransform's
				// axes.
				float posQuarter = postWidth * 0.5f;
				
				Vector3 a = endPos + (tempTransform.right * -posQuarter)
				+ (tempTransform.forward * -posQuarter);
				Vector3 b = endPos + (tempTransform.right * -posQuarter)
				+ (tempTransform.forward * posQuarter);
				Vector3 c4 = endPos + (tempTransform.right * posQuarter)
				+ (tempTransform.forward * posQuarter);
				Vector3 d2 = endPos + (tempTransform.right * posQuarter)
				+ (tempTransform.forward * -posQuarter);
				
				whichList.Add (a);
				whichList.Add (b);
				whichList.Add (c4);
				whichList.Add (d2);
				
			} else {
				// The remaining kinds each contribute the single point.
				whichList.Add (endPos);
			}
		}
		
		/// <summary>
		/// Rebuilds every side list from the current spineSegs, in order: carriageway, lanes,
		/// sidewalks and ground per side, barrier lines, tunnel rings, boxes, lights, then trigger
		/// lines. Each doSideStrip call adds one sample's point, so each strip list ends with
		/// spineSegs.Count entries. Barrier and trigger lines are built whatever the flags say;
		/// tunnel rings are built only with hasTunnel.
		/// </summary>
		public void updateSides ()
		{

			if (DISABLE_UPDATES)
				return;

// Create things!
			leftCarriageSegs = new List<List<Vector3>> ();
			rightCarriageSegs = new List<List<Vector3>> ();
			
			leftSegs = new List<List<Vector3>> ();
			rightSegs = new List<List<Vector3>> ();
			
			leftBorderSegs = new List<List<Vector3>> ();
			rightBorderSegs = new List<List<Vector3>> ();
			
			leftGroundSegs = new List<List<Vector3>> ();
			rightGroundSegs = new List<List<Vector3>> ();
			
			leftTriggerTops = new List<List<Vector3>> ();
			leftTriggerBottoms = new List<List<Vector3>> ();
			
			rightTriggerTops = new List<List<Vector3>> ();
			rightTriggerBottoms = new List<List<Vector3>> ();
			
			leftBarrierBottoms = new List<List<Vector3>> ();
			leftBarrierTops = new List<List<Vector3>> ();
			
			rightBarrierBottoms = new List<List<Vector3>> ();
			rightBarrierTops = new List<List<Vector3>> ();
			
			leftPostBottoms = new List<Vector3> ();
			
			tunnelStrips = new List<List<Vector3>> ();
			tunnelStripsOuter = new List<List<Vector3>> ();

			for (int w = 0; w < numSegs_CenterLeft; w++) {
				leftCarriageSegs.Add (new List<Vector3> ());
				for (int i = 0; i < spineSegs.Count; i++) {
					doSideStrip (w, i, true, leftCarriageSegs [w], 0 , true);
				}
			}

			for (int w = 0; w < numSegs_CenterRight; w++) {
				rightCarriageSegs.Add (new List<Vector3> ());
				for (int i = 0; i < spineSegs.Count; i++) {
					doSideStrip (w, i, false, rightCarriageSegs [w], 0 , true);
				}
			}

			for (int w = 0; w < numSegs_LaneLeft; w++) {
				leftSegs.Add (new List<Vector3> ());
				for (int i = 0; i < spineSegs.Count; i++) {
					doSideStrip (w, i, true, leftSegs [w], TYPE_LANE, false, true);
				}
			}
			
			for (int w = 0; w < numSegs_LaneRight; w++) {
			
				rightSegs.Add (new List<Vector3> ());
				for (int i = 0; i < spineSegs.Count; i++) {
					
					doSideStrip (w, i, false, rightSegs [w], TYPE_LANE, false, true);
				}
			}
			
			for (int w = 0; w < numSegs_SidewalkLeft; w++) {
	
				// Borders LEFT
				leftBorderSegs.Add (new List<Vector3> ());
				for (int i = 0; i < spineSegs.Count; i++) {
					doSideStrip (w, i, true, leftBorderSegs [w], TYPE_SIDEWALK, false , false , true);
				}
			}
			
			for (int w = 0; w < numSegs_SidewalkRight; w++) {
				
				// Borders right
				rightBorderSegs.Add (new List<Vector3> ());
				for (int i = 0; i < spineSegs.Count; i++) {
					doSideStrip (w, i, false, rightBorderSegs [w], TYPE_SIDEWALK , false , false , true );
				}
			}
			
			for (int w = 0; w < numSegs_GroundLeft; w++) {
				
				// Ground
				leftGroundSegs.Add (new List<Vector3> ());
				for (int i = 0; i < spineSegs.Count; i++) {
					doSideStrip (w, i, true, leftGroundSegs [w], TYPE_GROUND , false , false , false , true );
				}
			}
			
			
			
			for (int w = 0; w < numSegs_GroundRight; w++) {
				
				// Ground right
				rightGroundSegs.Add (new List<Vector3> ());
				for (int i = 0; i < spineSegs.Count; i++) {
					doSideStrip (w, i, false, rightGroundSegs [w], TYPE_GROUND , false , false , false , true );
				}
			}
			
			for (int w = 0; w < 2; w++) {
				
				// Barrier
				// Right
				rightBarrierBottoms.Add (new List<Vector3> ());
				for (int i = 0; i < spineSegs.Count; i++) {
					doSideStrip (w, i, false, rightBarrierBottoms [w], 10);
				}
			}
			for (int w = 0; w < 2; w++) {
				// Top right
				rightBarrierTops.Add (new List<Vector3> ());
				for (int i = 0; i < spineSegs.Count; i++) {
					doSideStrip (w, i, false, rightBarrierTops [w], 11);
				}
			}
			for (int w = 0; w < 2; w++) {
				// Bottom Left  
				leftBarrierBottoms.Add (new List<Vector3> ());
				for (int i = 0; i < spineSegs.Count; i++) {
					doSideStrip (w, i, true, leftBarrierBottoms [w], 10);
				}
			}
			for (int w = 0; w < 2; w++) {
				// Top left
				leftBarrierTops.Add (new List<Vector3> ());
				for (int i = 0; i < spineSegs.Count; i++) {doSideStrip (w, i, true, leftBarrierTops [w], 11);
				}
			}
			
			// Tunnel

			if (hasTunnel)
			{
	
				for (int w = 0; w < numTunnelSegments; w++) {
					tunnelStrips.Add (new List<Vector3> ());
					tunnelStripsOuter.Add (new List<Vector3> ());
					for (int i = 0; i < spineSegs.Count; i++) {
						// Tunnel rings are computed on the right side, so _up is the right
						// half-width and cos and sin sweep the full circle from there.
						doSideStrip (w, i, false, tunnelStrips [w], 6);
						doSideStrip (w, i, false, tunnelStripsOuter [w], 7);
					}
				}
			}
			
			
			// Lines for the cubes, on the one side
			numCubes = 0;
			// Boxes are appended per sample in the order left post, right post, support, 8 points
			// each, and numCubes counts them; updateMesh depends on the two matching. Right posts
			// go into leftPostBottoms as well.
			for (int i = 0; i < spineSegs.Count; i++) {
				
				if (leftBarrierPosts) {
					// Left
					// Bottom
					doSideStrip (0, i, true, leftPostBottoms, 14);
					// Top
					doSideStrip (0, i, true, leftPostBottoms, 16);
					
					numCubes++;
				}
				
				if (rightBarrierPosts) {
					// Right
					// Bottom
					doSideStrip (0, i, false, leftPostBottoms, 14);
					// Top
					doSideStrip (0, i, false, leftPostBottoms, 16);
					
					numCubes++;
				}
				
				if (hasMiddleSupports) {
					
					// The clamps write back to the fields, so the corrected values stay for later
					// runs.
					if (middleSupportSpacing < 1)
						middleSupportSpacing = 1;
					
					if (middleSupportOffset > middleSupportSpacing)
						middleSupportOffset = middleSupportSpacing;
					
					//every 2 and %2 == 1 -> 2,4 (not 1!)
					// every 2 -> 0 = -1
					if (i % middleSupportSpacing == middleSupportOffset) {
						
						doSideStrip (0, i, false, leftPostBottoms, 18);
						doSideStrip (0, i, false, leftPostBottoms, 20);
						numCubes++;
					}
				}
				
			}
			
			// Lights for the one side
			
			bool doReset = false;
			currentLight = 0;
			List<Vector3> lightPoints = new List<Vector3> ();
			
			// A light deleted from the scene shows up here as null and forces the list to be
			// recreated.
			for (int i = 0; i < myLights.Count; i++) {
				
				if (myLights [i] == null)
					doReset = true;
				
			}
			
			currentLight = 0;
			currentNumLights = 0;
			// Counts lights with the same spacing rule as the placement loop below, so the
			// recreated list matches the number of positions. Defaults with spacing 2 and offset 1
			// on 9 samples pick samples 1, 3, 5 and 7, giving 8 lights with both sides on.
			for (int i = 0; i < spineSegs.Count; i++) {
				
				if (hasLightsLeft || hasLightsRight) {
					
					if (lightsSpacing < 1)
						lightsSpacing = 1;
					
					if (lightsOffset > lightsSpacing)
						lightsOffset = lightsSpacing;
					
					//every 2 and %2 == 1 -> 2,4 (not 1!)
					// every 2 -> 0 = -1
					
					// spacing = 2
					// offset = 1 (lesson learned, ideally offset less than spacing)
					
					if (i % lightsSpacing == lightsOffset) {
						
						if (hasLightsLeft)
							currentNumLights++;
						
						if (hasLightsRight)
							currentNumLights++;
						
					}
				}
			}
			
			// Recreates the lights only when the count changed or a light was lost. Each new light
			// comes from prototypeLight or is an empty GameObject, and is activated and parented
			// to the road.
			if (lastNumLights != currentNumLights || doReset == true) {
				foreach (GameObject obj in myLights) {
					if (obj != null) {
						DestroyImmediate (obj);
					}
				}
				myLights = new List<GameObject> ();
				
				for (int i = 0; i < currentNumLights; i++) {
					GameObject newLight;
					if (prototypeLight != null) {
						newLight = Instantiate (prototypeLight);
						newLight.name = "roadLight_" + prototypeLight.name;
					} else {
						
						newLight = new GameObject();
						newLight.name = "roadLight_blank";
						
					}
					
					if (newLight.activeSelf == false) {
						newLight.SetActive(true);
					}

					newLight.transform.parent = transform;

					myLights.Add(newLight);//create light 
				}
			}
			
			
			
			// Placement pass: doSideStrip moves myLights[currentLight], and currentLight advances
			// after each side, in the same order as the counting pass.
			for (int i = 0; i < spineSegs.Count; i++) {
				
				if (hasLightsLeft || hasLightsRight) {
					
					if (lightsSpacing < 1)
						lightsSpacing = 1;
					
					if (lightsOffset > lightsSpacing)
						lightsOffset = lightsSpacing;
					
					if (i % lightsSpacing == lightsOffset) {
						
						if (hasLightsLeft)
							doSideStrip (0, i, true, lightPoints, 24);
						
						if (hasLightsLeft)
							currentLight++;
						
						if (hasLightsRight)
							doSideStrip (0, i, false, lightPoints, 24);
						
						if (hasLightsRight)
							currentLight++;
					}
				}
			}
			
			lastNumLights = currentNumLights;
			
			// Trigger lines, two per side; updateMesh builds the trigger mesh from them when a
			// side collider is on.
			for (int w = 0; w < 2; w++) {
				// Bottom right Trigger
				rightTriggerBottoms.Add (new List<Vector3> ());
				for (int i = 0; i < spineSegs.Count; i++) {
					
					doSideStrip (w, i, false, rightTriggerBottoms [w], 8);
					
					
				}
			}
			for (int w = 0; w < 2; w++) {
				// Top right trigger
				rightTriggerTops.Add (new List<Vector3> ());
				for (int i = 0; i < spineSegs.Count; i++) {
					
					doSideStrip (w, i, false, rightTriggerTops [w], 9);
					
					
				}
			}
			//  BOTTOM LEFT TRIGGER left
			for (int w = 0; w < 2; w++) {
				// Bottom Left  
				leftTriggerBottoms.Add (new List<Vector3> ());
				for (int i = 0; i < spineSegs.Count; i++) {
					
					doSideStrip (w, i, true, leftTriggerBottoms [w], 8);
					
					
				}
			}
			for (int w = 0; w < 2; w++) {
				// Top left trigger
				leftTriggerTops.Add (new List<Vector3> ());
				for (int i = 0; i < spineSegs.Count; i++) {
					
					doSideStrip (w, i, true, leftTriggerTops [w], 9);
					
					
				}
			}
			
		}

}


}
