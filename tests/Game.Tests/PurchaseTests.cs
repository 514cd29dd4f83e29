/*
 * Tests in-app purchases from the hub, the store and the settings against BillingStandIn, which
 * lists products, holds a purchase until the test pays or declines it, and records owned products.
 * Buy starts a PurchaseProductRequest on StoreController's coroutine runner, and Outcome runs
 * frames until the request leaves Active. Finished and Revenue read the recorded consumeProduct
 * calls and analytics Transaction events to tell whether a purchase was closed and counted.
 * LocalServer is a small HTTP server on the loopback address that records each request and replies
 * with a status and text chosen by the test. It serves as the receipt verification server, as a
 * proxy for the reachability check before restoring, and as the target of a GET request built by
 * the framework. Verification builds a PurchasingManager with a chosen verification style before
 * it wakes up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JalraTra.Core.Common;
using JalraTra.Core.Purchasing;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>A server of the test's own on this machine: each request (its first line, then its body) is kept and answered.</summary>
    sealed class LocalServer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port; Url reads back the port actually bound.
        /// </summary>
        readonly TcpListener _Listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// Each entry is the request line, a newline, then the URL-decoded body. Entries are added
        /// under a lock because the accept loop runs on another thread.
        /// </summary>
        public readonly List<string> Requests = new List<string>();

        public LocalServer(Func<string, (int, string)> answer)
        {
            _Listener.Start();
            // The accept loop runs on a pool thread and serves one connection at a time, so answer
            // is called for requests in the order they arrive.
            Task.Run(() =>
            {
                while (true)
                {
                    using (TcpClient client = _Listener.AcceptTcpClient())
                    {
                        StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                        // Only the request line is kept as sent; the headers are read just to find
                        // the body length.
                        string request = reader.ReadLine(), header;
                        int length = 0;
                        // Headers end at the first empty line; a Content-Length header gives the
                        // number of body characters that follow, and without one the body is
                        // empty.
                        while ((header = reader.ReadLine()) != "")
                        {
                            // Substring(15) skips the 15 characters of the header name and colon,
                            // and int.Parse accepts the leading space, e.g. "Content-Length: 42"
                            // gives 42.
                            if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(header.Substring(15));
                        }
                        char[] body = new char[length];
                        // ReadBlock keeps reading until length characters arrive or the stream
                        // ends, so a body sent in several packets is read whole.
                        reader.ReadBlock(body, 0, length);
                        // The body is URL-decoded, which lets tests look for form fields such as
                        // signed_data with their quotes and braces as plain text.
                        request += "\n" + WebUtility.UrlDecode(new string(body));
                        lock (Requests) Requests.Add(request);
                        (int status, string text) = answer(request);
                        // Content-Length is text.Length, which matches the byte count because the
                        // text is sent as ASCII. Connection: close tells the client that the
                        // connection ends after this reply, and the using block then closes it.
                        client.GetStream().Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + status + " X\r\nContent-Length: " + text.Length + "\r\nConnection: close\r\n\r\n" + text));
                    }
                }
            });
        }

        public string Url { get { return "http://127.0.0.1:" + ((IPEndPoint)_Listener.LocalEndpoint).Port; } }

        public void Dispose() { _Listener.Stop(); }
    }

    /// <summary>In-app products through the billing stand-in: listed, bought only when paid, verified, restored.</summary>
    public class PurchaseTests : HubWorld
    {
        /// <summary>
        /// Store identifiers of the coin pack and the remove-ads product as BillingStandIn knows
        /// them.
        /// </summary>
        const string Coins = "com.jalratra.dwtd.iap01.a", RemoveAds = "com.jalratra.dwtd.remove_ads";

        /// <summary>The purchasing manager as a scene would hold it, with its verification chosen in the inspector.</summary>
        static void Verification(PurchasingManager.Verification style, string url = null)
        {
            GameObject go = new GameObject("PurchasingManager");
            // The object is made inactive before the component is added, so Unity defers Awake and
            // OnEnable until the fields are set and the manager starts with the chosen
            // verification.
            go.SetActive(false);
            PurchasingManager manager = go.AddComponent<PurchasingManager>();
            manager.VerificationStyle = style;
            manager.VerificationURL = url;
            go.SetActive(true);
        }

        static PurchaseProductRequest Buy(string product)
        {
            PurchaseProductRequest request = new PurchaseProductRequest(product);
            StoreController.Instance.StartCoroutine(request.Send());
            // One frame lets the coroutine reach the billing call; from then on BillingStandIn
            // holds the purchase until Pay or Decline.
            Engine.Frame();
            Assert.True(BillingStandIn.Waiting(product));
            return request;
        }

        /// <summary>Runs frames until the purchase ends (a verification server answers in its own time).</summary>
        static Request.State Outcome(PurchaseProductRequest request)
        {
            // Frames are run with 5 ms sleeps to give a server thread time to answer. After 10
            // seconds the loop stops and the state is returned even if it is still Active.
            for (DateTime end = DateTime.Now.AddSeconds(10); request.CurrentState == Request.State.Active && DateTime.Now < end; Thread.Sleep(5)) Engine.Frame();
            return request.CurrentState;
        }

        /// <summary>
        /// A purchase counts as finished once consumeProduct was called with its transaction id as
        /// the first argument.
        /// </summary>
        static bool Finished(string transaction) { return AndroidJavaObject.Calls.Any(c => c.Method == "consumeProduct" && (string)c.Arguments[0] == transaction); }

        static bool Revenue(string product) { return Analytics.Events.Any(e => e.Key == "Transaction" && (string)e.Value["productId"] == product); }

        [Fact]
        public void StoreListsTheProductsAskedFor_APurchaseStaysUnpaidUntilThePlayerPays()
        {
            MainController main = Hub(1f);
            main.ShowStore();
            StoreController store = StoreController.Instance;
            ProductItem pack = store.Products.Single(p => p.ProductKey == "DWTD_IAP_01");
            Assert.Equal(Coins, pack.TitleText.text);
            Assert.Equal(BillingStandIn.Price, pack.PriceText.text);
            // The coin pack shows the store id as its title, the billing price, and a reward of
            // 550 coins.
            Assert.Equal("550", pack.RewardText.text);
            Assert.Equal(BillingStandIn.Price, main.RemoveAdsProduct.PriceText.text);
            Assert.True(main.RemoveAdsProduct.GetComponent<Selectable>().interactable);

            PurchaseProductRequest request = Buy(RemoveAds);
            // Three seconds without payment leave the request Active and ads not removed.
            Engine.Seconds(3f);
            Assert.Equal(Request.State.Active, request.CurrentState);
            Assert.False(GameSaveManager.Instance.HasRemovedAds);

            string transaction = BillingStandIn.Pay(RemoveAds);
            Assert.Equal(Request.State.Success, Outcome(request));
            Assert.True(GameSaveManager.Instance.HasRemovedAds);
            Assert.True(Finished(transaction));
            // Once paid, remove-ads is consumed too, so the billing account no longer owns it;
            // GameSaveManager.HasRemovedAds records it instead.
            Assert.False(BillingStandIn.Owns(RemoveAds));
            var revenue = Analytics.Events.Single(e => e.Key == "Transaction").Value;
            Assert.Equal(6m, revenue["amount"]);
            Assert.Equal("CNY", revenue["currency"]);
            Assert.False(store.ErrorPopup.activeSelf);
        }

        [Fact]
        public void APurchaseThePlayerCancelsShowsTheErrorAndGivesNothing()
        {
            Hub(1f);
            PurchaseProductRequest request = Buy(Coins);
            BillingStandIn.Decline(Coins);
            // A declined purchase ends in Error, shows the error popup, reports no revenue and
            // consumes nothing.
            Assert.Equal(Request.State.Error, Outcome(request));
            Assert.True(StoreController.Instance.ErrorPopup.activeSelf);
            Assert.Equal("购买失败", StoreController.Instance.ErrorHeader.text);
            Assert.False(Revenue(Coins));
            Assert.DoesNotContain(AndroidJavaObject.Calls, c => c.Method == "consumeProduct");
        }

        [Fact]
        public void ACoinPackTappedInTheStoreGivesItsCoinsOncePaid_RemoveAdsTappedOnTheHubAndPaidIsOwned_BothKept()
        {
            // The hub starts with 50 coins, so the 550 from the pack brings both counters to 600.
            MainController main = Hub(1f, () => GameSaveManager.Instance.AwardMoney(50));
            StoreController store = StoreController.Instance;
            store.Show();
            Engine.Click(store.Products.Single(p => p.ProductKey == "DWTD_IAP_01").gameObject);
            Engine.Seconds(3f);
            Assert.True(BillingStandIn.Waiting(Coins));
            // While billing waits, the loader spinner is fully visible and the coin counter still
            // shows 50; the spinner's alpha drops to 0 once the pack is paid for.
            Assert.Equal(1f, store.LoaderSpinner.GetComponent<CanvasGroup>().alpha);
            Assert.Equal("50", store.CoinCounterStore.text);

            BillingStandIn.Pay(Coins);
            Engine.Frame();
            Assert.Equal("600", store.CoinCounterStore.text);
            Assert.Equal("600", store.CoinCounterMain.text);
            Assert.Equal(0f, store.LoaderSpinner.GetComponent<CanvasGroup>().alpha);
            store.Hide();
            Engine.Click(main.RemoveAdsProduct.gameObject);
            BillingStandIn.Pay(RemoveAds);
            Engine.Frame();

            // After Relaunch both purchases must be read back: the remove-ads button is disabled,
            // the coin count is 600 and the remove-ads product shows as owned.
            Relaunch();
            main = Hub(1f);
            Assert.False(main.RemoveAdsProduct.GetComponent<Selectable>().interactable);
            store = StoreController.Instance;
            store.Show();
            Assert.Equal("600", store.CoinCounterStore.text);
            Assert.Equal("OWNED", store.Products.Single(p => p.ProductKey == "DWTD_IAP_REMOVE_ADS").PriceText.text);
        }

        [Fact]
        public void ACoinPackDeclinedInTheStoreShowsTheFailureAndGivesNothing()
        {
            Hub(1f);
            StoreController store = StoreController.Instance;
            store.Show();
            GameObject pack = store.Products.Single(p => p.ProductKey == "DWTD_IAP_01").gameObject;
            Engine.Click(pack);
            BillingStandIn.Decline(Coins);
            Engine.Frame();
            Assert.True(store.ErrorPopup.activeSelf);
            Assert.Equal("购买失败", store.ErrorHeader.text);
            Assert.Equal("0", store.CoinCounterStore.text);
            // After a decline the pack can be tapped again, which starts a new purchase.
            Engine.Click(pack);
            Assert.True(BillingStandIn.Waiting(Coins));
        }

        [Fact]
        public void OfflineTheProductListFails_TheCoinTabAsksAgainWhenOpened()
        {
            // Reachability is set before the hub loads, so startup hides the remove-ads product
            // and makes no restorePurchases call.
            Application.internetReachability = NetworkReachability.NotReachable;
            MainController main = Hub(1f);
            StoreController store = StoreController.Instance;
            Assert.False(main.RemoveAdsProduct.gameObject.activeSelf);
            Assert.DoesNotContain(AndroidJavaObject.Calls, c => c.Method == "restorePurchases");
            store.Show();
            // Two frames let the product list request fail; the coin tab stays hidden behind the
            // connection error.
            Engine.Frames(2);
            Assert.False(store.CoinStoreGroup.activeSelf);
            Assert.True(store.ErrorPopup.activeSelf);
            Assert.Equal("连接错误", store.ErrorHeader.text);

            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            store.HideErrorPopup();
            // Opening the coin tab asks for the product list again, which now succeeds and shows
            // the billing price.
            store.ShowCoinTab();
            Engine.Frames(2);
            Assert.True(store.CoinStoreGroup.activeSelf);
            Assert.Equal(BillingStandIn.Price, store.Products[0].PriceText.text);
        }

        [Fact]
        public void UrlVerification_TheServersZeroGives_OneRefuses_BothFinish_AnErrorLeavesItOpen()
        {
            // The answers are used in order: "1" refuses the first coin purchase, "0" grants the
            // second, and 500 with an empty body is an error for the remove-ads purchase.
            Queue<(int, string)> answers = new Queue<(int, string)>(new[] { (200, "1"), (200, "0"), (500, "") });
            using (LocalServer server = new LocalServer(r => answers.Dequeue()))
            {
                Verification(PurchasingManager.Verification.URL, server.Url);
                Hub(1f);
                StoreController store = StoreController.Instance;

                PurchaseProductRequest request = Buy(Coins);
                string refused = BillingStandIn.Pay(Coins);
                Assert.Equal(Request.State.Error, Outcome(request));
                // The verification request is a POST whose form carries the purchase as
                // signed_data with its orderId and productId, followed by a signature field.
                Assert.StartsWith("POST /receiptVerificationGoogle.php ", server.Requests[0]);
                Assert.Contains("signed_data={\"orderId\":\"" + refused + "\",\"productId\":\"" + Coins + "\"", server.Requests[0]);
                Assert.Contains("&signature=", server.Requests[0]);
                Assert.Equal("Purchase Failed", store.ErrorHeader.text);
                // A refused purchase is still consumed, but it counts no revenue.
                Assert.True(Finished(refused));
                Assert.False(Revenue(Coins));

                request = Buy(Coins);
                string given = BillingStandIn.Pay(Coins);
                Assert.Equal(Request.State.Success, Outcome(request));
                Assert.True(Finished(given));
                Assert.True(Revenue(Coins));

                request = Buy(RemoveAds);
                string open = BillingStandIn.Pay(RemoveAds);
                Assert.Equal(Request.State.Error, Outcome(request));
                Assert.Equal("购买失败", store.ErrorHeader.text);
                // A server error leaves the purchase unconsumed, so billing still owns remove-ads;
                // exactly three verification requests were made.
                Assert.False(Finished(open));
                Assert.True(BillingStandIn.Owns(RemoveAds));
                Assert.Equal(3, server.Requests.Count);
            }
        }

        [Fact]
        public void FuseVerification_NoServiceAnswersInThisBuild_APaidPurchaseStaysOpen()
        {
            // With Fuse verification a paid purchase is still Active after two seconds, unconsumed
            // and without revenue.
            Verification(PurchasingManager.Verification.Fuse);
            Hub(1f);
            PurchaseProductRequest request = Buy(RemoveAds);
            string transaction = BillingStandIn.Pay(RemoveAds);
            Engine.Seconds(2f);
            Assert.Equal(Request.State.Active, request.CurrentState);
            Assert.False(Finished(transaction));
            Assert.False(Revenue(RemoveAds));
        }
    }

    /// <summary>Restore purchases from the settings: the reachability check, then the billing service's owned products.</summary>
    public class RestoreTests : HubWorld
    {
        [Fact]
        public void RestoreInSettingsGivesBackWhatTheAccountOwns()
        {
            // The account owns remove-ads before the hub starts, so restoring has something to
            // give back.
            BillingStandIn.Own("com.jalratra.dwtd.remove_ads");
            using (LocalServer proxy = new LocalServer(r => (204, "")))
            {
                SettingsController settings = Hub(1f).Settings;
                settings.Show();
                Assert.False(settings.RestorePopup.activeSelf);
                // Setting the default proxy sends the reachability check to the local server,
                // which answers 204; the request line therefore carries the full URL, as requests
                // made through a proxy do.
                WebRequest.DefaultWebProxy = new WebProxy(proxy.Url);
                settings.TryRestorePurchases();
                // One frame after the check passes, the restore popup reports success.
                Engine.Frame();
                Assert.Equal("GET http://clients3.google.com/generate_204 HTTP/1.1", proxy.Requests.Single().Split('\n')[0]);
                Assert.True(settings.RestorePopup.activeSelf);
                Assert.Equal("Hooray!", settings.RestoreHeader.text);
                Assert.Equal("PURCHASES SUCCESSFULLY RESTORED", settings.RestoreBody.text);
            }
        }

        [Fact]
        public void WithoutAnswerFromTheNetTheConnectionErrorShows_NothingOwnedRestoresNothing()
        {
            SettingsController settings = Hub(1f).Settings;
            settings.Show();
            int asked = AndroidJavaObject.Calls.Count(c => c.Method == "restorePurchases");
            // With no answer to the check, the connection error shows and the unchanged count
            // shows that restorePurchases was not called.
            settings.TryRestorePurchases();
            Assert.Equal("Connection Error", settings.RestoreHeader.text);
            Assert.Equal(asked, AndroidJavaObject.Calls.Count(c => c.Method == "restorePurchases"));

            settings.HideRestorePopup();
            using (LocalServer proxy = new LocalServer(r => (204, "")))
            {
                WebRequest.DefaultWebProxy = new WebProxy(proxy.Url);
                settings.TryRestorePurchases();
                Engine.Frame();
            }
            // With the proxy answering, restorePurchases is called once more; nothing is owned, so
            // no restore popup shows.
            Assert.Equal(asked + 1, AndroidJavaObject.Calls.Count(c => c.Method == "restorePurchases"));
            Assert.False(settings.RestorePopup.activeSelf);
        }
    }

    /// <summary>The framework's request builder, to a server of the test's own.</summary>
    public class RequestsTests : World
    {
        [Fact]
        public void AGetRequestCarriesEachValueWhole()
        {
            using (LocalServer server = new LocalServer(r => (200, "0")))
            {
                // The value holds a space, an ampersand and an equals sign, each of which would
                // split or change the query if sent unencoded.
                WWW www = JalraTra.Core.Networking.Requests.CreateGETRequest(server.Url + "/verify", new Dictionary<string, string> { { "q", "a b&c=d" } });
                // Waits up to 10 seconds of wall time for the download while the server thread
                // records the request.
                for (DateTime end = DateTime.Now.AddSeconds(10); !www.isDone && DateTime.Now < end; Thread.Sleep(5)) { }
                string line = server.Requests.Single().Split('\n')[0];
                // The query is taken between the ? and the space before the HTTP version.
                // LocalServer keeps the request line undecoded, so ParseQueryString must decode it
                // back to the original value.
                string query = line.Substring(line.IndexOf('?') + 1).Split(' ')[0];
                Assert.Equal("a b&c=d", System.Web.HttpUtility.ParseQueryString(query)["q"]);
            }
        }
    }
}
