/*
 * Stand-in for WinRT Windows.Services.Store purchase members (StoreContext.GetDefault,
 * RequestPurchaseAsync, StorePurchaseResult, StorePurchaseStatus), not served for net48, as
 * TorlaVex.Payment's PaymentManager calls them. No purchase is ever made: every request answers
 * NotPurchased.
 */
using System.Threading.Tasks;

namespace Windows.Services.Store
{
    public partial class StoreContext
    {
        public static StoreContext GetDefault() => new StoreContext();

        public Task<StorePurchaseResult> RequestPurchaseAsync(string storeId) => Task.FromResult(new StorePurchaseResult { Status = StorePurchaseStatus.NotPurchased });
    }

    public class StorePurchaseResult
    {
        public StorePurchaseStatus Status { get; internal set; }
    }

    public enum StorePurchaseStatus
    {
        Succeeded,
        AlreadyPurchased,
        NotPurchased,
    }
}
