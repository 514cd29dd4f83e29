/*
 * Wraps a product-list query as a coroutine. Send activates the request, subscribes to the
 * manager's product events and issues the query. It then yields each frame until
 * HandleProductsReceived or HandleProductsFailed moves the state out of Active. On success,
 * Products holds the batch from that event. It stays empty on failure, and it is null if Send
 * never activated.
 */
using System.Collections;
using System.Collections.Generic;
using JalraTra.Core.Common;

namespace JalraTra.Core.Purchasing
{
    /// <summary>
    /// Product request class that handles retrieving data about the available products.
    /// </summary>
    public class RequestProductsRequest : Request
    {
        public RequestProductsRequest(string[] consumableProductIDs, string[] nonConsumableProductIDs)
        {
            ConsumableProductIDs = consumableProductIDs;
            NonConsumableProductIDs = nonConsumableProductIDs;
        }

        public string[] ConsumableProductIDs { get; private set; }
        public string[] NonConsumableProductIDs { get; private set; }
        public List<PurchasingManager.MarketProduct> Products { get; private set; }

        public IEnumerator Send()
        {
            if (Activate())
            {
                // Created on each Send so results go into an empty list. The event carries only
                // the batch just received, not the manager's accumulated cache.
                Products = new List<PurchasingManager.MarketProduct>();
                Singleton<PurchasingManager>.Instance.OnProductsReceived += HandleProductsReceived;
                Singleton<PurchasingManager>.Instance.OnProductsFailed += HandleProductsFailed;
                Singleton<PurchasingManager>.Instance.RequestProducts(ConsumableProductIDs, NonConsumableProductIDs);

                while (CurrentState == State.Active)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Removes both subscriptions, so a later query made from elsewhere doesn't append to this
        /// request's Products.
        /// </summary>
        private void HandleRequestComplete()
        {
            Singleton<PurchasingManager>.Instance.OnProductsReceived -= HandleProductsReceived;
            Singleton<PurchasingManager>.Instance.OnProductsFailed -= HandleProductsFailed;
        }

        private void HandleProductsReceived(List<PurchasingManager.MarketProduct> marketProducts)
        {
            HandleRequestComplete();
            // Unsubscribing first and setting Success last means the list is filled before the
            // waiting loop in Send sees the change.
            Products.AddRange(marketProducts);
            CurrentState = State.Success;
        }

        private void HandleProductsFailed()
        {
            HandleRequestComplete();
            CurrentState = State.Error;
        }
    }
}
