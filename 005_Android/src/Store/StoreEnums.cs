/*
 * Status values for store async operations and kinds of store products, each given an explicit
 * number.
 */
namespace Zenvodor.Common.Services.Store
{
    public enum StoreAsyncStatus
    {
        Started = 0,
        Completed = 1,
        Canceled = 2,
        Error = 3
    }

    public enum StoreProductType
    {
        Unknown = 0,
        Durable = 1,
        Consumable = 2
    }
}
