/*
 * Wraps one product purchase as a coroutine that a caller can yield on. Send activates the
 * request, subscribes to the manager's transaction-failure and three verification events, and asks
 * the manager to buy the product. It then waits one frame at a time until a handler moves
 * CurrentState away from Active. Each handler first removes all four subscriptions, so only the
 * first outcome counts. Verification success maps to Success and every other outcome to Error.
 */
using System.Collections;
using JalraTra.Core.Common;

namespace JalraTra.Core.Purchasing
{
    /// <summary>
    /// Product purchase class that handles purchasing the requested product.
    /// </summary>
    public class PurchaseProductRequest : Request
    {
        public PurchaseProductRequest(string productID)
        {
            ProductID = productID;
        }

        public string ProductID { get; private set; }

        public IEnumerator Send()
        {
            // When Activate returns false, nothing is subscribed or bought and the coroutine ends
            // at once.
            if (Activate())
            {
                Singleton<PurchasingManager>.Instance.OnTransactionFailed += HandleTransactionFailed;
                Singleton<PurchasingManager>.Instance.OnVerificationSucceeded += HandleVerificationSucceeded;
                Singleton<PurchasingManager>.Instance.OnVerificationFailed += HandleVerificationFailed;
                Singleton<PurchasingManager>.Instance.OnVerificationError += HandleVerificationError;
                Singleton<PurchasingManager>.Instance.PurchaseProduct(ProductID);

                // The handlers don't compare product identifiers. Any transaction failure or
                // verification result raised by the shared manager therefore ends this wait.
                while (CurrentState == State.Active)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Removes every handler added in Send. Each outcome handler calls this before changing
        /// state, so the request no longer receives events from the singleton.
        /// </summary>
        private void HandleRequestComplete()
        {
            Singleton<PurchasingManager>.Instance.OnTransactionFailed -= HandleTransactionFailed;
            Singleton<PurchasingManager>.Instance.OnVerificationSucceeded -= HandleVerificationSucceeded;
            Singleton<PurchasingManager>.Instance.OnVerificationFailed -= HandleVerificationFailed;
            Singleton<PurchasingManager>.Instance.OnVerificationError -= HandleVerificationError;
        }

        private void HandleTransactionFailed(string productIdentifier, string transactionIdentifier, int errorCode)
        {
            HandleRequestComplete();
            CurrentState = State.Error;
        }

        private void HandleVerificationSucceeded(string productIdentifier, string transactionIdentifier, string firstData, string secondData, string jsonResponse)
        {
            HandleRequestComplete();
            CurrentState = State.Success;
        }

        private void HandleVerificationFailed(string productIdentifier, string transactionIdentifier, string firstData, string secondData, string jsonResponse)
        {
            HandleRequestComplete();
            CurrentState = State.Error;
        }

        private void HandleVerificationError(string productIdentifier, string transactionIdentifier, string firstData, string secondData, string jsonResponse)
        {
            HandleRequestComplete();
            CurrentState = State.Error;
        }
    }
}
