// Stand-in for the billing service (a host, not rebuilt here): the Java side of the "Purchasing"
// plug-in, com.jalratra.purchasing.PurchasingManager. It answers through the callbacks that the
// game handed the native side (Purchasing.c keeps them), as the service would:
// - requestProducts lists every product asked for, none of them owned, each at the one listing
//   price below; without a network (Application.internetReachability) the request fails.
// - purchaseProduct leaves the purchase waiting, unpaid: only a test's own call pays it (Pay, then
//   the purchase and its receipt go to the game) or cancels it (Decline).
// - A paid product stays owned until consumeProduct names its transaction; restorePurchases gives
//   back each owned one. Own is a test's own call for a purchase made before this launch.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using JalraTra.Core.Purchasing;

namespace UnityEngine
{
    public static class BillingStandIn
    {
        internal const string ClassName = "com.jalratra.purchasing.PurchasingManager";

        /// <summary>The listing of every product: its price as shown, in micros, and its currency.</summary>
        public const string Price = "¥6.00";
        const float PriceMicros = 6000000f;
        const string Currency = "CNY";

        const int UserCanceled = 1, ServiceUnavailable = 2;

        [DllImport("Purchasing")]
        static extern IntPtr Purchasing_GetDelegate(int index);

        [StructLayout(LayoutKind.Sequential)]
        struct NativeProduct
        {
            public IntPtr ProductIdentifier, LocalizedTitle, LocalizedDescription, LocalizedPrice;
            public float Price;
            public IntPtr PriceLocale;
        }

        sealed class Purchase
        {
            internal string Product, Transaction, Receipt, Signature;
        }

        static PurchasingManager.ProductReceivedInternalDelegate _ProductReceived;
        static PurchasingManager.BasicDelegate _ProductFailed;
        static PurchasingManager.TransactionPurchasedDelegate _Purchased, _Restored;
        static PurchasingManager.TransactionFailedDelegate _Failed;
        static readonly List<string> _Waiting = new List<string>();
        static readonly List<Purchase> _Owned = new List<Purchase>();
        static int _Transactions;

        static BillingStandIn()
        {
            Engine.Resetting += delegate
            {
                _ProductReceived = null;
                _ProductFailed = null;
                _Purchased = _Restored = null;
                _Failed = null;
                _Waiting.Clear();
                _Owned.Clear();
                _Transactions = 0;
            };
        }

        static T Callback<T>(int index) where T : class
        {
            IntPtr p = Purchasing_GetDelegate(index);
            return p == IntPtr.Zero ? null : Marshal.GetDelegateForFunctionPointer<T>(p);
        }

        static bool Offline { get { return Application.internetReachability == NetworkReachability.NotReachable; } }

        internal static object Answer(AndroidJavaObject billing, string method, object[] args)
        {
            switch (method)
            {
                case "<init>":
                    // The game's callbacks, taken back from the native side (and so kept alive).
                    _ProductReceived = Callback<PurchasingManager.ProductReceivedInternalDelegate>(2);
                    _ProductFailed = Callback<PurchasingManager.BasicDelegate>(3);
                    _Purchased = Callback<PurchasingManager.TransactionPurchasedDelegate>(4);
                    _Restored = Callback<PurchasingManager.TransactionPurchasedDelegate>(5);
                    _Failed = Callback<PurchasingManager.TransactionFailedDelegate>(6);
                    break;
                case "requestProducts":
                    if (Offline) _ProductFailed();
                    else ListProducts(args.SelectMany(a => ((AndroidJavaObject)a).Elements).Select(s => (string)((AndroidJavaObject)s).ConstructorArguments[0]).ToList());
                    break;
                case "purchaseProduct":
                    if (Offline) _Failed((string)args[0], "", ServiceUnavailable);
                    else _Waiting.Add((string)args[0]);
                    break;
                case "consumeProduct":
                    _Owned.RemoveAll(p => p.Transaction == (string)args[0]);
                    break;
                case "restorePurchases":
                    foreach (Purchase p in _Owned.ToList()) _Restored(p.Product, p.Transaction, p.Receipt, p.Signature);
                    break;
            }
            return null;
        }

        static void ListProducts(List<string> ids)
        {
            int size = Marshal.SizeOf<NativeProduct>();
            IntPtr array = Marshal.AllocHGlobal(size * Math.Max(1, ids.Count));
            List<IntPtr> strings = new List<IntPtr>();
            Func<string, IntPtr> text = s => { IntPtr p = Marshal.StringToHGlobalAnsi(s); strings.Add(p); return p; };
            for (int i = 0; i < ids.Count; i++)
            {
                NativeProduct product = new NativeProduct
                {
                    ProductIdentifier = text(ids[i]), LocalizedTitle = text(ids[i]), LocalizedDescription = text(""),
                    LocalizedPrice = text(Price), Price = PriceMicros, PriceLocale = text(Currency),
                };
                Marshal.StructureToPtr(product, array + i * size, false);
            }
            _ProductReceived(array, ids.Count);
            strings.ForEach(Marshal.FreeHGlobal);
            Marshal.FreeHGlobal(array);
        }

        /// <summary>A purchase made before this launch on the player's account: the product is owned.</summary>
        public static void Own(string productId)
        {
            _Owned.Add(NewPurchase(productId));
        }

        /// <summary>A test's own call: the player pays the waiting purchase; its transaction id.</summary>
        public static string Pay(string productId)
        {
            if (!_Waiting.Remove(productId)) throw new InvalidOperationException("No purchase of " + productId + " waits.");
            Purchase p = NewPurchase(productId);
            _Owned.Add(p);
            _Purchased(p.Product, p.Transaction, p.Receipt, p.Signature);
            return p.Transaction;
        }

        /// <summary>A test's own call: the player cancels the waiting purchase.</summary>
        public static void Decline(string productId)
        {
            if (!_Waiting.Remove(productId)) throw new InvalidOperationException("No purchase of " + productId + " waits.");
            _Failed(productId, "", UserCanceled);
        }

        public static bool Waiting(string productId) { return _Waiting.Contains(productId); }

        public static bool Owns(string productId) { return _Owned.Any(p => p.Product == productId); }

        /// <summary>The receipt the service signs: the purchase's JSON and its signature.</summary>
        static Purchase NewPurchase(string productId)
        {
            int n = ++_Transactions;
            string receipt = "{\"orderId\":\"GPA." + n + "\",\"productId\":\"" + productId + "\",\"purchaseTime\":" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
                + ",\"purchaseState\":0,\"purchaseToken\":\"token." + n + "\"}";
            return new Purchase
            {
                Product = productId, Transaction = "GPA." + n, Receipt = receipt,
                Signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(receipt))),
            };
        }
    }
}
