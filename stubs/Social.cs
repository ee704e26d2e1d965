// Stand-in for the Unity engine's Social API and the sign-in service behind it. Nobody is signed
// in unless a test's own call signs a user in; a report from a signed-in user is kept on the
// board it names.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }

        string userName { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }

            public string userName { get; set; }
        }

        static readonly LocalUser user = new LocalUser { userName = "" };
        public static readonly Dictionary<string, long> leaderboards = new Dictionary<string, long>();

        public static ILocalUser localUser { get { return user; } }

        // For tests: signs a user in, or out with null.
        public static void SignIn(string userName)
        {
            user.authenticated = userName != null;
            user.userName = userName ?? "";
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (user.authenticated)
                leaderboards[board] = score;
            callback(user.authenticated);
        }
    }
}
