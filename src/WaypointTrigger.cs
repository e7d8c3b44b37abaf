/*
 * Component holding only a public integer index that starts at zero.
 */
using UnityEngine;

public class WaypointTrigger : MonoBehaviour
{
	public	int		m_Index = 0;
}
