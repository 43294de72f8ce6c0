// Stand-in for Plugin.InAppBilling: a store that connects and holds no purchase, so the app always
// sees itself unpaid; only a test's own RecordPurchase call may add one.
namespace Plugin.InAppBilling;

public enum ItemType { InAppPurchase, InAppPurchaseConsumable, Subscription }

public enum PurchaseState { Purchased, Canceled, Refunded, Purchasing, Failed, Restored, Deferred, PaymentPending, Unknown }

public enum PurchaseError
{
    BillingUnavailable, DeveloperError, ItemUnavailable, GeneralError, UserCancelled, AppStoreUnavailable,
    PaymentNotAllowed, PaymentInvalid, InvalidProduct, ServiceUnavailable, AlreadyOwned, NotOwned
}

public class InAppBillingPurchase
{
    public string ProductId { get; set; }
    public PurchaseState State { get; set; }
    public bool? IsAcknowledged { get; set; }
    public string TransactionIdentifier { get; set; }
}

public class InAppBillingPurchaseException : Exception
{
    public InAppBillingPurchaseException(PurchaseError error) : base("Purchase failed: " + error) => PurchaseError = error;

    public PurchaseError PurchaseError { get; }
}

public interface IInAppBilling
{
    Task<bool> ConnectAsync(bool enablePendingPurchases = true);
    Task DisconnectAsync();
    Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
    Task<IEnumerable<InAppBillingPurchase>> GetPurchasesHistoryAsync(ItemType itemType);
    Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null, string subOfferToken = null);
    Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier);
}

public static class CrossInAppBilling
{
    private static readonly Lazy<IInAppBilling> _current = new(() => new InAppBillingImplementation());

    public static bool IsSupported => true;

    public static IInAppBilling Current => _current.Value;
}

public class InAppBillingImplementation : IInAppBilling
{
    private static readonly List<InAppBillingPurchase> _owned = new();

    /// <summary>Only a test's own call may record a purchase; nothing in the app or the device calls this.</summary>
    public static void RecordPurchase(string productId)
    {
        lock (_owned)
        {
            _owned.Add(new InAppBillingPurchase
            {
                ProductId = productId,
                State = PurchaseState.Purchased,
                IsAcknowledged = true,
                TransactionIdentifier = Guid.NewGuid().ToString(),
            });
        }
    }

    /// <summary>A test takes back the purchases it recorded.</summary>
    public static void ClearPurchases()
    {
        lock (_owned) _owned.Clear();
    }

    private static List<InAppBillingPurchase> Owned(ItemType itemType)
    {
        // Only InAppPurchase can return items here; subscriptions and consumables always come back
        // empty, whereas the library asks the store for the given type.
        lock (_owned) return itemType == ItemType.InAppPurchase ? _owned.ToList() : new();
    }

    /// <summary>
    /// Reports success without contacting any store and ignores enablePendingPurchases; the library
    /// returns whether the store connection succeeded.
    /// </summary>
    public Task<bool> ConnectAsync(bool enablePendingPurchases = true) => Task.FromResult(true);

    public Task DisconnectAsync() => Task.CompletedTask;

    public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        => Task.FromResult<IEnumerable<InAppBillingPurchase>>(Owned(itemType));

    public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesHistoryAsync(ItemType itemType)
        => Task.FromResult<IEnumerable<InAppBillingPurchase>>(Owned(itemType));

    /// <summary>An owned product gives AlreadyOwned; anything else finds billing unavailable.</summary>
    public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null, string subOfferToken = null)
    {
        var error = Owned(itemType).Any(p => p.ProductId == productId) ? PurchaseError.AlreadyOwned : PurchaseError.BillingUnavailable;
        return Task.FromException<InAppBillingPurchase>(new InAppBillingPurchaseException(error));
    }

    /// <summary>
    /// Nothing is acknowledged; each id only reports whether it matches a recorded purchase,
    /// whereas the library finalizes each purchase with the store.
    /// </summary>
    public Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier)
    {
        lock (_owned)
        {
            return Task.FromResult<IEnumerable<(string Id, bool Success)>>(transactionIdentifier
                .Select(id => (id, _owned.Any(p => p.TransactionIdentifier == id))).ToList());
        }
    }
}
