/*
 * Splits a rectangle of the XZ plane into 22 by 22 equal cells, finds the cell for a position, and
 * groups enabled FenceCollider objects under one child per cell. initialise builds the cell edges
 * once, and getGridForPosition calls it when needed. Lookups also store their results in the
 * static last* and bound fields. SortObjectsForTransform creates the cell groups, moves each fence
 * into the group for its world position and deletes the groups left empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class GridCulling {
	public static float xOffset = 0;
	public static float yOffset = 0;
	
	public static float xWidth = 1200;
	public static float yWidth = 1200;
	
	public static int xGridSegs = 22;
	public static int yGridSegs = 22;
	
	public static bool initialised = false;
	
	/// <summary>
	/// Each list holds segs + 1 cell edges, from 0 to the full width.
	/// </summary>
	private static List<float> xFractions = new List<float>();
	private static List<float> yFractions = new List<float>();
	private static List<float> xAbsolute = new List<float>();
	private static List<float> yAbsolute = new List<float>();
	
	public static int lastGridIndex = 0;
	public static int lastGridX = 0;
	public static int lastGridY = 0;
	public static int size{
		get{
			return xGridSegs * yGridSegs;
		}
	}
	public static bool xPlus = false;
	public static bool xMinus = false;
	public static bool yPlus = false;
	public static bool yMinus = false;
	public static float lowBoundX = -1;
	public static float highBoundX = 1;
	public static float lowBoundY = -1;
	public static float highBoundY = 1;
	
	/// <summary>
	/// Changing the width or the segment counts after this runs has no effect on the edges, because
	/// the lists are built only once.
	/// </summary>
	static public void initialise() {
		if (initialised) {
			return;
		}
		
		initialised = true;
		
		for(int i=0; i <= xGridSegs; i++)
		{
			if (i == 0) {
				xFractions.Add(0);
				xAbsolute.Add(0);
			} else {
				float piece = (float)i / (float)xGridSegs;
				xFractions.Add(piece);
				xAbsolute.Add(xWidth * piece);
			}
		}
		for(int i=0; i <= yGridSegs; i++)
		{
			if (i == 0) {
				yFractions.Add(0);
				yAbsolute.Add(0);
			} else {
				float piece = (float)i / (float)yGridSegs;
				yFractions.Add(piece);
				yAbsolute.Add(yWidth * piece);
			}
		}
	}
	
	/// <summary>
	/// The index runs by rows. For example, x=1 and y=1 give 1*22+1 = 23, and the largest index is
	/// 483.
	/// </summary>
	public static int xyToIndex(int inX, int inY) {
		return inY * xGridSegs + inX;
	}
	
	public static int getGridForPosition(Vector3 inThing) {
		return getGridForPosition(inThing.x,inThing.z);
	}
	
	/// <summary>
	/// Positions at or before the offset fall in cell 0, and positions past the width fall in the
	/// last cell. The test uses a strict greater-than, so a point exactly on an edge goes to the
	/// lower cell. For example, x=100 with cells about 54.5 wide passes edge 1 but not edge 2 at
	/// 109.1, so the cell is x=1.
	/// </summary>
	public static int getGridForPosition(float inX, float inY) {
		
		if (initialised == false) {
			initialise ();
		}
		
		lastGridX = 0;
		lastGridY = 0;
		lastGridIndex = 0;
		
		float thingX = inX - xOffset;
		float thingY = inY - yOffset;
		
		//find which gridX and Y we are in
		for (int i =0; i < xGridSegs; i++) {
			if (thingX > xAbsolute[i]) {
				lastGridX = i;
				lowBoundX = xAbsolute[i];
				highBoundX = xAbsolute[i+1];
			}
		}
		for (int i =0; i < yGridSegs; i++) {
			if (thingY > yAbsolute[i]) {
				lastGridY = i;
				lowBoundY = yAbsolute[i];
				highBoundY = yAbsolute[i+1];
			}
		}
		
		lastGridIndex = xyToIndex(lastGridX, lastGridY);
		
		return lastGridIndex;
	}
	
	
	public static Vector3 getGridCenter(int gridX, int gridY) {
		float xCellSize = xWidth / xGridSegs;
		float yCellSize = yWidth / yGridSegs;
		// This works out to (grid + 0.5) * cell size; for example, gridX 1 gives about 81.8 before
		// the offset is added.
		float xCenter = (gridX * xCellSize + ((gridX+1) * xCellSize)) * .5f;
		float yCenter = (gridY * yCellSize + ((gridY+1) * yCellSize)) * .5f;
		return new Vector3(xCenter + xOffset, 0, yCenter + yOffset);
	}
	
	
	static List<FenceCollider> subObjects = new List<FenceCollider>();
	static List<Transform> newSubGroups = new List<Transform>();
	
	[ExecuteInEditMode]
	static public void SortObjectsForTransform(Transform inTransform) {
		subObjects = new List<FenceCollider>();
		newSubGroups = new List<Transform>();
		for(int yIterate = 0; yIterate < yGridSegs; yIterate++)
		{			
			for(int xIterate = 0; xIterate < xGridSegs; xIterate++)
			{
				int gridIndex = xyToIndex(xIterate,yIterate);
				string subGridIndex = gridIndex.ToString();
				// Pads to three digits, which fits every index up to 483, so the names sort in
				// index order.
				while (subGridIndex.Length < 3) {
					subGridIndex = "0" + subGridIndex;
				}
				
				
				string label = "sub_"+(subGridIndex) + "(" + xIterate + "," + yIterate + ")";
				

				
				GameObject tempObject = new GameObject(label);
				tempObject.transform.parent = inTransform;
				tempObject.transform.position = getGridCenter(xIterate, yIterate);
				tempObject.transform.localRotation = Quaternion.identity;
				
				newSubGroups.Add(tempObject.transform);
			
			}
		}
	
		GameObject offgridTemp = new GameObject("Unknown Grid Position");
		offgridTemp.transform.parent = inTransform;
		offgridTemp.transform.localPosition = Vector3.zero;
		offgridTemp.transform.localRotation = Quaternion.identity;
		
		// All fences are collected before any are moved, so moving them does not affect the tree
		// walk.
		FillSubList (inTransform);
		
		for (int i = subObjects.Count-1; i >= 0; i--) {
			
			FenceCollider fence = subObjects[i];			
			
			if (fence != null)
			{
				int index = getGridForPosition(fence.transform.position);
				
				Transform target = offgridTemp.transform;
				if (index >= 0 && index < newSubGroups.Count) {
					target = newSubGroups[index];
				}
			
				fence.transform.parent = target;
			}
		}
		
		for (int i = newSubGroups.Count-1; i >= 0; i--) {			
			if (newSubGroups[i].childCount == 0)
			{
				GameObject.DestroyImmediate(newSubGroups[i].gameObject);
				newSubGroups.RemoveAt(i);
			}
		}
	}
	
	/// <summary>
	/// Walks the whole hierarchy depth first, including the root, and collects only enabled
	/// FenceColliders.
	/// </summary>
	private static void FillSubList(Transform inTransform) {
		FenceCollider fence = inTransform.GetComponent<FenceCollider>();
		if (fence != null && fence.enabled) {
			subObjects.Add (fence);
		}
		foreach (Transform tran in inTransform) {
			FillSubList(tran);
		}
	}
}
