using System.Collections.Generic;

namespace Zenvodor.XQuestRogueBase.Engine.Pathfinder
{
    /**
     * A path found by a PathFinder: the steps (x, y) from the start to the target location.
     */
    public class AStarPath
    {
        private readonly List<int[]> steps = new List<int[]>();

        public int getLength()
        {
            return steps.Count;
        }

        public int getX(int index)
        {
            return steps[index][0];
        }

        public int getY(int index)
        {
            return steps[index][1];
        }

        public void appendStep(int x, int y)
        {
            steps.Add(new int[] { x, y });
        }

        public void prependStep(int x, int y)
        {
            steps.Insert(0, new int[] { x, y });
        }

        public bool contains(int x, int y)
        {
            return steps.Exists(s => s[0] == x && s[1] == y);
        }
    }
}
