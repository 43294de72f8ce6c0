/*
 * Checks whether a single in-app product is owned, and buys it, through the cross-platform in-app
 * billing plugin. Each public method logs a trace, connects to the store, does its work and
 * disconnects in a finally block, so once the try block is entered the connection is closed on
 * every path. CheckIsPurchased answers true only when the current purchase list contains the
 * product; an unsupported platform, a failed connection or any exception yields false.
 * PurchaseItem turns the purchase outcome and the plugin's purchase errors into PurchaseResult
 * values, starting from GeneralError.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.InAppBilling;
using Microsoft.Extensions.Logging;
using MvvmCross;

namespace PersonGenerator.Core.Services;

public class BillingService : IBillingService
{
    private readonly ILogger _logger;

    /// <summary>
    /// Prefix for the trace messages written by both methods; being settable, it can be changed
    /// after construction.
    /// </summary>
    public string TAG { get; set; } = typeof(BillingService).Name;
    
    public BillingService()
    {
        var loggerFactory = Mvx.IoCProvider.Resolve<ILoggerFactory>();
        _logger= loggerFactory.CreateLogger(GetType().Name);
    }

    /// <summary>
    /// The one product identifier used both for the ownership check and for the purchase request.
    /// </summary>
    private readonly string PRODUCT_ID = "remove_ads";
        
    
    public async Task<bool> CheckIsPurchased()
    {
        _logger.LogTrace($"{TAG}.{nameof(CheckIsPurchased)}");
        if (!CrossInAppBilling.IsSupported) return false;

        try
        {

            var billing = CrossInAppBilling.Current;
            // Returning inside the try still runs the finally, so DisconnectAsync is called even
            // when connecting failed.
            if (!await billing.ConnectAsync()) return false;

            var historyPurchases = await billing.GetPurchasesHistoryAsync(ItemType.InAppPurchase);
            var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase);

            // Comparing with true treats a null purchase list like a list without the product, so
            // both fall through to false.
            if (purchases?.Any(p => p.ProductId == PRODUCT_ID) == true) return true;

            return false;
        }
        catch (Exception ex)
        {
            // The exception is logged and swallowed; after the finally block runs, control reaches
            // the closing return false.
            _logger.LogError(ex, "");
            
        }
        finally
        {
            await CrossInAppBilling.Current.DisconnectAsync();
        }

        return false;
    }

    public async Task<PurchaseResult> PurchaseItem()
    {
        _logger.LogTrace($"{TAG}.{nameof(PurchaseItem)}");
        var billing = CrossInAppBilling.Current;
        
        // Starts at GeneralError, so a null purchase, a state other than Purchased, or an
        // exception caught by the general handler all return this value.
        PurchaseResult purchaseResult = PurchaseResult.GeneralError;
        InAppBillingPurchase purchase = null;
        bool consumed = false;
        
        try
        {
            
            var isConnected = await billing.ConnectAsync();
            if (!isConnected)
            {
                purchaseResult = PurchaseResult.ServiceUnavailable;
            }
            else
            {
                // The three trailing nulls leave the plugin's optional purchase arguments unset.
                purchase = await billing.PurchaseAsync(PRODUCT_ID, ItemType.InAppPurchase, null, null, null);
                if (purchase != null)
                {
                    if (purchase.State == PurchaseState.Purchased)
                    {
                        
                        // Only unacknowledged purchases are finalized; for an already acknowledged
                        // purchase consumed keeps its false value and the result becomes None.
                        if (purchase.IsAcknowledged != true)
                        {
                            var consumeTask = billing.FinalizePurchaseAsync(purchase.TransactionIdentifier).ConfigureAwait(false);

                            //Wait for finalize task to complete
                            var ready = await consumeTask;

                            // Picks the tuple for this transaction, whose second item is the
                            // finalize success flag; First throws if no tuple matches, which the
                            // general catch turns into GeneralError.
                            consumed = ready.First(p => p.Item1 == purchase.TransactionIdentifier).Item2;

                            if (!consumed)
                            {
                                //Wait a little bit
                                await Task.Delay(1000).ConfigureAwait(false);

                                // The outcome of this second attempt is not read, so consumed
                                // keeps its false value and this path returns None.
                                await billing.FinalizePurchaseAsync(purchase.TransactionIdentifier).ConfigureAwait(false);
                            }
                        }

                        purchaseResult = consumed ? PurchaseResult.Purchased: PurchaseResult.None;
                    }
                }
            }
        }
        catch (InAppBillingPurchaseException purchaseEx)
        {
            // Each known plugin error below maps to the PurchaseResult of the same name.
            _logger.LogError(purchaseEx, "");
            
            //Different types of errors
            switch (purchaseEx.PurchaseError)
            {
                // Billing Unavailable, user may not be able to make payments
                case PurchaseError.BillingUnavailable:
                    purchaseResult = PurchaseResult.BillingUnavailable;
                    break;

                // Could not connect to specified store
                case PurchaseError.AppStoreUnavailable:
                    purchaseResult = PurchaseResult.AppStoreUnavailable;
                    break;

                // User cancelled
                case PurchaseError.UserCancelled:
                    purchaseResult = PurchaseResult.UserCancelled;
                    break;

                // Failed payment, e.g. cannot pay, not approved, no CC, etc.
                case PurchaseError.PaymentInvalid:
                    purchaseResult = PurchaseResult.PaymentInvalid;
                    break;

                // Payment not allowed, e.g. click fraud
                case PurchaseError.PaymentNotAllowed:
                    purchaseResult = PurchaseResult.PaymentNotAllowed;
                    break;

                // We probably already own the item
                case PurchaseError.AlreadyOwned:
                    purchaseResult = PurchaseResult.AlreadyOwned;
                    break;

                // We are unable to connect to the billing service
                case PurchaseError.ServiceUnavailable:
                    purchaseResult = PurchaseResult.ServiceUnavailable;
                    break;

                // Any plugin error not listed above maps to GeneralError.
                default:
                    purchaseResult = PurchaseResult.GeneralError;
                    break;
            }
        }
        catch (Exception ex)
        {
            
            // Something else went wrong, most likely an application or configuration error
            _logger.LogError(ex, "");


        }
        finally
        {
            // Runs after a failed connect, a successful purchase and either catch block alike.
            await billing.DisconnectAsync();
        }

        return purchaseResult;
    }
}
