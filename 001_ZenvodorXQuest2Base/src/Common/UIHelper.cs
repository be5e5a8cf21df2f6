/*
 * Static helpers shared by the UI code. The button builders are a chain of overloads: each fills
 * in one default and passes it on to the version with every parameter. PlayEffect returns -1
 * instead of throwing when sound is off in the settings or the audio engine fails. The other
 * helpers run fade actions on nodes and load a texture through several loaders in turn, ending
 * with a 2x2 solid-color texture. The text helpers normalize line breaks and guard string.Format,
 * and CI strips known image folder prefixes, which the button builder uses to pick how to load the
 * background.
 */
using System;
using Cocos2D;
using CocosDenshion;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Zenvodor.XQuest2Base.Scenes.Controls;

namespace Zenvodor.XQuest2Base.Common
{
	public class UIHelper
	{
		/// <summary>
		/// The one size value is used as both width and height, and the title is a single space.
		/// </summary>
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
			// The defaults are 35 for the label padding percentage and no right alignment.
			return CreateFixedSizeButton (bgSprite, w, h, x, y, text, 35, false);
		}
		public static CDControlButton CreateFixedSizeButton (string bgSprite, float w, float h, float x, float y, string text, float labelPaddingPct, bool isRightAlign)
		{
			// Passes 0 as the label scale, and CDControlButton decides how to treat it.
			return CreateFixedSizeButton (bgSprite, w, h, x, y, text, labelPaddingPct, isRightAlign, 0);
		}
		public static CDControlButton CreateFixedSizeButton (string bgSprite, float w, float h, float x, float y, string text, float labelPaddingPct, bool isRightAlign, float labelScale)
		{
			// CI returns its input unchanged unless the path starts with a known folder prefix, so
			// a changed name means a bare frame name. For example, "game/items/sword.png" becomes
			// "sword.png" and takes the sprite-frame branch, while "ui/btn.png" stays the same and
			// is loaded as a file; string != here compares values, not references.
			string sprName = UIHelper.CI (bgSprite);
			CCScale9Sprite backgroundImage = null;
			if (bgSprite != sprName) {
				backgroundImage = new CCScale9SpriteFrame (sprName);
			} else {
				backgroundImage = new CCScale9SpriteFile (bgSprite);
			}
			backgroundImage.CapInsets = new CCRect (0, 0, backgroundImage.ContentSize.Width, backgroundImage.ContentSize.Height);

			// This is the same font file as XQConsts.FONT_SINGLE_LINE, written here as a literal,
			// so changing the constant does not change buttons.
			var textTTF = new CCLabelBMFont (text, "fonts/std-main-font-export.fnt");

			CDControlButton btn = new CDControlButton (textTTF, backgroundImage, w, h, labelPaddingPct, isRightAlign, labelScale);
			btn.AnchorPoint = new CCPoint (0.5f, 0.5f);
			btn.Position = new CCPoint (x, y);
			// The normal and selected states get the same title color, so selecting the button
			// leaves the text color unchanged.
			btn.SetTitleColorForState (new CCColor3B (247, 184, 14), CCControlState.Normal);
			btn.SetTitleColorForState (new CCColor3B (247, 184, 14), CCControlState.Selected);
			return btn;
		}
		public static int PlayEffect (string effectFile)
		{
			return PlayEffect (effectFile, false);
		}
		/// <summary>
		/// Returns the engine's effect id for a later StopEffect, or -1 when sound is off in the
		/// settings or playback throws.
		/// </summary>
		public static int PlayEffect (string effectFile, bool loop)
		{			
			try {
				if (XQContext.Settings.IsSoundOn) {
					return CCSimpleAudioEngine.SharedEngine.PlayEffect (effectFile, loop);
				}
			} catch (Exception ex) {
				CCLog.Log ("Error playing sound: " + effectFile + " - " + ex);
			}
			return -1;
		}
		/// <summary>
		/// Any exception is logged and not rethrown, so passing an id such as -1 cannot break the
		/// caller.
		/// </summary>
		public static void StopEffect (int soundId)
		{			
			try {
				CCSimpleAudioEngine.SharedEngine.StopEffect (soundId);
			} catch (Exception ex) {
				CCLog.Log ("Error stopping sound: " + soundId + " - " + ex);
			}
		}
		public static void FadeOutAndRemove (CCNode node)
		{
			// The sequence removes the node from its parent only after the 0.7-second fade has
			// finished.
			var fo = new CCFadeOut (0.7f);
			var removeSelf = new CCRemoveSelf (true);
			var seq = new CCSequence (fo, removeSelf);
			node.RunAction (seq);
		}
		public static void FadeIn (CCNodeRGBA node)
		{
			// Opacity is set to 0 first, so the 0.6-second fade starts from fully transparent even
			// if the node was already visible.
			node.Opacity = 0;
			var fo = new CCFadeIn (0.6f);
			node.RunAction (fo);
		}
		/// <summary>
		/// Tries four loaders in order: the shared texture cache, a new CCTexture2D, the Cocos2D
		/// content manager, then the game's XNA content manager. The first texture that is not null
		/// is returned, and each exception is swallowed, so a failing loader just hands over to the
		/// next one.
		/// </summary>
		public static Texture2D ForceLoadTexture (string fileName)
		{
			try {
				CCTexture2D test = CCTextureCache.SharedTextureCache.AddImage (fileName);
				if (test != null && test.XNATexture != null) {
					return test.XNATexture;
				}
			} catch {
			}

			try {
				CCTexture2D test = new CCTexture2D ();
				if (test.InitWithFile (fileName) && test.XNATexture != null) {
					return test.XNATexture;
				}
			} catch {
			}

			try {
				Microsoft.Xna.Framework.Graphics.Texture2D test = CCContentManager.SharedContentManager.TryLoad<Texture2D> (fileName, false);
				if (test != null) {
					return test;
				}
			} catch {
			}

			try {
				Microsoft.Xna.Framework.Graphics.Texture2D test = CCApplication.SharedApplication.Game.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D> (fileName);
				if (test != null) {
					return test;
				}
			} catch {
			}

			// Create dummy texture
			try {
				// When every loader fails, a small solid texture is returned so the caller still
				// has something to draw; a name ending in "ground" gets its own fill color.
				Color color = new Color (198, 118, 31, 255);
				if (fileName != null && fileName.EndsWith ("ground")) {
					color = new Color (125, 48, 25, 255);
				}
				// Holds one color per pixel of the 2x2 texture created below.
				Microsoft.Xna.Framework.Color[] colors = new Microsoft.Xna.Framework.Color[4];
				for (int i = 0; i < colors.Length; i++) {
					colors [i] = color;
				}

				Microsoft.Xna.Framework.Graphics.Texture2D texture = new Microsoft.Xna.Framework.Graphics.Texture2D (CCApplication.SharedApplication.GraphicsDevice, 2, 2, false, SurfaceFormat.Color);
				texture.SetData<Microsoft.Xna.Framework.Color> (colors);

				return texture;
			} catch {
			}

			// Reached only if creating the fallback texture itself throws.
			return null;
		}
		/// <summary>
		/// Gives every node both scales of the node with the smallest ScaleX, so the Y scale comes
		/// from that node and is not the smallest ScaleY. Example: (2,3), (1.5,4) and (1.8,1) all
		/// become (1.5,4). An empty array changes nothing. Because 0 also means "not set yet", a
		/// node whose ScaleX is 0 is replaced as the minimum by the next node.
		/// </summary>
		public static void NormalizeScales (params CCNode[] nodes)
		{
			float minScaleX = 0;
			float minScaleY = 0;
			foreach (CCNode node in nodes) {
				if (minScaleX == 0 || node.ScaleX < minScaleX) {
					minScaleX = node.ScaleX;
					minScaleY = node.ScaleY;
				}
			}
			foreach (CCNode node in nodes) {
				node.ScaleX = minScaleX;
				node.ScaleY = minScaleY;
			}
		}
		public static string FormatStringForUI (string value)
		{
			// A null value becomes a single space.
			if (value != null) {
				value = value.Replace (Environment.NewLine, "\n");
				// This matters when Environment.NewLine is "\n": the first Replace then does
				// nothing, and CRLF pairs in the text would otherwise stay.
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
			// Each newline gets a space on both sides, and this suffix adds three more line breaks
			// made of "||" tokens. For example, "a\nb" becomes "a \n b || \n || || \n || || \n ".
			value += " || \n || || \n || || \n ";
			return value;
		}
		public static string CI (string imagePath)
		{
			// Calling StartsWith on a null path throws. Replace removes every occurrence of the
			// matched prefix, not only the leading one. "game/tileset_snow/" does not start with
			// "game/tileset/", so the order of the checks does not hide it.
			if (imagePath.StartsWith ("game/items/")) {
				imagePath = imagePath.Replace ("game/items/", "");

			} else if (imagePath.StartsWith ("game/tileset/")) {
				imagePath = imagePath.Replace ("game/tileset/", "");

			} else if (imagePath.StartsWith ("game/tileset_snow/")) {
				imagePath = imagePath.Replace ("game/tileset_snow/", "");				
			}
			return imagePath;
		}
		/// <summary>
		/// If string.Format throws, for example when a placeholder index is higher than the number
		/// of arguments, the unformatted string is returned instead.
		/// </summary>
		public static string FormatString (string value, params object[] parameters)
		{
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
				// The getter always returns true.
				return true;
			}
		}
	}
}
