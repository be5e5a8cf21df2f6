/*
 * Shows a short-lived icon over a character for one of the listed effect types. The constructor
 * sizes and places the panel. CreateContents then picks and fits the image. CreateAnimation starts
 * a grow-and-fade action on the image, and RemoveEffect takes the whole panel off its parent once
 * that action finishes. Because the panel removes itself, callers only create it and add it to a
 * parent.
 */
using Cocos2D;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Panels
{
    public class CharEffectPanel : CCNodeRGBA
    {
        // MEMBERS --------------------------------
        public enum CharEffectTypes
        {
            Bleed,
            Death,
            Heal,
            RestoreMagic,
            Defend,
            Search,
            SearchArea,
            Disarm,
            Spell,
            Item,
        }

        /// <summary>
        /// Total seconds of the SearchArea animation; every other type uses EFFECT_SPEED_NORMAL.
        /// </summary>
        private const float EFFECT_SPEED_FAST = 0.6f;
        private const float EFFECT_SPEED_NORMAL = 1.0f;

        private CharEffectTypes effectType;
        private CCSprite effectSprite;

        public CharEffectPanel(CharEffectTypes effectType, float w, float h, float x, float y)
        {
            this.effectType = effectType;
            ContentSize = new CCSize(w, h);
            Position = new CCPoint(x, y);
            AnchorPoint = new CCPoint(0.5f, 0.5f);

            // CreateContents reads ContentSize to fit and center the sprite, so size and anchor
            // must be set before this call.
            CreateContents();
        }

        private void CreateContents()
        {
            string imageName = "";
            if (effectType == CharEffectTypes.Bleed)
            {
                imageName = "game-effect-bleed";
            }
            else if (effectType == CharEffectTypes.Death)
            {
                imageName = "game-effect-death";
            }
            else if (effectType == CharEffectTypes.Defend)
            {
                imageName = "game-effect-defense";
            }
            else if (effectType == CharEffectTypes.Heal)
            {
                imageName = "game-effect-health";
            }
            else if (effectType == CharEffectTypes.Search || effectType == CharEffectTypes.SearchArea)
            {
                // Search and SearchArea share one image; SearchArea is told apart later by lower
                // opacity and a shorter, smaller animation.
                imageName = "game-effect-search";
            }
            else if (effectType == CharEffectTypes.Disarm)
            {
                imageName = "game-effect-disarm";
            }
            else if (effectType == CharEffectTypes.Spell)
            {
                imageName = "game-effect-spell";
            }
            else if (effectType == CharEffectTypes.RestoreMagic)
            {
                // RestoreMagic reuses the spell image.
                imageName = "game-effect-spell";
            }
            else if (effectType == CharEffectTypes.Item)
            {
                imageName = "game-effect-item";
            }

            effectSprite = new CCSprite($"game/controls/{imageName}");
            // Fits the image to the panel width while keeping its aspect ratio; for example, a
            // 128-wide image in a 64-wide panel gets scale 0.5.
            effectSprite.Scale = ContentSize.Width / effectSprite.ContentSize.Width;
            effectSprite.AnchorPoint = new CCPoint(0.5f, 0.5f);
            effectSprite.Position = new CCPoint(ContentSize.Width / 2, ContentSize.Height / 2);
            if (effectType == CharEffectTypes.SearchArea)
            {
                // Opacity 140 of 255 makes the area search icon fainter than the single-target
                // one.
                effectSprite.Opacity = 140;
            }
            AddChild(effectSprite);

            CreateAnimation();
        }

        private void CreateAnimation()
        {
            // The target is taken from the fitted scale before the sprite is halved below, so the
            // icon grows from half to twice its fitted size: with fitted scale 0.5 it goes from
            // 0.25 to 1.0 (1.5 times, so to 0.75, for SearchArea).
            float scaleTo = effectSprite.Scale * 2.0f;
            float secTotal = EFFECT_SPEED_NORMAL;
            if (effectType == CharEffectTypes.SearchArea)
            {
                secTotal = EFFECT_SPEED_FAST;
                scaleTo = effectSprite.Scale * 1.5f;
            }
            // Scaling ends 0.2 s before the fade does, so the icon holds its final size while the
            // last of it fades: 0.8 s of 1.0 s normally, 0.4 s of 0.6 s for SearchArea.
            float secScaleBy = secTotal - 0.2f;

            effectSprite.Scale *= 0.5f;

            CCScaleTo scaleToAction = new CCScaleTo(secScaleBy, scaleTo);
            CCFadeTo fadeToAction = new CCFadeTo(secTotal, 0);
            //scale & fade
            CCParallel scaleFadePara = new CCParallel(scaleToAction, fadeToAction);
            //remove anim image
            CCCallFunc removeFuncSuccess = new CCCallFunc(RemoveEffect);
            // RemoveEffect runs only after the parallel step ends, which is when its longer
            // action, the fade, finishes.
            CCSequence animSeq = new CCSequence(scaleFadePara, removeFuncSuccess);
            effectSprite.RunAction(animSeq);
        }

        private void RemoveEffect()
        {
            effectSprite.StopAllActions();
            // Removes the whole panel, not just the sprite, with cleanup so any pending actions on
            // it are dropped as well.
            RemoveFromParentAndCleanup(true);
        }
    }
}
