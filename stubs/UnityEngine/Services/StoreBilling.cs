// Stand-in for the app store's billing service that GolfInApps calls. It knows the products that
// the game registers, and it answers unpaid: no purchase succeeds. Only a test may set its field
// `paid`, through reflection; nothing else sets it. The answer comes on the next frame, as a
// store's answer comes after its dialog.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Services
{
    public static class StoreBilling
    {
        private static readonly HashSet<string> products = new HashSet<string>();
        private static bool paid;

        public static void RegisterProducts(IEnumerable<string> productIds)
        {
            products.UnionWith(productIds);
        }

        public static bool IsProductAvailable(string productId)
        {
            return products.Contains(productId);
        }

        /// <summary>Answers (paid, error) on the next frame: unpaid unless a test set it to pay.</summary>
        public static void Purchase(string productId, Action<bool, string> callback)
        {
            bool known = products.Contains(productId);
            string error = known ? (paid ? null : "payment declined") : "unknown product " + productId;
            Engine.RunOnMainThread(() => callback(error == null, error));
        }
    }
}
