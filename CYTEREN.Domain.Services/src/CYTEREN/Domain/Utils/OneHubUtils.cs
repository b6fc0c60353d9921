/*
 * Converts between the gRPC message types of the OneHub API and the domain's OneHub models, mostly
 * one message at a time, as extension or static helpers. Larger conversions are built from smaller
 * ones: users and groups run their repeated phone numbers through the phone-number converters and
 * then pick a primary number, favorites dispatch to the user or group converters, and journal
 * entries and faxes reuse the participant converters. In the outgoing direction, string ids are
 * wrapped into the matching id messages, and optional ids are attached only when present. No state
 * is kept between calls, so the helpers can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Jalvotro.Onehub.Api.V1.Ai.Transcription;
using Jalvotro.Onehub.Api.V1.Contact;
using Jalvotro.Onehub.Api.V1.Favorite;
using Jalvotro.Onehub.Api.V1.Fax;
using Jalvotro.Onehub.Api.V1.Fmcphone;
using Jalvotro.Onehub.Api.V1.Journal;
using Jalvotro.Onehub.Api.V1.Me;
using Jalvotro.Onehub.Api.V1.Presence;
using Jalvotro.Onehub.Api.V1.Types;
using Google.Protobuf.Collections;
using CYTEREN.Domain.Services.Call.Models;
using CYTEREN.Domain.Services.Contact.Models;
using CYTEREN.Domain.Services.FmcPhone.Models;
using CYTEREN.Domain.Services.Group.Models;
using CYTEREN.Domain.Services.Journal.Models;
using CYTEREN.Domain.Services.Fax.Models;
using CYTEREN.Domain.Services.Me.Models;
using CYTEREN.Domain.Services.Presence.Models;
using CYTEREN.Domain.Services.Transcription.Models;
using CYTEREN.Domain.Services.User.Models;
using CYTEREN.Domain.Services.Favorite.Models;
using CYTEREN.Domain.Services.Conference.Models;
using CYTEREN.Localization;

namespace CYTEREN.Domain.Utils;

public static class OneHubUtils
{
    /// <summary>
    /// Copies the from and to times field by field and casts each weekday to the gRPC enum by its
    /// numeric value. This assumes both enums number their days the same way; a mismatch would
    /// shift days silently rather than fail.
    /// </summary>
    internal static FmcPhoneSchedule ConvertToGrpcFmcPhoneSchedule(this OneHubFmcPhoneSchedule fmcPhoneSchedule)
    {
        FmcPhoneSchedule grpcFmcPhoneSchedule = new FmcPhoneSchedule
        {
            From = new Time
            {
                Hours = fmcPhoneSchedule.From.Hours, Minutes = fmcPhoneSchedule.From.Minutes, Seconds = fmcPhoneSchedule.From.Seconds
            },
            To = new Time
            {
                Hours = fmcPhoneSchedule.To.Hours, Minutes = fmcPhoneSchedule.To.Minutes, Seconds = fmcPhoneSchedule.To.Seconds
            }
        };

        // The repeated Weekday field is read-only on the generated message, so the days are
        // appended with AddRange rather than assigned in the initializer.
        grpcFmcPhoneSchedule.Weekday.AddRange(fmcPhoneSchedule.Weekdays.Select(weekday => (Weekday)weekday));

        return grpcFmcPhoneSchedule;
    }

    /// <summary>
    /// ParticipantId is read without a null check, so the incoming message must carry it; UserId is
    /// optional and comes through as null when unset.
    /// </summary>
    internal static OneHubConferenceParticipant ConvertFromGrpcConferenceParticipant(this ConferenceParticipant participant)
    {
        return new OneHubConferenceParticipant(
                participant.ParticipantId.Id,
                participant.UserId?.Id,
                participant.DisplayName,
                participant.PhoneNumber,
                participant.IsModerator,
                participant.CallOnStart,
                participant.EmailAddress
            );
    }

    /// <summary>
    /// Scalar fields are always copied, but the two id messages are attached only for non-empty
    /// strings. A participant with an empty ParticipantId therefore goes out with that field unset
    /// instead of holding an empty id.
    /// </summary>
    internal static ConferenceParticipant ConvertToGrpcConferenceParticipant(this OneHubConferenceParticipant participant)
    {
        ConferenceParticipant grpcConferenceParticipant = new ConferenceParticipant
        {
            DisplayName = participant.DisplayName,
            PhoneNumber = participant.PhoneNumber,
            IsModerator = participant.IsModerator,
            CallOnStart = participant.CallOnStart,
            EmailAddress = participant.EmailAddress
        };

        if (!string.IsNullOrEmpty(participant.ParticipantId))
        {
            grpcConferenceParticipant.ParticipantId = new ConferenceParticipantId
            {
                Id = participant.ParticipantId
            };
        }

        if (!string.IsNullOrEmpty(participant.UserId))
        {
            grpcConferenceParticipant.UserId = participant.UserId.ConvertToGrpcUserId();
        }

        return grpcConferenceParticipant;
    }

    /// <summary>
    /// Converts every entry and then drops those whose Id is "0". That includes the international
    /// and internal numbers whose PhoneNumberId was missing, because the per-number converter falls
    /// back to "0" for them.
    /// </summary>
    internal static List<OneHubPhoneNumber> ConvertFromGrpcPhoneNumbers(this RepeatedField<PhoneNumber> phoneNumbers)
    {
        return phoneNumbers.Select(ConvertFromGrpcPhoneNumber)
            .Where(phoneNumber => phoneNumber.Id != "0")
            .ToList();
    }

    internal static OneHubPhoneNumber ConvertFromGrpcPhoneNumber(this PhoneNumber phoneNumber)
    {
        // Dispatches on which oneof case the message holds. Internal numbers keep only the
        // extension in the subscriber slot with empty country and area parts, and are flagged
        // internal (last argument true). International numbers are flagged external.
        switch (phoneNumber.NumberCase)
        {
            case PhoneNumber.NumberOneofCase.InternationalNumber:
                return new OneHubPhoneNumber(
                    phoneNumber.PhoneNumberId?.Id ?? "0",
                    phoneNumber.InternationalNumber?.CountryCode,
                    phoneNumber.InternationalNumber?.NationalDestinationCode,
                    phoneNumber.InternationalNumber?.SubscriberNumber,
                    phoneNumber.IsFax,
                    false);
            case PhoneNumber.NumberOneofCase.InternalNumber:
                return new OneHubPhoneNumber(phoneNumber.PhoneNumberId?.Id ?? "0", "", "", phoneNumber.InternalNumber?.Extension, phoneNumber.IsFax, true);
            // Covers a message with no number case set; OneHubPhoneNumber.Default() stands in for
            // it.
            default:
                return OneHubPhoneNumber.Default();
        }
    }

    /// <summary>
    /// A missing GroupId becomes an empty string rather than null.
    /// </summary>
    internal static OneHubSignalPhoneNumber ConvertFromGrpcSignalingPhoneNumber(this SignalingPhoneNumber signalingPhoneNumber)
    {
        return new OneHubSignalPhoneNumber(
            signalingPhoneNumber.PhoneNumber.ConvertFromGrpcPhoneNumber(),
            signalingPhoneNumber.GroupId?.Id ?? string.Empty,
            signalingPhoneNumber.Visible,
            signalingPhoneNumber.ReadOnly
        );
    }

    /// <summary>
    /// Each favorite goes through ConvertFromGrpcFavorite into an ObservableCollection handed to
    /// the constructor. Name and position are applied afterwards through their setters rather than
    /// passed in.
    /// </summary>
    internal static OneHubFavoriteGroup ConvertFromGrpcFavoriteGroup(this FavoriteGroup favoriteGroup)
    {
        OneHubFavoriteGroup oneHubFavoriteGroup = new OneHubFavoriteGroup(
            favoriteGroup.FavoriteGroupId.Id,
            new ObservableCollection<OneHubFavorite>(favoriteGroup.Favorites.Select(ConvertFromGrpcFavorite))
        );

        oneHubFavoriteGroup.SetName(favoriteGroup.Name);
        oneHubFavoriteGroup.SetPosition(favoriteGroup.Position);

        return oneHubFavoriteGroup;
    }

    /// <summary>
    /// FavoriteId and FavoriteContent are dereferenced directly, so both must be set on the
    /// message.
    /// </summary>
    internal static OneHubFavorite ConvertFromGrpcFavorite(this Favorite favorite)
    {
        string id = favorite.FavoriteId.Id;
        IOneHubFavoriteContent oneHubFavoriteContent;

        switch (favorite.FavoriteContent.FavoriteTypeCase)
        {
            case FavoriteContent.FavoriteTypeOneofCase.User:
                oneHubFavoriteContent = new OneHubUserFavoriteContent(favorite.FavoriteContent.User.ConvertFromGrpcUser());
                break;
            case FavoriteContent.FavoriteTypeOneofCase.Group:
                oneHubFavoriteContent = new OneHubGroupFavoriteContent(favorite.FavoriteContent.Group.ConvertFromGrpcGroup());
                break;
            case FavoriteContent.FavoriteTypeOneofCase.DirectCallPhoneNumber:
                oneHubFavoriteContent = new OneHubDirectCallFavoriteContent(favorite.FavoriteContent.DirectCallPhoneNumber);
                break;
            // An unset or unknown content case yields a favorite whose content is null, so
            // consumers of OneHubFavorite must allow for that.
            default:
                oneHubFavoriteContent = null;
                break;
        }

        OneHubFavorite oneHubFavorite = new OneHubFavorite(
            id,
            oneHubFavoriteContent
        );

        oneHubFavorite.SetName(favorite.Name);
        oneHubFavorite.SetPosition(favorite.Position);

        return oneHubFavorite;
    }

    /// <summary>
    /// Unlike its neighbours, this is a plain static method, not an extension. Name and position
    /// are always copied. Then at most one target is filled according to the concrete subtype, and
    /// only when its string is non-empty. An unknown subtype or an empty id sends a favorite with
    /// no target set.
    /// </summary>
    internal static NewFavorite ConvertToGrpcNewFavorite(IOneHubNewFavorite oneHubNewFavorite)
    {
        NewFavorite favorite = new NewFavorite {Name = oneHubNewFavorite.Name, Position = oneHubNewFavorite.Position};

        switch (oneHubNewFavorite)
        {
            case OneHubNewUserFavorite oneHubNewUserFavorite:
            {
                string? userId = oneHubNewUserFavorite.UserId;
                if (!string.IsNullOrEmpty(userId))
                {
                    favorite.UserId = userId.ConvertToGrpcUserId();
                }

                break;
            }
            case OneHubNewCategoryFavorite oneHubNewCategoryFavorite:
            {
                string? groupId = oneHubNewCategoryFavorite.GroupId;
                if (!string.IsNullOrEmpty(groupId))
                {
                    favorite.GroupId = groupId.ConvertToGrpcGroupId();
                }

                break;
            }
            case OneHubNewDirectCallFavorite oneHubNewDirectCallFavorite:
            {
                string? directCallPhoneNumber = oneHubNewDirectCallFavorite.DirectCallPhoneNumber;
                if (!string.IsNullOrEmpty(directCallPhoneNumber))
                {
                    favorite.DirectCallPhoneNumber = directCallPhoneNumber;
                }

                break;
            }
        }

        return favorite;
    }

    /// <summary>
    /// Builds the user from its filtered phone numbers, picking the primary one with
    /// GetPrimaryPhoneNumberById. A missing UserId becomes an empty string. The avatar hash is set
    /// after construction through its setter.
    /// </summary>
    internal static OneHubUser ConvertFromGrpcUser(this Jalvotro.Onehub.Api.V1.Types.User user)
    {
        List<OneHubPhoneNumber> phoneNumbers = user.PhoneNumbers.ConvertFromGrpcPhoneNumbers();
        OneHubPhoneNumber? primaryPhoneNr = GetPrimaryPhoneNumberById(user.PrimaryInternalPhoneNumberId?.Id, phoneNumbers);

        OneHubUser oneHubUser = new OneHubUser(
            user.UserId?.Id ?? string.Empty,
            user.FirstName,
            user.LastName,
            user.Email,
            user.EdgeNodeName,
            primaryPhoneNr,
            phoneNumbers
        );

        oneHubUser.SetAvatarHash(user.AvatarHash);
        return oneHubUser;
    }

    /// <summary>
    /// Mutates and returns the instance it is given; it does not create a new one. Only the phone
    /// numbers, the primary internal number and the avatar hash are refreshed. Names, email and
    /// node name keep their earlier values.
    /// </summary>
    internal static OneHubUser UpdateFromGrpcUser(this Jalvotro.Onehub.Api.V1.Types.User user, OneHubUser oneHubUserToUpdate)
    {
        List<OneHubPhoneNumber> phoneNumbers = user.PhoneNumbers.ConvertFromGrpcPhoneNumbers();
        OneHubPhoneNumber? primaryPhoneNr = GetPrimaryPhoneNumberById(user.PrimaryInternalPhoneNumberId?.Id, phoneNumbers);
        oneHubUserToUpdate.SetPhoneNumbers(phoneNumbers);
        oneHubUserToUpdate.SetInternalPhoneNumber(primaryPhoneNr);
        oneHubUserToUpdate.SetAvatarHash(user.AvatarHash);

        return oneHubUserToUpdate;
    }

    /// <summary>
    /// Same phone-number handling as for users. GroupId is read without a null check, so it must be
    /// present.
    /// </summary>
    internal static OneHubGroup ConvertFromGrpcGroup(this Jalvotro.Onehub.Api.V1.Types.Group group)
    {
        List<OneHubPhoneNumber> phoneNumbers = group.PhoneNumbers.ConvertFromGrpcPhoneNumbers();
        OneHubPhoneNumber? primaryPhoneNr = GetPrimaryPhoneNumberById(group.PrimaryInternalPhoneNumberId?.Id, phoneNumbers);
        return new OneHubGroup(
            group.GroupId.Id,
            group.Name,
            primaryPhoneNr,
            phoneNumbers
        );
    }

    /// <summary>
    /// Telephony and chat states are cast by numeric value, so the domain enums must mirror the
    /// gRPC enum values. UserId must be set.
    /// </summary>
    internal static OneHubUserPresenceState ConvertToUserPresenceState(this UserPresenceState presenceState)
    {
        return new OneHubUserPresenceState(
            presenceState.UserId.Id,
            (OneHubTelephonyState)presenceState.TelephonyState,
            presenceState.RedirectEnabled,
            (OneHubChatState)presenceState.ChatState,
            presenceState.ChatStateMessage,
            presenceState.DndEnabled
        );
    }

    internal static OneHubGroupPresenceState ConvertToGroupPresenceState(this GroupPresenceState presenceState)
    {
        return new OneHubGroupPresenceState(
            presenceState.GroupId.Id,
            (OneHubTelephonyState)presenceState.TelephonyState,
            presenceState.RedirectEnabled
        );
    }

    /// <summary>
    /// The user id is optional and goes through the null-safe ConvertFromGrpcUserId. ContactId and
    /// Folder are used directly, and every block is converted into a new list.
    /// </summary>
    internal static OneHubContact ConvertFromGrpcContact(Jalvotro.Onehub.Api.V1.Contact.Contact contact)
    {
        return new OneHubContact(contact.ContactId.Id,
                ConvertFromGrpcUserId(contact.UserId),
                contact.InternalNumber,
                contact.ExternalNumber,
                contact.IsEditable,
                contact.IsDeletable,
                contact.Blocks.Select(ConvertFromGrpcContactBlock).ToList(),
                ConvertFromGrpcContactFolder(contact.Folder)
            )
        ;
    }

    internal static OneHubContactFolder ConvertFromGrpcContactFolder(Jalvotro.Onehub.Api.V1.Contact.ContactFolder contactFolder)
    {
        // The three well-known folder keys are swapped for localized display names. Any other
        // folder name is shown exactly as the server sent it.
        string oneHubContactFolderName = contactFolder.FolderName switch
        {
            "de.fensavex.cyteren.addressbook.folder.all" => LocalizationResource.AddressBookTabPageAllPublic,
            "de.fensavex.cyteren.addressbook.folder.private" => LocalizationResource.CommonPrivate,
            "de.fensavex.cyteren.addressbook.folder.users" => LocalizationResource.AddressBookTabPageAllUsers,
            _ => contactFolder.FolderName
        };

        return new OneHubContactFolder(contactFolder.FolderId.Id,
            oneHubContactFolderName,
            (OneHubContactFolderType)contactFolder.FolderType,
            contactFolder.IsWritable
        );
    }

    /// <summary>
    /// The folder type is cast by numeric value, and the id is rebuilt with
    /// ConvertToGrpcContactFolderId.
    /// </summary>
    internal static ContactFolder ConvertToGrpcContactFolder(OneHubContactFolder folder)
    {
        return new ContactFolder
        {
            FolderId = folder.Id.ConvertToGrpcContactFolderId(), FolderName = folder.Name, FolderType = (FolderType)folder.FolderType, IsWritable = folder.IsWritable
        };
    }

    /// <summary>
    /// Each attribute's AdditionalValues map is copied into a dictionary, so the domain attribute
    /// does not share the protobuf map.
    /// </summary>
    internal static OneHubContactBlock ConvertFromGrpcContactBlock(ContactBlock contactBlock)
    {
        return new OneHubContactBlock(
                contactBlock.Name,
                contactBlock.ResourceKey,
                contactBlock.Attributes.Select(attribute => new OneHubContactAttribute(
                        (OneHubContactDisplayType)attribute.DisplayKey,
                        attribute.Name,
                        attribute.Value,
                        attribute.I18NDisplayName,
                        attribute.AdditionalValues.ToDictionary()
                    )
                ).ToList()
            )
        ;
    }

    /// <summary>
    /// A null block becomes an empty ContactBlock rather than null, so callers can always add the
    /// result to a message.
    /// </summary>
    internal static ContactBlock ConvertToGrpcContactBlock(OneHubContactBlock? contactBlock)
    {
        if (contactBlock == null)
        {
            return new ContactBlock();
        }

        // The repeated Attributes and map AdditionalValues fields are read-only on the message, so
        // they are filled with collection-initializer syntax, which calls Add, instead of being
        // assigned.
        return new ContactBlock
        {
            Name = contactBlock.Name,
            Attributes =
            {
                contactBlock.ContactAttributes.Select(attribute => new ContactAttribute
                {
                    DisplayKey = (ContactDisplayKey)attribute.ContactDisplayType,
                    Name = attribute.Name,
                    Value = attribute.Value,
                    I18NDisplayName = attribute.I18NDisplayName,
                    AdditionalValues = { attribute.AdditionalValues }
                })
            },
            ResourceKey = contactBlock.ResourceKey
        };
    }

    /// <summary>
    /// GroupCallInfo is optional and its fields come through as null when it is absent. When it is
    /// present, its GroupId must be set. The duration is converted with the protobuf
    /// Duration.ToTimeSpan.
    /// </summary>
    internal static OneHubJournalEntry ConvertFromGrpcJournalEntry(JournalEntry journalEntry)
    {
        string id = journalEntry.JournalEntryId.Id;
        OneHubJournalEntry oneHubJournalEntry = new OneHubJournalEntry(
            id,
            journalEntry.GroupCallInfo?.GroupId.Id,
            journalEntry.VoicemailId?.Id,
            (OneHubCallDirection)journalEntry.CallDirection,
            (OneHubJournalEntryAnswerType)journalEntry.AnswerType,
            ConvertFromGrpcParticipant(journalEntry.LocalParticipant),
            ConvertFromGrpcParticipant(journalEntry.RemoteParticipant),
            journalEntry.GroupCallInfo?.GroupName,
            journalEntry.GroupCallInfo?.GroupCallAnsweredBy,
            journalEntry.StartTime.ConvertFromGrpcTimestamp(),
            journalEntry.EndTime.ConvertFromGrpcTimestamp(),
            journalEntry.Duration.ToTimeSpan()
        );

        // The extensions are scanned in order, and a later extension of the same kind overwrites
        // an earlier one. With two Comment extensions, only the second ends up on the entry.
        // Extension cases not listed are ignored.
        JournalEntryExtension[] listForJournalEntryExtensions = journalEntry.Extensions.ToArray();
        for (int k = 0; k < listForJournalEntryExtensions.Length; k++)
        {
            JournalEntryExtension extension = listForJournalEntryExtensions[k];
            switch (extension.ExtensionCase)
            {
                case JournalEntryExtension.ExtensionOneofCase.Comment:
                    oneHubJournalEntry.Comment = ConvertFromGrpcJournalComment(id, extension.Comment);
                    break;
                case JournalEntryExtension.ExtensionOneofCase.CallBack:
                    oneHubJournalEntry.CalledBack = ConvertFromJournalCallBack(id, extension.CallBack);
                    break;
                case JournalEntryExtension.ExtensionOneofCase.Transcription:
                    // Only the transcription's session id is kept, so Transcription.SessionId must
                    // be set whenever this case occurs.
                    oneHubJournalEntry.TranscriptionId = extension.Transcription.SessionId.Id;
                    break;
            }
        }

        return oneHubJournalEntry;
    }

    /// <summary>
    /// Stamps the callback with the journal entry's id, so it can be tied back to its entry.
    /// </summary>
    internal static OneHubJournalCalledBack? ConvertFromJournalCallBack(string id, JournalEntryCalledBack journalEntryCalledBack)
    {
        return new OneHubJournalCalledBack(id, journalEntryCalledBack.CalledBack, journalEntryCalledBack.CalledBackBy, journalEntryCalledBack.CalledBackModified.ConvertFromGrpcTimestamp());
    }

    /// <summary>
    /// Stamps the comment with the journal entry's id, the same way the callback is stamped.
    /// </summary>
    internal static OneHubJournalComment? ConvertFromGrpcJournalComment(string id, JournalEntryComment journalEntryComment)
    {
        return new OneHubJournalComment(id, journalEntryComment.Comment, journalEntryComment.CommentAuthor, journalEntryComment.CommentModified.ConvertFromGrpcTimestamp());
    }

    /// <summary>
    /// Built the same way as a journal entry. The group id and group name are null when
    /// GroupFaxInfo is absent, and the folder is cast by numeric value.
    /// </summary>
    internal static OneHubFaxEntry ConvertFromGrpcFax(Fax fax)
    {
        string id = fax.FaxId.Id;
        return new OneHubFaxEntry(id,
            fax.GroupFaxInfo?.GroupId.Id,
            ConvertFromGrpcParticipant(fax.LocalParticipant),
            ConvertFromGrpcParticipant(fax.RemoteParticipant),
            (OneHubFaxFolder)fax.Folder,
            fax.FaxTime.ConvertFromGrpcTimestamp(),
            fax.Partial,
            fax.GroupFaxInfo?.GroupName
        );
    }

    /// <summary>
    /// Local participants carry no user id, so that slot is always null here.
    /// </summary>
    internal static OneHubParticipant ConvertFromGrpcParticipant(this LocalParticipant localParticipant)
    {
        return new OneHubParticipant(localParticipant.Name, localParticipant.Number, null);
    }

    /// <summary>
    /// The remote participant's user id is optional and comes through as null when unset.
    /// </summary>
    internal static OneHubParticipant ConvertFromGrpcParticipant(this RemoteParticipant remoteParticipant)
    {
        return new OneHubParticipant(remoteParticipant.Name, remoteParticipant.Number, remoteParticipant.UserId?.Id);
    }

    /// <summary>
    /// Never returns null: a null or empty string yields an empty UserId message. Callers can
    /// assign the result to a message field without a null check.
    /// </summary>
    internal static Jalvotro.Onehub.Api.V1.Types.UserId ConvertToGrpcUserId(this string? userId)
    {
        return !string.IsNullOrEmpty(userId)
            ? new Jalvotro.Onehub.Api.V1.Types.UserId { Id = userId }
            : new Jalvotro.Onehub.Api.V1.Types.UserId();
    }

    /// <summary>
    /// Returns null when the message itself is null.
    /// </summary>
    internal static string? ConvertFromGrpcUserId(Jalvotro.Onehub.Api.V1.Types.UserId? userId)
    {
        return userId?.Id;
    }

    /// <summary>
    /// Each wrapper below puts the string into the Id field of a new id message and does not check
    /// it first.
    /// </summary>
    internal static FavoriteId ConvertToGrpcFavoriteId(this string favoriteId)
    {
        return new FavoriteId { Id = favoriteId };
    }

    internal static FolderId ConvertToGrpcContactFolderId(this string contactFolderId)
    {
        return new FolderId { Id = contactFolderId };
    }

    internal static CallId ConvertToGrpcCallId(this string callId)
    {
        return new CallId { Id = callId };
    }

    internal static PhoneId ConvertToGrpcPhoneId(this string phoneId)
    {
        return new PhoneId { Id = phoneId };
    }

    internal static ConferenceCallRoomId ConvertToGrpcConferenceCallRoomId(this string conferenceCallRoomId)
    {
        return new ConferenceCallRoomId { Id = conferenceCallRoomId };
    }

    internal static AiSessionId ConvertToGrpcAiSessionId(this string sessionId)
    {
        return new AiSessionId { Id = sessionId };
    }

    internal static TranscriptionId ConvertToGrpcTranscriptionId(this string transcriptionId)
    {
        return new TranscriptionId { Id = transcriptionId };
    }

    internal static TaskId ConvertToGrpcTaskId(this string taskId)
    {
        return new TaskId { Id = taskId };
    }

    internal static Jalvotro.Onehub.Api.V1.Types.GroupId ConvertToGrpcGroupId(this string groupId)
    {
        return new Jalvotro.Onehub.Api.V1.Types.GroupId { Id = groupId };
    }

    /// <summary>
    /// Picks the number whose Id matches phoneNumberId. Failing that, it takes the first internal
    /// number, then the first number of any kind, and finally null for an empty list. Example:
    /// numbers with ids "5" (external) and "7" (internal). A requested id of "7" gives "7". A
    /// requested id of "9" or null gives "7", because it is the first internal number. If both
    /// numbers were external, "5" would be chosen.
    /// </summary>
    private static OneHubPhoneNumber? GetPrimaryPhoneNumberById(string? phoneNumberId, List<OneHubPhoneNumber> phoneNumbers)
    {
        return phoneNumbers.FirstOrDefault(phoneNumber => phoneNumber.Id.Equals(phoneNumberId)) ??
               phoneNumbers.FirstOrDefault(phoneNumber => phoneNumber.IsInternal) ?? phoneNumbers.FirstOrDefault();
    }

    /// <summary>
    /// A missing TaskId becomes an empty string. The description and completion flag are copied as
    /// they are.
    /// </summary>
    internal static OneHubSummaryTask ConvertFromGrpcTask(Jalvotro.Onehub.Api.V1.Ai.Transcription.Task task)
    {
        return new OneHubSummaryTask
        {
            Id = task.TaskId?.Id ?? string.Empty, Description = task.Description, IsCompleted = task.IsCompleted
        };
    }
}
