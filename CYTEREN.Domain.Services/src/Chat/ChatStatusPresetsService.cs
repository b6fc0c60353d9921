/*
 * Keeps an observable list of chat status presets, each a presence state with an optional message,
 * and stores the user-added ones in an XML settings file. The constructor starts loading on a
 * background task: three default presets are added first, then any presets read from the file are
 * appended. Subscribers receive change sets through Connect. Adding or removing a preset updates
 * the list and then rewrites the whole file. Only non-default presets are written.
 */
using DynamicData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CYTEREN.Domain.Models.Events;
using CYTEREN.Domain.Services.Chat.Models;
using CYTEREN.Utils;

namespace CYTEREN.Domain.Services.Chat
{
    public class ChatStatusPresetsService : IChatStatusPresetsService
    {
        private const string XmlRoot = "ChatStatusPresets";

        private readonly ISourceList<ChatStatusPreset> _chatStatusPresets;

        private readonly Task _loadChatStatusPresetsTask;

        public ChatStatusPresetsService()
        {
            _chatStatusPresets = new SourceList<ChatStatusPreset>();
            // Loading runs off the calling thread. SaveChatStatusPresets blocks on this task, so a
            // save cannot write the file before the stored presets are back in the list, which
            // would lose them.
            _loadChatStatusPresetsTask = Task.Run(LoadChatStatusPresets);
        }

        public IObservable<IChangeSet<ChatStatusPreset>> Connect()
        {
            return _chatStatusPresets.Connect();
        }

        public void AddChatStatusPreset(XmppPresenceState xmppPresenceState, string message)
        {
            _chatStatusPresets.Add(new ChatStatusPreset { XmppPresenceState = xmppPresenceState, Message = message });
            SaveChatStatusPresets();
        }

        public void RemoveChatStatusPreset(ChatStatusPreset chatStatusPreset)
        {
            _chatStatusPresets.Remove(chatStatusPreset);
            SaveChatStatusPresets();
        }

        private void SaveChatStatusPresets()
        {
            _loadChatStatusPresetsTask.Wait();
            string settingsPath = CommonUtils.GetCombinedSettingsPath("chatstatuspresets.xml");
            // Defaults are re-created on every load, so they are filtered out here; writing them
            // would duplicate them after the next load.
            List<ChatStatusPreset> chatStatusPresetsToSave = _chatStatusPresets.Items.Where(x => !x.IsDefault).ToList();
            XmlUtils.SaveXmlFile(settingsPath, chatStatusPresetsToSave, XmlRoot);
        }

        private void LoadChatStatusPresets()
        {
            AddDefaultStatusPresets();

            string settingsPath = CommonUtils.GetCombinedSettingsPath("chatstatuspresets.xml");
            List<ChatStatusPreset> chatStatusPresetsFromFile = XmlUtils.LoadXmlFile<List<ChatStatusPreset>>(settingsPath, null, XmlRoot);
            // Null is the default passed to the loader and means nothing was read, so only the
            // three defaults stay.
            if (chatStatusPresetsFromFile == null)
            {
                return;
            }

            _chatStatusPresets.AddRange(chatStatusPresetsFromFile);
        }

        private void AddDefaultStatusPresets()
        {
            _chatStatusPresets.AddRange(new List<ChatStatusPreset>
            {
                new ChatStatusPreset(XmppPresenceState.Available),
                new ChatStatusPreset(XmppPresenceState.Away),
                new ChatStatusPreset(XmppPresenceState.DoNotDisturb)
            });
        }
    }
}
