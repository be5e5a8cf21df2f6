/*
 * Draws one square rune slot of side wh with its origin at the bottom-left corner. A null rune
 * shows only the empty tower holder image. Otherwise the rune image is centred at 90% of the slot
 * width and the holder frame is added after it, so the frame is drawn on top. Every image is
 * scaled by width only.
 */
using Microsoft.Xna.Framework;

using Cocos2D;

using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Cards;

namespace Zenvodor.XQuest2Base.Scenes.TowerHub
{
	public class TowerHubRuneItem : CCNode
	{
		/// <summary>
		/// Size, position and anchor are set before CreateContents, which scales the images from
		/// ContentSize.
		/// </summary>
		public TowerHubRuneItem (GameCardItem runeItem, float x, float y, float wh)
		{
			ContentSize = new CCSize(wh, wh);
			Position = new CCPoint(x, y);
			AnchorPoint = new CCPoint(0, 0);
			
			CreateContents(runeItem);
		}
		
		private void CreateContents(GameCardItem runeItem)
		{
			if(runeItem == null) //empty
			{
				CCSprite cardSpr = new CCSprite(UIHelper.CI("controls/tower-rune-holder"));
				
				cardSpr.Scale = ContentSize.Width / cardSpr.ContentSize.Width;
				cardSpr.AnchorPoint = new CCPoint(0, 0);
				cardSpr.Position = new CCPoint(0, 0);				
				
				AddChild(cardSpr);
				return;
			}
			
			CCSprite itemSpr = new CCSprite (UIHelper.CI (runeItem.GetImageFileName()));
			itemSpr.Scale = (ContentSize.Width * 0.9f) / itemSpr.ContentSize.Width;
			itemSpr.AnchorPoint = new CCPoint(0.5f, 0.5f);
			itemSpr.Position = new CCPoint(ContentSize.Width / 2 , ContentSize.Height / 2);
			AddChild (itemSpr);
					
			CCSprite holderSpr = new CCSprite(UIHelper.CI("controls/item-icon-holder-noshadow"));
			holderSpr.Scale = ContentSize.Width / holderSpr.ContentSize.Width;
			holderSpr.AnchorPoint = new CCPoint(0, 0);
			holderSpr.Position = new CCPoint(0, 0);
			AddChild(holderSpr);
		}
		
	}
}
