/*
 * Options for the Autogen generator; its only setting is a difficulty level.
 */
namespace Zenvodor.XQuestRogueBase.Engine.Autogen
{
    public class GeneratorOptions
    {
        #region " Properties "

        public int DifficultyLevel { get; set; }

        #endregion
    }
}
