/*
 * Static helpers for building house meshes from a texture atlas. setUV writes the four UV corners
 * of one quad, picking a cell from a skin column and a type row. setTri writes the six triangle
 * indices for the same four vertices. Both write at an index the caller supplies and return the
 * next free index, so calls can be chained as a mesh is filled.
 */
using UnityEngine;


public class HouseUVs : MonoBehaviour {
	
	public enum skin{
		ONE = 0,
		two = 1,
		three = 2,
		four = 3,
		five = 4,
		six = 5,
		seven = 6,
		eight = 7,
		nine = 8,
		ten = 9,
		eleven = 10,
		twelve = 11,
		thirteen = 12,
		fourteen = 13,
		fifteen = 14,
		sixteen = 15
	}
	
	public enum type{
		side = 0,
		front = 1,
		window = 2,
		border = 3,
		roof = 4
	}
	
	public enum direction{
		back = 0,
		right = 1,
		front = 2,
		left = 3
	}
	
	public enum roofStyle{
		flat = 0,
		horz = 1,
		vert = 2,
		block = 3,
		point = 4
	}
	
	public enum subType
	{
		border_bottom = 0,
		border_middle = 1,
		border_top = 2,
		generic_bottom = 3,
		generic_middle = 4,
		generic_roof = 5
	}
	
	/// <summary>
	/// The caller must leave room for four entries from UVIndex; the method returns UVIndex + 4.
	/// </summary>
	public static int setUV(int UVIndex, Vector2[] UVs, int inSkin, HouseUVs.type inType, float bottomOffset=0, float topOffset=0, float leftOffset=0, float rightOffset=0){
	
			bool rotated = false;
		 
		bool hasOffset = true;
		
		int _UVIndex = UVIndex;
		float uvsize = 0.125f;
		float uvsizeINT = 16.0f;
				
		// Atlas cells are 0.125 wide, so skin 2 with type window gives U 0.25–0.375 and V
		// 0.25–0.375.
		float minU = inSkin*uvsize;
		float maxU = minU+uvsize;
				
		int typeValue = (int)inType;
		float minV = typeValue*uvsize;
		float maxV = minV+uvsize;
				
		// Skins 8 and up move up half the atlas in V (8/16 = 0.5), while their U keeps growing
		// with the skin number.
		bool  isSpecial = inSkin >= 8.0f;
		//offset skin 9+
		if( isSpecial ) minV += (1.0f/uvsizeINT)*8;
		if( isSpecial ) maxV += (1.0f/uvsizeINT)*8;
				
		//custom alterations
		if( hasOffset )
		{
					// Roof and border use half-height strips instead of their own row: roof covers
					// V 0.4375–0.5 and border 0.375–0.4375, each plus 0.5 for skins 8 and up.
					if( inType == HouseUVs.type.roof ){ minV = 0; if( isSpecial ) minV +=0.5f; minV += uvsize*3.5f; maxV = minV + uvsize*0.5f;}
					if( inType == HouseUVs.type.border ){ minV = 0; if( isSpecial ) minV +=0.5f; minV += uvsize*3.0f; maxV = minV + uvsize*0.5f;}
					// Offsets are added after the cell is chosen, so they extend or trim the edges
					// in atlas units.
					maxV += topOffset;
					minV += bottomOffset;
					
					minU += leftOffset;
					maxU += rightOffset;
		}
				if( !rotated )
				{
					// Corners go in the order (maxU,minV), (maxU,maxV), (minU,maxV), (minU,minV)
					// to four consecutive vertex slots.
					UVs[_UVIndex] = new Vector2(maxU,minV);_UVIndex++;
					UVs[_UVIndex] = new Vector2(maxU,maxV);_UVIndex++;
					UVs[_UVIndex] = new Vector2(minU,maxV);_UVIndex++;
					UVs[_UVIndex] = new Vector2(minU,minV);_UVIndex++;
				}
				else
				{
					UVs[_UVIndex] = new Vector2(minU,maxV);_UVIndex++;
					UVs[_UVIndex] = new Vector2(minU,minV);_UVIndex++;
					UVs[_UVIndex] = new Vector2(maxU,minV);_UVIndex++;
					UVs[_UVIndex] = new Vector2(maxU,maxV);_UVIndex++;
				}
		
		return _UVIndex;
		
	}

	/// <summary>
	/// Treats inVert to inVert+3 as one quad and writes two triangles that share vertex inVert; it
	/// needs six free slots from inTri and returns inTri + 6.
	/// </summary>
	public static int setTri(int inVert, int inTri, int[] triPoints, bool invertOrder, HouseUVs.direction inDirection = HouseUVs.direction.back){
		int _vertIndex = inVert;
		int _triIndex = inTri;
		
		//backface
		int tA;int tB;int tC;int tD;
		
		tA = _vertIndex; tB = _vertIndex+1; tC = _vertIndex+2; tD = _vertIndex+3;
		
		
		triPoints[_triIndex] = tA; _triIndex++;
		// invertOrder flips the winding: false gives (A,C,B),(A,D,C) and true gives
		// (A,B,C),(A,C,D), which decides which side of the quad faces out.
		triPoints[_triIndex] = invertOrder?tB:tC; _triIndex++;
		triPoints[_triIndex] = invertOrder?tC:tB; _triIndex++;
		
		triPoints[_triIndex] = tA; _triIndex++;
		
		triPoints[_triIndex] = invertOrder?tC:tD; _triIndex++;
		triPoints[_triIndex] = invertOrder?tD:tC; _triIndex++;
		
		return _triIndex;
	}
}
