// Stands in for the in-app billing plugin: the store's price texts and purchases.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Billing
{
    public const string k100Tries = "tries_100", kInfiniteTries = "tries_infinite";
    static readonly Dictionary<string, string> prices = new Dictionary<string, string> { { k100Tries, "$0.99" }, { kInfiniteTries, "$2.99" } };

    // Purchases answer unpaid. Only a test's own code sets this; the host never does.
    public static bool paid;

    public static string Price(string product) => prices[product];
    public static void Purchase(string product, Action<bool> onDone) => Host.Post(() => onDone(paid));
}
