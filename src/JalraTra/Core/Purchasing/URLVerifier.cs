/*
 * Verifies a receipt by posting it to a web endpoint and reporting the server's verdict.
 * PerformReceiptVerification runs a coroutine on the PurchasingManager singleton. The coroutine
 * sends firstData as signed_data and secondData as signature to the manager's VerificationURL plus
 * a fixed script path, then calls one of the three callbacks.
 */
using JalraTra.Core.Common;
using JalraTra.Core.Networking;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JalraTra.Core.Purchasing
{
    /// <summary>
    /// Class for handling URL Verification Styles
    /// </summary>
    public class URLVerifier : Verifier
    { 
        public override void PerformReceiptVerification(string productIdentifier, string transactionIdentifier, string firstData, string secondData, PurchasingManager.VerificationDelegate onVerificationSucceeded, PurchasingManager.VerificationDelegate onVerificationFailed, PurchasingManager.VerificationDelegate onVerificationError)
        {
            Singleton<PurchasingManager>.Instance.StartCoroutine(PerformReceiptVerificationInternal(productIdentifier, transactionIdentifier, firstData, secondData, onVerificationSucceeded, onVerificationFailed, onVerificationError));
        }

        private IEnumerator PerformReceiptVerificationInternal(string productIdentifier, string transactionIdentifier, string firstData, string secondData, PurchasingManager.VerificationDelegate onVerificationSucceeded, PurchasingManager.VerificationDelegate onVerificationFailed, PurchasingManager.VerificationDelegate onVerificationError)
        {
            string verificationURL = string.Empty;
            Dictionary<string, string> postParams = new Dictionary<string, string>();

            // The path is appended with its own leading slash, so a VerificationURL ending in a
            // slash produces a double slash.
            verificationURL = Singleton<PurchasingManager>.Instance.VerificationURL + "/receiptVerificationGoogle.php";
            postParams.Add("signed_data", firstData);
            postParams.Add("signature", secondData);

            using (WWW www = Requests.CreatePOSTRequest(verificationURL, postParams))
            {
                yield return www;
                // A transport error reports an error without finishing the transaction. A body
                // that doesn't parse as an integer triggers none of the callbacks.
                if (www.error == null)
                {
                    int response = -1;
                    // Any integer body finishes the transaction first. A body of 0 means the
                    // receipt is valid, and any other integer, such as 1 or -1, reports failure.
                    if (int.TryParse(www.text, out response))
                    {
                        Singleton<PurchasingManager>.Instance.FinishTransaction(transactionIdentifier);
                        if(response == 0)
                        {
                            onVerificationSucceeded(productIdentifier, transactionIdentifier, firstData, secondData, null);
                        }
                        else
                        {
                            onVerificationFailed(productIdentifier, transactionIdentifier, firstData, secondData, null);
                        }
                    }
                }
                else
                {
                    onVerificationError(productIdentifier, transactionIdentifier, firstData, secondData, null);
                }
            }
        }
    }
}
