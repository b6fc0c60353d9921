/*
 * Registers this application as a SIP soft phone with the OneHub service and publishes the SIP
 * credentials the server returns. RegisterSoftPhoneAsync sends a fixed device id and the app
 * version. It keeps the returned user id as SoftPhoneName and pushes a config that includes the
 * authentication service's network host. When the service activates, it opens the device event
 * stream, registers again if a name is still held, and signals when a registration event arrives
 * for its own user id. Teardown clears the name.
 */
using Jalvotro.Onehub.Api.V1.Sipdevice;
using Jalvotro.Onehub.Api.V1.Types;
using Grpc.Core;
using NLog;
using CYTEREN.Domain.Services.Authentication;
using CYTEREN.Domain.Services.Connection;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.SipDevice.Models;
using CYTEREN.Domain.Utils;
using CYTEREN.Utils;
using SolvaRia.Utils.Utils;
using System.Reactive;
using System.Reactive.Linq;

namespace CYTEREN.Domain.Services.SipDevice;

public class OneHubSipDeviceService( IOneHubConnectionService oneHubConnectionService = null, IAuthenticationService authenticationService = null )
   : OneHubService<SipDeviceService.SipDeviceServiceClient>( oneHubConnectionService ), IOneHubSipDeviceService
{
   private const string SipDeviceId = "163C00A2-C2F1-4FFE-9474-49283C379852";
   private readonly IAuthenticationService _authenticationService = ValidateUtils.EnsureService( authenticationService );
   /// <summary>
   /// The replay buffer of one lets a subscriber that arrives late still get the latest config.
   /// Nothing is emitted until the first successful registration.
   /// </summary>
   private readonly global::System.Reactive.Subjects.ReplaySubject<OneHubSipDeviceConfig> _sipDeviceConfigChangedSubject = new( 1 );
   /// <summary>
   /// Uses the same single-item replay, so a late subscriber still sees the last
   /// registered-elsewhere signal.
   /// </summary>
   private readonly global::System.Reactive.Subjects.ReplaySubject<Unit> _sipDeviceRegisteredElsewhere = new( 1 );
   public string SoftPhoneName { get; private set; }
   public IObservable<OneHubSipDeviceConfig> SipDeviceConfigChanged => _sipDeviceConfigChangedSubject.AsObservable();
   public IObservable<Unit> SipDeviceRegisteredElsewhere => _sipDeviceRegisteredElsewhere.AsObservable();

   /// <summary>
   /// Returns the soft phone name, or null when the response has no config or any exception is
   /// thrown. On success the config subject fires before the name is returned.
   /// </summary>
   public async Task<string> RegisterSoftPhoneAsync()
   {
      try
      {
         Logger.Debug( "" );

         RegisterSipDeviceRequest request = new RegisterSipDeviceRequest
         {
            SipDeviceId = new SipDeviceId { Id = SipDeviceId },
            AppVersion = AssemblyUtils.Version
         };

         if( Service == null || !IsConnected )
         {
            Logger.Error( "Cannot register, not connected" );
         }

         var response = await ExecuteWithRetryAsync( ( service, cancel ) => service.RegisterSipDeviceAsync( request, cancellationToken: cancel ).ResponseAsync );

         if( response?.SipDeviceConfig == null )
         {
            Logger.Error( "Sip device config" );

            return null;
         }

         // OnSipDeviceRegistered builds the same prefixed string to compare against, so user id
         // 1001 gives SIP/1001 in both places.
         SoftPhoneName = "SIP/" + response.SipDeviceConfig.SipUserId.Id;

         Logger.Info( "SoftPhone name: " + SoftPhoneName );

         // The host comes from the authentication service, while user id, password, realm and port
         // come from the response.
         var networkHost = _authenticationService.NetworkHost;

         _sipDeviceConfigChangedSubject.OnNext( new OneHubSipDeviceConfig( networkHost, response.SipDeviceConfig.SipUserId.Id, response.SipDeviceConfig.Password, response.SipDeviceConfig.Realm, response.SipDeviceConfig.Port ) );
         return SoftPhoneName;
      }
      catch( Exception ex )
      {
         Logger.Error( ex );
      }

      return null;
   }

   protected override async Task ActivateServiceAsync()
   {
      await base.ActivateServiceAsync();

      SubscribeEvents( async ( service, cancellationToken ) =>
      {
         using var stream = service.SubscribeSipDeviceEvents( new Google.Protobuf.WellKnownTypes.Empty(), cancellationToken: cancellationToken );

         // It registers again only when a name is left from an earlier registration, such as after
         // a reconnect. Teardown clears the name, so activation after a teardown waits for an
         // explicit call.
         if( !string.IsNullOrEmpty( SoftPhoneName ) )
         {
            await RegisterSoftPhoneAsync();
         }

         await foreach( var response in stream.ResponseStream.ReadAllAsync( cancellationToken ) )
         {
            // Every other event kind on the stream is read and ignored.
            if( response.SipDeviceEventCase == SipDeviceEventResponse.SipDeviceEventOneofCase.SipDeviceRegistered )
            {
               OnSipDeviceRegistered( response.SipDeviceRegistered );
            }
         }
      } );
   }

   protected override async Task CompleteTeardownAsync()
   {
      // The name is cleared before base teardown, so the next activation does not register again
      // on its own.
      SoftPhoneName = null;

      await base.CompleteTeardownAsync();
   }

   private void OnSipDeviceRegistered( SipDeviceRegisteredEvent e )
   {
      var sipUserId = e.SipUserId.Id;

      Logger.Debug( "Sip device of id " + sipUserId + " registered" );

      // Events for other user ids are dropped, and so is any event while no soft phone name is
      // held.
      if( SoftPhoneName != "SIP/" + sipUserId )
      {
         return;
      }

      Logger.Info( "A new soft phone has been registered elsewhere" );

      _sipDeviceRegisteredElsewhere.OnNext( Unit.Default );
   }
}
