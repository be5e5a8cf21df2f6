namespace Zenvodor.XQuest2Base.Engine.Pathfinder
{
    /// <summary>
    /// Implements the A* search algorithm to attempt to find a path between two points on a tile based map.
    /// </summary>
    public interface PathFinder
    {
        /// <summary>
        /// Find a path between a and b (sx, sy, tx, ty)
        /// </summary>
        /// <param name="sx">The source x coordinate.</param>
        /// <param name="sy">The source y coordinate.</param>
        /// <param name="tx">The target x coordinate. Must be passable (regardless of the passable method used for the path finder)</param>
        /// <param name="ty">The target y coordinate. Must be passable (regardless of the passable method used for the path finder)</param>
        /// <returns>Path between a and b</returns>
        AStarPath findPath(int sx, int sy, int tx, int ty);
    }
}
