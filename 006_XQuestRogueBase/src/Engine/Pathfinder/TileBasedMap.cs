namespace Zenvodor.XQuestRogueBase.Engine.Pathfinder
{
    /**
 * The description of a class providing information about a tile based map
 * without specifying quite how that information is stored. This allows the
 * AStar search to operate on any type of backing map structure.
 */

    public interface TileBasedMap
    {
        /**
         * Get the width of the tile map.
         * 
         * @return The number of tiles across the map
         */
        int getWidthInTiles();

        /**
         * Get the height of the tile map.
         * 
         * @return The number of tiles down the map
         */
        int getHeightInTiles();

        /**
         * Check if a given location is blocked, i.e. blocks movement.
         * 
         * @param x
         *            The x coordinate of the location queried
         * @param y
         *            The y coordinate of the location queried
         * @return True if the location is blocked
         */
        bool blocked(int x, int y);

        /**
         * Get the cost of moving through the given tile. This can be used to
         * make certain areas more desirable. A simple and valid implementation
         * of this method would be to return 1 in all cases.
         * 
         * @param sx
         *            The x coordinate of the tile whose cost is being queried
         * @param sy
         *            The y coordinate of the tile whose cost is being queried
         * @param tx
         *            The target x coordinate of the path being taken
         * @param ty
         *            The target y coordinate of the path being taken
         * @return The relative cost of moving across the given tile; e.g. a high
         *         value means this is an area that should be avoided. Similarly a
         *         low cost means the area is more desirable.
         */

        float getCost(int sx, int sy, int tx, int ty);

        /**
         * Tells the current target location; this lets us change the costs based
         * on targets. Implementations of this interface need not actually care
         * about the information given to them here.
         * 
         * @param tx the x coordinate of the tile we are trying to move to
         * @param ty the y coordinate of the tile we are trying to move to
         */

        void setTarget(int tx, int ty);



    }
}
