/*
 * Defines the single operation every receipt verifier implements: take a purchase's identifiers
 * and two data strings, and report the outcome through the success, failure or error callback.
 */
using UnityEngine;

namespace JalraTra.Core.Purchasing
{
    /// <summary>
    /// Base abstract class for verification purchase receipts.
    /// </summary>
    public abstract class Verifier
    {
        public abstract void PerformReceiptVerification(string productIdentifier, string transactionIdentifier, string firstData, string secondData, PurchasingManager.VerificationDelegate onVerificationSucceeded, PurchasingManager.VerificationDelegate onVerificationFailed, PurchasingManager.VerificationDelegate onVerificationError);
    }
}
