/*
 * Resolves between user ids and chat ids through a gRPC chat service, calling it via the inherited
 * ExecuteWithRetryAsync and caching each answer in one of two concurrent dictionaries, one for
 * each direction. Successful lookups stay cached for the lifetime of the instance. Failures and
 * empty answers return null and are not cached, so the next call asks the server again.
 */
#region

using System.Threading.Tasks;
using Grpc.Core;
using Jalvotro.Onehub.Api.V1.Chat;
using NLog;
using SolvaRia.Utils.Utils;
using CYTEREN.Domain.Services.Common;
using CYTEREN.Domain.Utils;

#endregion

namespace CYTEREN.Domain.Services.Chat
{
    public class OneHubChatService : OneHubService<Jalvotro.Onehub.Api.V1.Chat.ChatService.ChatServiceClient>, IOneHubChatService
    {
        #region Fields

        /// <summary>
        /// Filled only by GetUserIdAsync, and nothing here ever removes an entry.
        /// </summary>
        private readonly global::System.Collections.Concurrent.ConcurrentDictionary<string, string>
            _chatIdToUserId =
                new global::System.Collections.Concurrent.ConcurrentDictionary<string, string>();

        /// <summary>
        /// Filled only by GetChatIdAsync; it is not kept in step with the reverse dictionary.
        /// </summary>
        private readonly global::System.Collections.Concurrent.ConcurrentDictionary<string, string>
            _userIdToChatId =
                new global::System.Collections.Concurrent.ConcurrentDictionary<string, string>();

        #endregion

        public OneHubChatService(Connection.IOneHubConnectionService oneHubConnectionService = null) : base(oneHubConnectionService) { }

        #region public methods

        /// <summary>
        /// Throws ArgumentNullException for null or empty input; a cache hit returns without a
        /// network call. If two calls race, TryAdd keeps the first value stored, and the second
        /// caller still returns its own result.
        /// </summary>
        public async Task<string> GetChatIdAsync(string userId)
        {
            if (string.IsNullOrEmpty(userId)) throw new global::System.ArgumentNullException(nameof(userId));

            if (_userIdToChatId.TryGetValue(userId, out string result)) return result;

            try
            {
                var request = new GetChatIdRequest() { UserId = OneHubUtils.ConvertToGrpcUserId(userId) };
                var response = await ExecuteWithRetryAsync((service, cancelToken)
                    => service.GetChatIdAsync(request, cancellationToken: cancelToken).ResponseAsync);

                // A missing response, chat id object or id string all count as "no chat" and
                // return null.
                if (response?.ChatId == null || string.IsNullOrEmpty(response.ChatId.Id))
                {
                    Logger.Debug("No chat id returned");
                    return null;
                }

                result = response.ChatId.Id;

                _userIdToChatId.TryAdd(userId, result);
                return result;
            }
            catch (global::System.Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Same pattern as GetChatIdAsync, except that the chat id is sent unconverted and a gRPC
        /// NotFound is treated as an expected miss, logged at debug level; other failures are
        /// logged as errors. Both return null.
        /// </summary>
        public async Task<string> GetUserIdAsync(string chatId)
        {
            if (string.IsNullOrEmpty(chatId)) throw new global::System.ArgumentNullException(nameof(chatId));

            if (_chatIdToUserId.TryGetValue(chatId, out string result)) return result;

            try
            {
                var request = new GetUserIdRequest() { ChatId = new ChatId() { Id = chatId } };
                var response = await ExecuteWithRetryAsync((service, cancelToken)
                    => service.GetUserIdAsync(request, cancellationToken: cancelToken).ResponseAsync);

                if (response?.UserId == null || string.IsNullOrEmpty(response.UserId.Id))
                {
                    Logger.Warn("No user id returned");
                    return null;
                }

                result = response.UserId.Id;

                _chatIdToUserId.TryAdd(chatId, result);

                return result;

            }
            catch (RpcException ex) when (ex.StatusCode == StatusCode.NotFound)
            {
                Logger.Debug(ex.Message);
                return null;
            }
            catch (global::System.Exception e)
            {
                Logger.Error(e);
                return null;
            }

        }

        #endregion public methods
    }
}
