namespace SolnoVo {
    /// <summary>
    /// A grid of map cells. 
    /// </summary>
    public interface IMap {
        /// How many cells wide this map is. 
        int Width { get; }
        /// How many cells tall this map is. 
        int Height { get; }

        /// Is this tile is not opaque? 
        bool IsTileClear(MapLocation tile);
    }
}
