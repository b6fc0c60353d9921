/*
 * Holds one user's identity and contact details and lets observers follow avatar and phone-list
 * changes. The constructor sets every property but emits nothing. Only the internal setters change
 * mutable state. SetAvatarHash and SetPhoneNumbers each push the new value through a ReplaySubject
 * of size one, so a late subscriber gets the latest value at once. Name is recomputed on each read
 * from the current first name, last name and edge node.
 */
using CYTEREN.Domain.Services.Me.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace CYTEREN.Domain.Services.User.Models;

public record OneHubUser
{
    private readonly ReplaySubject<string> _avatarChangedSubject = new(1);
    private readonly ReplaySubject<List<OneHubPhoneNumber>> _phoneNumbersChangedSubject = new(1);

    public OneHubUser(
        string Id,
        string FirstName,
        string LastName,
        string EmailAddress,
        string EdgeNodeName,
        OneHubPhoneNumber? InternalPhoneNumber,
        List<OneHubPhoneNumber>? PhoneNumbers)
    {
        this.Id = Id;
        this.FirstName = FirstName;
        this.LastName = LastName;
        this.EmailAddress = EmailAddress;
        this.EdgeNodeName = EdgeNodeName;
        this.InternalPhoneNumber = InternalPhoneNumber;
        this.PhoneNumbers = PhoneNumbers;
    }
    public string Id { get; init; }
    public string FirstName { get; init; }
    public string LastName { get; init; }
    public string EmailAddress { get; init; }
    public string EdgeNodeName { get; init; } // EDGE server to which the provided user belongs to.
    public IObservable<string> AvatarChanged => _avatarChangedSubject.AsObservable();
    /// <summary>
    /// Exposes a nullable list type, so subscribers must handle null when the phone numbers are
    /// cleared.
    /// </summary>
    public IObservable<List<OneHubPhoneNumber>?> PhoneNumbersChanged => _phoneNumbersChangedSubject.AsObservable();
    public OneHubPhoneNumber? InternalPhoneNumber { get; private set; }
    public List<OneHubPhoneNumber>? PhoneNumbers { get; private set; }
    /// <summary>
    /// Empty parts are dropped, so first "Sam", last "" and edge "E1" give "Sam [E1]", and
    /// all-empty parts give "".
    /// </summary>
    public string Name => string.Join(" ", new[]
    {
        string.Join(" ", new[]
        {
            FirstName,
            LastName,
        }.Where(s => !string.IsNullOrEmpty(s))),
        !string.IsNullOrEmpty(EdgeNodeName) ? $"[{EdgeNodeName}]" : null,
    }.Where(s => !string.IsNullOrEmpty(s)));
    public string? AvatarHash { get; private set; }

    internal void SetAvatarHash(string? avatarHash)
    {
        if (avatarHash == AvatarHash)
            return;

        AvatarHash = avatarHash;
        _avatarChangedSubject.OnNext(avatarHash);
    }

    internal void SetInternalPhoneNumber(OneHubPhoneNumber? internalPhoneNumber)
    {
        // Nothing is pushed on change here, because no subject exists for the internal number.
        if (Equals(InternalPhoneNumber, internalPhoneNumber))
            return;

        InternalPhoneNumber = internalPhoneNumber;
    }

    internal void SetPhoneNumbers(List<OneHubPhoneNumber>? phoneNumbers)
    {
        // Null to null is caught by ReferenceEquals and skipped. Null to a list, or a list to
        // null, always emits. Two distinct lists with equal items in the same order count as
        // unchanged.
        if (ReferenceEquals(PhoneNumbers, phoneNumbers)
            || (PhoneNumbers is not null && phoneNumbers is not null && PhoneNumbers.SequenceEqual(phoneNumbers)))
            return;

        PhoneNumbers = phoneNumbers;
        _phoneNumbersChangedSubject.OnNext(phoneNumbers);
    }
}
