// Stand-in for the Kii cloud SDK for Unity (KiiCorp.Cloud.Storage): KiiUser, the signed-in user
// of this process. Accounts live in the Kii server stand-in (stubs/Kii/Server/); an account is
// made without a name (a pseudo user) and found again by its access token, or by a Facebook
// access token once that Facebook account is linked to it.
using System;

namespace KiiCorp.Cloud.Storage
{
    public delegate void KiiUserCallback(KiiUser user, Exception e);

    public class KiiUser
    {
        readonly string id;
        readonly string token;

        KiiUser(string id, string token)
        {
            this.id = id;
            this.token = token;
        }

        /// <summary>The user's id (the "_id" of its "mydata" object).</summary>
        public string ID => id;

        /// <summary>The signed-in user, or null.</summary>
        public static KiiUser CurrentUser { get; private set; }

        /// <summary>The signed-in user's access token (kept by the app to sign in again), or null.</summary>
        public static string AccessToken => CurrentUser == null ? null : CurrentUser.token;

        /// <summary>Makes a new account (with its "mydata" object) and signs it in.</summary>
        public static void RegisterAsPseudoUser(KiiUserCallback callback)
        {
            Kii.Send(false, _ => KiiServer.Server.Register(), (string[] account, Exception e) => SignedIn(account, e, callback));
        }

        /// <summary>Signs in the account that the access token belongs to.</summary>
        public static void LoginWithToken(string accessToken, KiiUserCallback callback)
        {
            if (string.IsNullOrEmpty(accessToken)) throw new ArgumentException("An access token is needed.", nameof(accessToken));
            Kii.Send(false, _ => KiiServer.Server.Login(accessToken), (string[] account, Exception e) => SignedIn(account, e, callback));
        }

        /// <summary>Signs in the account that the Facebook account of this token is linked to.</summary>
        public static void LoginWithFacebookToken(string facebookToken, KiiUserCallback callback)
        {
            if (string.IsNullOrEmpty(facebookToken)) throw new ArgumentException("A Facebook access token is needed.", nameof(facebookToken));
            Kii.Send(false, _ => KiiServer.Server.LoginWithFacebook(facebookToken), (string[] account, Exception e) => SignedIn(account, e, callback));
        }

        /// <summary>Signs the current user out (the account stays on the server).</summary>
        public static void LogOut()
        {
            CurrentUser = null;
        }

        /// <summary>account: { id, access token }.</summary>
        static void SignedIn(string[] account, Exception e, KiiUserCallback callback)
        {
            KiiUser user = null;
            if (e == null)
            {
                user = new KiiUser(account[0], account[1]);
                CurrentUser = user;
            }
            if (callback != null) callback(user, e);
        }
    }
}
