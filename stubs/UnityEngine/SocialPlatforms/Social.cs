// Stand-in for Unity's UnityEngine.Social and UnityEngine.SocialPlatforms (ILocalUser): there is
// no platform sign-in here, so Authenticate answers false and the user stays unauthenticated
// (the game goes on as a guest).
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string userName { get; }
        string id { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool, string> callback);
    }

    internal sealed class LocalUser : ILocalUser
    {
        public string userName { get { return ""; } }
        public string id { get { return ""; } }
        public bool authenticated { get { return false; } }

        public void Authenticate(Action<bool, string> callback)
        {
            if (callback != null) callback(false, "Authentication is not available on this platform");
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        static readonly ILocalUser s_LocalUser = new LocalUser();

        public static ILocalUser localUser { get { return s_LocalUser; } }
    }
}
