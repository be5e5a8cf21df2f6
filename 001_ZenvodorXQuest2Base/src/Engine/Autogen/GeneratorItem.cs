/*
 * Holds one item placed by the generator, with position and size fields, its EditorItem and a list
 * of links to other items; each GenConnection pairs a GeneratorEngine direction with the linked
 * GeneratorItem.
 */
using System.Collections.Generic;

using Zenvodor.XQuest2Base.Domain.Quest;

namespace Zenvodor.XQuest2Base.Engine.Autogen
{
    #region " GeneratorItem "

    public class GeneratorItem
    {
        public int row, col, w, h;
        public EditorItem item;
        public List<GenConnection> Connections;

        public GeneratorItem()
        {
            Connections = new List<GenConnection>();
        }

        public bool HasCorridorConnection()
        {
            // Returns true at the first linked item whose EditorItem name starts with "xcor"; an
            // empty Connections list gives false.
            foreach (var con in Connections)
                if (con.Item.item.Name.StartsWith("xcor")) return true;
            return false;
        }
    }

    #endregion

    #region " GenConnection "

    public class GenConnection
    {
        public GeneratorEngine.Directions Direction;
        public GeneratorItem Item;

        public GenConnection()
        {
        }
    }

    #endregion
}
