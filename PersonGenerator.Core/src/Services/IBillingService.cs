using System.Threading.Tasks;

namespace PersonGenerator.Core.Services;

public interface IBillingService
{
    /// <summary>True when the ad removal is owned.</summary>
    Task<bool> CheckIsPurchased();

    Task<PurchaseResult> PurchaseItem();
}
