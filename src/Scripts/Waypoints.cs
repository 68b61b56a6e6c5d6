/*
 * Waypoint data, a position and an idle time, held in an array by WaypointSystem.
 */
using System;
using UnityEngine;

namespace EvnoLor
{
	[Serializable]
	public class Waypoint
	{
		public Vector3 position;
		public float idleTime;
	}
	
	
	public class WaypointSystem : MonoBehaviour
	{
		public Waypoint[] points;


		/// <summary>
		/// Reports 0 for a null array. GetWaypointById indexes directly and throws for any id
		/// outside 0 to PointSize-1.
		/// </summary>
		public int PointSize
		{
			get
			{
				if (points != null)
				{
					return points.Length;
				}

				return 0;
			}
		}
		
		
		public Waypoint GetWaypointById(int id)
		{
			return points[id];
		}
	}
}
