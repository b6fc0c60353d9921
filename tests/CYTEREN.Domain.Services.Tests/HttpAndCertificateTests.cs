/*
 * Checks the HTTP plumbing that the domain services share, and the certificate checks. The first
 * test sends a logged request through a client from IHttpClientFactoryService and reads what NLog
 * captured in a memory target. It then makes gRPC calls through a HeaderRecorder handler and the
 * TraceIdInterceptor, and inspects the headers each call actually put on the wire. The second test
 * builds a throwaway self-signed certificate. It asks CertificateValidationService to judge that
 * certificate in strict and in trust-any mode, through its REST, SIP and Java entry points.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.System;
using Grpc.Core;
using Grpc.Core.Interceptors;
using Grpc.Net.Client;
using NLog;
using NLog.Targets;
using static CYTEREN.Domain.Services.Tests.DomainServicesFixture;

namespace CYTEREN.Domain.Services.Tests;

/// <summary>
/// Membership in the shared xUnit collection gives these tests the same fixture server and service
/// container as the other members, and keeps them from running in parallel with those members.
/// </summary>
[Collection(DomainServicesCollection.Name)]
public class HttpAndCertificateTests(DomainServicesFixture fixture)
{
    [Fact]
    public async Task HttpClientsSendTheUserAgentAndTraceIdsAndLogWithoutSecrets()
    {
        // The layout renders only the message text, so the assertions below match the logged
        // request and response lines and no NLog prefixes.
        var log = new MemoryTarget { Layout = "${message}" };
        // Only the HttpClientFactoryService logger is routed here, at Debug and above, so the
        // captured text holds nothing but that service's request and response logging.
        LogManager.Setup().LoadConfiguration(config =>
            config.ForLogger(typeof(HttpClientFactoryService).FullName!).FilterMinLevel(NLog.LogLevel.Debug).WriteTo(log));
        var factory = Get<IHttpClientFactoryService>();

        // With enableLogging set, this client writes its exchanges to the logger that was just
        // routed to the memory target.
        using (var client = factory.CreateHttpClient(30, enableLogging: true))
        {
            var request = new HttpRequestMessage(HttpMethod.Get, $"{fixture.Server.Address}/.well-known/openid-configuration");
            // The bearer value exists only to show that it is masked: the log must carry the
            // header with *** and must not carry the value anywhere.
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", "secret-token");
            Assert.Equal(HttpStatusCode.OK, (await client.SendAsync(request)).StatusCode);
        }

        var logged = string.Join("\n", log.Logs);
        Assert.Contains($"GET {fixture.Server.Address}/.well-known/openid-configuration", logged);
        Assert.Contains("User-Agent: CYTEREN", logged);
        Assert.Contains("Authorization: ***", logged);
        Assert.DoesNotContain("secret-token", logged);
        Assert.Contains("StatusCode: 200 OK", logged);
        Assert.Contains("grpc_endpoint", logged);

        // gRPC calls as the connection makes them: the handler sets the token and the client's User-Agent, the
        // interceptor a new B3 trace id per call, whose first half is the span id. What is sent counts here, so the
        // token is one the server refuses.
        var recorder = new HeaderRecorder(() => "access-token");
        // This overload builds the client on top of the recording handler, so every HTTP/2 request
        // that the gRPC channel sends passes through HeaderRecorder.
        using var http = factory.CreateHttpClient(recorder);
        // Wrapping the channel's invoker runs TraceIdInterceptor on each call before the request
        // reaches the handler, which is where the trace headers come from.
        var invoker = GrpcChannel.ForAddress(fixture.Server.Address, new GrpcChannelOptions { HttpClient = http })
            .Intercept(new TraceIdInterceptor());
        // Each probe fails with RpcException because the server refuses the token, but the request
        // has already passed the handler and been recorded.
        for (var i = 0; i < 2; i++)
            await Assert.ThrowsAsync<RpcException>(() => Get<IOneHubSystemProbeService>().IsServerReadyAsync(invoker, CancellationToken.None));
        // Headers a caller reuses for several calls get one trace id per call, not the earlier calls' ones too.
        var reused = new Metadata();
        for (var i = 0; i < 2; i++)
            await Assert.ThrowsAsync<RpcException>(() => new Jalvotro.Onehub.Api.V1.System.SystemService.SystemServiceClient(invoker)
                .GetServerVersionAsync(new Google.Protobuf.WellKnownTypes.Empty(), reused).ResponseAsync);

        // For every recorded request, the checks are: the bearer token, the client's User-Agent,
        // exactly one 32-character lowercase hex trace id, and a span id equal to the first 16
        // characters of that trace id.
        var traceIds = recorder.Sent.Select(headers =>
        {
            Assert.Equal("Bearer access-token", headers.Authorization!.ToString());
            Assert.Equal(HttpClientFactoryService.UserAgent, headers.UserAgent.ToString());
            var traceId = Assert.Single(headers.GetValues("X-B3-TraceId"));
            Assert.Matches("^[0-9a-f]{32}$", traceId);
            Assert.Equal(traceId[..16], Assert.Single(headers.GetValues("X-B3-SpanId")));
            return traceId;
        }).ToList();
        // Two probes plus two version calls make four requests. Four distinct ids show that each
        // call got a fresh id, and that the reused Metadata did not carry an earlier id along,
        // which would also break the Single above.
        Assert.Equal(4, traceIds.Distinct().Count());
    }

    [Fact]
    public void CertificatesAreAcceptedOnlyWhenTheyVerifyOrAnyIsTrusted()
    {
        // A fresh 2048-bit key makes the certificate unique to this run, so no certificate store
        // can already hold it.
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=pbx.example", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        names.AddDnsName("pbx.example");
        request.CertificateExtensions.Add(names.Build());
        // The certificate is valid from yesterday to tomorrow, so expiry plays no part and only
        // whether it can be verified decides.
        using var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
        // The PEM text is the form that SipCertValidate takes, checked against a host name.
        var pem = certificate.ExportCertificatePem();

        // A self-signed certificate does not verify: refused, also when TLS itself found no error.
        var strict = new CertificateValidationService(trustAny: false);
        Assert.False(strict.RestCertValidate(this, certificate, null, SslPolicyErrors.RemoteCertificateChainErrors));
        Assert.False(strict.RestCertValidate(this, certificate, null, SslPolicyErrors.None));
        Assert.False(strict.SipCertValidate(pem, "pbx.example"));
        // The Java path receives the same DER bytes as a one-element chain, together with an
        // authentication type.
        Assert.False(strict.JavaCertValidate([new java.security.cert.X509Certificate(certificate.RawData)], "RSA"));

        // Trusting any certificate accepts it, also for another host name.
        var any = new CertificateValidationService(trustAny: true);
        Assert.True(any.RestCertValidate(this, certificate, null, SslPolicyErrors.RemoteCertificateNameMismatch));
        Assert.True(any.SipCertValidate(pem, "other.example"));
        Assert.True(any.JavaCertValidate([new java.security.cert.X509Certificate(certificate.RawData)], "RSA"));

        // What is no readable certificate is refused all the same.
        Assert.False(any.SipCertValidate("no certificate", "pbx.example"));
        // An empty chain is refused even when any certificate is trusted.
        Assert.False(any.JavaCertValidate([], "RSA"));
    }

    /// <summary>
    /// The recorder reuses the real header handler with a fixed token, so the recorded headers are
    /// exactly the ones the connection's handler sets.
    /// </summary>
    private sealed class HeaderRecorder(Func<string> accessTokenProvider) : GrpcHttpHeaderHandler(accessTokenProvider)
    {
        /// <summary>
        /// Holds each request's header collection in send order, one entry per request that came
        /// back from the base handler.
        /// </summary>
        public List<HttpRequestHeaders> Sent { get; } = [];

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The base handler is awaited first because it adds the token and User-Agent.
            // Recording after it returns captures the headers as sent, but a request whose base
            // call throws is not recorded.
            var response = await base.SendAsync(request, cancellationToken);
            Sent.Add(request.Headers);
            return response;
        }
    }
}
