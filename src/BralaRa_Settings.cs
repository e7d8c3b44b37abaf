/*
 * Per-object record for a processed mesh: its original name, tag, layer, parent and position;
 * whether it was generated and from which source; optional source dimension and offset values with
 * their use flags; and its sub-parts and sub-meshes.
 */
using UnityEngine;
using System.Collections.Generic;

public class BralaRa_Settings : MonoBehaviour {
    public string originalName = "unset";
    public string originalTag = "unset";
    public bool showInternalValues;
    public bool addedProperly;
    public GameObject parentGroup;
    public int originalLayer;
    public Transform originalParent;
    public bool isProcessed;
    public bool wasGenerated;
    public GameObject generatedSource;
    public Vector3 sourceDimension = Vector3.zero;
    public bool useSourceDimensions;
    public Vector3 sourceOffset = Vector3.zero;
    public bool useSourceOffset;
    public Vector3 originalPosition = Vector3.zero;
    public bool isSubPart;
    public List<BralaRa_Settings> subParts;
    public List<Mesh> subMeshes;

    public void updateSubMeshes() {
    }
}
