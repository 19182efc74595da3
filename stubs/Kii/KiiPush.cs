// Stand-in for the Kii cloud SDK for Unity (KiiCorp.Cloud.Storage, KiiCorp.Cloud.Messaging): push
// messages. KiiPushMessageData is what a sender puts in a push; PushToUserMessage is a push that
// reached the signed-in user, under a topic. KiiPushReceiver takes the pushes that the Kii server
// stand-in queued for the signed-in user (it looks a few times a second, from Kii.Initialize on)
// and hands each one to its listeners on a later frame.
using System;
using System.Collections.Generic;
using JsonOrg;
using UnityEngine;

namespace KiiCorp.Cloud.Storage
{
    /// <summary>The data of a push to send: string values by key.</summary>
    public class KiiPushMessageData
    {
        readonly JsonObject data = new JsonObject();

        public KiiPushMessageData Put(string key, string value)
        {
            if (string.IsNullOrEmpty(key)) throw new ArgumentException("A key is needed.", nameof(key));
            data.Put(key, value);
            return this;
        }

        /// <summary>A copy of the data as JSON.</summary>
        public JsonObject ToJson() => new JsonObject(data.ToString());
    }

    /// <summary>The topic a push came through.</summary>
    public class KiiTopic
    {
        readonly string name;
        internal KiiTopic(string name) { this.name = name; }
        public string Name => name;
    }

    /// <summary>A push sent to the signed-in user.</summary>
    public class PushToUserMessage
    {
        readonly KiiTopic topic;
        readonly string json;

        /// <summary>A push under that topic holding a copy of the data.</summary>
        public PushToUserMessage(KiiTopic topic, JsonObject data)
        {
            if (topic == null) throw new ArgumentNullException(nameof(topic));
            this.topic = topic;
            json = (data ?? new JsonObject()).ToString();
        }

        internal PushToUserMessage(string topicName, JsonObject data) : this(new KiiTopic(topicName), data) { }

        public KiiTopic KiiTopic => topic;

        /// <summary>The data the sender put in the push (a new copy each call).</summary>
        public JsonObject ToJson() => new JsonObject(json);
    }
}

namespace KiiCorp.Cloud.Messaging
{
    using KiiCorp.Cloud.Storage;

    public delegate void KiiPushMessageHandler(PushToUserMessage message);

    /// <summary>Receives the pushes sent to the signed-in user of this process.</summary>
    public static class KiiPushReceiver
    {
        /// <summary>Frames between two looks at the server (a third of a second).</summary>
        const int PollFrames = 10;
        static int framesToPoll;

        /// <summary>
        /// Raised once per push, on a later frame. Pushes wait on the server while nobody listens or
        /// nobody is signed in.
        /// </summary>
        public static event KiiPushMessageHandler MessageReceived;

        internal static void Start()
        {
            Engine.FrameStarted -= OnFrame;
            Engine.FrameStarted += OnFrame;
        }

        static void OnFrame()
        {
            if (--framesToPoll > 0) return;
            framesToPoll = PollFrames;
            string token = KiiUser.AccessToken;
            if (token == null || MessageReceived == null) return;
            if (Application.internetReachability == NetworkReachability.NotReachable) return;
            List<PushToUserMessage> pushes;
            try
            {
                pushes = KiiServer.Server.TakePushes(token);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Kii push: " + e.Message);
                return;
            }
            foreach (PushToUserMessage push in pushes)
            {
                Engine.Post(() =>
                {
                    KiiPushMessageHandler handlers = MessageReceived;
                    if (handlers != null) handlers(push);
                });
            }
        }
    }
}
