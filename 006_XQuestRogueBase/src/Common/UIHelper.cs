/*
 * Shared UI helpers. A chain of CreateFixedSizeButton overloads fills in defaults (a blank title,
 * 35% label padding, centred, fitted scale, amber title) and ends in one private builder. The rest
 * refresh lists, play sounds only when the sound setting is on, equalise node scales, and prepare
 * text for labels.
 */
using System;
using Cocos2D;
using CocosDenshion;
using Zenvodor.XQuestRogueBase.Scenes.Controls;

namespace Zenvodor.XQuestRogueBase.Common
{
	public class UIHelper
	{
		public static CDControlButton CreateSquareSizeButton (string bgSprite, float wh, float x, float y)
		{
			return CreateFixedSizeButton (bgSprite, wh, wh, x, y, " ");
		}
		public static CDControlButton CreateFixedSizeButton (string bgSprite, float w, float h, float x, float y)
		{
			return CreateFixedSizeButton (bgSprite, w, h, x, y, " ");
		}
		public static CDControlButton CreateFixedSizeButton (string bgSprite, float w, float h, float x, float y, string text)
		{
			return CreateFixedSizeButton (bgSprite, w, h, x, y, text, 35, false);
		}
		public static CDControlButton CreateFixedSizeButton (string bgSprite, float w, float h, float x, float y, string text, float labelPaddingPct, bool isRightAlign)
		{
			return CreateFixedSizeButton (bgSprite, w, h, x, y, text, labelPaddingPct, isRightAlign, 0);
		}
		public static CDControlButton CreateFixedSizeButton (string bgSprite, float w, float h, float x, float y, string text, float labelPaddingPct, bool isRightAlign, float labelScale)
		{
			return CreateFixedSizeButton (bgSprite, w, h, x, y, text, labelPaddingPct, isRightAlign, labelScale, new CCColor3B (247, 184, 14));
		}
		/// <summary>
		/// Selected look of the toggle buttons: same button, the title in white.
		/// </summary>
		public static CDControlButton CreateSelectedFixedSizeButton (string bgSprite, float w, float h, float x, float y, string text)
		{
			return CreateFixedSizeButton (bgSprite, w, h, x, y, text, 35, false, 0, new CCColor3B (255, 255, 255));
		}
		private static CDControlButton CreateFixedSizeButton (string bgSprite, float w, float h, float x, float y, string text, float labelPaddingPct, bool isRightAlign, float labelScale, CCColor3B titleColor)
		{
			// CI strips a game/items/ or game/tileset/ prefix. When it changed the name, the image
			// is taken as a sprite frame under the short name; otherwise it is loaded as a file by
			// the full path.
			string sprName = UIHelper.CI (bgSprite);
			CCScale9Sprite backgroundImage = null;
			if (bgSprite != sprName) {
				backgroundImage = new CCScale9SpriteFrame (sprName);
			} else {
				backgroundImage = new CCScale9SpriteFile (bgSprite);
			}
			// Cap insets covering the whole image leave no fixed border, so the image is stretched
			// as a whole to the button size.
			backgroundImage.CapInsets = new CCRect (0, 0, backgroundImage.ContentSize.Width, backgroundImage.ContentSize.Height);

			var textTTF = new CCLabelBMFont (text, XQConsts.FONT_SINGLE_LINE);

			CDControlButton btn = new CDControlButton (textTTF, backgroundImage, w, h, labelPaddingPct, isRightAlign, labelScale);
			btn.AnchorPoint = new CCPoint (0.5f, 0.5f);
			btn.Position = new CCPoint (x, y);
			// The same colour is set for Normal and Selected, so the title keeps its colour when
			// pressed.
			btn.SetTitleColorForState (titleColor, CCControlState.Normal);
			btn.SetTitleColorForState (titleColor, CCControlState.Selected);
			return btn;
		}
		/// <summary>
		/// Reloads the cells of a list keeping its scroll position.
		/// </summary>
		public static void RefreshList (CCTableView list)
		{
			if (list == null) {
				return;
			}
			// The offset is read before ReloadData and restored without animation afterwards, so
			// the list shows the same place after the reload.
			CCPoint offset = list.GetContentOffset ();
			list.ReloadData ();
			list.SetContentOffset (offset, false);
		}
		public static int PlayEffect (string effectFile)
		{
			return PlayEffect (effectFile, false);
		}
		public static int PlayEffect (string effectFile, bool loop)
		{
			try {
				// Returns -1 both when sound is off and when playback throws, so -1 stands for no
				// sound id.
				if (XQContext.Settings.IsSoundOn) {
					return CCSimpleAudioEngine.SharedEngine.PlayEffect (effectFile, loop);
				}
			} catch (Exception ex) {
				CCLog.Log ("Error playing sound: " + effectFile + " - " + ex);
			}
			return -1;
		}
		public static void StopEffect (int soundId)
		{
			try {
				CCSimpleAudioEngine.SharedEngine.StopEffect (soundId);
			} catch (Exception ex) {
				CCLog.Log ("Error stopping sound: " + soundId + " - " + ex);
			}
		}
		public static void NormalizeScales (params CCNode[] nodes)
		{
			// Zero marks an unset value. The first non-null node sets both values, and any later
			// node with a smaller ScaleX replaces them, ScaleY included. For example, scales (0.8,
			// 0.9) and (0.6, 1.0) both become (0.6, 1.0).
			float minScaleX = 0;
			float minScaleY = 0;
			// absent buttons (null) are left out
			foreach (CCNode node in nodes) {
				if (node == null) {
					continue;
				}
				if (minScaleX == 0 || node.ScaleX < minScaleX) {
					minScaleX = node.ScaleX;
					minScaleY = node.ScaleY;
				}
			}
			foreach (CCNode node in nodes) {
				if (node == null) {
					continue;
				}
				node.ScaleX = minScaleX;
				node.ScaleY = minScaleY;
			}
		}
		public static string FormatStringForUI (string value)
		{
			if (value != null) {
				// Environment.NewLine is replaced first, then any remaining \r\n, so both kinds of
				// line end become \n; null becomes a single space.
				value = value.Replace (Environment.NewLine, "\n");
				value = value.Replace ("\r\n", "\n");

				return value;
			}
			return " ";
		}
		public static string FormatLongText (string value)
		{
			value = FormatStringForUI (value);

			// Add two empty lines at the end
			value = value.Replace ("\n", " \n ");
			value += " || \n || || \n || || \n ";
			return value;
		}
		public static string CI (string imagePath)
		{
			// Only the first matching prefix is handled, and Replace removes that text wherever it
			// occurs in the path, not just at the start.
			if (imagePath.StartsWith ("game/items/")) {
				imagePath = imagePath.Replace ("game/items/", "");

			} else if (imagePath.StartsWith ("game/tileset/")) {
				imagePath = imagePath.Replace ("game/tileset/", "");
			}
			return imagePath;
		}
		public static string FormatString (string value, params object[] parameters)
		{
			// A format error, such as a placeholder with no matching argument, returns the pattern
			// unformatted instead of throwing.
			try {
				return string.Format (value, parameters);
			} catch {
				// Do nothing
			}
			return value;
		}
		/**
		 * Only one element can have control over Media playback at the time
		 */
		public static bool MediaGameHasControl {
			get {
				return true;
			}
		}
	}
}
