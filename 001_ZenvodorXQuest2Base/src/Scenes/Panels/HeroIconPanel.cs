/*
 * Builds a hero portrait node: a hidden highlight frame and a scaled hero icon, both centered on
 * an inner panel, in one of two modes. When isHeroList is false, the panel is a fixed-size button
 * that raises HeroIconTapped with the hero and its index unless the button is disabled, and the
 * hero's level is drawn over the icon. When isHeroList is true, the panel is a plain node that
 * slides right while selected. The constructor builds the contents before it sets IsSelected,
 * because UpdateSelected uses frameSelectedIcon and mainPanel.
 */
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Zenvodor.XQuest2Base.Common;

namespace Zenvodor.XQuest2Base.Scenes.Panels
{
	public class HeroIconPanel : CCNode
	{
		public delegate void HeroIconTappedDelegate(HeroIconPanel sender, Hero item, int idx);
		public event HeroIconTappedDelegate HeroIconTapped;

		public int HeroIndex { get; set; }

		/// <summary>
		/// Setting the current value again does nothing; a real change shows or hides the frame
		/// and, in list mode, moves the panel.
		/// </summary>
		public bool IsSelected {
			get {
				return _isSelected;
			}
			set {
				if (_isSelected != value) {
					_isSelected = value;

					UpdateSelected ();
				}
			}
		}

		Hero hero;

		CCSprite frameSelectedIcon;
		bool _isSelected;
		bool isHeroList;

		CCNode mainPanel;

		public HeroIconPanel (Hero hero, int idx, bool isHeroList, bool isSelected, CCSize size, bool isButtonDisabled)
		{
			this.hero = hero;
			this.isHeroList = isHeroList;
			this.HeroIndex = idx;
			this.ContentSize = size;

			CreateContents (isButtonDisabled);

			// If isSelected is false, the setter sees no change and skips UpdateSelected, which is
			// harmless because the frame starts hidden and the panel starts centered.
			IsSelected = isSelected;
		}

		void CreateContents (bool isButtonDisabled)
		{
			AnchorPoint = new CCPoint (0.5f, 0.5f);

			if (!isHeroList) {
				mainPanel = UIHelper.CreateFixedSizeButton ("backgrounds/bg-empty", ContentSize.Width, ContentSize.Height, ContentSize.Width / 2f, ContentSize.Height / 2f);
				mainPanel.ContentSize = ContentSize;
				// Both branches cast mainPanel to CCControlButton, relying on
				// CreateFixedSizeButton having produced one; a disabled button never gets the tap
				// handler.
				if (isButtonDisabled) {
					((CCControlButton)mainPanel).Enabled = false;
				} else {
					((CCControlButton)mainPanel).OnButtonTap += HeroIconPanel_OnButtonTap;
				}
				AddChild (mainPanel);
			} else {
				mainPanel = new CCNode ();
				mainPanel.ContentSize = ContentSize;
				mainPanel.AnchorPoint = new CCPoint (0.5f, 0.5f);				
				mainPanel.Position = new CCPoint (ContentSize.Width / 2f, ContentSize.Height / 2f);
				AddChild (mainPanel);
			}
				
			// In list mode the frame is 10% larger than the panel so it shows around the icon; for
			// example, a 100-wide panel and a 200-wide sprite give ScaleX 110/200 = 0.55.
			float frameAdjust = isHeroList ? 1.1f : 1f;
			frameSelectedIcon = new CCSprite(UIHelper.CI("game/controls/tl_char_highlight"));
			frameSelectedIcon.ScaleX = ContentSize.Width * frameAdjust / frameSelectedIcon.ContentSize.Width;
			frameSelectedIcon.ScaleY = ContentSize.Height * frameAdjust / frameSelectedIcon.ContentSize.Height;
			frameSelectedIcon.Visible = false;
			frameSelectedIcon.Position = new CCPoint (ContentSize.Width / 2f, ContentSize.Height / 2f);
			mainPanel.AddChild (frameSelectedIcon);

			float iconAdjust = isHeroList ? 0.98f : 0.9f;
			CCSprite heroSprite = new CCSprite(UIHelper.CI(hero.GetIconFile()));
			heroSprite.ScaleX = ContentSize.Width * iconAdjust / heroSprite.ContentSize.Width;
			heroSprite.ScaleY = ContentSize.Height * iconAdjust / heroSprite.ContentSize.Height;
			heroSprite.Position = new CCPoint (ContentSize.Width / 2f, ContentSize.Height / 2f);
			mainPanel.AddChild (heroSprite);

			// en modo equipo ponemos nivel
			if (!isHeroList) {
				// The label's fit box comes from the icon's pixel size: half its width and 17% of
				// its height.
				float lw = heroSprite.ContentSizeInPixels.Width * 0.5f;
				float lh = heroSprite.ContentSizeInPixels.Height * 0.17f;
				var lblLevel = new CCLabelBMFontFit (hero.CharLevel.ToString (), "fonts/std-main-font-export.fnt", lw, lh);
				lblLevel.AnchorPoint = new CCPoint (0.5f, 0f);
				lblLevel.Position = new CCPoint (ContentSize.Width / 2f, ContentSize.Height * 0.08f);
				lblLevel.Color = new CCColor3B (238, 226, 27);
				lblLevel.Opacity = 150;
				mainPanel.AddChild (lblLevel);
			}
		}

		void HeroIconPanel_OnButtonTap (object sender)
		{
			if (HeroIconTapped != null)
				HeroIconTapped (this, hero, HeroIndex);
		}

		void UpdateSelected ()
		{
			frameSelectedIcon.Visible = _isSelected;

			if (isHeroList) {
				// While selected, the panel shifts right by 15% of the width; with width 80 its x
				// goes from 40 to 52.
				mainPanel.Position = new CCPoint (ContentSize.Width / 2f + (_isSelected ? ContentSize.Width * 0.15f : 0), ContentSize.Height / 2f);
			}
		}
	}
}
