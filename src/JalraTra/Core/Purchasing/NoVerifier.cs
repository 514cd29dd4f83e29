/*
 * Accepts every receipt without checking it: the transaction is finished at once and the success
 * callback runs synchronously, with null as the JSON response.
 */
using JalraTra.Core.Common;
using JalraTra.Core.Networking;
using UnityEngine;

namespace JalraTra.Core.Purchasing
{
    /// <summary>
    /// Class for handling No Verification Styles
    /// </summary>
    public class NoVerifier : Verifier
    {
        public override void PerformReceiptVerification(string productIdentifier, string transactionIdentifier, string firstData, string secondData, PurchasingManager.VerificationDelegate onVerificationSucceeded, PurchasingManager.VerificationDelegate onVerificationFailed, PurchasingManager.VerificationDelegate onVerificationError)
        {
            // Finishing comes first, so the transaction is already consumed when success listeners
            // run.
            Singleton<PurchasingManager>.Instance.FinishTransaction(transactionIdentifier);
            onVerificationSucceeded(productIdentifier, transactionIdentifier, firstData, secondData, null);
        }
    }
}
