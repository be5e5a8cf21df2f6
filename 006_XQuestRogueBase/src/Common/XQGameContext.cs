/*
 * Exposes static shared state: the current level and one random generator.
 */
using System;
using Zenvodor.XQuestRogueBase.Scenes.Game.Items;

namespace Zenvodor.XQuestRogueBase.Common
{
    public class XQGameContext
    {
        public static Level Lvl;

        public static Random Rnd = new Random();
    }
}
