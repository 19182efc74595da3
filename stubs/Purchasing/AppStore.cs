// Stand-in for the app store behind Unity IAP (UnityEngine.Purchasing; the billing service): it
// answers every purchase UNPAID (a failure), on a later frame, unless a test's own code has set
// AppStore.PayPurchases. What is asked and the answer are printed.
using System;

namespace UnityEngine.Purchasing
{
    public enum PurchaseAnswer { Paid, Unpaid }

    public static class AppStore
    {
        /// <summary>
        /// When true, purchases are paid. False by default; only a test's own code sets it
        /// (no start, setting or host command does).
        /// </summary>
        public static bool PayPurchases { get; set; }

        /// <summary>Buys one unit of the product; the answer comes on a later frame.</summary>
        public static void Purchase(string productId, Action<PurchaseAnswer> answered)
        {
            Console.WriteLine("Store: purchase " + productId);
            var answer = PayPurchases ? PurchaseAnswer.Paid : PurchaseAnswer.Unpaid;
            Engine.Post(() =>
            {
                Console.WriteLine("Store: " + productId + " " + (answer == PurchaseAnswer.Paid ? "PAID" : "UNPAID"));
                answered?.Invoke(answer);
            });
        }
    }
}
