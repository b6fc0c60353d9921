/*
 * Represents the signed-in user: the current user and primary phone, and change streams for user,
 * primary phone, signal number, avatar and permissions. It also lists phones and signal numbers,
 * and has calls for settings, avatar, presence message and permissions.
 */
using System.Reactive;
using DynamicData;
using CYTEREN.Domain.Services.Call.Phone.Models;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Services.Me.Models;
using CYTEREN.Domain.Services.User.Models;

namespace CYTEREN.Domain.Services.Me
{
    public interface IOneHubMeService : IOneHubService
    {
        IObservable<OneHubUser> UserChanged { get; }

        IObservable<OneHubPhone> PrimaryPhoneChanged { get; }

        IObservable<OneHubSignalPhoneNumber> SignalPhoneNumberChanged { get; }

        /// <summary>
        /// AvatarChanged carries Unit, so it only signals a change and holds no image data.
        /// </summary>
        IObservable<Unit> AvatarChanged { get; }

        IObservable<OneHubPermission> PermissionChanged { get; }

        OneHubUser User { get; }

        /// <summary>
        /// PrimaryPhone is nullable while User is not, so callers must handle having no primary
        /// phone.
        /// </summary>
        OneHubPhone? PrimaryPhone { get; }

        IObservable<IChangeSet<OneHubPhone>> ConnectPhones();

        IObservable<IChangeSet<OneHubSignalPhoneNumber>> ConnectSignalPhoneNumbers();

        Task<List<OneHubPhone>> GetPhonesAsync();

        Task<List<OneHubSignalPhoneNumber>> GetSignalPhoneNumbersAsync();

        Task<OneHubPhoneNumbersConfig?> GetPhoneNumbersConfigAsync();

        Task SetPrimaryPhoneAsync(string phoneId);

        Task SetSignalPhoneNumberAsync(string phoneNumberId);

        /// <summary>
        /// Both phone lookups return nullable results.
        /// </summary>
        Task<OneHubPhone?> GetPhoneByNameAsync(string phoneName);

        Task<OneHubPhone?> GetPhoneByIdAsync(string phoneId);

        Task UpdateAvatarAsync(byte[] avatarData);

        Task DeleteAvatarAsync();

        Task SetDoNotDisturbAsync(bool enabled);

        Task SetChatPresenceMessageAsync(string message);

        Task<bool> HasLoginPermissionAsync();

        Task<bool> RequestPermissionAsync(string permission);

        Task<bool> GetCallWaitingIndicationAsync();

        Task SetCallWaitingIndicationAsync(bool enabled);

        /// <summary>
        /// IsPermissionGranted answers synchronously; EnsurePermissionGrantedAsync and
        /// RequestPermissionAsync are the asynchronous paths, each returning a bool.
        /// </summary>
        bool IsPermissionGranted(string permission);

        Task<bool> EnsurePermissionGrantedAsync(string permission);

        bool IsUserMe(string userId);
    }
}
