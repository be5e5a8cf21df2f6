namespace Zenvodor.XQuest2Base.Engine.Pathfinder
{
    /// <summary>
    /// The description of an A* algorithm heuristic - the 'H'.
    /// Any object that scores a location on a map can be used for 
    /// A* search using this heuristic description.
    /// </summary>
    public interface AStarHeuristic
    {
        /// <summary>
        /// Gets the cost of the given tile.
        /// </summary>
        /// <param name="map">The map on which the path is being found.</param>
        /// <param name="x">The x coordinate of the tile being searched.</param>
        /// <param name="y">The y coordinate of the tile being searched.</param>
        /// <param name="tx">The x coordinate of the target location.</param>
        /// <param name="ty">The y coordinate of the target location.</param>
        /// <returns>The cost associated with the given tile.</returns>
        float getCost(TileBasedMap map, int x, int y, int tx, int ty);
    }
}
