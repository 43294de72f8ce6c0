namespace PersonGenerator.Core;

/// <summary>The kind of text an input popup takes.</summary>
public enum InputType
{
    Text,
    @decimal,
    numeric
}

/// <summary>The outcome of buying the ad removal; None when the purchase was not finalised.</summary>
public enum PurchaseResult
{
    None,
    Purchased,
    BillingUnavailable,
    AppStoreUnavailable,
    UserCancelled,
    PaymentInvalid,
    PaymentNotAllowed,
    AlreadyOwned,
    ServiceUnavailable,
    GeneralError
}

/// <summary>The tabs of the person details screen.</summary>
public enum TabButton
{
    userButton,
    emailButton,
    locationButton
}
