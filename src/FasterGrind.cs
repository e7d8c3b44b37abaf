/*
 * Holds boolean states with fixed log messages and overwrites them in order from a list of
 * booleans.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActionStateChecks
{
    public ActionStateChecks(bool inState, string inLogMessage)
    {
        State = inState;
        LogMessage = inLogMessage;
    }

    public bool   State     { get; set; }
    public string LogMessage{ get; private set; }
}

public class ActionStateItems
{
    public List<ActionStateChecks> items = new List<ActionStateChecks>();

    public void UpdateItems(List<bool> inItems)
    {
        // A length mismatch only logs, and the loop still copies the shared prefix, so 3 items and
        // 5 inputs update items 0 to 2.
        if (items.Count != inItems.Count)
        {
            Debug.Log("Invalid inItem count!");
        }

        for (int i = 0; i < items.Count && i < inItems.Count; i++)
        {
            items[i].State = inItems[i];
        }
    }
}
