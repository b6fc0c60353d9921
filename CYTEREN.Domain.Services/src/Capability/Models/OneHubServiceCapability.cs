/*
 * Services a OneHub server can report as capabilities. Values are numbered explicitly from zero,
 * so Unspecified is what an unset field holds.
 */
namespace CYTEREN.Domain.Services.Capability.Models;

public enum OneHubServiceCapability
{
    Unspecified = 0,
    AiTranscription = 1,
    AudioRecord = 2,
    Call = 3,
    CallBackOnBusy = 4,
    Chat = 5,
    Conference = 6,
    ConferenceCall = 7,
    Contact = 8,
    Favorite = 9,
    Fax = 10,
    FmcPhone = 11,
    Group = 12,
    Journal = 13,
    Me = 14,
    Module = 15,
    Neon = 16,
    Presence = 17,
    PushNotification = 18,
    Queue = 19,
    Redirect = 20,
    SimpleContact = 21,
    SipDevice = 22,
    System = 23,
    User = 24,
    Voicemail = 25,
}
