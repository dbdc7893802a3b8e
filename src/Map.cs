/*
 * Holds two grids of per-tile flags over a pixel-sized play area: one says whether a tile is clear
 * to move through and the other whether it is clear of enemies. GetTile and GetTileCenter convert
 * between pixel positions and tile coordinates; the pathing queries IsTileClear and PathBlocked
 * read the clear grid, while the setters and reset methods write to the grids. InitTiles, run by
 * the constructor, marks every tile clear except a one-tile border, whereas clearTiles and
 * clearEnemyTiles mark every tile, border included.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SolnoVo
{
    public class Map : IMap
    {

        private int widthInTiles;
        private int heightInTiles;
        private int widthInPixels;
        private int heightInPixels;
        private float tileWidthInPixels;
        private float tileHeightInPixels;
        /// <summary>
        /// Indexed [x, y], so x runs over widthInTiles and y over heightInTiles.
        /// </summary>
        private bool[,] clear;
        private bool[,] clearOfEnemy;
        protected Game1 game;

        public float WidthInPixels { get { return widthInPixels; } }
        public float HeightInPixels { get { return heightInPixels; } }

        public Map(Game curGame, int widthInTiles, int heightInTiles, int widthInPixels, int heightInPixels)
        {
            this.game = (Game1)curGame;
            this.widthInTiles = widthInTiles;
            this.heightInTiles = heightInTiles;
            this.widthInPixels = widthInPixels;
            this.heightInPixels = heightInPixels;
            // The float cast keeps fractional tile sizes: 800 pixels over 25 tiles gives 32, and
            // 810 over 25 gives 32.4 rather than the 32 that integer division would give.
            this.tileWidthInPixels = widthInPixels / (float)widthInTiles;
            this.tileHeightInPixels = heightInPixels / (float)heightInTiles;
            InitTiles();
        }

        public int Width
        {
            get
            {
                return widthInTiles;
            }
        }

        public int Height
        {
            get
            {
                return heightInTiles;
            }
        }

        public bool IsTileClear(MapLocation tile)
        {
            // Off-map tiles count as blocked, so callers need no separate bounds check.
            if (tile.X < 0 || tile.X >= widthInTiles || tile.Y < 0 || tile.Y >= heightInTiles)
                return false;

            return clear[tile.X, tile.Y];
        }

        public bool IsTileClear(MapLocation curTile, MapLocation destTile)
        {
            if (destTile.X < 0 || destTile.X >= widthInTiles || destTile.Y < 0 || destTile.Y >= heightInTiles)
                return false;
            if (!clear[destTile.X, destTile.Y])
                return false;

            // For a diagonal step, both orthogonal neighbours must also be clear, so a move from
            // (3, 3) to (4, 4) needs (4, 3) and (3, 4) clear and cannot cut a blocked corner.
            // Straight steps, and steps of more than one tile, test only the destination.
            if (destTile.X - curTile.X == 1 && destTile.Y - curTile.Y == 1)
            {
                
                if (!clear[curTile.X + 1, curTile.Y])
                    return false;
                if (!clear[curTile.X, curTile.Y + 1])
                    return false;
            }
            else if (destTile.X - curTile.X == -1 && destTile.Y - curTile.Y == 1)
            {
                if (!clear[curTile.X - 1, curTile.Y])
                    return false;
                if (!clear[curTile.X, curTile.Y + 1])
                    return false;
            }
            else if (destTile.X - curTile.X == 1 && destTile.Y - curTile.Y == -1)
            {
                if (!clear[curTile.X + 1, curTile.Y])
                    return false;
                if (!clear[curTile.X, curTile.Y - 1])
                    return false;
            }
            else if (destTile.X - curTile.X == -1 && destTile.Y - curTile.Y == -1)
            {
                if (!clear[curTile.X - 1, curTile.Y])
                    return false;
                if (!clear[curTile.X, curTile.Y - 1])
                    return false;
            }

            return true;
        }

        public bool IsTileClearOfEnemy(MapLocation tile)
        {
            // Unlike IsTileClear, there is no bounds check here, so an off-map tile throws
            // IndexOutOfRangeException.
            return clearOfEnemy[tile.X, tile.Y];
        }

        public void setTileClear(MapLocation tile, bool isClear)
        {
            clear[tile.X, tile.Y] = isClear;
        }

        public void setTileClearOfEnemy(MapLocation tile, bool isClearOfEnemy)
        {
            clearOfEnemy[tile.X, tile.Y] = isClearOfEnemy;
        }

        public void setTileClearOfEnemy(Rectangle rect, bool isClearOfEnemy)
        {
            // The bottom-right corner is taken at X + Width and Y + Height, one pixel past the
            // rectangle, and the loops include both end tiles. Only tiles with X and Y above 0 and
            // below Width and Height are written.
            MapLocation topLeft = GetTile(new Vector2(rect.X, rect.Y));
            MapLocation bottomRight = GetTile(new Vector2(rect.X + rect.Width, rect.Y + rect.Height));

            for (int x = topLeft.X; x <= bottomRight.X; x++)
            {
                for (int y = topLeft.Y; y <= bottomRight.Y; y++)
                {
                    MapLocation tempLocation = new MapLocation(x, y);
                    if (tempLocation.X > 0 && tempLocation.X < Width && tempLocation.Y > 0 && tempLocation.Y < Height)
                        clearOfEnemy[tempLocation.X, tempLocation.Y] = isClearOfEnemy;
                }
            }
        }

        public bool PathBlocked(Vector2 startLocation, Vector2 endLocation)
        {
            MapLocation curTile = this.GetTile(startLocation);
            MapLocation destTile = this.GetTile(endLocation);

            // The walk moves one pixel at a time from the start tile's centre toward the
            // destination tile's centre, so with 32-pixel tiles it takes about 32 steps to cross a
            // tile.
            Vector2 pointOnLine = this.GetTileCenter(curTile);
            Vector2 lineSegment = this.GetTileCenter(destTile) - pointOnLine;
            lineSegment.Normalize();

            // When start and destination share a tile, the loop never runs, which also skips the
            // zero-length direction that Normalize was given; a blocked start tile also ends the
            // walk at once.
            while (!curTile.Equals(destTile) && IsTileClear(curTile))
            {
                pointOnLine += lineSegment;
                MapLocation newTile = this.GetTile(pointOnLine);

                // Steps that stay within the same tile go straight back to the loop test, which
                // then rechecks the current tile.
                if (newTile.Equals(curTile))
                    continue;

                curTile = newTile;

                if (curTile.Equals(destTile))
                    break;
            }

            // The answer is whether the tile where the walk stopped is blocked: a blocking tile
            // met on the way, or the destination itself if it is not clear.
            return !IsTileClear(curTile);
        }

        public MapLocation GetTile(Vector2 screenLocation)
        {
            MapLocation ml;
            // Casting truncates toward zero: with 32-pixel tiles, x = 70 gives tile 2, and x = -10
            // gives tile 0 rather than -1.
            ml.X = (int)(screenLocation.X / this.tileWidthInPixels);
            ml.Y = (int)(screenLocation.Y / this.tileHeightInPixels);
            return ml;
        }

        public Vector2 GetTileCenter(MapLocation tile)
        {
            return new Vector2((tileWidthInPixels * tile.X) + tileWidthInPixels / 2, (tileHeightInPixels * tile.Y) + tileHeightInPixels / 2);
        }

        public void InitTiles()
        {
            // init map arrays
            clear = new bool[widthInTiles, heightInTiles];

            // Starting at 1 and stopping before the last index leaves the outer ring at false, the
            // bool default; a 10 by 8 map has x 1 to 8 and y 1 to 6 clear.
            for (int y = 1; y < heightInTiles - 1; y++)
            {
                for (int x = 1; x < widthInTiles - 1; x++)
                {
                    clear[x, y] = true;
                }
            }
            clearOfEnemy = new bool[widthInTiles, heightInTiles];

            for (int y = 1; y < heightInTiles - 1; y++)
            {
                for (int x = 1; x < widthInTiles - 1; x++)
                {
                    clearOfEnemy[x, y] = true;
                }
            }
        }

        public void clearTiles()
        {
            // Unlike InitTiles, this also clears the border ring, in both grids.
            for (int y = 0; y < heightInTiles; y++)
            {
                for (int x = 0; x < widthInTiles; x++)
                {
                    clear[x, y] = true;
                }
            }

            for (int y = 0; y < heightInTiles; y++)
            {
                for (int x = 0; x < widthInTiles; x++)
                {
                    clearOfEnemy[x, y] = true;
                }
            }
        }

        public void clearEnemyTiles()
        {
            for (int y = 0; y < heightInTiles; y++)
            {
                for (int x = 0; x < widthInTiles; x++)
                {
                    clearOfEnemy[x, y] = true;
                }
            }
        }

        public void dumpDebug()
        {
            // Walks the same interior range as InitTiles, twice, building a MapLocation for each
            // tile; it changes no state.
            for (int y = 1; y < heightInTiles - 1; y++)
            {
                for (int x = 1; x < widthInTiles - 1; x++)
                {
                    MapLocation ml = new MapLocation(x, y);
                }
            }
            for (int y = 1; y < heightInTiles - 1; y++)
            {
                for (int x = 1; x < widthInTiles - 1; x++)
                {
                    MapLocation ml = new MapLocation(x, y);
                }
            }
        }
    }
}
