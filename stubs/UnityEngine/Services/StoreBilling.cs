// Stand-in for the app store's billing service that GolfInApps calls. It knows the products that
// the game registers, and it answers unpaid: no purchase succeeds. The answer comes on the next
// frame, as a store's answer comes after its dialog.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Services
{
    public static class StoreBilling
    {
        private static readonly HashSet<string> products = new HashSet<string>();

        public static void RegisterProducts(IEnumerable<string> productIds)
        {
            products.UnionWith(productIds);
        }

        public static bool IsProductAvailable(string productId)
        {
            return products.Contains(productId);
        }

        /// <summary>Answers (paid, error) on the next frame: never paid.</summary>
        public static void Purchase(string productId, Action<bool, string> callback)
        {
            string error = products.Contains(productId) ? "payment declined" : "unknown product " + productId;
            Engine.RunOnMainThread(() => callback(false, error));
        }
    }
}
