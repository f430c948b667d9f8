/*
 * Runs a graph search, one step per time step, from the node nearest the NPC to the player over
 * search nodes linked by clear lines of sight through a terrain collision mesh.
 * FindAccessableNodes builds those links. Initialize creates the lists, and Reset, which needs
 * them, seeds the open list from the NPC position last passed to Update. Nodes are expanded
 * breadth-first, best-first or A*, and the player is linked as a node of index 1000 whenever an
 * expanded node can see him. Expanding that node sets PathFound, after which FinalPath rebuilds
 * the route from the parent map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using BoxCollider;

namespace Blockhead
{
    public class PathFinder
    {
        /// <summary>
        /// Seconds accumulated since the last step; it is set to 0 after each step, so time beyond
        /// timeStep is not carried over.
        /// </summary>
        private float timeSinceLastSearchStep;
        private List<SearchNode> openList;
        private List<SearchNode> closedList;
        private CollisionMesh terrain;
        private Vector3 npcPos;
        private Vector3 playerPos;
        private List<SearchNode> allNodes;
        private float scale;
        private const float searchNodeDrawScale = 0.75f;
        public float timeStep;
        private SearchStatus searchStatus;
        private SearchMethod searchMethod = SearchMethod.AStar;
        private int totalSearchSteps = 0;
        /// <summary>
        /// Maps each discovered position to the position it was reached from; entries are keyed by
        /// Vector3, so nodes sharing a position share one entry.
        /// </summary>
        private Dictionary<Vector3, Vector3> paths;

        public SearchStatus SearchStatus { get { return searchStatus; } }
        public SearchMethod SearchMethod { get { return searchMethod; } }
        /// <summary>
        /// The setter stores value times 0.75, so reading Scale returns three quarters of what was
        /// assigned.
        /// </summary>
        public float Scale { get { return scale; } set { scale = value * searchNodeDrawScale; } }
        public float TimeStep { get { return timeStep; } set { timeStep = value; } }
        public bool IsSearching
        {
            get { return searchStatus == SearchStatus.Searching; }
            // The assigned value is ignored: the setter toggles between Searching and Stopped and
            // does nothing after PathFound or NoPath.
            set
            {
                if (searchStatus == SearchStatus.Searching)
                {
                    searchStatus = SearchStatus.Stopped;
                }
                else if (searchStatus == SearchStatus.Stopped)
                {
                    searchStatus = SearchStatus.Searching;
                }
            }
        }

        public int TotalSearchSteps { get { return totalSearchSteps; } }

        public class SearchNode
        {
            public Vector3 Position;
            public float DistanceToGoal;
            public float DistanceTraveled;
            /// <summary>
            /// DoSearchStep gives the player node index 1000 and uses that value to find stale
            /// player links.
            /// </summary>
            public int? index;
            public List<SearchNode> accessableNodes;

            public SearchNode(Vector3 mapPosition, int? index, float distanceToGoal, float distanceTraveled)
            {
                Position = mapPosition;
                DistanceToGoal = distanceToGoal;
                DistanceTraveled = distanceTraveled;
                accessableNodes = new List<SearchNode>();
                this.index = index;
            }
            /// <summary>
            /// Leaves accessableNodes null; SelectNodeToVisit uses such a node only as a
            /// placeholder result.
            /// </summary>
            public SearchNode() { }

            public void FindAccessableNodes(List<SearchNode> nodes, CollisionMesh terrain)
            {
                List<SearchNode> tempNodes = new List<SearchNode>(); //Create a new temp of the searchNodes and remove this one

                foreach (SearchNode node in nodes)
                {
                    tempNodes.Add(node);
                }

                // SearchNode does not override Equals, so this removes this exact instance and the
                // node never links to itself.
                tempNodes.Remove(this);

                accessableNodes = GetVisibleNodesToPosition(Position, tempNodes, terrain);
            }

            public static List<SearchNode> GetVisibleNodesToPosition(Vector3 targetPosition, List<SearchNode> nodes, CollisionMesh terrain)
            {
                List<SearchNode> tempNodes = new List<SearchNode>();

                foreach (SearchNode node in nodes)
                {
                    if (!RayIntersectTerrain(node.Position, targetPosition, terrain)) //If there is nothing between this node and the target
                    {
                        tempNodes.Add(node);        //Add this to the accessableNodesList
                    }
                }

                return tempNodes;
            }

            public static bool RayIntersectTerrain(Vector3 start, Vector3 end, CollisionMesh terrain)
            {
                float dist;
                Vector3 i, j;

                bool result = terrain.PointIntersect(start, end, out dist, out i, out j);

                // A hit blocks the line only if its reported distance is no greater than the
                // segment length, so hits beyond end do not count.
                if (result && dist <= Vector3.Distance(start, end)) //If we intersect terrain and it is not behind the player
                {
                    return true;
                }

                return false;
            }

            public static float XZDistance(Vector3 start, Vector3 end)
            {
                // Height is ignored: (0, 5, 0) to (3, 100, 4) gives 5.
                return (float)(Math.Sqrt(Math.Pow(end.X - start.X, 2) + Math.Pow(end.Z - start.Z, 2)));
            }

            public static SearchNode GetClosestNodeToTarget(List<SearchNode> nodes, Vector3 targetPosition, CollisionMesh terrain)
            {
                // Throws ArgumentOutOfRangeException on an empty list; nodes[0] is kept unless a
                // node strictly closer in XZ can see the target, so the result may lack line of
                // sight.
                SearchNode closest = nodes[0];

                foreach (SearchNode node in nodes)
                {
                    if (XZDistance(node.Position, targetPosition) < XZDistance(closest.Position, targetPosition) && !RayIntersectTerrain(node.Position, targetPosition, terrain))
                    {
                        closest = node;
                    }
                }

                return closest;
            }
        }

        public void Initialize(List<SearchNode> nodes, Vector3 playerPos, CollisionMesh terrain)
        {
            searchStatus = SearchStatus.Searching;

            openList = new List<SearchNode>();
            closedList = new List<SearchNode>();
            allNodes = new List<SearchNode>();
            paths = new Dictionary<Vector3, Vector3>();

            this.terrain = terrain;

            // Copying the list keeps later changes to the caller's list out of allNodes, though
            // the node objects themselves are shared.
            foreach (SearchNode node in nodes)
            {
                allNodes.Add(node);
            }
        }

        public void Update(GameTime gameTime, Vector3 npcPos, Vector3 playerPos, CollisionMesh terrain)
        {
            this.npcPos = npcPos;
            this.playerPos = playerPos;
            this.terrain = terrain;

            if (searchStatus == SearchStatus.Searching)
            {
                // timeStep is in seconds; with timeStep 0.1 and 16 ms frames a step runs on every
                // seventh frame, after 0.112 seconds.
                timeSinceLastSearchStep += (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (timeSinceLastSearchStep >= timeStep) //wait time step 
                {
                    DoSearchStep();
                    timeSinceLastSearchStep = 0;
                }
            }
        }

        public void Reset()
        {
            searchStatus = SearchStatus.Searching;

            totalSearchSteps = 0;

            openList.Clear();
            closedList.Clear();
            paths.Clear();

            // Clearing paths first makes this seed node the end of every parent chain FinalPath
            // follows.
            openList.Add(SearchNode.GetClosestNodeToTarget(allNodes, npcPos, terrain)); 
        }

        public void NextSearchType()
        {
            // Wraps around at Max, which follows the three real methods.
            searchMethod = (SearchMethod)(((int)searchMethod + 1) % (int)SearchMethod.Max);  //Cycle through the three search methods
        }



        private void DoSearchStep()
        {
            SearchNode expandedNode;
            bool expand;

            SearchNode findExistance;

            expand = SelectNodeToVisit(out expandedNode);
            if (expand) //Continue searching it found something to expand
            {
                // Checks whether a player node was added to this node's links on an earlier step;
                // one left at a position the player has since left is dropped first.
                expandedNode.accessableNodes.RemoveAll(p => p.index == 1000 && p.Position != playerPos);
                // Finds a player link already at the current player position, so it is never added
                // twice.
                findExistance = expandedNode.accessableNodes.Where(p => p.Position == playerPos).FirstOrDefault();

                //If the player is visible to the searching node, add him as a result
                if (!SearchNode.RayIntersectTerrain(expandedNode.Position, playerPos, terrain) && findExistance == null)
                {
                    // This goes into the accessableNodes list shared with the original graph node,
                    // so the link survives into later searches and must be cleaned up as above.
                    expandedNode.accessableNodes.Add(new SearchNode(playerPos, 1000, 0, 0));
                }
                else if (SearchNode.RayIntersectTerrain(expandedNode.Position, playerPos, terrain) && findExistance != null)
                {
                    expandedNode.accessableNodes.Remove(findExistance);
                }

                //For all nodes in tempNodes, if the node is not in openList or ClosedList, add it
                foreach (SearchNode node in expandedNode.accessableNodes)
                {
                    // The copy gets a step cost of one hop per link and the XZ distance to the
                    // player as its estimate: a parent with 2 hops and a neighbour 300 units away
                    // score 303 in A*.
                    SearchNode tempNode = new SearchNode(node.Position, node.index, SearchNode.XZDistance(node.Position, playerPos), expandedNode.DistanceTraveled + 1);
                    // The copy shares the original's link list, so later expansions of the copy
                    // change the original graph node.
                    tempNode.accessableNodes = node.accessableNodes; //replace the accessableNodes with the adjacent nodes

                    // Positions identify nodes, so the first discovery fixes a node's parent and
                    // estimate; paths is written only here.
                    if (!InList(openList, node.Position) && !InList(closedList, node.Position))
                    {
                        openList.Add(tempNode);
                        paths[node.Position] = expandedNode.Position;
                    }
                }

                // The goal is tested on expansion rather than discovery, so the search stops only
                // once the player node itself is selected.
                if (expandedNode.Position == playerPos)
                {
                    searchStatus = SearchStatus.PathFound;
                }

                openList.Remove(expandedNode);
                // On the step that finds the player, the player node is the last entry of
                // closedList, which FinalPath depends on.
                closedList.Add(expandedNode);
            }
            else //Stop
            {
                // An empty open list ends the search; Update stops calling DoSearchStep because
                // the status is no longer Searching.
                searchStatus = SearchStatus.NoPath;
            }
        }


        private static bool InList(List<SearchNode> list, Vector3 point)
        {
            bool inList = false;

            foreach (SearchNode check in list)
            {
                if (check.Position == point)
                {
                    inList = true;
                }
            }

            return inList;
        }

        private bool SelectNodeToVisit(out SearchNode result)
        {
            // Returned with found false when the open list is empty.
            result = new SearchNode();
            bool found = false;
            float low = float.PositiveInfinity;
            
            float heuristic = 0f;

            if (openList.Count > 0) //If there is something to expand
            {
                switch (searchMethod)
                {
                    case SearchMethod.BreadthFirst:
                        totalSearchSteps++;
                        // Add appends and the oldest entry sits at index 0, so nodes are taken in
                        // discovery order.
                        result = openList[0];
                        found = true;
                        break;
                    case SearchMethod.BestFirst:
                        totalSearchSteps++;

                        foreach (SearchNode node in openList)
                        {
                            heuristic = node.DistanceToGoal;

                            // The strict comparison keeps the first of several equal estimates.
                            if (heuristic < low)  //Search for the closest node to goal and put it in the open list ie Best First
                            {
                                found = true;
                                result = node;
                                low = heuristic;
                            }
                        }
                        break;
                    case SearchMethod.AStar:
                        totalSearchSteps++;

                        foreach (SearchNode node in openList)
                        {
                            heuristic = Heuristic(node);

                            if (heuristic <= low)  //Pick the node with the lowest travelled plus remaining distance
                            {
                                if (heuristic < low)
                                {
                                    found = true;
                                    result = node;
                                    low = heuristic;
                                }
                                else if (heuristic == low && node.DistanceTraveled > result.DistanceTraveled)
                                {
                                    found = true;
                                    result = node;
                                    low = heuristic;
                                }
                            }
                        }
                        break;
                }
            }

            return found;
        }


        private static float Heuristic(SearchNode location)
        {
            return location.DistanceTraveled + location.DistanceToGoal;
        }

        /// <summary>
        /// Walks the parent links back from the player position the search reached and adds each
        /// one at the front, so the list runs from start to player. It is empty unless a path was
        /// found.
        /// </summary>
        public LinkedList<Vector3> FinalPath()
        {
            LinkedList<Vector3> accumulatedPath = new LinkedList<Vector3>();

            if (searchStatus == SearchStatus.PathFound)
            {
                // This is the player node; the loop ends at the seed node from Reset, which has no
                // parent entry.
                Vector3 back = closedList.Last().Position;
                accumulatedPath.AddFirst(back);

                while (paths.ContainsKey(back))
                {
                    back = paths[back];
                    accumulatedPath.AddFirst(back);
                }
            }

            return accumulatedPath;
        }
    }
}
