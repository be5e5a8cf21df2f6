/*
 * Draws one quest entry for a list: a background stretched to the item size, a star for primary
 * quests, the quest title tinted by quest type, and, for completed quests, a completion symbol and
 * a date line. All work is done once in the constructor and nothing is updated later. Children are
 * laid out around the node's own origin as the centre of the item, so the caller only sets
 * Position.
 */
using Cocos2D;

using Zenvodor.XQuest2Base;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.Common.Cocos2d;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Domain.Quest;
using Zenvodor.XQuest2Base.Domain.QuestSystem;
using Zenvodor.XQuest2Base.Scenes.Game;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Res.Strings;

using CocosDenshion;

using Microsoft.Xna.Framework;

namespace Zenvodor.XQuest2Base.Scenes.Panels
{
	public class CityQuestsItemPanel : CCNode
	{
		public CityQuestsItemPanel(QuestSystemQuest quest, CCSize itemSize)
		{
			CreateContents(quest, itemSize);
		}

		private void CreateContents(QuestSystemQuest quest, CCSize itemSize)
		{
			ContentSize = itemSize;

			CCSprite listItemBg = new CCSprite(UIHelper.CI("controls/quest-info-bg"));
			// Non-uniform scale makes the background exactly fill itemSize, whatever the texture's
			// aspect ratio.
			listItemBg.ScaleX = this.ContentSize.Width / listItemBg.ContentSize.Width;
			listItemBg.ScaleY = this.ContentSize.Height / listItemBg.ContentSize.Height;
			base.AddChild(listItemBg);

			float questImgWH;
			CCSprite questImg;

            float questTextFieldX;
            float questTextFieldY;
            float questTextFieldW;
            float questTextFieldH;
            string questTitle;
            EditorQuestTranslatedData questTranslatedData = quest.QuestInfo.GetCurrentTranslatedData();
            // A missing translation or a blank title falls back to a placeholder, so the label
            // never renders empty.
            if (questTranslatedData != null && !string.IsNullOrWhiteSpace(questTranslatedData.Title))
            {
                questTitle = questTranslatedData.Title;
            }
            else
            {
                questTitle = "???";
            }

			if (quest.QuestType == XQConsts.QuestTypes.Primary)
			{
				// The star is 40% of the item height. Anchored top-left at 49% of the width left
				// and 48% of the height up, it sits in the item's top-left corner.
				questImgWH = ContentSize.Height * 0.4f;
				questImg = new CCSprite(UIHelper.CI("controls/achievement-star"));
				questImg.Scale = questImgWH / questImg.ContentSize.Height;
				questImg.AnchorPoint = new CCPoint(0f, 1f);
				questImg.Position = new CCPoint(-ContentSize.Width * 0.49f, ContentSize.Height * 0.48f);
				questImg.Opacity = 210;
				base.AddChild(questImg);
			}

			questTextFieldX = 0f;
			// The title box is 80% of the width and 28% of the height, centred 15% of the height
			// above the middle.
			questTextFieldY = ContentSize.Height * 0.15f;
			questTextFieldW = ContentSize.Width * 0.8f;
			questTextFieldH = ContentSize.Height * 0.28f;
			CCLabelBMFontFit questLabel = new CCLabelBMFontFit(questTitle, "fonts/std-main-font-export.fnt", questTextFieldW, questTextFieldH);
			questLabel.AnchorPoint = new CCPoint(0.5f, 0.5f);
			questLabel.Position = new CCPoint(questTextFieldX, questTextFieldY);
			if (quest.QuestType == XQConsts.QuestTypes.Primary)
			{
				questLabel.Color = new CCColor3B(7, 7, 80); // Blue for main quests
			}
			else
			{
				questLabel.Color = new CCColor3B(80, 7, 7); // Red for other quests
			}
			
			base.AddChild(questLabel);

			if (quest.IsCompleted)
			{
				float questCompletedBgWH;
				CCSprite questCompletedBg;
                // Repeatable quests get no completion symbol. Other completed quests get one 80%
                // of the item height, anchored on its right edge at the item's right edge and
                // vertically centred.
                if (!QuestsHelper.IsRepeatableQuest(quest))
                {
                    questCompletedBgWH = ContentSize.Height * 0.8f;
                    questCompletedBg = new CCSprite(UIHelper.CI("controls/quest-completed-symbol"));
                    questCompletedBg.Scale = questCompletedBgWH / questCompletedBg.ContentSize.Height;
                    questCompletedBg.AnchorPoint = new CCPoint(1, 0.5f);
                    questCompletedBg.Position = new CCPoint(ContentSize.Width / 2f, 0f);
                    base.AddChild(questCompletedBg);
                }

                // Example for a repeatable quest completed 3 times: the completed text, a space,
                // the short date, then two spaces and "(3)".
                string questCompletedText = XRes.cityQuestCompleted + " " + XQHelper.DateToShortDateString(quest.CompletedStatus.CompletedDate);
                if (QuestsHelper.IsRepeatableQuest(quest))
                {
                    questCompletedText += "  (" + quest.CompletedCount + ")";
                }
                questTextFieldX = 0f;
                // The date line reuses the layout variables: a shorter box, 18% of the height,
                // centred 20% of the height below the middle, under the title.
                questTextFieldY = -ContentSize.Height * 0.2f;
                questTextFieldH = ContentSize.Height * 0.18f;
                questTextFieldW = ContentSize.Width * 0.8f;
                CCLabelBMFontFit questCompletedLabel = new CCLabelBMFontFit(questCompletedText, "fonts/std-main-font-export.fnt", questTextFieldW, questTextFieldH);
                questCompletedLabel.AnchorPoint = new CCPoint(0.5f, 0.5f);
                questCompletedLabel.Position = new CCPoint(questTextFieldX, questTextFieldY);
                // Copies the title colour so the date line matches the blue or red of the title.
                questCompletedLabel.Color = questLabel.Color;
                base.AddChild(questCompletedLabel);
			}
		}
	}
}
