/*
 * Checks a purchase receipt by parsing its JSON data and holding one pending validation, whose
 * callbacks are fired later by PurchaseFinished. PerformReceiptVerification packs its arguments
 * into a PendingValidation and stores it in the single _PendingValidation slot. It then starts a
 * coroutine on the PurchasingManager singleton that reads purchaseToken, purchaseTime and an order
 * id from FirstData. PurchaseFinished maps a verdict code to one of the three stored callbacks and
 * clears the slot. Only one validation is held at a time, so a second request replaces the first
 * one's callbacks.
 */
using LitJson;
using JalraTra.Core.Common;
using JalraTra.Core.Networking;
using System;
using System.Collections;
using UnityEngine;

namespace JalraTra.Core.Purchasing
{
    /// <summary>
    /// Class for handling Fuse Verification Styles
    /// </summary>
    public class FuseVerifier : Verifier
    {
        /// <summary>
        /// Fixed record of one verification request: the receipt fields and the three outcome
        /// callbacks supplied by the caller. They are kept together so PurchaseFinished can reply
        /// without the original call's arguments.
        /// </summary>
        private class PendingValidation
        {
            public PendingValidation(string productIdentifier, string transactionIdentifier, string firstData, string secondData, PurchasingManager.VerificationDelegate onVerificationSucceeded, PurchasingManager.VerificationDelegate onVerificationFailed, PurchasingManager.VerificationDelegate onVerificationError)
            {
                ProductIdentifier = productIdentifier;
                TransactionIdentifier = transactionIdentifier;
                FirstData = firstData;
                SecondData = secondData;
                OnVerificationSucceeded = onVerificationSucceeded;
                OnVerificationFailed = onVerificationFailed;
                OnVerificationError = onVerificationError;
            }

            public string ProductIdentifier { get; private set; }
            public string TransactionIdentifier { get; private set; }
            public string FirstData { get; private set; }
            public string SecondData { get; private set; }

            public PurchasingManager.VerificationDelegate OnVerificationSucceeded { get; private set; }
            public PurchasingManager.VerificationDelegate OnVerificationFailed { get; private set; }
            public PurchasingManager.VerificationDelegate OnVerificationError { get; private set; }
        }
        
        /// <summary>
        /// The validation currently in flight, or null for none. It is set before the coroutine
        /// starts and reset to null once PurchaseFinished has reported. A verdict that arrives
        /// while this is null is ignored.
        /// </summary>
        private PendingValidation _PendingValidation = null;

        public override void PerformReceiptVerification(string productIdentifier, string transactionIdentifier, string firstData, string secondData, PurchasingManager.VerificationDelegate onVerificationSucceeded, PurchasingManager.VerificationDelegate onVerificationFailed, PurchasingManager.VerificationDelegate onVerificationError)
        {
            PendingValidation pendingValidation = new PendingValidation(productIdentifier, transactionIdentifier, firstData, secondData, onVerificationSucceeded, onVerificationFailed, onVerificationError);

            PerformReceiptValidationInternal(pendingValidation);
        }

        private void PerformReceiptValidationInternal(PendingValidation pendingValidation)
        {
            _PendingValidation = pendingValidation;

            // The verifier is a plain object, not a MonoBehaviour, so it borrows the
            // PurchasingManager singleton to run its coroutine. The coroutine therefore lives and
            // dies with that component.
            Singleton<PurchasingManager>.Instance.StartCoroutine(PerformReceiptValidationInternalAndWait(pendingValidation));
        }

        private IEnumerator PerformReceiptValidationInternalAndWait(PendingValidation pendingValidation)
        {
            // FirstData must be JSON text. purchaseToken is looked up only after a key check and
            // stays null when absent, while purchaseTime is read directly and cast to a long.
            JsonData originalJsonData = JsonMapper.ToObject(pendingValidation.FirstData);
            string purchaseToken = null;
            if(originalJsonData.Keys.Contains("purchaseToken"))
            {
                purchaseToken = (string)originalJsonData["purchaseToken"];
            }

            long purchaseTime = (long)originalJsonData["purchaseTime"];

            // A fresh GUID is the fallback order id, and a non-empty transaction identifier
            // replaces it. For example, a null or "" identifier keeps the GUID.
            string orderID = Guid.NewGuid().ToString();
            if (!string.IsNullOrEmpty(pendingValidation.TransactionIdentifier))
            {
                orderID = pendingValidation.TransactionIdentifier;
            }
            yield return null;
        }

        private void PurchaseFinished(int verifies, string transactionId, string origianlTransactionID)
        {
            if (_PendingValidation != null)
            {
                // Verdict codes: 1 finishes the transaction and reports success, and 0 finishes it
                // and reports failure. -1 or any other value reports an error without finishing
                // the transaction. FinishTransaction is given the product identifier here.
                switch (verifies)
                {
                    case 1:
                        Singleton<PurchasingManager>.Instance.FinishTransaction(_PendingValidation.ProductIdentifier);
                        _PendingValidation.OnVerificationSucceeded(_PendingValidation.ProductIdentifier, _PendingValidation.TransactionIdentifier, _PendingValidation.FirstData, _PendingValidation.SecondData, null);
                        break;
                    case 0:
                        Singleton<PurchasingManager>.Instance.FinishTransaction(_PendingValidation.ProductIdentifier);
                        _PendingValidation.OnVerificationFailed(_PendingValidation.ProductIdentifier, _PendingValidation.TransactionIdentifier, _PendingValidation.FirstData, _PendingValidation.SecondData, null);
                        break;
                    case -1:
                    default:
                        _PendingValidation.OnVerificationError(_PendingValidation.ProductIdentifier, _PendingValidation.TransactionIdentifier, _PendingValidation.FirstData, _PendingValidation.SecondData, null);
                        break;
                }

                // Cleared after the callback, so a repeated verdict for the same validation finds
                // no pending entry and does nothing.
                _PendingValidation = null;
            }
        }
    }
}
