// Stand-in for Unity Analytics, not Unity's code: each event is written as one line to the console;
// nothing leaves the machine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Console.WriteLine("[analytics] " + customEventName + string.Concat(eventData.Select(
                kv => " " + kv.Key + "=" + Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            return CustomEvent("transaction", new Dictionary<string, object>
            {
                { "productId", productId }, { "amount", amount }, { "currency", currency }
            });
        }
    }
}
