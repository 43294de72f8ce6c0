namespace PersonGenerator.Core.Services;

public interface IHelperService
{
    string VersionName { get; }

    /// <summary>True only with full internet access.</summary>
    bool IsConnected { get; }

    /// <summary>Opens the app's store page.</summary>
    void ShowMarket();

    void SendMail(string email, string subject);

    /// <summary>Puts the text on the clipboard; false when that failed.</summary>
    bool CopyText(string text);
}
