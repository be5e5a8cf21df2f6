/*
 * Maps store product ids to what they grant and sorts products into ad-removing, consumable and
 * custom groups. It also formats store listing data for display and reshapes the product list
 * shown in the market. ApplyProduct has two paths: a perks pack is merged into
 * XQContext.UnlockedItems and saved; any other product credits its gold to an adventure slot,
 * loading the first saved slot when none is active. Hero packs grant nothing here, because hero
 * availability is read from purchases by HeroStatsHelper.InitHeroIAP. IAPCustomProduct lets a
 * non-store listing be built locally and placed next to store products.
 */
using Cocos2D;
using Zenvodor.Common.Services.Store;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenvodor.XQuestRogueBase.Engine
{
    public class IAPHelper
    {
        public const string PRODUCT_HERO_PACK_1 = "aqa_heropack_01";
        public const string PRODUCT_HERO_PACK_2 = "aqa_heropack_02";
        public const string PRODUCT_ULTIMATE_PACK = "aqa_ultimatepack_01";
        public const string PRODUCT_PERKS_PACK_1 = "aqa_perkspack_01";
        public const string PRODUCT_PERKS_PACK_2 = "aqa_perkspack_02";
        public const string PRODUCT_PERKS_PACK_3 = "aqa_perkspack_03";
        public const string PRODUCT_FB_GOLD_PACK = "aqa_fbgoldpack_01";

        public static bool CheckForPendingProducts()
        {
            var result = false;

            return result;
        }

        public static bool ApplyProduct(string productId)
        {
            // A quantity of 0 means the product's default amount is used.
            return ApplyProduct(productId, 0);
        }

        /// <summary>
        /// Gives what the product holds: gold to the current adventure, or perk cards (quantity from a coupon when set).
        /// Hero packs unlock heroes through the unlocked items list (XQContext.IsProductPurchased).
        /// </summary>
        public static bool ApplyProduct(string productId, int productQty)
        {
            // A new pack instance each call, so overriding its count or storing it in the list
            // below never changes the defaults.
            IAPPerksPack perks = GetPerkByProduct(productId);
            if (perks != null)
            {
                if (XQContext.UnlockedItems == null)
                {
                    return false;
                }
                // A positive quantity (from a coupon) replaces the pack's default of 10 cards.
                if (productQty > 0)
                {
                    perks.PerksCount = productQty;
                }
                if (XQContext.UnlockedItems.PerksPacks == null)
                {
                    XQContext.UnlockedItems.PerksPacks = new List<IAPPerksPack>();
                }
                // Packs are merged by PerkType: a second purchase of the same type adds its count
                // and overwrites the value, so the list keeps at most one entry per type.
                IAPPerksPack existing = XQContext.UnlockedItems.PerksPacks.FirstOrDefault(x => x.PerkType == perks.PerkType);
                if (existing != null)
                {
                    existing.PerksCount += perks.PerksCount;
                    existing.PerksValue = perks.PerksValue;
                }
                else
                {
                    XQContext.UnlockedItems.PerksPacks.Add(perks);
                }
                XQContext.UnlockedItems.Save();
                return true;
            }

            // Only the first loadable slot is used.
            if (XQContext.Slot == null && XQContext.Slots != null && XQContext.Slots.HasLoadableSlot)
            {
                // the market opens from the main menu: the gold goes to the adventure that Continue loads
                XQContext.LoadSavedSlot(XQContext.Slots.FirstSlot);
            }
            if (XQContext.Slot != null)
            {
                var goldAmount = GetGoldAmountByProduct(productId);

                // The quantity overrides only products that carry gold. The gold pack with
                // quantity 500 grants 500, while a hero pack with any quantity still grants 0.
                if (productQty > 0 && goldAmount > 0)
                {
                    goldAmount = productQty;
                }

                if (goldAmount > 0)
                {
                    XQContext.Slot.PlayerGold += goldAmount;
                    // While a level is in progress its own gold total is raised as well, so the
                    // two stay in step before the slot is saved.
                    if (XQContext.Slot.LevelStatus != null)
                    {
                        XQContext.Slot.LevelStatus.PlayerGold += goldAmount;
                    }
                    XQContext.SaveCurrentSlot();
                }

                // Returns true whenever a slot is available, even for products that add no gold,
                // such as hero packs; it returns false only when no slot could be found.
                return true;
            }

            return false;
        }

        public static List<string> GetProductsRemovingAds()
        {
            return new List<string> { PRODUCT_HERO_PACK_1, PRODUCT_HERO_PACK_2, PRODUCT_ULTIMATE_PACK };
        }

        public static List<string> GetProductsConsumable()
        {
            return new List<string> { PRODUCT_PERKS_PACK_1, PRODUCT_PERKS_PACK_2, PRODUCT_PERKS_PACK_3, PRODUCT_FB_GOLD_PACK };
        }

        public static List<string> GetProductsCustom()
        {
            return new List<string> { PRODUCT_FB_GOLD_PACK };
        }

        public static bool IsProductRemovingAds(string productId)
        {
            return GetProductsRemovingAds().Contains(productId);
        }

        public static bool IsProductDurable(string productId)
        {
            // Any id outside the consumable list, including an unknown id, counts as durable.
            return !IsProductConsumable(productId);
        }

        public static bool IsProductConsumable(string productId)
        {
            return GetProductsConsumable().Contains(productId);
        }

        public static bool IsProductCustom(string productId)
        {
            return GetProductsCustom().Contains(productId);
        }

        public static int GetGoldAmountByProduct(string productId)
        {
            if (productId == PRODUCT_FB_GOLD_PACK)
            {
                return 2500;
            }

            return 0;
        }

        /// <summary>
        /// The perk cards of a perks pack product (a new pack each call), null for other products.
        /// </summary>
        public static IAPPerksPack GetPerkByProduct(string productId)
        {
            switch (productId)
            {
                // The three packs differ only in type and value; each holds 10 cards by default.
                case PRODUCT_PERKS_PACK_1: return new IAPPerksPack { PerkType = 1, PerksCount = 10, PerksValue = 1000 };
                case PRODUCT_PERKS_PACK_2: return new IAPPerksPack { PerkType = 2, PerksCount = 10, PerksValue = 2500 };
                case PRODUCT_PERKS_PACK_3: return new IAPPerksPack { PerkType = 3, PerksCount = 10, PerksValue = 6000 };
            }
            return null;
        }

        public static string GetProductCardImage(IAPPerksPack pack)
        {
            // A null pack falls back to the type-1 perk image.
            return "cards/perks/card-pk-perk" + (pack != null ? pack.PerkType : 1);
        }

        public static bool IsIAPAvailable()
        {
            return true;
        }

        public static string GetProductName(ProductListingBase product)
        {
            var result = product.Name;

            if (string.IsNullOrEmpty(result))
            {
                result = "???";
            }
            else if (result.IndexOf("(") > 0)
            {
                result = result.Substring(0, result.IndexOf("(")).Trim();
            }

            return result;
        }

        /// <summary>
        /// Name of a product by its id (coupons), from the store's listing when known.
        /// </summary>
        public static string GetProductName(string productId)
        {
            // Returns null for ids not listed here.
            switch (productId)
            {
                case PRODUCT_HERO_PACK_1: return "Heroes Pack 1";
                case PRODUCT_HERO_PACK_2: return "Heroes Pack 2";
                case PRODUCT_ULTIMATE_PACK: return "Ultimate Pack";
                case PRODUCT_PERKS_PACK_1: return "Perks Pack 1";
                case PRODUCT_PERKS_PACK_2: return "Perks Pack 2";
                case PRODUCT_PERKS_PACK_3: return "Perks Pack 3";
                case PRODUCT_FB_GOLD_PACK: return "Facebook Like";
            }
            return null;
        }

        public static string GetProductDescription(ProductListingBase product)
        {
            var result = product.Description;

            if (string.IsNullOrEmpty(result))
            {
                result = "???";
            }

            return result;
        }

        public static string GetProductIconFile(ProductListingBase product)
        {
            return "iap/" + product.ProductId;
        }

        public static string GetProductImageFile(ProductListingBase product)
        {
            return "iap/" + product.ProductId + "_big";
        }

        public static string GetProductPrice(ProductListingBase product)
        {
            if (string.IsNullOrEmpty(product.FormattedPrice))
            {
                return "???";
            }

            return product.FormattedPrice;
        }

        public static void RemoveUltimateRelatedProductsAndSort(List<ProductListingBase> products)
        {
            try
            {
                var ultimate = products.Where(x => x.ProductId == PRODUCT_ULTIMATE_PACK).FirstOrDefault();

                //remove related products if ultimate was already purchased before
                if (ultimate == null && XQContext.IsProductPurchased(PRODUCT_ULTIMATE_PACK))
                {
                    // Iterates backwards so that RemoveAt does not shift unvisited items into the
                    // current index.
                    for (var i = products.Count - 1; i >= 0; i--)
                    {
                        if (products[i].ProductId == PRODUCT_HERO_PACK_1 || products[i].ProductId == PRODUCT_HERO_PACK_2)
                        {
                            products.RemoveAt(i);
                        }
                    }
                }

                //move ultimate pack to top position
                for (var i = 0; i < products.Count; i++)
                {
                    if (products[i].ProductId == PRODUCT_ULTIMATE_PACK)
                    {
                        var item = products[i];
                        products.RemoveAt(i);
                        products.Insert(0, item);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the list may be left partly modified.
                CCLog.Log("Error removing products: " + ex);
            }
        }

        public static void AddCustomConsumableProducts(List<ProductListingBase> products)
        {
            var id = PRODUCT_FB_GOLD_PACK;

            //one time product only
            if (!XQContext.IsProductPurchased(id))
            {
                products.Insert(0, new IAPCustomProduct()
                {
                    ProductId = id,
                    Description = "Like our Facebook page! Get " + GetGoldAmountByProduct(id).ToString("#,##0") + " gold for your current adventure!",
                    Name = "Facebook Like",
                    FormattedPrice = "Free!"
                });
            }
        }
    }

    /// <summary>
    /// Every ProductListingBase property is overridden as a settable auto-property, so a listing
    /// can be filled in without the store.
    /// </summary>
    public class IAPCustomProduct : ProductListingBase
    {
        public override string FormattedPrice { get; set; }
        public override string Name { get; set; }
        public override string Description { get; set; }
        public override List<string> Keywords { get; set; }
        public override string ProductId { get; set; }
        public override string Tag { get; set; }
        public override Uri ImageUri { get; set; }
    }
}
