/*
 * Maps store product ids to game effects and to what the store screen shows. ApplyProduct credits
 * gold to the loaded save slot in XQContext and saves it, with gold amounts taken from a fixed id
 * table. The list methods sort ids into ad-removing, consumable, durable and custom groups. The
 * listing helpers fill blank names, descriptions and prices with "???" and build icon paths. Two
 * methods edit a store listing in place: one hides packs covered by an owned ultimate pack and
 * moves that pack to the top, the other adds a one-time free gold entry.
 */
using Cocos2D;
using Zenvodor.Common.Services.Store;
using Zenvodor.XQuest2Base.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenvodor.XQuest2Base.Engine
{
    public class IAPHelper
    {
        /// <summary>
        /// The result starts false and is never changed, so callers always get false.
        /// </summary>
        public static bool CheckForPendingProducts()
        {
            var result = false;

            return result;
        }

        /// <summary>
        /// Passes a quantity of 0, so the gold comes only from the id table in
        /// GetGoldAmountByProduct.
        /// </summary>
        public static bool ApplyProduct(string productId)
        {
            return ApplyProduct(productId, 0);
        }

        /// <summary>
        /// A positive productQty replaces the table amount rather than multiplying it:
        /// "aq2_goldpack_02" with qty 0 gives 75000 gold, with qty 3 gives 3. It returns true
        /// whenever a slot is loaded, even when the amount is 0 and nothing is credited or saved.
        /// It returns false with no change when no slot is loaded.
        /// </summary>
        public static bool ApplyProduct(string productId, int productQty)
        {
            if(XQContext.Slot != null)
            {
                var goldAmount = GetGoldAmountByProduct(productId);

                if (productQty > 0)
                {
                    goldAmount = productQty;
                }

                if (goldAmount > 0)
                {
                    XQContext.Slot.PlayerGold += goldAmount;
                    // Saves straight after the credit so the new gold total is stored in the slot.
                    XQContext.SaveCurrentSlot();
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Each call builds a new list, and the Is... checks use exact, case-sensitive matches. The
        /// hero packs and the ultimate pack are in both this list and the durable list.
        /// </summary>
        public static List<string> GetProductsRemovingAds()
        {
            var result = new List<string>();

            result.Add("aq2_heropack_01");
            result.Add("aq2_heropack_02");
            result.Add("aq2_ultimatepack_01");

            return result;
        }

        public static List<string> GetProductsConsumable()
        {
            var result = new List<string>();

            result.Add("aq2_goldpack_01");
            result.Add("aq2_goldpack_02");
            result.Add("aq2_goldpack_03");
            result.Add("aq2_fbgoldpack_01");

            return result;
        }

        public static List<string> GetProductsDurable()
        {
            var result = new List<string>();

            result.Add("aq2_heropack_01");
            result.Add("aq2_heropack_02");
            result.Add("aq2_locationpack_01");
            result.Add("aq2_onlinepack_01");
            result.Add("aq2_ultimatepack_01");

            return result;
        }

        public static List<string> GetProductsCustom()
        {
            var result = new List<string>();

            result.Add("aq2_fbgoldpack_01");

            return result;
        }

        public static bool IsProductRemovingAds(string productId)
        {
            var products = GetProductsRemovingAds();

            return products.Contains(productId);
        }

        /// <summary>
        /// Durable is defined as not consumable, so the durable list is not consulted and any
        /// unknown id counts as durable.
        /// </summary>
        public static bool IsProductDurable(string productId)
        {
            return !IsProductConsumable(productId);
        }

        public static bool IsProductConsumable(string productId)
        {
            var products = GetProductsConsumable();

            return products.Contains(productId);
        }

        public static bool IsProductCustom(string productId)
        {
            var products = GetProductsCustom();

            return products.Contains(productId);
        }

        /// <summary>
        /// Any id not listed here gives 0, which makes ApplyProduct credit nothing.
        /// </summary>
        public static int GetGoldAmountByProduct(string productId)
        {
            if(productId == "aq2_goldpack_01")
            {
                return 25000;
            }
            else if (productId == "aq2_goldpack_02")
            {
                return 75000;
            }
            else if (productId == "aq2_goldpack_03")
            {
                return 150000;
            }
            else if (productId == "aq2_fbgoldpack_01")
            {
                return 2500;
            }

            return 0;
        }

        public static bool IsIAPAvailable()
        {
            return true;
        }

        /// <summary>
        /// Keeps the text before the first "(" and trims it, so "Gold Pack (Game)" becomes "Gold
        /// Pack". A "(" at index 0 leaves the name unchanged because the check needs an index above
        /// 0.
        /// </summary>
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

        public static string GetProductDescription(ProductListingBase product)
        {
            var result = product.Description;

            if (string.IsNullOrEmpty(result))
            {
                result = "???";
            }

            return result;
        }

        /// <summary>
        /// The path is built from the product id alone; GetProductImageFile adds "_big" to the same
        /// path.
        /// </summary>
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

        /// <summary>
        /// Related packs are removed only when the ultimate pack is missing from the listing and
        /// XQContext reports it as already bought. The loop runs backwards so that RemoveAt does
        /// not skip the next item. Only the first ultimate entry found is moved to index 0. Any
        /// exception is logged and ignored, which can leave the list partly edited.
        /// </summary>
        public static void RemoveUltimateRelatedProductsAndSort(List<ProductListingBase> products)
        {
            try
            {
                var ultimate = products.Where(x => x.ProductId == "aq2_ultimatepack_01").FirstOrDefault();

                //remove related products if ultimate was already purchased before
                if(ultimate == null && XQContext.IsProductPurchased("aq2_ultimatepack_01"))
                {
                    //remove
                    for(var i = products.Count - 1; i >= 0; i--)
                    {
                        if(products[i].ProductId == "aq2_heropack_01" || products[i].ProductId == "aq2_heropack_02" || products[i].ProductId == "aq2_locationpack_01" || products[i].ProductId == "aq2_onlinepack_01")
                        {
                            products.RemoveAt(i);
                        }
                    }
                }

                //move ultimate pack to top position
                for (var i = 0; i < products.Count; i++)
                {
                    if (products[i].ProductId == "aq2_ultimatepack_01")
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
                CCLog.Log("Error removing products: " + ex);
            }
        }

        /// <summary>
        /// The free entry is added only until the id is recorded as purchased. Its text shows 2500
        /// gold formatted as "2,500". Because it goes in at index 0, calling this after
        /// RemoveUltimateRelatedProductsAndSort puts it above the ultimate pack.
        /// </summary>
        public static void AddCustomConsumableProducts(List<ProductListingBase> products)
        {
            var id = "aq2_fbgoldpack_01";

            //one time product only
            if(!XQContext.IsProductPurchased(id))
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
    /// Every member is a settable override, so code can build a listing that does not come from the
    /// store. The initializer in AddCustomConsumableProducts leaves Keywords, Tag and ImageUri
    /// null.
    /// </summary>
    public class IAPCustomProduct : ProductListingBase
    {
        public override string FormattedPrice { get; set; }
        public override string Name { get; set; }
        public override string Description { get; set; }
        public override List<string> Keywords { get; set; }
        public override string ProductId { get; set; }
        public override string Tag { get; set; }
        public override Uri ImageUri {get;set;}
    }
}
