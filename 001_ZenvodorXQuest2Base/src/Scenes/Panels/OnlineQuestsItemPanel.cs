/*
 * Builds one row of the online quest list as a Cocos2D node centred on its own origin, with a
 * background sprite stretched to the row size. In DownloadedQuests mode it lays out the title,
 * level count, author, downloads, rating, translations, a date and the version in rows measured
 * down from the top. In LoadGameQuests mode it shows the title and level count plus a star sprite
 * that SetSelected toggles. Positions and label limits are fractions of the row size, so the
 * layout scales with the size the list panel passes in.
 */
using System;
using System.Linq;
using Cocos2D;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain;
using Zenvodor.Common.Common;
using Zenvodor.Common.Services;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.Common;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Domain.Quest;

namespace Zenvodor.XQuest2Base.Scenes.Panels
{
	public class OnlineQuestsItemPanel : CCNode
	{
		/// <summary>
		/// Created only in LoadGameQuests mode and null otherwise.
		/// </summary>
		CCSprite starSprite;
		
		public OnlineQuestsItemPanel(OnlineQuestsListPanel.QuestListModes listMode, 
		                             DownloadedQuest quest, CCSize itemSize)
		{
			CreateContents(listMode, quest, itemSize);
		}
		
		/// <summary>
		/// Select de/az slot item
		/// </summary>
		public void SetSelected(bool selected)
		{
			// The null check makes SetSelected do nothing for DownloadedQuests rows, which have no
			// star.
			if (starSprite != null)
			{
				starSprite.Visible = selected;
			}
		}
		
		#region Helper
		
		void CreateContents(OnlineQuestsListPanel.QuestListModes listMode, DownloadedQuest quest, CCSize itemSize)
		{
			ContentSize = itemSize;
			
			//Item background
			CCSprite itemBg = new CCSprite(UIHelper.CI("controls/quest-info-bg"));
			// Separate X and Y scales stretch the background to fill the row exactly, even when
			// that changes its aspect ratio.
			itemBg.ScaleX = ContentSize.Width / itemBg.ContentSize.Width;
			itemBg.ScaleY = ContentSize.Height / itemBg.ContentSize.Height;
			AddChild(itemBg);
			
			if (listMode == OnlineQuestsListPanel.QuestListModes.DownloadedQuests)
			{
				//
				// Left side
				//

				//quest title
				string questTitle = FormatQuestTitle(quest.QuestTitle);
				// Coordinates are relative to the row centre: -0.46 of the width starts near the
				// left edge and 0.39 of the height near the top; for example, a 500 by 100 row
				// puts the title's top-left corner at (-230, 39).
				float x = -ContentSize.Width * 0.46f;
				float y = ContentSize.Height * 0.39f;
				float maxWidth = ContentSize.Width * 0.66f;
				float maxHeight = ContentSize.Height * 0.22f;
				float padding = ContentSize.Height * 0.1f;
				
				var lbTitle = new CCLabelBMFontFit(questTitle, "fonts/std-main-font-export.fnt", 
				                                   maxWidth, maxHeight);
				// A top-left anchor makes the label extend right and down from (x, y).
				lbTitle.AnchorPoint = new CCPoint(0.0f, 1.0f);
				lbTitle.Position = new CCPoint(x, y);
				lbTitle.Color = new CCColor3B(80, 7, 7);
				AddChild(lbTitle);
				
				//count of levels
				x = ContentSize.Width * 0.46f;
				maxWidth = ContentSize.Width * 0.25f;
				maxHeight = ContentSize.Height * 0.16f;
				
				var lbLvlCount = new CCLabelBMFontFit(
					XRes.onlineQuestLevelsCount + ": " + quest.QuestLevelsCount, 
					"fonts/std-main-font-export.fnt", 
				    maxWidth, maxHeight);
				// A right-top anchor at +0.46 of the width aligns the level count to the right
				// edge, on the title's line.
				lbLvlCount.AnchorPoint = new CCPoint(1.0f, 1.0f);
				lbLvlCount.Position = new CCPoint(x, y);
				lbLvlCount.Color = new CCColor3B(50, 7, 7);
				AddChild(lbLvlCount);
				
				//quest author
				x = -ContentSize.Width * 0.46f;
				// Moves down by the title's rendered height plus padding, so the next row follows
				// the title's fitted size; for example, a 20-high title in a 100-high row moves y
				// from 39 to 39 - 20 - 10 = 9.
				y -= lbTitle.ContentSizeInPixels.Height + padding;
				maxWidth = ContentSize.Width * 0.38f;
				maxHeight = ContentSize.Height * 0.15f;
				
				var lbAuthor = new CCLabelBMFontFit(XRes.onlineQuestAuthor + ": " + quest.QuestAuthor, 
				                                    "fonts/std-main-font-export.fnt", 
				                                    maxWidth, maxHeight);
				lbAuthor.AnchorPoint = new CCPoint(0.0f, 1.0f);
				lbAuthor.Position = new CCPoint(x, y);
				lbAuthor.Color = new CCColor3B(0, 0, 0);
				AddChild(lbAuthor);
				
				//downloads count
				x += maxWidth + ContentSize.Width * 0.03f;
				maxWidth = ContentSize.Width * 0.30f;
				
				// The "#,##0" format adds group separators and no decimals, for example 12345
				// shown as 12,345 under an English culture.
				var lbAvgDownloads = new CCLabelBMFontFit(XRes.onlineQuestDownloads + ": " + 
				                                          quest.DownloadsCount.ToString("#,##0"), 
				                                          "fonts/std-main-font-export.fnt", 
				                                          maxWidth, maxHeight);
				lbAvgDownloads.AnchorPoint = new CCPoint(0.0f, 1.0f);
				lbAvgDownloads.Position = new CCPoint(x, y);
				lbAvgDownloads.Color = new CCColor3B(0, 0, 0);
				AddChild(lbAvgDownloads);

				//ratings
				x += maxWidth + ContentSize.Width * 0.03f;
				maxWidth = ContentSize.Width * 0.20f;
				
				// Shows exactly two decimals, for example 4.5 as 4.50.
				var lbAvgRates = new CCLabelBMFontFit(XRes.onlineQuestRating + ": " + 
				                                      quest.RatingsAvgValue.ToString("0.00"), 
				                                      "fonts/std-main-font-export.fnt", 
				                                      maxWidth, maxHeight);
				lbAvgRates.AnchorPoint = new CCPoint(0.0f, 1.0f);
				lbAvgRates.Position = new CCPoint(x, y);
				lbAvgRates.Color = new CCColor3B(0, 0, 0);
				AddChild(lbAvgRates);
				
				//
				//Second row
				//
				x = -ContentSize.Width * 0.46f;
				// The second row drops below the author label's rendered height plus padding and
				// reuses the first row's column steps, so its fields align with the ones above.
				y -= lbAuthor.ContentSizeInPixels.Height + padding;
				maxWidth = ContentSize.Width * 0.38f;
				
				var lbTranslation = new CCLabelBMFontFit(XRes.onlineQuestTranslations + ": " + 
				                                         quest.QuestSupportedCultures, 
				                                         "fonts/std-main-font-export.fnt", 
				                                         maxWidth, maxHeight);
				lbTranslation.AnchorPoint = new CCPoint(0.0f, 1.0f);
				lbTranslation.Position = new CCPoint(x, y);
				lbTranslation.Color = new CCColor3B(0, 0, 0);
				AddChild(lbTranslation);
				
				x += maxWidth + ContentSize.Width * 0.03f;
				maxWidth = ContentSize.Width * 0.30f;
				CCLabelBMFontFit lbDateTime = null;
				// Downloaded quests show their local download date; the others show the date of
				// the quest version.
				if (quest.IsDownloaded)
				{
					lbDateTime = new CCLabelBMFontFit(XRes.onlineQuestDownloadTime + ": " + 
					                                  XQHelper.DateToShortDateString(quest.DownloadDate), 
					                                  "fonts/std-main-font-export.fnt", 
					                                  maxWidth, maxHeight);
				}
				else
				{
					lbDateTime = new CCLabelBMFontFit(XRes.onlineQuestUploadTime + ": " + 
					                                  XQHelper.DateToShortDateString(quest.QuestVersionDateLocal), 
					                                  "fonts/std-main-font-export.fnt", 
					                                  maxWidth, maxHeight);
				}
				lbDateTime.AnchorPoint = new CCPoint(0.0f, 1.0f);
				lbDateTime.Position = new CCPoint(x, y);
				lbDateTime.Color = new CCColor3B(0, 0, 0);
				AddChild(lbDateTime);
				
				x += maxWidth + ContentSize.Width * 0.03f;
				maxWidth = ContentSize.Width * 0.20f;
				
				var lbVer = new CCLabelBMFontFit(XRes.onlineQuestVersion + ": " + quest.QuestVersion, 
				                                 "fonts/std-main-font-export.fnt", 
				                                 maxWidth, maxHeight);
				lbVer.AnchorPoint = new CCPoint(0.0f, 1.0f);
				lbVer.Position = new CCPoint(x, y);
				lbVer.Color = new CCColor3B(0, 0, 0);
				AddChild(lbVer);
				
				//test version
				if (quest.IsTestVersion)
				{
					// Centred with anchor x 0.5 at x 0 and hung from 0.45 of the height, so the
					// label sits at the top of the row across its middle.
					x = 0;
					y = ContentSize.Height * 0.45f;
					maxWidth = ContentSize.Width * 0.80f;
					maxHeight = ContentSize.Height * 0.2f;
					
					CCLabelBMFontFit lbTestVersion = new CCLabelBMFontFit(
						XRes.onlineQuestTest, 
						"fonts/std-main-font-export.fnt", 
						maxWidth, maxHeight);
					lbTestVersion.AnchorPoint = new CCPoint(0.5f, 1);
					lbTestVersion.Position = new CCPoint(x, y);
					lbTestVersion.Color = new CCColor3B(255, 240, 30);
					AddChild(lbTestVersion);
				}
				
				//align text elements
				UIHelper.NormalizeScales(new CCNode[] { lbTranslation, lbDateTime, lbVer });
			}
			else if (listMode == OnlineQuestsListPanel.QuestListModes.LoadGameQuests)
			{
				//quest title
				string questTitle = FormatQuestTitle(quest.QuestTitle);
				float x = -ContentSize.Width * 0.46f;
				float y = ContentSize.Height * 0.39f;
				// The title box is wider and taller than in the downloaded layout because this
				// mode has no right-hand level column.
				float maxWidth = ContentSize.Width * 0.84f;
				float maxHeight = ContentSize.Height * 0.26f;
				
				var lbTitle = new CCLabelBMFontFit(questTitle, "fonts/std-main-font-export.fnt", 
				                                   maxWidth, maxHeight);
				lbTitle.AnchorPoint = new CCPoint(0f, 1f);
				lbTitle.Position = new CCPoint(x, y);
				lbTitle.Color = new CCColor3B(80, 7, 7);
				AddChild(lbTitle);
				
				// The level count is placed under the title's rendered height plus a gap of 0.08
				// of the row height.
				y -= lbTitle.ContentSizeInPixels.Height + ContentSize.Height * 0.08f;
				maxHeight = ContentSize.Height * 0.22f;
				
				//count of levels
				var lbLvlCount = new CCLabelBMFontFit(
					XRes.onlineQuestLevelsCount + ": " + quest.QuestLevelsCount, 
					"fonts/std-main-font-export.fnt", 
					maxWidth, maxHeight);
				lbLvlCount.AnchorPoint = new CCPoint(0f, 1f);
				lbLvlCount.Position = new CCPoint(x, y);
				lbLvlCount.Color = new CCColor3B(50, 7, 7);
				AddChild(lbLvlCount);
				
				//test version
				if (quest.IsTestVersion)
				{
					x = 0;
					// In this mode the test label goes below the level count instead of at the top
					// of the row.
					y -= lbLvlCount.ContentSizeInPixels.Height;
					maxHeight = ContentSize.Height * 0.2f;
					
					CCLabelBMFontFit lbTestVersion = new CCLabelBMFontFit(
						XRes.onlineQuestTest, 
						"fonts/std-main-font-export.fnt", 
						maxWidth, maxHeight);
					lbTestVersion.AnchorPoint = new CCPoint(0.5f, 1);
					lbTestVersion.Position = new CCPoint(x, y);
					lbTestVersion.Color = new CCColor3B(255, 240, 30);
					AddChild(lbTestVersion);
				}


				//Star sprite
				y = 0;
				x = ContentSize.Width * 0.38f;
				// The star size is the smaller of 10 percent of the width and 46 percent of the
				// height, so the star fits both ways; for example, a 500 by 60 row gives min(50,
				// 27.6) = 27.6.
				float padding = Math.Min(ContentSize.Width * 0.1f, ContentSize.Height * 0.46f);

				starSprite = new CCSprite(UIHelper.CI("controls/achievement-star"));
				// Uniform scale makes the sprite's width equal that size.
				starSprite.Scale = padding / starSprite.ContentSize.Width;
				starSprite.AnchorPoint = new CCPoint(0f, 0.5f);
				starSprite.Position = new CCPoint(x, y);
				// Hidden until SetSelected(true) marks this row as the chosen one.
				starSprite.Visible = false;
				AddChild(starSprite);
			}
		}
		
		string FormatQuestTitle(string title)
		{
			string res = title;
			// A null or empty title is shown as question marks.
			if (string.IsNullOrEmpty(res))
			{
				res = "???";
			}
			// Turns backslash-escaped apostrophes into plain ones.
			res = res.Replace("\\'", "'");
			
			return res;
		}
		
		#endregion
	}
}
