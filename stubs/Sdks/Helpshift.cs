// Stand-in for the Helpshift SDK (a support service): it keeps what it is given and answers from
// state it holds, by messages to the config's unityGameObject once delegates are registered.
// CloseSupportScreen is the user closing the support screen. HSMiniJSON goes through System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Helpshift
{
    public interface IHelpshiftCampaignsDelegate
    {
        void didReceiveUnreadMessagesCount(int count);
    }

    public interface IHelpshiftInboxPushNotificationDelegate
    {
        void OnInboxMessagePushNotificationClicked(string messageIdentifier);
    }

    public class HelpshiftUser
    {
        public string identifier, email, name, authToken;

        public class Builder
        {
            readonly HelpshiftUser user = new HelpshiftUser();
            public Builder(string identifier, string email) { user.identifier = identifier; user.email = email; }
            public Builder setName(string name) { user.name = name; return this; }
            public HelpshiftUser build() { return user; }
        }
    }

    public static class HelpshiftJSONUtility
    {
        public static HelpshiftUser getHelpshiftUser(string serializedJSONUserData)
        {
            var data = (Dictionary<string, object>)HSMiniJSON.Json.Deserialize(serializedJSONUserData);
            HelpshiftUser user = new HelpshiftUser.Builder(data.GetValueOrDefault("identifier") as string, data.GetValueOrDefault("email") as string).build();
            user.authToken = data.GetValueOrDefault("authToken") as string;
            return user;
        }

        public static string getAuthFailureReason(string serializedJSONUserData)
        {
            var data = (Dictionary<string, object>)HSMiniJSON.Json.Deserialize(serializedJSONUserData);
            return data.GetValueOrDefault("authFailureReason") as string;
        }
    }

    public class HelpshiftSdk
    {
        static HelpshiftSdk instance;

        public string apiKey, domainName, appId;
        public Dictionary<string, object> installConfig;
        public bool delegatesRegistered, sessionActive;
        public HelpshiftUser user;
        /// <summary>Unread messages the support team has sent the user; set by the caller.</summary>
        public int unreadCount;
        public string shown;
        public Dictionary<string, object> shownConfig;

        public static HelpshiftSdk getInstance() { return instance ?? (instance = new HelpshiftSdk()); }

        public void install(string apiKey, string domainName, string appId, Dictionary<string, object> config)
        {
            this.apiKey = apiKey;
            this.domainName = domainName;
            this.appId = appId;
            installConfig = config;
        }

        public void registerDelegates() { delegatesRegistered = true; }

        public void onApplicationQuit() { CloseSupportScreen(); }

        public void login(HelpshiftUser user) { this.user = user; }

        /// <summary>
        /// Answers at once with the stored unreadCount by SendMessage, and only when send finds the
        /// target object; the SDK itself fetches the count from its servers.
        /// </summary>
        public void requestUnreadMessagesCount(bool isAsync) { send("didReceiveUnreadMessagesCount", unreadCount.ToString()); }

        public void showFAQs(Dictionary<string, object> config) { open("FAQs", config); }

        public void showSingleFAQ(string publishId, Dictionary<string, object> config) { open("FAQ " + publishId, config); }

        public void showConversation(Dictionary<string, object> config) { open("Conversation", config); }

        public void CloseSupportScreen()
        {
            if (!sessionActive)
                return;
            sessionActive = false;
            send("helpshiftSessionEnded", string.Empty);
        }

        void open(string screen, Dictionary<string, object> config)
        {
            // No screen is shown: the request is only recorded in shown and shownConfig, and
            // helpshiftSessionBegan is sent only when no session was active.
            shown = screen;
            shownConfig = config;
            if (sessionActive)
                return;
            sessionActive = true;
            send("helpshiftSessionBegan", string.Empty);
        }

        void send(string method, string message)
        {
            if (delegatesRegistered && installConfig != null && installConfig.TryGetValue("unityGameObject", out object name))
                GameObject.Find((string)name)?.SendMessage(method, message);
        }
    }
}

namespace HSMiniJSON
{
    public static class Json
    {
        /// <summary>Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, numbers double.</summary>
        public static object Deserialize(string json)
        {
            // A null string throws here, where MiniJSON returns null; malformed JSON throws
            // JsonException.
            using (JsonDocument document = JsonDocument.Parse(json))
                return convert(document.RootElement);
        }

        static object convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => convert(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(convert).ToList();
                case JsonValueKind.String: return e.GetString();
                // Every number becomes double, where MiniJSON gives long for numbers without a
                // decimal point, so a cast to long fails on these values.
                case JsonValueKind.Number: return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
