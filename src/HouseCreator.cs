/*
 * Edit-mode component declaring a public UnwrapMesh method that takes a Mesh.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class HouseCreator : MonoBehaviour {

	public void UnwrapMesh(Mesh inMesh)
	{
		
	}
	
}
