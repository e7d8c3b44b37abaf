/*
 * Holds a list of MarkerData entries, empty at start, with no behaviour of its own.
 */
using UnityEngine;
using System.Collections.Generic;

public class MarkerStorage
{
    public List<MarkerData> Data = new List<MarkerData>();
}
