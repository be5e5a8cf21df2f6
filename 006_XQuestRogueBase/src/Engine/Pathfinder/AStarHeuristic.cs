namespace Zenvodor.XQuestRogueBase.Engine.Pathfinder
{
    /**
	 * A description for a heuristic that will guess the cost from a given
	 * location to a target location
	 */

    public interface AStarHeuristic
    {

        /**
		 * Get the additional heuristic cost of the given tile. This controls the
		 * order in which tiles are searched while attempting to find a path to
		 * the goal location. A lower cost value makes the tile searched sooner.
		 * 
		 * @param map
		 *            The map on which the path is being search
		 * @param x
		 *            The x coordinate of the tile being evaluated
		 * @param y
		 *            The y coordinate of the tile being evaluated
		 * @param tx
		 *            The x coordinate of the target location
		 * @param ty
		 *            The y coordinate of the target location
		 * @return The heuristic cost assigned to the tile
		 */

        float getCost(TileBasedMap map, int x, int y, int tx, int ty);

    }
}
