/*
 * Bridges a native Android billing library to Unity. It registers static callbacks with the native
 * Purchasing library, drives a Java purchasing object through AndroidJavaObject calls, and hands
 * purchase receipts to a pluggable Verifier. Native callbacks never touch state directly: each one
 * only queues a coroutine through Dispatch. Update starts those coroutines on the main thread,
 * where they change state and raise the public events. Received products are cached for
 * FindMarketProduct. A purchase flows from HandleTransactionPurchased into
 * AttemptReceiptVerification and out through the verification events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using JalraTra.Core.Common;
using UnityEngine;

namespace JalraTra.Core.Purchasing
{
    /// <summary>
    /// The purchasing manager class is responsible for processing telephone market transactions.  
    /// This class is a singleton and is globally accessible from all classes.
    /// </summary>
    public class PurchasingManager : Singleton<PurchasingManager>
    {
        /// <summary>
        /// The different verification styles that we can use when verifying receipts.
        /// </summary>
        public enum Verification
        {
            /// <summary>
            /// Selects the verifier that Init builds. Only None, URL and Fuse have a case there.
            /// </summary>
            None,
            URL,
            brainCloud,
            Fuse
        }


        /// <summary>
        /// Read once in Init, so a change made afterwards doesn't replace the verifier already in
        /// use.
        /// </summary>
        public Verification VerificationStyle;

        public bool LoggingEnabled = false;

        /// <summary>
        /// TextArea gives this field a text box of 1 to 10 lines in the Inspector.
        /// </summary>
        [TextArea(1, 10)]
        public string AndroidBillingPublicKey;

        /// <summary>
        /// Base address for URLVerifier, which appends a fixed script path to it.
        /// </summary>
        public string VerificationURL;

        #region Public Delegates and Events

        public delegate void ProductReceivedDelegate(List<MarketProduct> marketProducts);
        private delegate void ProductReceivedDelegateInternal(List<MarketProductInternal> marketProducts);
        /// <summary>
        /// Signature of the native product callback: a pointer to a packed array of
        /// MarketProductInternal records and the number of records.
        /// </summary>
        public delegate void ProductReceivedInternalDelegate(System.IntPtr productPointer, int numberOfProducts);

        public delegate void BasicDelegate();
        /// <summary>
        /// On the native-facing delegates, LPStr marshals each string as a null-terminated
        /// single-byte character pointer, and I4 marshals the error code as a 4-byte integer.
        /// </summary>
        public delegate void InitializationFailedDelegate([MarshalAs(UnmanagedType.LPStr)] string errorMessage);
        public delegate void TransactionPurchasedDelegate([MarshalAs(UnmanagedType.LPStr)] string productIdentifier, [MarshalAs(UnmanagedType.LPStr)] string transactionIdentifier, [MarshalAs(UnmanagedType.LPStr)] string firstData, [MarshalAs(UnmanagedType.LPStr)] string secondData);
        public delegate void TransactionFailedDelegate([MarshalAs(UnmanagedType.LPStr)] string productIdentifier, [MarshalAs(UnmanagedType.LPStr)] string transactionIdentifier, [MarshalAs(UnmanagedType.I4)] int errorCode);

        /// <summary>
        /// Shared by the verifiers and the three verification events. Every verifier shown passes
        /// null as jsonResponse.
        /// </summary>
        public delegate void VerificationDelegate(string productIdentifier, string transactionIdentifier, string firstData, string secondData, string jsonResponse);
        public event ProductReceivedDelegate OnProductsReceived;
        public event BasicDelegate OnProductsFailed;
        public event TransactionPurchasedDelegate OnTransactionRestored;
        public event TransactionFailedDelegate OnTransactionFailed;

        public event VerificationDelegate OnVerificationSucceeded;
        public event VerificationDelegate OnVerificationFailed;
        public event VerificationDelegate OnVerificationError;
        #endregion

        /// <summary>
        /// Data structure to model a product that has been purchased.
        /// </summary>
        public class MarketProduct
        {
            /// <summary>
            /// Constructor that builds this product.
            /// </summary>
            /// <param name="productIdentifier">The unique identifier of this product.</param>
            /// <param name="localizedTitle">The localized title of this product.</param>
            /// <param name="localizedDescription">The localized description of this product.</param>
            /// <param name="localizedPrice">The localized price of this product.</param>
            /// <param name="price">The price of this product.</param>
            /// <param name="priceLocale">The region this product is for.</param>
            public MarketProduct(string productIdentifier, string localizedTitle, string localizedDescription, string localizedPrice, float price, string priceLocale)
            {
                ProductIdentifier = productIdentifier;
                LocalizedTitle = localizedTitle;
                LocalizedDescription = localizedDescription;
                LocalizedPrice = localizedPrice;
                Price = price;
                PriceLocale = priceLocale;
                // Strips a trailing parenthesised part from the title, and the character just
                // before '(' is dropped too. For example, "Gold Pack (Game)" has '(' at index 10,
                // so Substring(0, 9) gives "Gold Pack". A '(' at index 0, no '(' at all, or a null
                // title leaves the title as it was.
                int bracketIndex = LocalizedTitle != null ? LocalizedTitle.IndexOf("(") : -1;
                if (bracketIndex > 0)
                    LocalizedTitle = LocalizedTitle.Substring(0, bracketIndex - 1);
            }

            #region Public Properties
            /// <summary>
            /// The unique identifier of this product.
            /// </summary>
            public string ProductIdentifier { get; private set; }

            /// <summary>
            /// The localized title of this product.
            /// </summary>
            public string LocalizedTitle { get; private set; }

            /// <summary>
            /// The localized description of this product.
            /// </summary>
            public string LocalizedDescription { get; private set; }

            /// <summary>
            /// The localized price of this product.
            /// </summary>
            public string LocalizedPrice { get; private set; }

            /// <summary>
            /// The price of this product.
            /// </summary>
            public float Price { get; private set; }

            /// <summary>
            /// The region this product is for.
            /// </summary>
            public string PriceLocale { get; private set; }
            #endregion

            /// <summary>
            /// Returns a string representation of this product.
            /// </summary>
            /// <returns>The product as a string.</returns>
            public override string ToString()
            {
                return (ProductIdentifier + " : " + LocalizedPrice);
            }
        }

        /// <summary>
        /// P/Invoke into the native Purchasing library that hands over the seven callbacks, in the
        /// order the parameters list them.
        /// </summary>
        [DllImport("Purchasing")]
        protected static extern void nSetDelegates(BasicDelegate initializationSucceeded, InitializationFailedDelegate initializationFailed, ProductReceivedInternalDelegate productReceivedDelegate, BasicDelegate productFailedDelegate, TransactionPurchasedDelegate transactionPurchasedDelegate, TransactionPurchasedDelegate transactionRestoredDelegate, TransactionFailedDelegate transactionFailedDelegate);

        #region Platform Functions
        /// <summary>
        /// Called after the singleton is created and we are ready to begin processing.
        /// </summary>
        protected override void Init()
        {
            base.Init();

            // Registers the static handlers. Each one reaches this object through Instance, so
            // native callbacks rely on the singleton still existing.
            nSetDelegates(HandleInitializationSucceeded, HandleInitializationFailed, HandleProductReceived, HandleProductFailed, HandleTransactionPurchased, HandleTransactionRestored, HandleTransactionFailed);
            // Creates the Java-side manager. RequestProducts, PurchaseProduct, FinishTransaction,
            // RestorePurchases and OnDestroy call it by method name.
            _JavaPurchasingManager = new AndroidJavaObject("com.jalratra.purchasing.PurchasingManager");

            switch (VerificationStyle)
            {
                case Verification.URL:
                    _PurchaseVerifier = new URLVerifier();
                    break;
                case Verification.Fuse:
                    _PurchaseVerifier = new FuseVerifier();
                    break;
                case Verification.None:
                    _PurchaseVerifier = new NoVerifier();
                    break;
                // Styles without a case, brainCloud among them, create no verifier here and leave
                // _PurchaseVerifier as it was.
                default:
                    break;
            }
        }

        /// <summary>
        /// Called every frame.  We start the queued enumerators here to process responses
        /// on the main thread.
        /// </summary>
        private void Update()
        {
            // Drains the whole queue each frame, so every callback queued since the last frame
            // starts in arrival order. A started coroutine runs to its first yield immediately,
            // and each handler here finishes within that first step.
            while (_MainThreadDispatcher.Count > 0)
            {
                StartCoroutine(_MainThreadDispatcher.Dequeue());
            }
        }

        /// <summary>
        /// Called before a scene is destroyed, we use this virtual function to
        /// destroy the market purchase manager instance.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            // closeBilling is sent only when Init created the Java object.
            if (_JavaPurchasingManager != null)
                _JavaPurchasingManager.Call("closeBilling");
        }

        #endregion

        #region Public Functions
        /// <summary>
        /// Called to get a list of available products.
        /// </summary>
        /// <param name="consumableProductIdentifiers">Unique identifiers of consumable products e.g. "com.foo.food"</param>
        /// <param name="nonconsumableProductIdentifiers">Unique identifiers of nonconsumable products e.g. "com.foo.characters"</param>
        public void RequestProducts(string[] consumableProductIdentifiers, string[] nonconsumableProductIdentifiers)
        {
            // Returns silently while billing is disabled, so no product event follows. Both arrays
            // must be non-null, because JavaStringArrayConversion reads their Length.
            if (BillingEnabled == false)
                return;

            _JavaPurchasingManager.Call("requestProducts", JavaStringArrayConversion(consumableProductIdentifiers), JavaStringArrayConversion(nonconsumableProductIdentifiers));
        }

        /// <summary>
        /// Called to purchase a product from the native market.
        /// </summary>
        /// <param name="productIdentifier">The product identifier.</param>
        public void PurchaseProduct(string productIdentifier)
        {
            if (BillingEnabled == false)
                return;

            // The result comes back later as a native callback, either HandleTransactionPurchased
            // or HandleTransactionFailed.
            _JavaPurchasingManager.Call("purchaseProduct", productIdentifier);
        }

        /// <summary>
        /// Called to finish a transaction.
        /// </summary>
        /// <param name="transactionIdentifier">The transaction identifier.</param>
        public void FinishTransaction(string transactionIdentifier)
        {
            if (BillingEnabled == false)
                return;

            // Forwards the given identifier to the Java consumeProduct method. The verifiers call
            // this once they have reached a verdict.
            _JavaPurchasingManager.Call("consumeProduct", transactionIdentifier);
        }

        /// <summary>
        /// Called to attempt validate a receipt.
        /// </summary>
        /// <param name="productIdentifier">The product identifier.</param>
        /// <param name="transactionIdentifier">The transaction identifier.</param>
        /// <param name="firstData">Data from Android.</param>
        /// <param name="secondData">Data from Android.</param>
        public void AttemptReceiptVerification(string productIdentifier, string transactionIdentifier, string firstData, string secondData)
        {
            // Hands over the events' current delegate lists. A handler subscribed after this call
            // isn't invoked for this receipt. Unlike the other public calls, this one runs whether
            // or not billing is enabled.
            _PurchaseVerifier.PerformReceiptVerification(productIdentifier, transactionIdentifier, firstData, secondData, OnVerificationSucceeded, OnVerificationFailed, OnVerificationError);
        }

        /// <summary>
        /// Called to request that the device's transaction history be played back.
        /// </summary>
        public void RestorePurchases()
        {
            if (BillingEnabled == false)
                return;

            // Each restored item comes back through HandleTransactionRestored and is reported
            // without any receipt verification.
            _JavaPurchasingManager.Call("restorePurchases");
        }

        /// <summary>
        /// /// Returns marketable product object for the specificed product id if found, null otherwise.
        /// </summary>
        /// <param name="productID">Unique identifier of the product.</param>
        /// <returns>Marketable product object for the specificed product id if found, null otherwise.</returns>
        public MarketProduct FindMarketProduct(string productID)
        {
            // Returns the first cached product whose identifier equals productID, or null if none
            // matches. The cache holds only products from earlier successful product requests.
            return _MarketProducts.Find(x => x.ProductIdentifier.Equals(productID));
        }
        #endregion

        #region Native Callbacks

        /// <summary>
        /// Called when the purpose purchasing manager is successfully initialized.
        /// </summary>
        private IEnumerator HandleInitializationSucceededInternal()
        {
            Logging.Log(Logging.Level.Verbose, typeof(PurchasingManager).Name, "Initialization Succeeded.");

            // _BillingEnabled starts true and changes only in the two initialization handlers.
            _BillingEnabled = true;
            yield break;    //  Currently meaningless, but part of the design
        }

        /// <summary>
        /// Called when the Android purchasing system fails initialization.
        /// </summary>
        /// <param name="errorMessage">Message describing why the purchase manager has failed to initialize.</param>
        private IEnumerator HandleInitializationFailedInternal(string errorMessage)
        {
            Logging.Log(Logging.Level.Error, typeof(PurchasingManager).Name, "Initialization Failed: [Message: " + errorMessage + "].");

            // Once disabled, RequestProducts, PurchaseProduct, FinishTransaction and
            // RestorePurchases all return without calling Java.
            _BillingEnabled = false;

            yield break;    //  Currently meaningless, but part of the design
        }

        /// <summary>
        /// Called when the Android component has received a list of products.
        /// </summary>
        /// <param name="marketProducts">The list of MarketProductInternal structures received.</param>
        private IEnumerator HandleProductsReceivedInternal(List<MarketProductInternal> marketProducts)
        {
            Logging.Log(Logging.Level.Verbose, typeof(PurchasingManager).Name, "Products Received: [Count: " + marketProducts.Count + "].");

            //  Create the managed array representation so we can return something more usable
            List<MarketProduct> freshProducts = new List<MarketProduct>();
            for (int i=0;i<marketProducts.Count;i++)
            {
                MarketProductInternal marketProductInternal = marketProducts[i];

                // Each native record is copied into a MarketProduct, whose constructor also trims
                // the title.
                MarketProduct marketProduct = new MarketProduct(marketProductInternal.ProductIdentifier, marketProductInternal.LocalizedTitle, marketProductInternal.LocalizedDescription, marketProductInternal.LocalizedPrice, marketProductInternal.Price, marketProductInternal.PriceLocale);

                //  Need to remove because we copy all of these over to the market products down below
                MarketProduct matchingMarketProduct = _MarketProducts.Find(x => x.ProductIdentifier.Equals(marketProduct.ProductIdentifier));
                // Replaces any cached product with the same identifier, so the cache keeps one
                // entry per identifier across requests. Two entries with the same identifier in
                // one batch are both kept, because only the older cache is searched.
                if (matchingMarketProduct != null)
                    _MarketProducts.Remove(matchingMarketProduct);

                freshProducts.Add(marketProduct);
            }

            //  Copy all of the returned products into our managed list of all market products.
            //   We keep this list around all the time to validate opening bundles, mostly between scenes
            _MarketProducts.AddRange(freshProducts);

            //  Tell everyone who cares that we've received a list of products.
            if (OnProductsReceived != null)
                OnProductsReceived(freshProducts);

            yield break;    //  Currently meaningless, but part of the design
        }

        /// <summary>
        /// Called when a list of products could not be retrieved.
        /// </summary>
        private IEnumerator HandleProductsFailedInternal()
        {
            Logging.Log(Logging.Level.Verbose, typeof(PurchasingManager).Name, "Products Failed.");

            if (OnProductsFailed != null)
                OnProductsFailed();

            yield break;    //  Currently meaningless, but part of the design
        }

        /// <summary>
        /// Called when Android has returned that the user has purchased a product.
        /// </summary>
        private IEnumerator HandleTransactionPurchasedInternal(string productIdentifier, string transactionIdentifier, string firstData, string secondData)
        {
            Logging.Log(Logging.Level.Verbose, typeof(PurchasingManager).Name, "Transaction Purchased: [Identifier: " + transactionIdentifier + "].");

            Logging.Log(Logging.Level.Verbose, typeof(PurchasingManager).Name, "Transaction JSON: " + firstData);

            //  Attempt purchase validation
            AttemptReceiptVerification(productIdentifier, transactionIdentifier, firstData, secondData);

            yield break;
        }

        /// <summary>
        /// Called when Android has returned that the user has restored a product.
        /// </summary>
        private IEnumerator HandleTransactionRestoredInternal(string productIdentifier, string transactionIdentifier, string firstData, string secondData)
        {
            Logging.Log(Logging.Level.Verbose, typeof(PurchasingManager).Name, "Transaction Restored: [Identifier: " + transactionIdentifier + "].");

            // Restored transactions skip verification and go straight to OnTransactionRestored.
            if (OnTransactionRestored != null)
                OnTransactionRestored(productIdentifier, transactionIdentifier, firstData, secondData);

            yield break;
        }

        /// <summary>
        /// Called when a transaction cannot be completed.
        /// </summary>
        /// <param name="errorCode">Platform specific error code for the transaction.</param>
        private IEnumerator HandleTransactionFailedInternal(string productIdentifier, string transactionIdentifier, int errorCode)
        {
            Logging.Log(Logging.Level.Verbose, typeof(PurchasingManager).Name, "Transaction Failed: [Error Code: " + errorCode + "].");

            if (OnTransactionFailed != null)
                OnTransactionFailed(productIdentifier, transactionIdentifier, errorCode);

            yield break;    //  Currently meaningless, but part of the design
        }
        #endregion

        /// <summary>
        /// Called to dispatch an enumerator to the main thread so Android can respond.
        /// </summary>
        /// <param name="executeOnMainThread">The enumerator to dispatch.</param>
        private void Dispatch(IEnumerator executeOnMainThread)
        {
            // Only enqueues. The coroutine is started by Update, never inside the native callback.
            _MainThreadDispatcher.Enqueue(executeOnMainThread);
        }

        #region Android Callbacks

        /// <summary>
        /// Called when the Android purchasing system is successfully initialized.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(BasicDelegate))]
        private static void HandleInitializationSucceeded()
        {
            // Calling an iterator method only creates the enumerator, and its body runs when
            // Update starts it. The same holds for every handler below.
            Instance.Dispatch(Instance.HandleInitializationSucceededInternal());
        }

        /// <summary>
        /// Called when the Android purchasing system fails initialization.
        /// </summary>
        /// <param name="errorMessage">Message describing why the purchase manager has failed to initialize.</param>
        [AOT.MonoPInvokeCallback(typeof(InitializationFailedDelegate))]
        private static void HandleInitializationFailed(string errorMessage)
        {
            Instance.Dispatch(Instance.HandleInitializationFailedInternal(errorMessage));
        }

        /// <summary>
        /// Called when Android has received a list of products.
        /// </summary>
        /// <param name="productPointer">Pointer to unmanaged array of MarketProductInternal structures</param>
        /// <param name="numberOfProducts">Number of structures in the array.</param>
        [AOT.MonoPInvokeCallback(typeof(ProductReceivedDelegate))]
        private static void HandleProductReceived(System.IntPtr productPointer, int numberOfProducts)
        {
            // Walks the unmanaged array by the struct's marshalled size, so element i is read at
            // productPointer + i × size. For example, with a size of 48 bytes, element 2 is read
            // at offset 96. ToInt64 keeps the address arithmetic valid for 64-bit pointers.
            int sizeofMarketProductInternal = Marshal.SizeOf(typeof(MarketProductInternal));
            System.IntPtr pointer = productPointer;

            List<MarketProductInternal> marketProducts = new List<MarketProductInternal>();
            for (int i = 0; i < numberOfProducts; i++)
            {
                // The records are copied into managed structs while the native call is still in
                // progress, so only copies are queued for the main thread.
                marketProducts.Add((MarketProductInternal)Marshal.PtrToStructure(pointer, typeof(MarketProductInternal)));
                pointer = (System.IntPtr)(pointer.ToInt64() + sizeofMarketProductInternal);
            }
            // A count of zero yields an empty list, which still reaches OnProductsReceived.
            Instance.Dispatch(Instance.HandleProductsReceivedInternal(marketProducts));
        }

        /// <summary>
        /// Called when Android could not retrieve a list of products.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(BasicDelegate))]
        private static void HandleProductFailed()
        {
            Instance.Dispatch(Instance.HandleProductsFailedInternal());
        }

        /// <summary>
        /// Called when Android has returned that user has purchased a product.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(TransactionPurchasedDelegate))]
        protected static void HandleTransactionPurchased(string productIdentifier, string transactionIdentifier, string firstData, string secondData)
        {
            Instance.Dispatch(Instance.HandleTransactionPurchasedInternal(productIdentifier, transactionIdentifier, firstData, secondData));
        }

        /// <summary>
        /// Called when Android has returned that a transaction has failed.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(TransactionFailedDelegate))]
        private static void HandleTransactionFailed(string productIdentifier, string transactionIdentifier, int errorCode)
        {
            Instance.Dispatch(Instance.HandleTransactionFailedInternal(productIdentifier, transactionIdentifier, errorCode));
        }

        /// <summary>
        /// Called when Android has returned that the user has restored a purchased product.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(TransactionPurchasedDelegate))]
        protected static void HandleTransactionRestored(string productIdentifier, string transactionIdentifier, string firstData, string secondData)
        {
            Instance.Dispatch(Instance.HandleTransactionRestoredInternal(productIdentifier, transactionIdentifier, firstData, secondData));
        }
        #endregion

        /// <summary>
        /// Converts a C# string array to a Java string array.
        /// </summary>
        /// <param name="values">Array to be converted.</param>
        /// <returns>A Java version of the C# array.</returns>
        private static AndroidJavaObject JavaStringArrayConversion(string[] values)
        {
            AndroidJavaClass javaArrayClass = new AndroidJavaClass("java.lang.reflect.Array");
            // java.lang.reflect.Array.newInstance creates a Java String[] of the same length, and
            // set fills it slot by slot with new Java String objects.
            AndroidJavaObject javaArrayObject = javaArrayClass.CallStatic<AndroidJavaObject>("newInstance", new AndroidJavaClass("java.lang.String"), values.Length);
            for (int i = 0; i < values.Length; i++)
            {
                javaArrayClass.CallStatic("set", javaArrayObject, i, new AndroidJavaObject("java.lang.String", values[i]));
            }
            return javaArrayObject;
        }

        /// <summary>
        /// Its layout must match the native records that HandleProductReceived reads: five LPStr
        /// pointers and one 4-byte float, in this field order.
        /// </summary>
        private struct MarketProductInternal
        {
            [MarshalAsAttribute(UnmanagedType.LPStr)]
            public string ProductIdentifier;
            [MarshalAsAttribute(UnmanagedType.LPStr)]
            public string LocalizedTitle;
            [MarshalAsAttribute(UnmanagedType.LPStr)]
            public string LocalizedDescription;
            [MarshalAsAttribute(UnmanagedType.LPStr)]
            public string LocalizedPrice;
            [MarshalAsAttribute(UnmanagedType.R4)]
            public float Price;
            [MarshalAsAttribute(UnmanagedType.LPStr)]
            public string PriceLocale;
        }

        #region Internal Members


        /// <summary>
        /// Cache of every product received so far, one per identifier.
        /// HandleProductsReceivedInternal adds to it and FindMarketProduct reads it.
        /// </summary>
        private List<MarketProduct> _MarketProducts = new List<MarketProduct>();

        /// <summary>
        /// We process main thread callbacks by dispatching them from the main thread.
        /// </summary>
        private Queue<IEnumerator> _MainThreadDispatcher = new Queue<IEnumerator>();

        /// <summary>
        /// Built in Init from VerificationStyle and called by AttemptReceiptVerification for every
        /// purchased transaction.
        /// </summary>
        private Verifier _PurchaseVerifier;

        private bool _BillingEnabled = true;    //  true for now, until we get native code running and it tells us it's not enabled

        /// <summary>
        /// Stays null until Init runs. The public billing calls use it without a null check, so
        /// Init must come first.
        /// </summary>
        private AndroidJavaObject _JavaPurchasingManager = null;
        #endregion

        #region Public Properties

        /// <summary>
        /// Check whether the store front purchasing manager is successfully initialized.
        /// </summary>
        public bool BillingEnabled
        {
            // Reflects the last initialization result reported by the native library, or true if
            // none has arrived yet.
            get { return _BillingEnabled; }
        }
        #endregion
    }
}
