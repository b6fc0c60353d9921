/*
 * Pairs a queue agent with its presence details in one record.
 */
using CYTEREN.Domain.Services.Common;

namespace CYTEREN.Domain.Services.Queue.Models;

public record OneHubUserAgent(OneHubQueueAgent QueueAgent, UserDetails Presence);
