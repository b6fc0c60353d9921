using CYTEREN.Domain.Services.System;
using CYTEREN.Domain.Services.System.Models;
using CYTEREN.Domain.WCF.Model;
using CYTEREN.Domain.WCF.Wcf.Interfaces;
using Splat;

namespace CYTEREN.Domain.WCF.Wcf;

/// <summary>
/// The telephony part of the local API. Country code, area code and internal number length are those of the
/// server's line configuration (empty, and 0, until it has been read).
/// </summary>
public abstract class TelephonyApi : ITelephonyApi
{
    private OneHubGlobalLineConfig? _lineConfig;

    protected TelephonyApi()
    {
        Locator.Current.GetService<IOneHubSystemService>()?.GlobalLineConfigChanged.Subscribe(lineConfig => _lineConfig = lineConfig);
    }

    public abstract string PlaceCallEx(string phoneNumber, UccPhoneNumberSource phoneNumberSource);

    public abstract void HangupCall(string callParticipantId);

    public string GetCountryCode() => _lineConfig?.CountryCode ?? string.Empty;

    public string GetAreaCode() => _lineConfig?.AreaCode ?? string.Empty;

    public int GetInternalNumberLength() => _lineConfig?.InternalNumberLength ?? 0;
}
