/*
 * A* search over the tile grid of a Map, where a straight step costs 10, a diagonal 14, and the
 * estimate is the Manhattan distance times 10. FindPath resets the per-tile state, opens the start
 * tile and expands at most the given number of nodes. When that budget runs out with
 * allowMultipleRuns set, isBusy stays true and later ContinueFindPath calls resume from the same
 * open list. Once the search ends, parents are walked back into the fixed 200-slot path goal
 * first, and GetNextWaypoint hands tiles out start first, clearing each until Complete. During
 * each run the destination tile is marked clear and then restored.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SolnoVo
{
    public class PathFinder : GameComponent
    {
        #region Declarations
        /// <summary>
        /// Eight neighbour offsets; 14 for diagonals approximates 10 times the square root of two,
        /// so one diagonal step costs less than two straight steps (20).
        /// </summary>
        private static readonly AdjacentNode[] AdjacentNodes = new AdjacentNode[]
        {
            new AdjacentNode(new MapLocation(-1,-1), 14),
            new AdjacentNode(new MapLocation( 0,-1), 10),
            new AdjacentNode(new MapLocation( 1,-1), 14),
            new AdjacentNode(new MapLocation(-1, 0), 10),
            new AdjacentNode(new MapLocation( 1, 0), 10),
            new AdjacentNode(new MapLocation(-1, 1), 14),
            new AdjacentNode(new MapLocation( 0, 1), 10),
            new AdjacentNode(new MapLocation( 1, 1), 14),
        };
        /// <summary>
        /// Sentinel for no tile: it marks empty path slots and the start node's parent, and
        /// GetBestOpenNode returns it for an empty open list.
        /// </summary>
        public static Vector2 VectorEmpty = new Vector2(-1, -1);
        public enum NodeStatus { Unknown, Open, Closed }
        /// <summary>
        /// Number of slots in the path list; a traced path fills at most this many.
        /// </summary>
        public static int maxPathSize = 200;//max distance AI can search
        private Map gameMap;
        private List<Vector2> path;
        public List<Vector2> openList;
        /// <summary>
        /// Per-tile search state indexed [x, y]; only tiles opened during the current search hold
        /// meaningful values, since Reset clears status alone.
        /// </summary>
        public Vector2[,] parent;
        public NodeStatus[,] status;
        public int[,] totalCost;
        public int[,] costFromStart;
        public int[,] estimatedCostToDestination;
        private Vector2 start, destination;
        /// <summary>
        /// True after a run that used its whole budget without closing the destination.
        /// </summary>
        public bool isBusy = false;
        public bool isLocked = false;
        /// <summary>
        /// Expansion budget for the current run; PerformPathfinding stops after this many nodes
        /// have been taken from the open list.
        /// </summary>
        private int nodesToCheck = 0;
        private int maxNodesToCheck = 0;

        #endregion Declarations
        #region Properties/Accessors/Mutators

        public Map GameMap
        {
            get 
            { 
                return gameMap; 
            }
            set 
            { 
                gameMap = value; 
            }
        }

        #endregion Properties/Accessors/Mutators
        #region Private Methods
        /// <summary>
        /// Linear scan for the lowest total cost, where &lt;= lets a later entry win ties. Example:
        /// totals [40, 30, 30] select index 2. The chosen node is removed and closed; an empty list
        /// returns VectorEmpty.
        /// </summary>
        public Vector2 GetBestOpenNode()
        {
            if (openList.Count == 0)//no open list
            {
                return PathFinder.VectorEmpty;

            }
            int index = -1;
            int bestFYet = -1;
            for (int i = 0; i < openList.Count; i++)
            {
                if (totalCost[(int)openList[i].X, (int)openList[i].Y] <= bestFYet || index == -1)
                {
                    index = i;
                    bestFYet = totalCost[(int)openList[i].X, (int)openList[i].Y];
                }
            }
            Vector2 node = openList[index];
            openList.RemoveAt(index);
            status[(int)node.X, (int)node.Y] = NodeStatus.Closed;
            return node;
        }

        #endregion Private Methods
        #region Constructors
        public PathFinder(Game curGame, ref Map gameMap)
            : base(curGame)
        {
            // The arrays cover every tile of the map given here, and the open list capacity is one
            // entry per tile.
            this.openList = new List<Vector2>(gameMap.Width * gameMap.Height);
            parent = new Vector2[gameMap.Width, gameMap.Height];
            status = new NodeStatus[gameMap.Width, gameMap.Height];
            totalCost = new int[gameMap.Width, gameMap.Height];
            costFromStart = new int[gameMap.Width, gameMap.Height];
            estimatedCostToDestination = new int[gameMap.Width, gameMap.Height];
            for (int x = 0; x < gameMap.Width; x++)
            {
                for (int y = 0; y < gameMap.Height; y++)
                {
                    parent[x, y] = Vector2.Zero;
                    status[x, y] = NodeStatus.Unknown;
                    totalCost[x, y] = 0;
                    costFromStart[x, y] = 0;
                    estimatedCostToDestination[x, y] = 0;
                }
            }
            path = new List<Vector2>();
            // The path is a fixed list of maxPathSize slots, all empty at first; later code only
            // overwrites slots and never adds or removes them.
            for (int i = 0; i < maxPathSize; i++)
            {
                this.path.Add(PathFinder.VectorEmpty);
            }
            this.gameMap = gameMap;

        }
        #endregion Constructors
        #region Public Methods

        public void FindPath(int inputNodesToCheck, MapLocation inputStart, MapLocation inputDestination, bool allowMultipleRuns)
        {
            nodesToCheck = inputNodesToCheck;
            start = new Vector2(inputStart.X, inputStart.Y);
            destination = new Vector2(inputDestination.X, inputDestination.Y);
            // Reset must run before the start is opened, since it empties the open list and
            // returns every status to Unknown.
            Reset();
            // The destination is forced clear for the search, which lets a path end on an occupied
            // tile; its previous state is put back afterwards.
            bool canOccupyDestination = gameMap.IsTileClear(inputDestination);
            gameMap.setTileClear(inputDestination, true);
            AddToOpenList(start);
            PerformPathfinding(allowMultipleRuns);
            gameMap.setTileClear(inputDestination, canOccupyDestination);
        }

        /// <summary>
        /// Resumes a search that FindPath left busy, reusing its start, destination, open list and
        /// budget; FindPath must have run at least once.
        /// </summary>
        public void ContinueFindPath()
        {
            MapLocation inputDestination = new MapLocation((int)destination.X, (int)destination.Y);
            bool canOccupyDestination = gameMap.IsTileClear(inputDestination);
            gameMap.setTileClear(inputDestination, true);
            PerformPathfinding(true);
            gameMap.setTileClear(inputDestination, canOccupyDestination);
        }

        private void PerformPathfinding(bool allowMultipleRuns)
        {

            Vector2 bestProspect;                      // best node on open list
            int loops = 0;
            do
            {
                bestProspect = GetBestOpenNode();
                // An empty open list means the destination cannot be reached: the start is
                // reopened and taken again at once, which leaves it closed and the open list
                // empty, and no path is written.
                if (bestProspect == PathFinder.VectorEmpty)
                {
                    // there are no open nodes left, we cannot find a path!
                    isBusy = false;
                    AddToOpenList(start);
                    bestProspect = GetBestOpenNode();
                    return;
                }

                if (!bestProspect.Equals(destination))     // is same as destination node?
                {
                    // Expands the eight neighbours in AdjacentNodes order, skipping any that fall
                    // outside the map.
                    for (int i = 0; i < AdjacentNodes.Length; i++)
                    {
                        /* 
                         * positions of nodes far from the start and end can overflow
                         * we need to check against both (left == minimum val, greater = max)
                         * or we can run into an infinite loop with the Wait() function
                         * all due to an error in the loop (the map is trying to access an index < 0)
                         * see RandomMover if that happens...
                         */
                        MapLocation prospectMapPosition = new MapLocation((int)bestProspect.X, (int)bestProspect.Y);

                        MapLocation adjacentMapPosition;
                        adjacentMapPosition.X = (int)bestProspect.X + PathFinder.AdjacentNodes[i].offset.X;
                        adjacentMapPosition.Y = (int)bestProspect.Y + PathFinder.AdjacentNodes[i].offset.Y;

                        if (adjacentMapPosition.X >= 0 && adjacentMapPosition.X < gameMap.Width &&
                            adjacentMapPosition.Y >= 0 && adjacentMapPosition.Y < gameMap.Height)
                        {
                            Vector2 adjacentNode = new Vector2(adjacentMapPosition.X, adjacentMapPosition.Y);
                            bool commingFromStart = Math.Abs(adjacentMapPosition.X - start.X) <= 0 && Math.Abs(adjacentMapPosition.Y - start.Y) <= 0;
                            bool commingFromDest = Math.Abs(prospectMapPosition.X - destination.X) <= 0 && Math.Abs(prospectMapPosition.Y - destination.Y) <= 0;

                            // Closed tiles are final; an open tile can still be given a cheaper
                            // parent below.
                            if (status[(int)adjacentNode.X, (int)adjacentNode.Y] != NodeStatus.Closed)
                            {
                                // A neighbour is considered only when Map.IsTileClear accepts the
                                // step from this node to it, or when this node is the destination.
                                if (gameMap.IsTileClear(prospectMapPosition, adjacentMapPosition) || commingFromDest)//ignore center and enemy when moving from destination
                                {
                                    if (gameMap.IsTileClear(prospectMapPosition, adjacentMapPosition) ||
                                        commingFromStart || commingFromDest)//if we cant step foward, and we're not coming from the start/pointblank, DONT cont.
                                    {
                                        // A neighbour free of enemies costs the plain step; one
                                        // with an enemy costs double (20 straight, 28 diagonal),
                                        // so a route through enemies is only chosen when the
                                        // others cost more.
                                        if (gameMap.IsTileClearOfEnemy(adjacentMapPosition))
                                        {
                                            int costFromStartDistance = costFromStart[(int)bestProspect.X, (int)bestProspect.Y] + PathFinder.AdjacentNodes[i].cost;//this is the parent cost and adj cost
                                            if (status[(int)adjacentNode.X, (int)adjacentNode.Y] != NodeStatus.Open)
                                            {
                                                // Example: neighbour (3,4) and destination (7,1)
                                                // give (4 + 3) * 10 = 70.
                                                int distanceToDest = (int)((Math.Abs(destination.X - adjacentMapPosition.X) + Math.Abs(destination.Y - adjacentMapPosition.Y)) * 10);// times 10 because its measured in GRID
                                                AddToOpenList(adjacentNode, bestProspect, costFromStartDistance, distanceToDest);
                                            }
                                            else
                                            {
                                                // An open tile keeps its estimate but takes this
                                                // node as its parent when the new cost from start is
                                                // lower, for example 24 replacing 28.
                                                if (costFromStartDistance < costFromStart[(int)adjacentNode.X, (int)adjacentNode.Y])
                                                {
                                                    UpdateOpenNode(adjacentNode, bestProspect, costFromStartDistance);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            //if there are NO free tiles, we had to be real desperate and walk across an enemy, AVOID this!
                                            int costFromStartDistance = costFromStart[(int)bestProspect.X, (int)bestProspect.Y] + PathFinder.AdjacentNodes[i].cost * 2;//multpily by 2, makes path more desireable other routes first
                                            if (status[(int)adjacentNode.X, (int)adjacentNode.Y] != NodeStatus.Open)
                                            {
                                                int distanceToDest = (int)((Math.Abs(destination.X - adjacentMapPosition.X) + Math.Abs(destination.Y - adjacentMapPosition.Y)) * 10);// times 10 because its measured in GRID
                                                AddToOpenList(adjacentNode, bestProspect, costFromStartDistance, distanceToDest);
                                            }
                                            else
                                            {
                                                if (costFromStartDistance < costFromStart[(int)adjacentNode.X, (int)adjacentNode.Y])
                                                {
                                                    UpdateOpenNode(adjacentNode, bestProspect, costFromStartDistance);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The loop ends when the destination is taken from the open list or the budget is
                // spent; as a do loop it always takes at least one node.
                loops++;
            } while (!bestProspect.Equals(destination) && loops < nodesToCheck);
            //we didnt find the path in limit allocated
            //check to see if we reached the destination, bail if we did, if not, set busy to make another run
            // we've run out of nodes or didnt find it (setbusy true)
            isBusy = false;
            // Budget spent without reaching the destination: isBusy is set and, when multiple runs
            // are allowed, the method returns so it can be resumed. Otherwise the trace below
            // starts from the last node taken, giving a partial path to that node.
            if (loops == nodesToCheck && !bestProspect.Equals(destination
                ))
            {
                isBusy = true;
                if (allowMultipleRuns)
                {
                    return;
                }
            }
            // Walks parents from the destination, or the last node taken, back to the start, whose
            // parent is VectorEmpty, storing each node in the next free slot; the path thus runs
            // goal first, with the start in the last filled slot.
            Vector2 found = Vector2.Zero;
            do
            {

                addToPath(bestProspect);
                found = parent[(int)bestProspect.X, (int)bestProspect.Y];
                if (found.X != -1 && found.Y != -1)
                {
                    bestProspect = found;
                }
            } while (found != VectorEmpty);
        }

        /// <summary>
        /// Opens a root node: its parent is VectorEmpty, which ends the trace in
        /// PerformPathfinding, and all its costs are zero. Tiles outside the map are ignored.
        /// </summary>
        private void AddToOpenList(Vector2 node)
        {
            if (node.X < 0 || node.Y < 0 || node.X >= gameMap.Width || node.Y >= gameMap.Height)
                return;

            openList.Add(node);
            parent[(int)node.X, (int)node.Y] = PathFinder.VectorEmpty;
            totalCost[(int)node.X, (int)node.Y] = costFromStart[(int)node.X, (int)node.Y] = estimatedCostToDestination[(int)node.X, (int)node.Y] = 0;
            status[(int)node.X, (int)node.Y] = NodeStatus.Open;
        }

        /// <summary>
        /// Opens a searched neighbour with total cost = cost from start + estimate; callers have
        /// already checked bounds. Example: 24 from start plus a 70 estimate gives 94.
        /// </summary>
        private void AddToOpenList(Vector2 node, Vector2 parentNode, int inputCostFromStart, int inputCostToDest)
        {
            openList.Add(node);
            parent[(int)node.X, (int)node.Y] = new Vector2(parentNode.X, parentNode.Y);
            costFromStart[(int)node.X, (int)node.Y] = inputCostFromStart;
            estimatedCostToDestination[(int)node.X, (int)node.Y] = inputCostToDest;
            totalCost[(int)node.X, (int)node.Y] = costFromStart[(int)node.X, (int)node.Y] + inputCostToDest;
            status[(int)node.X, (int)node.Y] = NodeStatus.Open;
        }

        /// <summary>
        /// Only the parent and cost from start change; the estimate set when the node was opened is
        /// reused, and the node keeps its place in the open list.
        /// </summary>
        public void UpdateOpenNode(Vector2 node, Vector2 parentNode, int inputCostFromStart)
        {
            parent[(int)node.X, (int)node.Y] = new Vector2(parentNode.X, parentNode.Y);
            costFromStart[(int)node.X, (int)node.Y] = inputCostFromStart;
            totalCost[(int)node.X, (int)node.Y] = costFromStart[(int)node.X, (int)node.Y] + estimatedCostToDestination[(int)node.X, (int)node.Y];
        }

        private void addToPath(Vector2 node)
        {

            int index = 0;
            // Finds the first empty slot; when every slot before the last is full the index stops
            // at the last slot, so each further node overwrites it.
            while (index < path.Count - 1 && path[index] != VectorEmpty)
            {
                index++; //skip through filled path
            }
            path[index] = node;
        }

        private void removeFromPath(int index)
        {
            path[index] = VectorEmpty;
        }

        public List<Vector2> GetPath()
        {
            return path;
        }

        /// <summary>
        /// Costs and parents are left as they are; AddToOpenList writes them whenever a tile is
        /// opened, so old values are never read for tiles of this search.
        /// </summary>
        public void Reset()
        {
            // clear the lists

            openList.Clear();

            for (int i = 0; i < path.Count; i++)
            {
                path[i] = VectorEmpty;
            }

            for (int x = 0; x < gameMap.Width; x++)
            {
                for (int y = 0; y < gameMap.Height; y++)
                {
                    // reset all nodes
                    status[x, y] = NodeStatus.Unknown;
                }
            }

            isBusy = false;
        }

        /// <summary>
        /// Slot 0 holds the goal, the last waypoint handed out, so the path is used up once it is
        /// empty.
        /// </summary>
        public bool Complete
        {
            get { return path[0] == VectorEmpty; }
        }

        /// <summary>
        /// Hands out waypoints from the start toward the goal, that is from the last filled slot
        /// back to slot 0, since the path is stored goal first, and clears each one as it goes; a
        /// finished path returns the tile (10,10).
        /// </summary>
        public MapLocation GetNextWaypoint()
        {
            if(Complete)
            {
                return new MapLocation(10, 10);
            }
            // get the last filled node in the path
            int index = path.Count - 1;
            // Complete has already confirmed that slot 0 is filled, so this scan from the end
            // stops at slot 0 at the latest.
            while (path[index] == VectorEmpty)
            {
                index--;
            }
            Vector2 node = path[index];
            
            // Clearing the slot makes the next call return the following tile toward the goal.
            removeFromPath(index);

            return new MapLocation((int)node.X, (int)node.Y);
        }
        #endregion Public Methods

        // Helper Structures

        struct AdjacentNode
        {
            /// <summary>
            /// Offset from the current tile to a neighbour, paired with the step cost that is added
            /// to the cost from start.
            /// </summary>
            public MapLocation offset;
            public int cost;
            public AdjacentNode(MapLocation offset, int cost)
            {
                this.offset = offset;
                this.cost = cost;
            }
        }
    }
}
