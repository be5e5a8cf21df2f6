/*
 * A plain product listing whose properties all store what is assigned, unlike
 * AndroidProductListing. Keywords starts as an empty list, so callers can add to it without a null
 * check.
 */
using System;
using System.Collections.Generic;

namespace Zenvodor.Common.Services.Store
{
    public class GameProductsListing : ProductListingBase
    {
        public GameProductsListing()
        {
            Keywords = new List<string>();
        }

        public override string FormattedPrice { get; set; }

        public override string Name { get; set; }

        public override string Description { get; set; }

        public override List<string> Keywords { get; set; }

        public override string ProductId { get; set; }

        public override string Tag { get; set; }

        public override Uri ImageUri { get; set; }
    }
}
