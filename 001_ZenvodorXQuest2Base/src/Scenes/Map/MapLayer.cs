/*
 * Shows the world map as a scrollable, zoomable MapPanel inside a CCScrollView, centred on the
 * save slot's current location. Tapping a location stores it in XQContext and the slot, saves the
 * slot, and navigates to a CityScene. Back presses first close an open help panel and then go to
 * the map panel; they fall to the base class only if neither handles them. Help messages appear
 * once per code, and closing "worldmap1" leads into "worldmap2".
 */
using System;
using System.Linq;

using Cocos2D;

using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Panels;
using Zenvodor.XQuest2Base.Domain.QuestSystem;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Scenes.City;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Scenes.IAP;

namespace Zenvodor.XQuest2Base.Scenes.Map
{
    public class MapLayer : BaseTitleBarLayer
    {
        private CCScrollView scrollView;
        private MapPanel mapPanel;
        private GameHelpPanel helpPanel;

        /// <summary>
        /// CreateMapContent must run before CenterOnCurrentLocation, which reads both mapPanel and
        /// scrollView.
        /// </summary>
        public MapLayer()
        {
            CreateStdTitleBar(true);
            CreateMapContent();
            CenterOnCurrentLocation();

            if (XQContext.TmpShowHelpOnMap == true)
            {
                CheckHelpMessage("worldmap1");
            }
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // Clears any quest or location left over from an earlier visit each time the layer is
            // entered.
            XQContext.TmpQuestLocation = null;
            XQContext.TmpQuest = null;
        }

        public override void OnBackButtonTap(object sender)
        {
            if (BackButtonPressed() == false)
            {
                base.OnBackButtonTap(sender);
            }
        }

        /// <summary>
        /// Returns true when the press was handled. An open help panel takes priority over the map
        /// panel.
        /// </summary>
        public bool BackButtonPressed()
        {
            if (helpPanel != null)
            {
                helpPanel.Close();
                return true;
            }
            else if (mapPanel.BackButtonPressed() == true)
            {
                return true;
            }
            return false;
        }

        private void CreateMapContent()
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;
            float winW = winSize.Width;
            float winH = winSize.Height;
            CCSize viewSize = new CCSize(winW, winH);

            scrollView = new CCScrollView(viewSize);
            scrollView.Direction = CCScrollViewDirection.Both;
            scrollView.AnchorPoint = new CCPoint(0, 1);
            scrollView.Bounceable = false;
            scrollView.ClippingToBounds = true;

            // Zoom is limited to between 70% and 100% of the map size.
            scrollView.MinScale = 0.7f;
            scrollView.MaxScale = 1f;
            scrollView.ZoomScale = 1f;

            mapPanel = new MapPanel(this);
            mapPanel.MapLocationTapped += mapPanel_MapQuestTapped;
            scrollView.AddChild(mapPanel);
            // This resets the anchor set above, so the scroll view's final anchor is (0,0). Its
            // content size matches the map panel.
            scrollView.AnchorPoint = new CCPoint(0, 0);
            scrollView.ContentSize = mapPanel.ContentSizeInPixels;
            scrollView.Position = new CCPoint(0, 0);
            this.AddChild(scrollView);
        }

        private void mapPanel_MapQuestTapped(QuestSystemLocation location)
        {
            try
            {
                // Taps that arrive during a scene transition are ignored, so one tap cannot start
                // a second navigation.
                if (IsInTransition == false)
                {
                    XQContext.TmpQuestLocation = location;
                    // Storing the location in the slot lets the next map visit centre on it.
                    XQContext.Slot.CurrentLocationId = location.LocationId;
                    XQContext.SaveCurrentSlot();

                    CityScene cityScene = new CityScene();

                    this.NavigateTo(cityScene, true);
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        public void CenterOnCurrentLocation()
        {
            try
            {
                string locId = XQContext.Slot.CurrentLocationId;
                if (string.IsNullOrEmpty(locId))
                {
                    // A slot with no stored location falls back to "loc001".
                    locId = "loc001";
                }

                CCPoint mapLocPos = mapPanel.GetMapLocationById(locId);
                CCSize winSize = CCDirector.SharedDirector.WinSize;
                // Example: in a 1024x768 window the centre is (512,384). A location at (900,200)
                // gives an offset of (-388,184), which puts that location at the screen centre.
                float centerOffsetX = winSize.Center.X - mapLocPos.X;
                float centerOffsetY = winSize.Center.Y - mapLocPos.Y;

                this.scrollView.SetContentOffset(new CCPoint(centerOffsetX, centerOffsetY));
            }
            catch (Exception ex)
            {
                CCLog.Log("Error center on location: " + ex);
            }
        }

        public void OpenMarketplace()
        {
            IAPScene iapScene = new IAPScene(IAPLayer.IAPLayerModes.Durable);
            this.NavigateTo(iapScene, true);
        }

        private void CheckHelpMessage(string helpCode)
        {
            try
            {
                // The code is recorded and saved as soon as the panel is shown, not when it
                // closes.
                if (XQContext.HelpMsgs.DisplayedMessagesCodes.Contains(helpCode) == false)
                {
                    helpPanel = new GameHelpPanel(helpCode, 10, 90, 80, 70);
                    helpPanel.PanelClosed += new Action<string>(helpPanel_PanelClosed);

                    // The very high z-order keeps the help panel above the scroll view.
                    this.AddChild(helpPanel, 99999);

                    UIHelper.PlayEffect("sounds/sfx/sfx_game_help");
                    XQContext.HelpMsgs.DisplayedMessagesCodes.Add(helpCode);
                    XQContext.HelpMsgs.Save();
                }
            }
            catch (Exception ex)
            {
                CCLog.Log("Error showing help: " + ex);
            }
        }

        void helpPanel_PanelClosed(string helpCode)
        {
            // Clearing the field lets later back presses reach the map panel again.
            helpPanel = null;

            if (helpCode == "worldmap1")
            {
                CheckHelpMessage("worldmap2");
            }
        }
    }
}
