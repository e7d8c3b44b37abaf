/*
 * Fills mesh arrays one quad at a time: setUV writes four UVs on one tile of a 3x3 texture sheet,
 * and setTri writes two triangles over four consecutive vertices. Each returns its start index
 * advanced by 4 or 6, so calls chain over shared arrays.
 */
using UnityEngine;

namespace BralaRa {
public class RoadUVs {
	/// <summary>
	/// Each value's integer position picks its tile, row by row, so reordering shifts tiles.
	/// </summary>
	public enum roadTypes {LANE_LINED, LANE_NOLINES, CENTER, PLAIN, JUNCTION, unknown, GROUND, WOOD, WARNING};

	/*
	 * set uv coordinates to sprite atlas 
	 *  0  1  2
	 *  3  4  5
	 *  6  7  8
	 */

	void Start () {
		Debug.LogWarning ("You can't add RoadUVs to an object");
	}


	public static int setUV (int UVIndex, Vector2[] UVs, roadTypes inType, bool reverse=false, bool rotate90=false, int splitRoad=0, float inWidth=1){
		// return if we pass an invalid index.
		if (UVIndex == -1 || UVIndex >= UVs.Length) {
			return UVIndex;}

		int uvi = UVIndex;
		int sprite = (int)inType;

		// Column is sprite % 3 and row is sprite / 3; for example, JUNCTION (4) starts at 0.3332,
		// 0.3332.
		float startX = (sprite % 3) * 0.3332f;
		float startZ = (sprite / 3) * 0.3332f;

		float endX = startX + 0.3332f;
		float endZ = startZ + 0.3332f;

		// if splitRoad is passed we put all uvs in the left bound or right bound of the sprite
		if (splitRoad == -1){
			float splitSize = endZ - startZ;
			endZ -= splitSize * 0.5f;
		}
		if (splitRoad == 1) {
			float splitSize = endZ - startZ;
			startZ += splitSize * 0.5f;
		}

		// narrow the sprite area to the requested road width
		float centerZSize = endZ - startZ;
		// For example, inWidth 0.5 on a full tile trims 0.0833 from each side, which leaves the
		// middle half.
		startZ += (1 - inWidth) * centerZSize * 0.5f;
		endZ -= (1 - inWidth) * centerZSize * 0.5f;
		
		// rotate90 in this case is flipUV surfaceside==false
		if (rotate90) {
			if (!reverse){
				UVs[uvi] = new Vector2 (endX, startZ);  uvi++;
				UVs[uvi] = new Vector2 (endX, endZ);  uvi++;
				UVs[uvi] = new Vector2 (startX, endZ);  uvi++;
				UVs[uvi] = new Vector2 (startX, startZ);  uvi++;
			}else{
				UVs[uvi] = new Vector2 (startX, endZ);  uvi++;
				UVs[uvi] = new Vector2 (startX, startZ);  uvi++;
				UVs[uvi] = new Vector2 (endX, startZ);  uvi++;
				UVs[uvi] = new Vector2 (endX, endZ);  uvi++;
			}
		}else{
			if (!reverse){
				UVs[uvi] = new Vector2 (startX, startZ);  uvi++;
				UVs[uvi] = new Vector2 (endX, startZ);  uvi++;
				UVs[uvi] = new Vector2 (endX, endZ);  uvi++;
				UVs[uvi] = new Vector2 (startX, endZ);  uvi++;
			}else{
				UVs[uvi] = new Vector2 (endX, endZ);  uvi++;
				UVs[uvi] = new Vector2 (startX, endZ);  uvi++;
				UVs[uvi] = new Vector2 (startX, startZ);  uvi++;
				UVs[uvi] = new Vector2 (endX, startZ);  uvi++;
			}
		}
		
		return uvi;
	}
	
	public static int setTri (int inVert, int inTri, int[] triPoints, bool invertOrder=false) {
		int vert = inVert;
		int tri = inTri;
		int p0 = vert;
		int p1 = vert + 1;
		int p2 = vert + 2;
		int p3 = vert + 3;
		
		if (tri == -1 || tri >= triPoints.Length) {
			return tri;
		}
		
		triPoints [tri] = p0; tri++;
		// Both triangles share p0; invertOrder swaps their winding, which flips the face side.
		triPoints [tri] = invertOrder ? p1 : p2; tri++;
		triPoints [tri] = invertOrder ? p2 : p1; tri++;
		

				
		triPoints [tri] = p0; tri++;
		triPoints [tri] = invertOrder ? p2 : p3; tri++;
		triPoints [tri] = invertOrder ? p3 : p2; tri++;
		
		
		
		return tri;
	}
	
	
}
}
