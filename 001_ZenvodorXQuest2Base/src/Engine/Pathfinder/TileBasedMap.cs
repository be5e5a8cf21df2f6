namespace Zenvodor.XQuest2Base.Engine.Pathfinder
{
    /// <summary>
    /// The description of any tile based map on which the pathfinding
    /// will be performaed.
    /// </summary>
    public interface TileBasedMap
    {
        /// <summary>
        /// Gets the width of the tile map.
        /// </summary>
        /// <returns>The width of the map in tiles.</returns>
        int getWidthInTiles();

        /// <summary>
        /// Gets the height of the tile map.
        /// </summary>
        /// <returns>The height of the map in tiles.</returns>
        int getHeightInTiles();

        /// <summary>
        /// Checks if blocked.
        /// </summary>
        /// <param name="x">The x coordinate of the tile to check.</param>
        /// <param name="y">The y coordinate of the tile to check.</param>
        /// <returns>True if blocked, false otherwise.</returns>
        bool blocked(int x, int y);

        /// <summary>
        /// Gets the cost of moving from sx, sy to tx, ty.
        /// </summary>
        /// <param name="sx">The source x coordinate.</param>
        /// <param name="sy">The source y coordinate.</param>
        /// <param name="tx">The target x coordinate.</param>
        /// <param name="ty">The target y coordinate.</param>
        /// <returns>The cost associated with moving from sx, sy to tx, ty.</returns>
        float getCost(int sx, int sy, int tx, int ty);

        /// <summary>
        /// Sets the target coordinates.
        /// </summary>
        /// <param name="tx">Target X coordinate.</param>
        /// <param name="ty">Target Y coordinate.</param>
        void setTarget(int tx, int ty);
    }
}
