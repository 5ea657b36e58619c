/*
 * Lazily turns a hole's child POIs into a graph whose links are made two-way, then runs a
 * shortest-distance pass from the goal and stores each point's result in its DistanceFromGoal.
 * Path queries run that pass from the target and follow each point's next step from the start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The graph of a hole's points (its child POIs), which the bots follow to the goal.
/// </summary>
public class AIGraph : MonoBehaviour
{
    public class POIGraph
    {
        public readonly List<POI> Nodes;

        public POIGraph(IEnumerable<POI> nodes)
        {
            Nodes = nodes.ToList();
            foreach (POI node in Nodes)
            {
                // Adds the missing back link to each one-way neighbour, editing the POI
                // components' own lists, so distances taken from one end hold for walks towards
                // it.
                foreach (POI neighbour in node.Neighbours.Where(n => !n.Neighbours.Contains(node)))
                {
                    neighbour.Neighbours.Add(node);
                }
            }
        }

        // Hands on the shortest path from one point to the other, both included; nothing if none.
        public void Dijkstra(POI from, POI to, Action<List<POI>> onPath)
        {
            Dictionary<POI, POI> towards;
            // Distances are taken from the target, so walking each point's next step from the
            // start leads there; example: links A-B of 2 and B-C of 3, target C, give A 5 and path
            // A, B, C.
            if (float.IsPositiveInfinity(Distances(to, out towards)[from]))
            {
                return;
            }
            List<POI> path = new List<POI> { from };
            while (path[path.Count - 1] != to)
            {
                path.Add(towards[path[path.Count - 1]]);
            }
            onPath(path);
        }

        // The distance of each point to the source, and the next point on the way there.
        public Dictionary<POI, float> Distances(POI source, out Dictionary<POI, POI> towards)
        {
            Dictionary<POI, float> distances = Nodes.ToDictionary(n => n, n => float.PositiveInfinity);
            towards = new Dictionary<POI, POI>();
            distances[source] = 0f;
            List<POI> open = new List<POI>(Nodes);
            while (open.Count > 0)
            {
                // Picks the open point nearest the source; unreachable points stay infinite, since
                // infinity plus any length is never smaller.
                POI node = open.OrderBy(n => distances[n]).First();
                open.Remove(node);
                foreach (POI neighbour in node.Neighbours)
                {
                    float distance = distances[node] + Vector3.Distance(node.Position, neighbour.Position);
                    if (distance < distances[neighbour])
                    {
                        distances[neighbour] = distance;
                        towards[neighbour] = node;
                    }
                }
            }
            return distances;
        }
    }

    private POIGraph graph;

    public POIGraph Graph
    {
        get
        {
            // graph is assigned before Goal is read, because Goal goes back through this getter.
            if (graph == null)
            {
                graph = new POIGraph(GetComponentsInChildren<POI>());
                Dictionary<POI, POI> towards;
                foreach (KeyValuePair<POI, float> pair in graph.Distances(Goal, out towards))
                {
                    pair.Key.DistanceFromGoal = pair.Value;
                }
            }
            return graph;
        }
    }

    public POI Goal
    {
        get { return Graph.Nodes.First(n => n.Type == POI.NodeType.Goal); }
    }
}
