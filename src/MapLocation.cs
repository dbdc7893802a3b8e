/*
 * Integer X,Y pair compared by value; Empty at (-1,-1) stands for no location, and ToString gives
 * text such as (3,4).
 */
using System;

namespace SolnoVo
{
  public struct MapLocation:IEquatable<MapLocation>
  {
    public static MapLocation Empty = new MapLocation(-1, -1);

    public int X;
    public int Y;

    public MapLocation(int x, int y)
    {
      this.X = x;
      this.Y = y;
    }

    public bool Equals(MapLocation that)
    {
      return X == that.X && Y == that.Y;
    }

    public override string ToString()
    {
      return "(" + X + "," + Y + ")";
    }

  }
}
