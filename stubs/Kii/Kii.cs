// Stand-in for the Kii cloud SDK for Unity (KiiCorp.Cloud.Storage): Kii, buckets, queries,
// objects and server code entries, backed by the Kii server stand-in (stubs/Kii/Server/), which
// keeps everything in a JSON file in the folder named by GAME_SERVER.
// Every call answers on a later frame (UnityEngine.Engine.Post), on the main thread; the
// callback's Exception is null on success. Calls fail while the device is offline
// (Application.internetReachability), before Kii.Initialize, and without a signed-in user.
using System;
using System.Collections.Generic;
using JsonOrg;
using UnityEngine;

namespace KiiCorp.Cloud.Storage
{
    /// <summary>The SDK's entry point.</summary>
    public static class Kii
    {
        internal static bool Initialized { get; private set; }

        /// <summary>Starts the SDK for the app and starts listening for pushes to the signed-in user.</summary>
        public static void Initialize(string appId, string appKey)
        {
            if (string.IsNullOrEmpty(appId)) throw new ArgumentException("An app id is needed.", nameof(appId));
            if (string.IsNullOrEmpty(appKey)) throw new ArgumentException("An app key is needed.", nameof(appKey));
            Initialized = true;
            Messaging.KiiPushReceiver.Start();
        }

        /// <summary>An app-scope bucket; "mydata" holds one object per user (its "_id" is the user id).</summary>
        public static KiiBucket Bucket(string name)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("A bucket name is needed.", nameof(name));
            return new KiiBucket(name);
        }

        /// <summary>The server code entry (a function of the app's server code) of that name.</summary>
        public static KiiServerCodeEntry ServerCodeEntry(string entryName)
        {
            if (string.IsNullOrEmpty(entryName)) throw new ArgumentException("An entry name is needed.", nameof(entryName));
            return new KiiServerCodeEntry(entryName);
        }

        /// <summary>
        /// Runs the request on a later frame, then the callback with its result, or with the exception
        /// that stopped it. needsUser: the request is made as the signed-in user.
        /// </summary>
        internal static void Send<T>(bool needsUser, Func<string, T> request, Action<T, Exception> callback)
        {
            string token = KiiUser.AccessToken;
            Engine.Post(() =>
            {
                T result = default(T);
                Exception error = null;
                try
                {
                    if (!Initialized) throw new InvalidOperationException("Kii is not initialized: call Kii.Initialize first.");
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                        throw new System.Net.WebException("No internet connection.");
                    if (needsUser && token == null) throw new InvalidOperationException("No user is signed in.");
                    result = request(token);
                }
                catch (Exception e)
                {
                    error = e;
                }
                if (callback != null) callback(error == null ? result : default(T), error);
            });
        }
    }

    public delegate void KiiQueryCallback<T>(KiiQueryResult<T> result, Exception e);

    /// <summary>A bucket of objects.</summary>
    public class KiiBucket
    {
        readonly string name;
        internal KiiBucket(string name) { this.name = name; }

        /// <summary>The objects that match the query (all on one page).</summary>
        public void Query(KiiQuery query, KiiQueryCallback<KiiObject> callback)
        {
            if (query == null) throw new ArgumentNullException(nameof(query));
            Kii.Send(true, token =>
            {
                var result = new KiiQueryResult<KiiObject>();
                foreach (JsonObject o in KiiServer.Server.QueryBucket(token, name, query.Clause.Field, query.Clause.Values))
                    result.Add(new KiiObject(o));
                return result;
            }, (KiiQueryResult<KiiObject> r, Exception e) => { if (callback != null) callback(r, e); });
        }
    }

    /// <summary>A query made of one clause.</summary>
    public class KiiQuery
    {
        internal readonly KiiClause Clause;
        public KiiQuery(KiiClause clause)
        {
            if (clause == null) throw new ArgumentNullException(nameof(clause));
            Clause = clause;
        }
    }

    /// <summary>A condition on one field.</summary>
    public class KiiClause
    {
        internal readonly string Field;
        internal readonly string[] Values;
        KiiClause(string field, string[] values) { Field = field; Values = values; }

        /// <summary>Matches objects whose field (a string) is one of the values.</summary>
        public static KiiClause InWithStringValue(string key, params string[] values)
        {
            if (string.IsNullOrEmpty(key)) throw new ArgumentException("A field name is needed.", nameof(key));
            return new KiiClause(key, values == null ? new string[0] : (string[])values.Clone());
        }
    }

    /// <summary>The objects a query found.</summary>
    public class KiiQueryResult<T> : List<T> { }

    /// <summary>An object of a bucket: named fields. A missing field throws.</summary>
    public class KiiObject
    {
        readonly JsonObject data;
        internal KiiObject(JsonObject data) { this.data = data; }

        public string GetString(string key) => data.GetString(key);
        public int GetInt(string key) => data.GetInt(key);

        /// <summary>The field's value (its text); null when missing.</summary>
        public object this[string key] => data.Has(key) ? data.GetString(key) : null;
    }

    public delegate void KiiServerCodeEntryCallback(JsonObject returnedValue, Exception e);

    /// <summary>A function of the app's server code, run as the signed-in user.</summary>
    public class KiiServerCodeEntry
    {
        readonly string name;
        internal KiiServerCodeEntry(string name) { this.name = name; }

        /// <summary>
        /// Runs the entry with the arguments; the callback gets the JSON it returned (a failure the
        /// server code reports is part of that JSON). e != null when the entry could not run.
        /// </summary>
        public void Execute(JsonObject args, KiiServerCodeEntryCallback callback)
        {
            string text = (args ?? new JsonObject()).ToString();
            Kii.Send(true, token => KiiServer.Server.Execute(token, name, new JsonObject(text)),
                (JsonObject r, Exception e) => { if (callback != null) callback(r, e); });
        }
    }
}
