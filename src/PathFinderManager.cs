using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SolnoVo
{
    /// <summary>
    /// Fixed pool of path finders built once on the map. The first maxPathFinders are handed to
    /// enemies; the last maxReservedPathFinders are kept apart for the players' build checks, so
    /// enemies searching can never leave a player unable to build. Handing out an index changes
    /// nothing: the caller locks the finder while a search runs over several frames and unlocks it
    /// when done.
    /// </summary>
    public class PathFinderManager : GameComponent
    {
        #region Declarations
        public List<PathFinder> pathFinders;
        protected int maxPathFinders = 10;
        protected int maxReservedPathFinders = 4; //one for each player
        protected Game1 game;
        #endregion Declarations

        #region Constructors
        public PathFinderManager(Game1 curGame, ref Map map)
            : base(curGame)
        {
            game = curGame;
            pathFinders = new List<PathFinder>(maxPathFinders + maxReservedPathFinders);
            while (pathFinders.Count < maxPathFinders + maxReservedPathFinders)
            {
                pathFinders.Add(new PathFinder(game, ref map));
            }
        }
        #endregion Constructors

        #region Public Methods
        /// <summary>
        /// First unlocked finder of the enemies' part, or -1 when every one is locked.
        /// </summary>
        public int GetOpenPathFinder()
        {
            for (int i = 0; i < maxPathFinders; i++)
            {
                if (!pathFinders[i].isLocked)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// First unlocked finder of the reserved part, or -1 when every one is locked.
        /// </summary>
        public int GetOpenReservedPathFinder()
        {
            for (int i = maxPathFinders; i < pathFinders.Count; i++)
            {
                if (!pathFinders[i].isLocked)
                {
                    return i;
                }
            }
            return -1;
        }
        #endregion Public Methods
    }
}
