/*
 * Handles Office automation requests to start conversations by turning participant URIs into phone
 * numbers or Jabber IDs and passing them to the integration object. StartConversation first takes
 * phone numbers from the remote-endpoint context entries and falls back to each participant
 * contact's primary number. It then collects Jabber IDs through the contact manager. Finally,
 * ExecuteConversationAction places a call or opens a single or multi-user chat, depending on the
 * requested modality. The same UcOfficeConversationWindow instance is returned for every started
 * conversation.
 */
using Microsoft.Office.Uc;
using SolvaRia.IMProvider.EventData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Conversation = Microsoft.Office.Uc.Conversation;
using ConversationWindow = Microsoft.Office.Uc.ConversationWindow;
using Logger = NLog.Logger;

namespace SolvaRia.IMProvider;

[ClassInterface(ClassInterfaceType.None)]
[ComVisible(true)]
public class UcOfficeAutomation : IAutomation
{
    private readonly Logger _logger;
    private readonly UcOfficeIntegration _officeIntegration;
    private readonly UcOfficeContactManager _contactManager;
    private readonly UcOfficeConversationWindow _window;

    internal UcOfficeAutomation(UcOfficeIntegration officeIntegration, UcOfficeContactManager contactManager)
    {
        _logger = SolvaRia.Utils.Utils.NLogConfigurator.GetLogger4CurrentClass();
        _officeIntegration = officeIntegration;
        _contactManager = contactManager;
        _window = new UcOfficeConversationWindow();
    }

    public void LaunchAddContactWizard(string contactEmail = "0")
    {
        throw new NotImplementedException();
    }

    public ConversationWindow StartConversation(AutomationModalities conversationModes, string[] participantUris,
        AutomationModalitySettings[] contextTypes, object[] contextDatas)
    {
        // An empty participant list returns null before any lookup or action.
        if (participantUris.Length == 0)
        {
            return null;
        }

        // The fallback runs when the context overload returns null, which happens when it finds no
        // usable remote-endpoint string, when the context arrays differ in length, or when reading
        // them throws. It is then passed false.
        var phoneNumbers = GetPhoneNumbers(contextTypes, contextDatas, out var gotPhoneNumberInContext) ??
            GetPhoneNumbers(participantUris, gotPhoneNumberInContext);
        var jabberIds = GetJabberIds(participantUris);

        ExecuteConversationAction(conversationModes, phoneNumbers, jabberIds);

        // The shared _window is returned even when no call or chat was started.
        return _window;
    }

    public ConversationWindow JoinConference(string conferenceUrl)
    {
        throw new NotImplementedException();
    }

    public AsynchronousOperation StartConversationEx(AutomationModalities conversationModes, string[] participantUris,
        AutomationModalitySettings[] contextTypes,
        object[] contextDatas, object callback = null, object state = null)
    {
        throw new NotImplementedException();
    }

    public AsynchronousOperation JoinConferenceEx(string conferenceUrl, long parentHwnd = 0, object callback = null,
        object state = null)
    {
        throw new NotImplementedException();
    }

    public ConversationWindow GetConversationWindow(Conversation conversation)
    {
        throw new NotImplementedException();
    }

    private List<string> GetPhoneNumbers(AutomationModalitySettings[] contextTypes, object[] contextDatas,
        out bool gotPhoneNumberInContext)
    {
        var phoneNumbers = new List<string>();
        gotPhoneNumberInContext = false;
        try
        {
            // Types and data are paired by position, so arrays of different lengths are rejected
            // as a whole.
            if (contextTypes.Length != contextDatas.Length)
            {
                return null;
            }

            var index = 0;
            foreach (var type in contextTypes)
            {
                // Example: types [RemoteEndpointUri, another type, RemoteEndpointUri] with data
                // ["a", "b", ""] yield ["a"]. "b" sits under another type and "" is empty.
                if (type == AutomationModalitySettings.uiaConversationContextRemoteEndpointUri)
                {
                    if (contextDatas[index] is string phoneNumber && !string.IsNullOrEmpty(phoneNumber))
                    {
                        phoneNumbers.Add(phoneNumber);
                        gotPhoneNumberInContext = true;
                    }
                }

                index++;
            }
        }
        catch (Exception)
        {
            // Just pass in case of errors
        }

        // Turning an empty result into null is what lets the caller fall back to contact numbers;
        // numbers gathered before a caught exception are kept.
        if (!gotPhoneNumberInContext)
        {
            return null;
        }

        return phoneNumbers;
    }

    private List<string> GetPhoneNumbers(string[] participantUris, bool gotPhoneNumberInContext)
    {
        var phoneNumbers = new List<string>();
        if (gotPhoneNumberInContext)
        {
            return phoneNumbers;
        }

        foreach (var uri in participantUris)
        {
            // Participants unknown to the contact manager, or without a primary phone number, are
            // skipped, so the result can be shorter than participantUris.
            if (_contactManager.GetContactByUri(uri) is UcOfficeContact contact)
            {
                var phoneNumber = contact.PrimaryPhoneNumber;
                if (!string.IsNullOrEmpty(phoneNumber))
                {
                    phoneNumbers.Add(phoneNumber);
                }
            }
        }

        return phoneNumbers;
    }

    private List<string> GetJabberIds(string[] participantUris)
    {
        var jabberIds = new List<string>();
        foreach (var uri in participantUris)
        {
            // As with phone numbers, unknown participants and those without a Jabber ID are
            // dropped; the resulting count picks the chat type below.
            if (_contactManager.GetContactByUri(uri) is UcOfficeContact contact)
            {
                var jabberId = contact.JabberId;
                if (!string.IsNullOrEmpty(jabberId))
                {
                    jabberIds.Add(jabberId);
                }
            }
        }

        return jabberIds;
    }
    private void ExecuteConversationAction(AutomationModalities conversationModes, List<string> phoneNumbers, List<string> jabberIds)
    {
        string phoneNumber;
        // Modalities other than audio, video and instant message do nothing.
        switch (conversationModes)
        {
            case AutomationModalities.uiaConversationModeAudio:
            case AutomationModalities.uiaConversationModeVideo:
                // Only the first number is called; nothing is called when the list is empty.
                phoneNumber = phoneNumbers.FirstOrDefault();
                if (phoneNumber == null)
                {
                    break;
                }

                _logger.Info("Place call to: " + phoneNumber);
                _officeIntegration.PlaceCall(phoneNumber);
                break;
            case AutomationModalities.uiaConversationModeInstantMessage:
                // Example: three participant URIs of which one has no known contact give two
                // Jabber IDs and a multi-user chat; zero IDs start nothing.
                switch (jabberIds.Count)
                {
                    case > 1:
                        // multi chat
                        _officeIntegration.CreateMultiUserChatSessionAsync("Test", jabberIds);
                        break;
                    case 1:
                        // single chat session
                        _officeIntegration.ShowChatSession(jabberIds[0]);
                        break;
                }

                break;
        }
    }
}
