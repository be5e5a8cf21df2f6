/*
 * Builds the city screen for the location held in XQContext.TmpQuestLocation: a dimming overlay, a
 * quest list that slides down from above, and a right-hand column of navigation buttons, each
 * shown after a staggered delay. The constructor reads TmpQuestLocation while loading quests,
 * building the buttons and setting the title, and only then clears it. Tapping a quest opens a
 * purchase prompt in demo builds or a quest details dialog otherwise. Confirming the details
 * dialog checks leaderboard level limits, then either opens team selection or, when the slot has
 * no more heroes than the team size, creates the quest status and goes straight to the quest hub.
 * Each open dialog is held in a field so the back button closes it before leaving the screen.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Cocos2D;
using Zenvodor.Common.Cocos2d;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.Common.Services;
using Zenvodor.Common.Services.Game;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Domain.QuestSystem;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Scenes.HeroesHub;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Game;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Zenvodor.XQuest2Base.Scenes.Panels;
using Zenvodor.XQuest2Base.Scenes.QuestHub;
using Zenvodor.XQuest2Base.Scenes.QuestResult;
using Zenvodor.XQuest2Base.Scenes.ShopEquip;
using Zenvodor.XQuest2Base.Scenes.ShopSpells;
using Zenvodor.XQuest2Base.Scenes.TeamSelection;
using Zenvodor.XQuest2Base.Scenes.TowerHub;

namespace Zenvodor.XQuest2Base.Scenes.City
{
	public class CityLayer : BaseTitleBarLayer
	{
		#region Constants

		/// <summary>
		/// The delays stagger the entrance: overlay at 0.8 s, list at 1.6 s, buttons at 2.4 s after
		/// their actions start.
		/// </summary>
		private const float BG_DELAY_SEC = 0.8f;
		private const float BG_FADE_SEC = 0.8f;

		private const float LIST_DELAY_SEC = 1.6f;
		private const float BUTTON_DELAY_SEC = 2.4f;

		/// <summary>
		/// With these lengths the list slide (1.6 + 1.8) and the button fade (2.4 + 1.0) both end
		/// at 3.4 s.
		/// </summary>
		private const float LIST_EFFECT_SEC = 1.8f;
		private const float BUTTON_FADE_SEC = 1.0f;

		#endregion

		/// <summary>
		/// Each field is non-null only while its dialog is open; BackButtonPressed uses them, and
		/// each close handler sets its own field back to null.
		/// </summary>
		QuestDetailsDialog questDlg;
		ConfirmDialog purchaseGameConfirmDlg;
		ConfirmDialog leaderboardRequirementsDlg;

		/// <summary>
		/// Must be loaded before CreateContents, because the list panel is built from it.
		/// </summary>
		List<QuestSystemQuest> quests;

		// ===========================================================
		// Constructors
		// ===========================================================
		public CityLayer()
		{
			// Background
			CreateBackground(UIHelper.CI("backgrounds/bg-city"));

			// Load quests to show
			LoadQuests();

			// Components
			CreateContents();

			// Custom texts
			customBackButtonText = XRes.cityBackButton;

			// Standard title bar
			CreateStdTitleBar(true, true);

			// Title label
			CreateStdTitleLabel(XQContext.TmpQuestLocation.LocationName);

			// Cleared only after every step that reads it; a step that uses the location placed
			// after this line would get null.
			XQContext.TmpQuestLocation = null;
		}

		public override void OnEnter()
		{
			base.OnEnter();

			// Clean current quest from previous plays
			XQContext.TmpQuest = null;

			// Pending store purchases are checked on every entry; any error is only logged, so the
			// screen still opens.
			try
			{
				GameMainBase.IAPHandler.CheckForPendingProducts();
			}
			catch (Exception e)
			{
				CCLog.Log(string.Format("Error checking for pending products: {0}", e));
			}
		}

		/// <summary>
		/// Leaves the screen only when no dialog was open to close.
		/// </summary>
		public override void OnBackButtonTap(object sender)
		{
			if (!BackButtonPressed())
			{
				base.OnBackButtonTap(sender);
			}
		}


		/// <summary>
		/// Checks the dialogs in a fixed order (quest details, purchase prompt, leaderboard
		/// requirements), closes the first open one with false and returns true. A false result
		/// makes questDlg_DialogClosed skip navigation.
		/// </summary>
		public bool BackButtonPressed()
		{
			if (questDlg != null)
			{
				questDlg.Close(false);
				return true;
			}
			else if (purchaseGameConfirmDlg != null)
			{
				purchaseGameConfirmDlg.Close(false);
				return true;
			}
			else if (leaderboardRequirementsDlg != null)
			{
				leaderboardRequirementsDlg.Close(false);
				return true;
			}
			else
			{
				return false;
			}
		}


		// ===========================================================
		// Methods
		// ===========================================================

		private void LoadQuests()
		{
			// Load quests from DB
			quests = QuestsHelper.GetQuestsByLocation(XQContext.TmpQuestLocation);
		}

		private void CreateContents()
		{
			// Opacity
			CreateOpacity();

			// List panel
			CreateQuestListPanel();

			// Buttons
			CreateButtonsPanel();
		}

		/// <summary>
		/// Full-screen overlay stretched per axis. For example, an 800x480 window and a 100x100
		/// image give ScaleX 8 and ScaleY 4.8. The anchor is bottom-left, so the default position
		/// covers the whole screen. It starts transparent.
		/// </summary>
		private void CreateOpacity()
		{
			CCSize menuSize = CCDirector.SharedDirector.WinSize;

			CCSprite opacity = new CCSprite(UIHelper.CI("backgrounds/bg-opacity"));
			opacity.ScaleY = menuSize.Height / opacity.ContentSize.Height;
			opacity.ScaleX = menuSize.Width / opacity.ContentSize.Width;
			opacity.Opacity = 0;
			opacity.AnchorPoint = new CCPoint(0f, 0f);

			AddChild(opacity);

			CCDelayTime delay = new CCDelayTime(BG_DELAY_SEC);
			CCFadeIn fadeIn = new CCFadeIn(BG_FADE_SEC);
			CCSequence seq = new CCSequence(delay, fadeIn);

			opacity.RunAction(seq);
		}

		/// <summary>
		/// Example with an 800x480 window and a usable height of 400: the list is 340 high and its
		/// bottom is at 60. The container hangs from the top edge with a height of 480 - 60 = 420.
		/// The list fills the lower 340, and the upper 80 are left for the chains.
		/// </summary>
		private void CreateQuestListPanel()
		{
			CCSize menuSize = CCDirector.SharedDirector.WinSize;

			float containerWidth = (menuSize.Width * 0.55f);
			float containerHeight = GetUsableHeight() * 0.85f;
			float containerX = (menuSize.Width * 0.03f);
			float containerY = GetUsableHeight() - containerHeight;

			float originalY = menuSize.Height - containerY;

			CCNode container = new CCNode();
			container.ContentSize = new CCSize(containerWidth, originalY);
			container.AnchorPoint = new CCPoint(0f, 1f);
			container.Position = new CCPoint(containerX, menuSize.Height);
			AddChild(container, 2);

			// The list is positioned relative to the container's bottom-left, so its coordinates
			// restart at zero.
			containerX = 0f;
			containerY = 0f;

			containerWidth = container.ContentSize.Width;
			CityQuestsListPanel listPanel = new CityQuestsListPanel(quests, containerWidth, containerHeight, containerX, containerY);
			listPanel.QuestTapped += listPanel_QuestTapped;
			container.AddChild(listPanel);

			// Two chain sprites hang from the container's top, at 19% and 81.2% of its width.
			// Their height is the container height minus 87% of the list height; in the example
			// above that is 420 - 295.8 = 124.2, which overlaps the list top by 44.2.
			containerWidth = container.ContentSize.Width * 0.19f;
			containerY = container.ContentSize.Height;
			containerHeight = container.ContentSize.Height - (containerHeight * 0.87f);

			CCSprite chains = new CCSprite(UIHelper.CI("controls/quest-list-chains"));
			chains.Scale = containerHeight / chains.ContentSize.Height;
			chains.Position = new CCPoint(containerWidth, containerY);
			chains.AnchorPoint = new CCPoint(0.5f, 1.0f);
			container.AddChild(chains);

			containerWidth = container.ContentSize.Width * 0.812f;
			chains = new CCSprite(UIHelper.CI("controls/quest-list-chains"));
			chains.Scale = containerHeight / chains.ContentSize.Height;
			chains.Position = new CCPoint(containerWidth, containerY);
			chains.AnchorPoint = new CCPoint(0.5f, 1.0f);
			container.AddChild(chains);

			// Animacion de entrada
			float finalY = container.Position.Y;
			// The container starts one full height higher, above the screen. After LIST_DELAY_SEC
			// it moves back to finalY with an exponential ease-out.
			container.Position = new CCPoint(container.PositionX, container.Position.Y + container.ContentSize.Height);

			CCDelayTime delay = new CCDelayTime(LIST_DELAY_SEC);
			CCMoveTo moveTo = new CCMoveTo(LIST_EFFECT_SEC, new CCPoint(container.PositionX, finalY));
			CCEaseExponentialOut easeMoveTo = new CCEaseExponentialOut(moveTo);

			CCSequence seq = new CCSequence(delay, easeMoveTo);

			container.RunAction(seq);
		}

		private void CreateButtonsPanel()
		{
			CCSize menuSize = CCDirector.SharedDirector.WinSize;

			// The column is 40% of the width with a 3% right margin, and its top sits at the
			// usable height.
			float containerWidth = menuSize.Width * 0.40f;
			float containerHeight = menuSize.Height * 0.76f; // 4 botones = 76%
			float containerX = menuSize.Width - containerWidth - (menuSize.Width * 0.03f);
			float containerY = GetUsableHeight();

			CCNodeRGBA container = new CCNodeRGBA();
			// Cascading opacity lets the container's fade-in reach its buttons; with Opacity set
			// to 0 below, they stay hidden until the fade runs.
			container.CascadeOpacityEnabled = true;
			container.AnchorPoint = new CCPoint(0f, 1.0f);
			container.ContentSize = new CCSize(containerWidth, containerHeight);
			container.Position = new CCPoint(containerX, containerY);
			AddChild(container, 2);

			float btnWidth = container.ContentSize.Width * 0.96f;
			float btnHeight;

			// Rows split the column evenly. For example, 76% of 480 = 364.8, giving rows of 91.2
			// (four buttons) or 72.96 (five with a leaderboard).
			if(!XQContext.TmpQuestLocation.HasLeaderboards)
				btnHeight = container.ContentSize.Height * 0.25f; // 4 botones de 25%
			else
				btnHeight = container.ContentSize.Height * 0.2f; // 5 botones de 20%

			float btnX = container.ContentSize.Width / 2f;
			// btnY starts at the centre of the top row, and each later button steps down one row
			// height.
			float btnY = container.ContentSize.Height - btnHeight / 2f;

			CDControlButton btnHeroes = UIHelper.CreateFixedSizeButton("controls/button-std", btnWidth, btnHeight, btnX, btnY, XRes.cityHeroes);
			btnHeroes.OnButtonTap += btnHeroes_OnButtonTap;
			container.AddChild(btnHeroes);

			btnY -= btnHeight;

			CDControlButton btnEquipMarket = UIHelper.CreateFixedSizeButton("controls/button-std", btnWidth, btnHeight, btnX, btnY, XRes.cityBlacksmith);
			btnEquipMarket.OnButtonTap += btnEquipMarket_OnButtonTap;
			container.AddChild(btnEquipMarket);

			btnY -= btnHeight;

			CDControlButton btnSpellsMarket = UIHelper.CreateFixedSizeButton("controls/button-std", btnWidth, btnHeight, btnX, btnY, XRes.cityArchmage);
			btnSpellsMarket.OnButtonTap += btnSpellsMarket_OnButtonTap;
			container.AddChild(btnSpellsMarket);

			btnY -= btnHeight;

			CDControlButton btnTower = UIHelper.CreateFixedSizeButton("controls/button-std", btnWidth, btnHeight, btnX, btnY, XRes.cityTower);
			btnTower.OnButtonTap += btnTower_OnButtonTap;
			container.AddChild(btnTower);

			// Leaderboard button is added only when the location has leaderboards
			if(!XQContext.TmpQuestLocation.HasLeaderboards)
			{
				// Every label created in this branch is passed together; the leaderboard label
				// joins only in the other branch.
				UIHelper.NormalizeScales(btnHeroes.TitleLabel, btnEquipMarket.TitleLabel, btnSpellsMarket.TitleLabel, btnTower.TitleLabel);
			}
			else
			{
				btnY -= btnHeight;

				CDControlButton btnLeaderboard = UIHelper.CreateFixedSizeButton("controls/button-std", btnWidth, btnHeight, btnX, btnY, XRes.resultLeaderboard);
				btnLeaderboard.OnButtonTap += btnLeaderboard_OnButtonTap;
				container.AddChild(btnLeaderboard);

				UIHelper.NormalizeScales(btnHeroes.TitleLabel, btnEquipMarket.TitleLabel, btnSpellsMarket.TitleLabel, btnTower.TitleLabel, btnLeaderboard.TitleLabel);
			}

			CCDelayTime delayEffect = new CCDelayTime(BUTTON_DELAY_SEC);
			CCFadeIn fadeEffect = new CCFadeIn(BUTTON_FADE_SEC);
			CCSequence seq = new CCSequence(delayEffect, fadeEffect);
			container.Opacity = 0;

			container.RunAction(seq);
		}

		/// <summary>
		/// Shows leaderboards only when a gamer service is set; otherwise the tap does nothing.
		/// </summary>
		private void btnLeaderboard_OnButtonTap(object sender)
		{
			try
			{
				if (XQContext.GamerService != null)
				{
					XQContext.GamerService.ShowLeaderboards(null);
				}
			}
			catch (Exception ex)
			{
				XQHelper.HandleCommonError(ex, this);
			}
		}

		/// <summary>
		/// Completed quests are ignored unless repeatable. Demo builds get a purchase prompt
		/// instead of details. The details dialog opens only if none is already open.
		/// </summary>
		void listPanel_QuestTapped(QuestSystemQuest quest)
		{
			try
			{
				if (!quest.IsCompleted || QuestsHelper.IsRepeatableQuest(quest))
				{
					// Check for trial version
					if (XQContext.IsDemoVersion)
					{
						purchaseGameConfirmDlg = new ConfirmDialog(XRes.cityPurchaseGameConfirm, 35);
						purchaseGameConfirmDlg.InitDialog(80f, 80f);
						purchaseGameConfirmDlg.DialogClosed += purchaseGameConfirmDlg_DialogClosed;
						AddChild(purchaseGameConfirmDlg, 1000);
					}
					else
					{
						if (questDlg == null)
						{
							questDlg = new QuestDetailsDialog(quest);
							questDlg.InitDialog(80f, 90f);
							questDlg.DialogClosed += questDlg_DialogClosed;

							AddChild(questDlg, 1000);
						}
					}
				}
			}

			catch (Exception e)
			{
				XQHelper.HandleCommonError(e, this);
			}
		}

		/// <summary>
		/// Confirming opens the store. The field is cleared in finally, so an error still lets the
		/// back button and later taps work.
		/// </summary>
		void purchaseGameConfirmDlg_DialogClosed(bool result)
		{
			try
			{
				if(result)
					PhoneHelper.OpenMarketplace(null);
			}
			catch(Exception ex)
			{
				XQHelper.HandleCommonError(ex, this);
			}
			finally
			{
				purchaseGameConfirmDlg = null;
			}
		}

		/// <summary>
		/// Acts only on confirmation and when no scene transition is running. questDlg.Quest is
		/// read here before finally clears the field, so the field must stay set until this handler
		/// ends.
		/// </summary>
		void questDlg_DialogClosed(bool result)
		{
			try
			{
				if(result)
				{
					if (!IsInTransition)
					{
						if (CheckRequiredHeroes(questDlg.Quest))
						{
							if (HasToSelectTeam(questDlg.Quest))
							{
								XQContext.TmpQuest = questDlg.Quest;

								// Navigate to team selection scene
								TeamSelectionScene destScene = new TeamSelectionScene();
								NavigateTo(destScene, true);
							}
							else
							{
								// HasToSelectTeam has already created and saved the quest status
								// with the whole slot team, so the temporary quest and location
								// are cleared before the hub opens.
								CCDirector.SharedDirector.RemoveScenesFromStack(typeof(Map.MapScene));

								XQContext.TmpQuest = null;
								XQContext.TmpQuestLocation = null;
								QuestHubScene destScene = new QuestHubScene();
								NavigateTo(destScene,false);
							}
						}
						else
						{
							// Shown when CheckRequiredHeroes fails; closing it only clears its
							// field.
							leaderboardRequirementsDlg = new ConfirmDialog(XRes.cityLeaderboardRequirementFailed, 35, true);
							leaderboardRequirementsDlg.InitDialog(80f, 70f);
							leaderboardRequirementsDlg.DialogClosed += leaderboardRequirementsDlg_DialogClosed;
							AddChild(leaderboardRequirementsDlg, 1000);
						}
					}
				}
			}
			catch (Exception ex)
			{
				XQHelper.HandleCommonError(ex, this);
			}
			finally
			{
				questDlg = null;
			}
		}

		void leaderboardRequirementsDlg_DialogClosed(bool result)
		{
			leaderboardRequirementsDlg = null;
		}

		// If the quest has leaderboard checks needed requirements, Returns false if they are not overcome.
		private bool CheckRequiredHeroes(QuestSystemQuest quest)
		{
			// The requirements hold an inclusive minimum and maximum hero level. For example, with
			// [10,20] and heroes at levels 9, 10, 20 and 21, two qualify, which fails a suggested
			// team size of 3. Quests without a leaderboard always pass.
			if(quest.HasLeaderboard)
			{
				int[] heroLevelsRequired = QuestsHelper.GetLeaderboardQuestRequirements(quest);

				List<Hero> heroes = XQContext.GetSlotEnabledHeroes();

				int count = heroes.Count(x => x.CharLevel >= heroLevelsRequired[0] && x.CharLevel <= heroLevelsRequired[1]);

				if(count < quest.QuestInfo.SuggestedTeamSize)
					return false;
			}

			return true;
		}

		private bool HasToSelectTeam(QuestSystemQuest quest)
		{
			// A suggested size of 0 is treated as 4. If the slot's enabled heroes number at most
			// that size, all of them become the team: the quest status is created and the slot
			// saved, and false skips selection. For example, with size 4, three heroes skip
			// selection and five heroes require it.
			int numHeroes = quest.QuestInfo.SuggestedTeamSize;

			if(numHeroes == 0)
				numHeroes = 4;

			List<Hero> team = XQContext.GetSlotEnabledHeroes();

			if(team.Count <= numHeroes)
			{
				XQContext.CreateNewQuestStatus(quest,team);
				XQContext.SaveCurrentSlot();

				return false;
			}

			return true;
		}

		/// <summary>
		/// Each navigation handler checks IsInTransition so taps during a running transition start
		/// no second navigation.
		/// </summary>
		void btnEquipMarket_OnButtonTap(object sender)
		{
			try
			{
				if (!IsInTransition)
				{
					// Navigate to shop
					ShopEquipScene destScene = new ShopEquipScene();
					NavigateTo(destScene, true);
				}
			}
			catch (Exception ex)
			{
				XQHelper.HandleCommonError(ex,this);
			}
		}

		void btnSpellsMarket_OnButtonTap(object sender)
		{
			try
			{
				if (!IsInTransition)
				{
					// Navigate to shop
					ShopSpellsScene destScene = new ShopSpellsScene();
					NavigateTo(destScene, true);
				}
			}
			catch(Exception ex)
			{
				XQHelper.HandleCommonError(ex,this);
			}
		}

		void btnHeroes_OnButtonTap(object sender)
		{
			try
			{
				if (!IsInTransition)
				{
					HeroesHubScene destScene = new HeroesHubScene(HeroesHubLayer.HeroesHubLayerModes.SlotHeroes);
					NavigateTo(destScene, true);
				}
			}
			catch (Exception ex)
			{
				XQHelper.HandleCommonError(ex, this);
			}
		}

		void btnTower_OnButtonTap(object sender)
		{
			try
			{
				if (!IsInTransition)
				{
					TowerHubScene destScene = new TowerHubScene();
					NavigateTo(destScene, true);
				}
			}
			catch (Exception ex)
			{
				XQHelper.HandleCommonError(ex, this);
			}
		}
	}
}
