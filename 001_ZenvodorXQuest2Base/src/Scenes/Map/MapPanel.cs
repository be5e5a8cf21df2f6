/*
 * Draws the world map as a scaled sprite with one button and one completed/total quest label per
 * location, and reports the chosen location through MapLocationTapped. A tap on an enabled
 * location starts a fade-out and raises the event only when it ends, while a tap on a locked
 * purchasable location opens a purchase dialog on the parent layer. Child tags drive the effect:
 * the map sprite is -1, each button carries its index into mapLocations and labels carry 99999.
 * Contents are built in the constructor and rebuilt on every later OnEnter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cocos2D;
using Microsoft.Xna.Framework;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.QuestSystem;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.Common.Services.Game;

namespace Zenvodor.XQuest2Base.Scenes.Map
{
	public class MapPanel: CCNode
	{
		#region DELEGATES

		public delegate void MapQuestTappedDelegate(QuestSystemLocation quest);

		#endregion DELEGATES

		#region EVENTS

		public event MapQuestTappedDelegate MapLocationTapped;

		#endregion EVENTS

		#region DATA MEMBERS

		MapLayer parentLayer;
		CCSprite mapSprite;
		List<QuestSystemLocation> mapLocations;
		List<CCControlButtonStd> mapButtons;

		/// <summary>
		/// hasTapped blocks further taps once a location is chosen; tappedLocationIndex is the
		/// location ConfirmLocation reports.
		/// </summary>
		bool hasTapped;
		int tappedLocationIndex;

		private bool isFirstEnter;
		private ConfirmDialog iapConfirmDlg;
		private ConfirmDialog purchaseGameConfirmDlg;

		#endregion DATA MEMBERS

		#region CONSTRUCTOR
		
		public MapPanel(MapLayer parentLayer)
		{
			this.parentLayer = parentLayer;
			this.isFirstEnter = true;
			CreateContents();
		}
		
		#endregion CONSTRUCTOR

		#region METHODS

		public bool BackButtonPressed()
		{
			if (iapConfirmDlg != null)
			{
				iapConfirmDlg.Close(false);
				return true;
			}

			if (purchaseGameConfirmDlg != null)
			{
				purchaseGameConfirmDlg.Close(false);
				return true;
			}

			return false;
		}

		public override void OnEnter()
		{
			base.OnEnter();
			
			// The constructor already built the contents, so only later entries reset the tap
			// state and rebuild the map.
			if (!this.isFirstEnter)
			{
				hasTapped = false;
				tappedLocationIndex = -1;

				CreateContents();
			}

			this.isFirstEnter = false;
		}

		private void CreateContents()
		{
			RemoveAllChildren();
			CreateMap();
			AddMapQuests();
		}
		
		private void CreateMap()
		{
			CCSize winSize = CCDirector.SharedDirector.WinSize;
			
			//create sprite
			float width = winSize.Width * 1.7f;

			mapSprite = new CCSprite(UIHelper.CI("map/gamemap"));
			// The map is 1.7 screen widths wide: an 800-pixel screen and a 2000-pixel texture give
			// a scale of 0.68, so the panel is wider than the screen.
			mapSprite.Scale = width / mapSprite.ContentSize.Width;
			mapSprite.AnchorPoint = new CCPoint(0f, 0f);
			mapSprite.Position = new CCPoint(0f, 0f);
			mapSprite.Tag = -1;
            
			//add sprite
			this.AddChild(mapSprite);

			//mark content size
			this.ContentSize = mapSprite.ContentSizeInPixels;
		}

		private void AddMapQuests()
		{
			this.mapLocations = QuestsHelper.GetLocations();
			this.mapButtons = new List<CCControlButtonStd>();

			CCSize winSize = CCDirector.SharedDirector.WinSize;

			// On 800x480 both limits give 96; labels are then 17% of that, about 16 high.
			float iconSize = System.Math.Min(winSize.Width * 0.12f, winSize.Height * 0.2f); //CONST - FIXED SIZE FOR LABEL

			for (int i = 0; i < mapLocations.Count; i++)
			{
				QuestSystemLocation loc = mapLocations[i];
				loc.LocationOnMap = TranslateMapLocation(loc.LocationOnMap);
				
				string iconFilename = "map-location-normal";
				// Order matters: a locked purchasable location shows the IAP icon even with
				// leaderboards, and a leaderboard location shows the rank icon even when locked or
				// current.
				if (loc.IsIAP && !loc.IsEnabled)
				{
					iconFilename = "map-location-iap";
				}
				else if (loc.HasLeaderboards)
				{
					iconFilename = "map-location-rank";
				}
				else if (!loc.IsEnabled)
				{
					iconFilename = "map-location-locked";
				}
				else if (loc.IsCurrent)
				{
					iconFilename = "map-location-current";
				}

                float mapIconSize = iconSize;

                if (iconFilename != null)
				{
					//add icon button
					CCControlButtonStd mapIcon = UIHelper.CreateSquareSizeButton("map/" + iconFilename, mapIconSize, loc.LocationOnMap.X, loc.LocationOnMap.Y);
					// Locked purchasable locations stay tappable so the tap handler can offer the
					// purchase.
					mapIcon.Enabled = loc.IsIAP || loc.IsEnabled;
					mapIcon.Tag = i;
					mapIcon.OnButtonTap += new CCButtonTapDelegate(mapIcon_OnButtonTap);
					mapIcon.Opacity = 180;
					mapIcon.CascadeOpacityEnabled = true;

					this.AddChild(mapIcon);
					mapButtons.Add(mapIcon);
				}

				//add quest label
				float labelWidth = mapIconSize;
				float labelHeight = mapIconSize * 0.17f; //CONST - FIXED SIZE FOR LABEL

				float x = loc.LocationOnMap.X;
				float y = loc.LocationOnMap.Y -  mapIconSize / 2f;
				CCLabelBMFont questLabel = new CCLabelBMFontFit(loc.CompletedQuestsCount + "/" + loc.TotalQuestsCount, "fonts/std-main-font-export.fnt", labelWidth, labelHeight);
				questLabel.AnchorPoint = new CCPoint(0.5f, 0f);
				questLabel.Position = new CCPoint(x, y);
				questLabel.Color = new CCColor3B(240, 226, 33);
				questLabel.Opacity = 240;
				questLabel.Tag = 99999;

				this.AddChild(questLabel);
			}
		}

		private void EnableMapIcon(CCNode mapIcon)
		{
			((CCControlButtonStd)mapIcon).Enabled = true;
		}

		private CCPoint TranslateMapLocation(CCPoint location)
		{
			// Flips Y from top-down texture coordinates to bottom-up, then scales: with texture
			// height 1000 and scale 0.68, (400, 300) becomes (272, 476).
			location.Y = this.mapSprite.ContentSize.Height - location.Y;
			
			location = location * this.mapSprite.Scale;

			return location;
		}

		private void mapIcon_OnButtonTap(object sender)
		{
			try
			{
				// The tag set in AddMapQuests is the index into mapLocations.
				int idx = ((CCNode)sender).Tag;

				if (mapLocations[idx].IsEnabled) //available / enabled
				{
					// The fade starts only if a listener exists, and at most once until OnEnter
					// resets hasTapped.
					if (MapLocationTapped != null && !hasTapped)
					{
						hasTapped = true;
						tappedLocationIndex = idx;

						CreateFadeOutEffect();
					}
				}
				else
				{
					if (mapLocations[idx].IsIAP) //disabled / iap
					{
						//show in app purchace dialog
						if (XQContext.IsDemoVersion) //purchase game confirm dialog
						{
							purchaseGameConfirmDlg = new ConfirmDialog(XRes.mapPurchaseGameConfirm, 35);
							purchaseGameConfirmDlg.InitDialog(80f, 80f);
							purchaseGameConfirmDlg.DialogClosed += new Action<bool>(purchaseGameConfirmDlg_DialogClosed);

							// Dialogs go on the parent layer at z 1000, above the map, and stay
							// referenced until their close handlers clear them.
							parentLayer.AddChild(purchaseGameConfirmDlg, 1000);
						}
						else if (IAPHelper.IsIAPAvailable() && !XQContext.IsPaidVersion) //iap confirm dialog
						{
							iapConfirmDlg = new ConfirmDialog(XRes.mapWarningIAP, 28, false);
							iapConfirmDlg.InitDialog(75f, 75f);
							iapConfirmDlg.DialogClosed += new Action<bool>(iapConfirmDlg_DialogClosed);

							parentLayer.AddChild(iapConfirmDlg, 1000);
						}
					}
				}
			}
			catch (Exception e)
			{
				XQHelper.HandleCommonError(e, parentLayer);
			}
		}

		void purchaseGameConfirmDlg_DialogClosed(bool result)
		{
			try
			{
				if (result)
				{
					PhoneHelper.OpenMarketplace(null);
				}
			}
			catch (Exception e)
			{
				XQHelper.HandleCommonError(e, parentLayer);
			}
			finally
			{
				purchaseGameConfirmDlg = null;
			}
		}

		void iapConfirmDlg_DialogClosed(bool result)
		{
			try
			{
				if (result)
				{
					parentLayer.OpenMarketplace();
				}
			}
			catch (Exception e)
			{
				XQHelper.HandleCommonError(e, parentLayer);
			}
			finally
			{
				iapConfirmDlg = null;
			}
		}

		private void CreateFadeOutEffect()
		{
			//map effect
			CCFadeTo fadeOutAction = new CCFadeTo(0.9f, 60);
			// The map fades to opacity 60 over 0.9 seconds and ConfirmLocation runs only
			// afterwards, once the 0.7-second icon effect has finished.
			CCCallFunc callbackAction = new CCCallFunc(ConfirmLocation);
			CCSequence sequence = new CCSequence(fadeOutAction, callbackAction);
			this.mapSprite.RunAction(sequence);
			
			//location icons effect
			CCScaleBy scaleAction = new CCScaleBy(0.6f, 5f);
			CCFadeTo fadeOutLocationAction = new CCFadeTo(0.7f, 0);
			CCParallel parallelAction = new CCParallel(scaleAction, fadeOutLocationAction);

			foreach (CCNode child in this.Children)
			{
				// Every child but the map sprite matches, labels included: the tapped button grows
				// fivefold while fading out, all others fade to 0, and every button is disabled.
				if (child.Tag >= 0) //any map icon
				{
					if (child.Tag != tappedLocationIndex)
					{
						child.RunAction(new CCFadeTo(0.9f, 0));
					}
					else
					{
						child.RunAction(parallelAction);
					}

					if (child is CCControlButton)
					{
						((CCControlButton)child).Enabled=false;
					}
				}
			}
		}

		private void ConfirmLocation()
		{
			try
			{
				// Stops actions on the panel node itself; any error is ignored so the event is
				// still raised.
				base.StopAllActions();
			}
			catch
			{
			}

			MapLocationTapped(mapLocations[tappedLocationIndex]);
		}

		public CCPoint GetMapLocationById(string locationId)
		{
			QuestSystemLocation loc = mapLocations.FirstOrDefault(x => x.LocationId == locationId);
			if (loc != null)
			{
				// Returns the already translated panel position, or CCPoint.Zero when no location
				// has that id.
				return loc.LocationOnMap;
			}

			return CCPoint.Zero;
		}
		
		#endregion METHODS
	}
}
