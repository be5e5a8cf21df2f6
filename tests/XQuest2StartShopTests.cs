/*
 * Exercises the city's shops, the heroes hub, the market and the rune tower, mostly from a city
 * reached with XQuest2StartAdventureTests.ToCity and seeded with 2000 gold so purchases can
 * succeed. Buying and selling in each shop both go through the buttonAction handler followed by
 * the shared Confirm. Assertions read the slot's gold, equipment and spell lists straight from
 * XQContext. Market tests tap Purchase with no payment completed, then check that no gold is
 * credited and nothing is unlocked, including after a restart.
 */
using System.Linq;
using Cocos2D;
using Xunit;
using Zenvodor.XQuest2Base;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.City;
using Zenvodor.XQuest2Base.Scenes.HeroesHub;
using Zenvodor.XQuest2Base.Scenes.IAP;
using Zenvodor.XQuest2Base.Scenes.ShopEquip;

namespace Zenvodor.Tests
{
	public class XQuest2StartShopTests
	{
		// In the blacksmith, with the weapons shown: the first weapon, bought with the hero's gold.
		private static void BuyFirstWeapon()
		{
			// The caller must be on the city scene, since the equipment market button is looked up
			// on the running scene. The test is left in the shop afterwards.
			XQuest2Start.Go<ShopEquipScene>("btnEquipMarket_OnButtonTap");
			XQuest2Start.Tap("buttonAction_OnButtonTap");
			XQuest2StartAdventureTests.Confirm();
		}

		[Fact]
		public void ShopEquip_BuyThenSell_GoldGoesDownThenUp()
		{
			using (var g = new XQuest2Start())
			{
				XQuest2StartAdventureTests.ToCity(g, gold: 2000);
				// The gold is read after ToCity rather than assumed, then expected to drop by
				// exactly the weapon's GoldCost.
				int gold = XQContext.Slot.PlayerGold;
				BuyFirstWeapon();
				Assert.Single(XQContext.Slot.Equipments);
				int cost = XQContext.Slot.Equipments[0].GoldCost;
				Assert.Equal(gold - cost, XQContext.Slot.PlayerGold);
				// Tag 1 picks the tab where buttonAction sells. Selling returns some gold, so the
				// result is only checked to be above gold - cost.
				XQuest2Start.Tap("btn_OnButtonTap", b => b.Tag == 1);
				XQuest2Start.Tap("buttonAction_OnButtonTap");
				XQuest2StartAdventureTests.Confirm();
				Assert.Empty(XQContext.Slot.Equipments);
				Assert.True(XQContext.Slot.PlayerGold > gold - cost);
			}
		}

		[Fact]
		public void HeroesHub_StatisticsThenEquipAndUnequipThenSpells()
		{
			using (var g = new XQuest2Start())
			{
				XQuest2StartAdventureTests.ToCity(g, gold: 2000);
				BuyFirstWeapon();
				XQuest2Start.Go<CityScene>("OnBackButtonTap");
				XQuest2Start.Go<HeroesHubScene>("btnHeroes_OnButtonTap");
				Assert.NotNull(GameDriver.Find<Zenvodor.XQuest2Base.Scenes.Panels.CharDetailsPanel>());
				var weapon = XQContext.Slot.Equipments[0];
				// The hero is the first one the weapon allows. Its index in Slot.Heroes is also
				// the cell tapped in HeroesListPanel, so the two orders must match.
				int idx = XQContext.Slot.Heroes.FindIndex(h => weapon.IsHeroAllowed(h.HeroType));
				var hero = XQContext.Slot.Heroes[idx];
				XQuest2Start.TapCell(idx, "HeroesListPanel");
				XQuest2Start.Tap("btn_OnButtonTap", b => b.Tag == 1);
				// Cell 0 is the only weapon owned. The first buttonAction equips it, checked by
				// AssignedCardId on the hero's own list, and the second unequips it.
				XQuest2Start.TapCell(0, "EquipmentListPanel");
				XQuest2Start.Tap("buttonAction_OnButtonTap");
				Assert.Equal(weapon.AssignedCardId, Assert.Single(hero.Equipments).AssignedCardId);
				XQuest2Start.Tap("buttonAction_OnButtonTap");
				Assert.Empty(hero.Equipments);
				XQuest2Start.Tap("btn_OnButtonTap", b => b.Tag == 2);
				Assert.NotNull(GameDriver.Find<HeroesHubSpellsPanel>());
			}
		}

		[Fact]
		public void ShopSpells_BuyThenSell()
		{
			using (var g = new XQuest2Start())
			{
				XQuest2StartAdventureTests.ToCity(g, gold: 2000);
				XQuest2Start.Go<Zenvodor.XQuest2Base.Scenes.ShopSpells.ShopSpellsScene>("btnSpellsMarket_OnButtonTap");
				XQuest2Start.Tap("buttonAction_OnButtonTap");
				XQuest2StartAdventureTests.Confirm();
				Assert.Single(XQContext.Slot.Spells);
				// Here the remaining gold is compared with the literal 2000 given to ToCity.
				Assert.Equal(2000 - XQContext.Slot.Spells[0].GoldCost, XQContext.Slot.PlayerGold);
				XQuest2Start.Tap("btn_OnButtonTap", b => b.Tag == 1);
				XQuest2Start.Tap("buttonAction_OnButtonTap");
				XQuest2StartAdventureTests.Confirm();
				Assert.Empty(XQContext.Slot.Spells);
			}
		}

		// With no gold, buying asks to go to the gold market; a gold pack bought there is not paid for, so the gold stays at 0.
		[Fact]
		public void NotEnoughGold_LeadsToTheGoldPacks_AnUnpaidPackGivesNoGold()
		{
			using (var g = new XQuest2Start())
			{
				// With no gold argument, PlayerGold stays at 0, so the purchase fails and its
				// prompt offers the market instead.
				XQuest2StartAdventureTests.ToCity(g);
				XQuest2Start.Go<ShopEquipScene>("btnEquipMarket_OnButtonTap");
				XQuest2Start.Tap("buttonAction_OnButtonTap");
				Assert.Empty(XQContext.Slot.Equipments);
				XQuest2Start.Go<IAPScene>("btnConfirm_OnButtonTap");
				// The Purchase button appears only once the product list is shown, so the test
				// waits for it before reading the details panel.
				Assert.True(GameDriver.Until(() => XQuest2Start.Button("buttonPurchase_OnButtonTap") != null, 5));
				var details = GameDriver.Find<Zenvodor.XQuest2Base.Scenes.Panels.IAPItemDetailsPanel>();
				// Taps at most the first five cells until the panel shows an id starting with
				// aq2_goldpack. The assert after the loop fails if none did.
				for (int i = 0; i < 5 && !details.Product.ProductId.StartsWith("aq2_goldpack"); i++)
					XQuest2Start.TapCell(i, "IAPListPanel");
				Assert.StartsWith("aq2_goldpack", details.Product.ProductId);
				XQuest2Start.Tap("buttonPurchase_OnButtonTap");
				Assert.Equal(0, XQContext.Slot.PlayerGold);
				Assert.IsType<IAPScene>(CCDirector.SharedDirector.RunningScene);
			}
		}

		// The market lists the packs that the store gives; a purchase the store does not see paid leaves everything locked.
		[Fact]
		public void Market_ProductListFromTheStore_AnUnpaidPurchaseUnlocksNothing()
		{
			using (var g = new XQuest2Start())
			{
				// This test needs no city and opens the market straight from the main menu.
				XQuest2Start.Go<IAPScene>("btnMarket_OnButtonTap");
				Assert.True(GameDriver.Until(() => XQuest2Start.Button("buttonPurchase_OnButtonTap") != null, 5));
				string product = GameDriver.Find<Zenvodor.XQuest2Base.Scenes.Panels.IAPItemDetailsPanel>().Product.ProductId;
				Assert.True(IAPHelper.IsProductDurable(product));
				XQuest2Start.Tap("buttonPurchase_OnButtonTap");
				// The first product shown is durable, yet an unpaid purchase is not counted. The
				// unlocked list stays empty, even after the restart reloads it.
				Assert.False(XQContext.IsProductPurchased(product));
				Assert.Empty(XQContext.UnlockedItems.IAPProducts);
				g.Restart();
				Assert.Empty(XQContext.UnlockedItems.IAPProducts);
			}
		}

		// Runes 1 to 5 complete the pyramid's first row: its bonus is shown, the other rows are incomplete.
		[Fact]
		public void TowerOfRunes_ShowsTheCompletedRowsAndTheirBonus()
		{
			using (var g = new XQuest2Start())
			{
				XQuest2StartAdventureTests.ToCity(g, runes: 5);
				XQuest2Start.Go<Zenvodor.XQuest2Base.Scenes.TowerHub.TowerHubScene>("btnTower_OnButtonTap");
				// The labels are read from every node of the running scene. Four of them must
				// carry the incomplete text, one for each row after the first.
				var rows = GameDriver.Nodes(CCDirector.SharedDirector.RunningScene).OfType<CCLabelBMFont>().Select(l => l.Text).ToList();
				Assert.Contains(XCardsRes.runeLevel1Desc, rows);
				Assert.Equal(4, rows.Count(t => t == XCardsRes.runeIncompleteDesc));
				XQuest2Start.Go<CityScene>("OnBackButtonTap");
			}
		}
	}
}
