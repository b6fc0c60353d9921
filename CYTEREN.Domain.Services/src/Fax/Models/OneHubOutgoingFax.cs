/*
 * An immutable snapshot of an outgoing fax's state and page progress.
 */
using System;

namespace CYTEREN.Domain.Services.Fax.Models;

public record OneHubOutgoingFax(string Id, OneHubOutgoingFaxState State, uint SentPages, uint TotalPages, DateTime Timestamp);
