// Stand-in for the platform's social login (the phone's game services) that
// GolfSocialPlatformManager calls: a player is logged in or not. Authenticating succeeds once the
// platform is activated.
using System;

namespace Services
{
    public static class PlatformSocial
    {
        private static bool activated;

        public static bool IsAuthenticated { get; private set; }

        public static void Activate()
        {
            activated = true;
        }

        public static void Authenticate(Action<bool> callback)
        {
            IsAuthenticated = activated;
            callback(IsAuthenticated);
        }
    }
}
