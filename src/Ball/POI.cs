using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A point of the course that the bots' graph links (AIGraph); links go both ways.
/// </summary>
public class POI : MonoBehaviour
{
    public enum NodeType
    {
        Waypoint,
        Goal
    }

    public NodeType Type;
    public List<POI> Neighbours = new List<POI>();

    // The length of the shortest way along the graph to its goal.
    public float DistanceFromGoal { get; set; }

    public Vector3 Position
    {
        get { return transform.position; }
    }
}
