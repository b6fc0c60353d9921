/*
 * Reads system information from the server through the gRPC SystemService client. Activation
 * fetches three things in sequence: the server version and the web server endpoint, which are
 * cached in properties, and the global line configuration, which is pushed to subscribers. OAuth
 * settings are fetched only when asked for. Each fetch catches and logs its own failure, so a
 * failed step does not stop the later ones. Teardown clears the cached properties under the base
 * lock, but the last published line configuration stays in the replay buffer. Number blocks are
 * turned into ranges, and the longest internal number length is worked out from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Threading.Tasks;
using Jalvotro.Onehub.Api.V1.System;
using Google.Protobuf.WellKnownTypes;
using CYTEREN.Domain.Services.Authentication;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.System.Models;
using CYTEREN.Utils.Extensions;

namespace CYTEREN.Domain.Services.System;
public class OneHubSystemService : OneHubService<SystemService.SystemServiceClient>, IOneHubSystemService
{
    private readonly IAuthenticationService _authenticationService;
    /// <summary>
    /// Buffer size 1 means a subscriber that joins after activation at once receives the most
    /// recent line configuration, or nothing if none has been published yet.
    /// </summary>
    private readonly ReplaySubject<OneHubGlobalLineConfig?> _globalLineConfigChangedSubject;

    public OneHubSystemService(
        IOneHubConnectionService? oneHubConnectionService = null,
        IAuthenticationService? authenticationService = null) : base(oneHubConnectionService)
    {
        // A dependency passed as null is resolved through the base class's GetService lookup.
        _authenticationService = authenticationService ?? GetService<IAuthenticationService>();
        _globalLineConfigChangedSubject = new ReplaySubject<OneHubGlobalLineConfig?>(bufferSize: 1);
    }

    public IObservable<OneHubGlobalLineConfig?> GlobalLineConfigChanged =>
        _globalLineConfigChangedSubject.AsObservable();

    public Version? ServerVersion { get; private set; }
    public OneHubWebServerConfig? WebServerConfig { get; private set; }

    /// <summary>
    /// Returns null both when the server sends no response and when the call throws, so callers
    /// cannot tell the two cases apart.
    /// </summary>
    public async Task<OneHubOAuthConfig?> GetOAuthConfigAsync()
    {
        try
        {
            var request = new GetOAuthConfigurationRequest
            {
                OauthServiceType = OAuthServiceType.Onehub,
            };

            var response = await ExecuteWithRetryAsync(async (service, cancelToken) =>
                    await service.GetOAuthConfigurationAsync(request, cancellationToken: cancelToken).ResponseAsync).
                ConfigureAwait(false);

            if (response == null)
            {
                Logger.Debug("No oauth config returned");
                return null;
            }

            return new OneHubOAuthConfig(
                response.ClientId,
                response.AuthFlow,
                response.Issuer,
                response.Disabled);
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
        }

        return null;
    }

    /// <summary>
    /// Base activation runs first, and the three fetches then run one after another rather than at
    /// the same time.
    /// </summary>
    protected override async Task ActivateServiceAsync()
    {
        await base.ActivateServiceAsync();
        await CacheServerVersionAsync();
        await CacheWebServerConfig();
        await ProcessGlobalLineConfigurationAsync();
    }

    /// <inheritdoc />
    protected override async Task CompleteTeardownAsync()
    {
        // Both properties are cleared under the same lock used when they are set, and this happens
        // before the base teardown runs.
        await ExecuteLockedAsync(() =>
        {
            ServerVersion = null;
            WebServerConfig = null;
        });

        await base.CompleteTeardownAsync();
    }

    private async Task CacheServerVersionAsync()
    {
        try
        {
            Logger.Trace("Try cache server version");

            var response = await ExecuteWithRetryAsync(async (service, cancelToken) =>
                await service.GetServerVersionAsync(new Empty(), cancellationToken: cancelToken).ResponseAsync).
                ConfigureAwait(false);

            // A missing version leaves ServerVersion as it was, so after a teardown it stays null.
            if (response?.Version == null)
            {
                Logger.Debug("Version");
                return;
            }

            var serverVersion = response.Version.ParseVersion();

            await ExecuteLockedAsync(() => ServerVersion = serverVersion);

            Logger.Info($"Server version: {serverVersion}");
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Could not get server version");
        }
    }

    private async Task CacheWebServerConfig()
    {
        try
        {
            Logger.Trace("Try cache server version");

            var response = await ExecuteWithRetryAsync(async (service, cancelToken) =>
                await service.GetWebServerConfigurationAsync(new Empty(), cancellationToken: cancelToken).ResponseAsync).
                ConfigureAwait(false);

            if (response == null)
            {
                Logger.Debug("Response was null");
                return;
            }

            // A custom port from the authentication service overrides the server's ports.
            // Otherwise the HTTPS port is used when HTTPS is active, e.g. HttpsActive true with
            // HttpsPort 443 gives 443.
            var port = _authenticationService.CustomWebPort ??
                       (response.HttpsActive ? response.HttpsPort : response.HttpPort);

            // The protocol follows HttpsActive even when a custom port was chosen above.
            var protocol = response.HttpsActive ? "https:" : "http:";

            // Convert.ToInt32 narrows the port to int, and any exception it raises is caught and
            // logged below.
            var webServerConfig = new OneHubWebServerConfig(protocol, Convert.ToInt32(port));

            await this.ExecuteLockedAsync(() => WebServerConfig = webServerConfig);
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }

    private async Task ProcessGlobalLineConfigurationAsync()
    {
        try
        {
            var response = await ExecuteWithRetryAsync(async (service, cancelToken) =>
                    await service.GetGlobalLineConfigurationAsync(new Empty(), cancellationToken: cancelToken).
                        ResponseAsync).
                ConfigureAwait(false);

            if (response == null)
            {
                Logger.Debug("Response was null");
                return;
            }

            Logger.Info(
                $"CountryCode: {response.Country}, AreaCode: {response.AreaCode}, Public Access Prefix: {response.Deposit}");

            // The list is built once so that the same list is logged and handed to the published
            // configuration.
            var serviceNumbers = response.ServiceNumbers.ToList();

            Logger.Info("Service numbers: \n" + string.Join("\n", serviceNumbers) + "\n");

            // DetermineNumberRangesAndLength fills this list as a side effect, adding the local
            // blocks before the federation blocks.
            var numberRanges = new List<OneHubNumberRange>();

            var internalNumberLength = DetermineNumberRangesAndLength(
                response.LocalInternalNumberBlocks.ToList(),
                response.FederationInternalNumberBlocks.ToList(),
                numberRanges);

            // A configuration is published only after a successful fetch. On a null response or an
            // exception, subscribers receive nothing new.
            this._globalLineConfigChangedSubject.OnNext(new OneHubGlobalLineConfig(
                CountryCode: response.CountryCode,
                AreaCode: response.AreaCode,
                PublicAccessPrefix: response.ExternalPrefix,
                InternalNumberLength: internalNumberLength,
                ServiceNumbers: serviceNumbers,
                NumberRanges: numberRanges));
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
        }
    }

    /// <summary>
    /// Returns the largest prefix-plus-digits length across both block lists, e.g. a local maximum
    /// of 4 and a federation maximum of 5 give 5. The ranges list starts empty, so when both block
    /// lists are empty it stays empty and 3 is returned instead.
    /// </summary>
    private int DetermineNumberRangesAndLength(
        List<InternalNumberBlock> localInternalNumberBlocks,
        List<InternalNumberBlock> federationInternalNumberBlocks,
        List<OneHubNumberRange> numberRanges)
    {
        var localMaxLength = AppendToNumberRanges(localInternalNumberBlocks, numberRanges, fromFederation: false);
        var federationMaxLength = AppendToNumberRanges(federationInternalNumberBlocks, numberRanges, fromFederation: true);
        var maxLength = Math.Max(localMaxLength, federationMaxLength);

        if (numberRanges.Count > 0)
        {
            return maxLength;
        }

        // Fallback, normally a cyteren should have number blocks
        return 3;
    }

    /// <summary>
    /// Appends one range per block and returns the largest length. An empty list returns 0 and logs
    /// nothing.
    /// </summary>
    private int AppendToNumberRanges(
        List<InternalNumberBlock> numberBlocks,
        List<OneHubNumberRange> numberRanges,
        bool fromFederation)
    {
        if (numberBlocks.Count == 0)
        {
            return 0;
        }

        var result = new StringBuilder();
        result.AppendLine("Number blocks:");

        // Select is lazy, so ProcessNumberBlock only runs, adding ranges and log lines, when Max
        // enumerates the sequence; this has to happen before the builder is logged. Prepend(0)
        // keeps Max from throwing on an empty sequence.
        var maxLength = numberBlocks.
            Select(numberBlock => ProcessNumberBlock(numberBlock, fromFederation, numberRanges, result)).
            Prepend(0).
            Max();

        Logger.Info(result.ToString());
        return maxLength;
    }

    private int ProcessNumberBlock(
        InternalNumberBlock numberBlock,
        bool fromFederation,
        List<OneHubNumberRange> numberRanges,
        StringBuilder sb)
    {
        var rangeStart = numberBlock.InternalNumberRangeStart;
        var rangeEnd = numberBlock.InternalNumberRangeEnd;
        var prefix = numberBlock.Prefix;

        // The length is the number of decimal digits in the range end plus the number of prefix
        // characters, e.g. end 499 with prefix "7" gives 3 + 1 = 4; the range start plays no part.
        var length = numberBlock.InternalNumberRangeEnd.ToString().Length + prefix.Length;
        sb.AppendLine($"{rangeStart} - {rangeEnd}, prefix {prefix}, federation: {fromFederation}");

        numberRanges.Add(
            new OneHubNumberRange(
                Prefix: prefix,
                FirstNumber: rangeStart,
                LastNumber: rangeEnd,
                IsFederation: fromFederation));

        return length;
    }
}
