// Stand-in for Firebase Cloud Messaging: a subscriber to TokenReceived gets this device's registration
// token, made up from its id, on a later frame. No messages arrive.
using System;
using UnityEngine;

namespace Firebase
{
    internal static class Placeholder { }
}

namespace Firebase.Extensions
{
    internal static class Placeholder { }
}

namespace Firebase.Messaging
{
    public class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token) => Token = token;

        public string Token { get; }
    }

    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                var token = "fcm-" + SystemInfo.deviceUniqueIdentifier;
                Engine.Later(0, () => value(null, new TokenReceivedEventArgs(token)));
            }
            remove { }
        }
    }
}
