// Stand-in for the Facebook service that GolfFacebook calls: init, a login that gives the user's
// id and an access token, and app requests. A request reaches each friend asked for, is kept
// under a new request id, and waits among that friend's pending requests; or, when told to, fails.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Services
{
    public static class Facebook
    {
        public class AppRequest
        {
            public string Id;
            public string From;
            public string To;
            public string ActionType;
            public string ObjectId;
            public string Title;
            public string Message;
        }

        private static readonly List<AppRequest> requests = new List<AppRequest>();
        private static int lastRequestId;

        public static bool IsInitialized { get; private set; }

        /// <summary>The account that Login signs in; a new one per run unless the host sets another.</summary>
        public static string AccountId = "10" + new Random().Next(100000000, 999999999);

        /// <summary>Set by the host or a test: every app request fails, as when the player closes the dialog.</summary>
        public static bool FailRequests;

        public static string UserId { get; private set; }

        public static string AccessToken { get; private set; }

        public static void Init(Action onInitialized)
        {
            IsInitialized = true;
            onInitialized();
        }

        /// <summary>Answers the user id and a new token, or two nulls before Init.</summary>
        public static void Login(Action<string, string> callback)
        {
            if (IsInitialized)
            {
                UserId = AccountId;
                AccessToken = Guid.NewGuid().ToString("N");
            }
            callback(UserId, AccessToken);
        }

        /// <summary>Answers the new request id and the friends reached, or an error when nobody is logged in or requests fail.</summary>
        public static void SendAppRequest(string title, string message, string actionType, string objectId, List<string> to, Action<string, List<string>, string> callback)
        {
            if (AccessToken == null || FailRequests)
            {
                callback(null, null, FailRequests ? "request failed" : "not logged in");
                return;
            }
            string id = (++lastRequestId).ToString();
            foreach (string friend in to)
            {
                requests.Add(new AppRequest { Id = id, From = UserId, To = friend, ActionType = actionType, ObjectId = objectId, Title = title, Message = message });
            }
            callback(id, new List<string>(to), null);
        }

        /// <summary>The requests that wait for the logged-in user.</summary>
        public static List<AppRequest> GetAppRequests()
        {
            return requests.Where(r => UserId != null && r.To == UserId).ToList();
        }
    }
}
