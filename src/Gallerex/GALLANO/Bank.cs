/*
 * Runs the client side of a currency store over HTTP: listing products, reading balances, creating
 * purchase transactions, verifying store receipts, reading monthly limits and checking per-user
 * product availability. Each call builds a URL from the base URL, app ID and user ID, then wires a
 * NetworkClient's done, fail and disposed callbacks. A server error passes on its InCode, a failed
 * request becomes CONNECTION_ERROR and a disposed request becomes TIMEOUT_ERROR. Results go back
 * through caller callbacks, static GallerexEventManager events or SendMessage on the event manager
 * object. A purchase must follow createTransaction, because startPurchase takes its transaction ID
 * from DataStore, and DataStore's status blocks new transactions while a receipt check is pending.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Gallerex.Impl;

namespace Gallerex.GALLANO
{
    /// <summary>
    /// 재화 정보.
    /// </summary>
    public struct Balance
    {
        /// <summary>
        /// Both amounts are summed by total, so they must be in the same currency unit.
        /// </summary>
        public long free;
        public long charge;

        public Balance(long free, long charge)
        {
            this.free = free;
            this.charge = charge;
        }

        /// <summary>
        /// Computed on each read and not stored, e.g. free 100 and charge 50 give 150.
        /// </summary>
        public long total
        {
            get
            {
                return free + charge;
            }
        }
    }

    /// <summary>
    /// 재화 관련 인터페이스.
    /// </summary>
    public class Bank
    {
        /// <summary>
        /// One shared instance: each limit response is written over it with Update, so GetLimitList
        /// reflects the most recent reply.
        /// </summary>
        private static MonthlyPurchaseLimitDTO monthlyPurchaseLimitDTO = new MonthlyPurchaseLimitDTO();

        /// <summary>
        /// Written whenever a transaction is created; startPurchase reads the ID that was saved to
        /// DataStore, not this field.
        /// </summary>
        private static string purchaseTransactionID;
        /// <summary>
        /// Polled by nextCheck and reset before each product request. This flag means the response
        /// for the current product was handled, and the error flag below means its request failed
        /// or timed out.
        /// </summary>
        private static bool mCheckCurrencyProductNext;
        private static bool mCheckCurrencyProductError;

        /// <summary>
        /// 플러그인 생성시 자동생성되는 이벤트매니저 객체.
        /// Name == "GallerexEventManager" .
        /// </summary>
        public static GameObject EventManager { get { return GameObject.Find (typeof(GallerexEventManager).ToString ()); } }

        /// <summary>
        /// 플러그인 생성시 자동생성되는 이벤트매니저 객체에 설정된 스크립트.
        /// GallerexEventManager.cs.
        /// </summary>
        public static GallerexEventManager gallerexEventManager { get { return EventManager.GetComponent<GallerexEventManager> (); } }

        /// <summary>
        /// 상품 목록 조회를 위한 아이디 목록 조회
        /// </summary>
        /// <param name="success">콜백함수 - 성공</param>
        /// <param name="failed">콜백함수 - 실패. ErrorCode.숫자 반환</param>
        public static void getProductIDs(Action<List<Product>> success, Action<long> failed)
        {
            // Fetches the default products first and requests the term products only after that
            // succeeds. The term list is appended to the same list object, so success is called
            // once with the combined list, e.g. 3 default and 2 term products give 5. Either
            // failure goes to failed, and no partial list is returned.
            getDefaultProducts((List<Product> products) =>
            {
                getTermProducts((List<Product> termProducts) =>
                {
                    products.AddRange(termProducts);
                    success(products);
                }, (long errorCode) =>
                {
                    failed(errorCode);
                });

            }, (long errorCode) =>
            {
                failed(errorCode);
            });
        }

        /// <summary>
        /// 기본 상품 목록.
        /// </summary>
        private static void getDefaultProducts(Action<List<Product>> success, Action<long> failed)
        {
            // A new DTO per call keeps parallel calls from overwriting each other's parsed
            // results.
            ProductDTO productDTO = new ProductDTO();

            string url = string.Format("{0}/currency/apps/{1}/currency_products", ENV.getBaseURL(), Settings.AppID);
            Logger.Log(url);

            NetworkClient request = new NetworkClient(gallerexEventManager, url);
            // Called when a response arrives. A reply the DTO does not accept is still treated as
            // an error, and its server code is passed to failed.
            request.OnDone = delegate(WWW www)
            {
                Logger.Log(www.text);
                productDTO.Update(www.text);

                if (productDTO.isOK())
                {
                    success(productDTO.ProductList);
                }
                else
                {
                    Logger.Log("[zero]Bank.cs# getDefaultProducts(): Message= " + productDTO.error.Message);
                    failed(productDTO.error.InCode);
                }
            };
            // Transport failures lose their message here; the caller only receives
            // CONNECTION_ERROR.
            request.OnFail = delegate(string error)
            {
                Logger.Log("[zero]Bank.cs# getDefaultProducts(): Message= " + error);
                failed(ErrorCode.CONNECTION_ERROR);
            };
            // A request that is disposed before it completes is reported as a timeout.
            request.OnDisposed = delegate()
            {
                Logger.Log("[zero]Bank.cs# getDefaultProducts(): Message= " + ErrorCode.GetErrorMessage(ErrorCode.TIMEOUT_ERROR));
                failed(ErrorCode.TIMEOUT_ERROR);
            };
            request.SetDebugMode(Settings.IsNetworkDebug);
            request.Timeout = Settings.NetworkTimeOut;
            request.Request();
        }

        /// <summary>
        /// 기간제 상품 목록.
        /// </summary>
        private static void getTermProducts(Action<List<Product>> success, Action<long> failed)
        {
            ProductDTO productDTO = new ProductDTO();

            // Unlike the default list, this query carries the user ID, so the term products
            // returned can differ per user.
            string url = string.Format("{0}/currency/apps/{1}/currency_product_terms?appuid={2}", ENV.getBaseURL(), Settings.AppID, Settings.AppUID);
            Logger.Log(url);
            NetworkClient request = new NetworkClient(gallerexEventManager, url);
            request.OnDone = delegate(WWW www)
            {
                Logger.Log(www.text);
                productDTO.Update(www.text);

                if (productDTO.isOK())
                {
                    success(productDTO.ProductList);
                }
                else
                {
                    Logger.Log("[zero]Bank.cs# getTermProducts(): Message= " + productDTO.error.Message);
                    failed(productDTO.error.InCode);
                }
            };
            request.OnFail = delegate(string error)
            {
                Logger.Log("[zero]Bank.cs# getTermProducts(): Message= " + error);
                failed(ErrorCode.CONNECTION_ERROR);
            };
            request.OnDisposed = delegate()
            {
                Logger.Log("[zero]Bank.cs# getTermProducts(): Message= " + ErrorCode.GetErrorMessage(ErrorCode.TIMEOUT_ERROR));
                failed(ErrorCode.TIMEOUT_ERROR);
            };
            request.SetDebugMode(Settings.IsNetworkDebug);
            request.Timeout = Settings.NetworkTimeOut;
            request.Request();
        }

        /// <summary>
        /// 상품그룹ID로 상품그룹의 정보 획득.
        /// </summary>
        /// <param name="groupIDs">상품그룹 ID 목록</param>
        /// <param name="success">콜백함수 - 성공</param>
        /// <param name="failed">콜백함수 - 실패. ErrorCode.숫자 반환</param>
        public static void getProductGroupInfo(List<string> groupIDs, Action<List<ProductGroup>> success, Action<long> failed)
        {
            // An empty ID list gets an empty result at once, with no request and no timeout.
            if (groupIDs.Count == 0)
            {
                success(new List<ProductGroup>());
                return;
            }

            // The IDs become one path segment, e.g. ["7", "9"] becomes "7,9".
            string groupIDsString = String.Join(",", groupIDs.ToArray());

            string url = string.Format("{0}/currency/apps/{1}/currency_product_group/{2}", ENV.getBaseURL(), Settings.AppID, groupIDsString);
            Logger.Log(url);

            NetworkClient request = new NetworkClient(gallerexEventManager, url);
            request.OnDone = delegate(WWW www)
            {
                Logger.Log(www.text);
                ProductGroupDTO productGroupDTO = new ProductGroupDTO();
                productGroupDTO.Update(www.text);
                if (productGroupDTO.isOK())
                {
                    success(productGroupDTO.productGroups);
                }
                else
                {
                    Logger.Log("[zero]Bank.cs# getProductGroupInfo(): Message= " + productGroupDTO.error.Message);
                    failed(productGroupDTO.error.InCode);
                }
            };
            request.OnFail = delegate(string error)
            {
                Logger.Log("[zero]Bank.cs# getProductGroupInfo(): Message= " + error);
                failed(ErrorCode.CONNECTION_ERROR);
            };
            request.OnDisposed = delegate()
            {
                Logger.Log("[zero]Bank.cs# getProductGroupInfo(): Message= " + ErrorCode.GetErrorMessage(ErrorCode.TIMEOUT_ERROR));
                failed(ErrorCode.TIMEOUT_ERROR);
            };
            request.SetDebugMode(Settings.IsNetworkDebug);
            request.Timeout = Settings.NetworkTimeOut;
            request.Request();
        }

        /// <summary>
        /// 유저의 재화정보 획득. 콜백함수는 이벤트매니저의 콜백 등록하여 사용.
        /// </summary>
        public static void GetBalances()
        {
            // There is no callback parameter; results go to the static events on
            // GallerexEventManager. Each event is null-checked, so with no subscriber the result
            // is dropped without notice.
            string url = string.Format("{0}/currency/apps/{1}/appusers/{2}", ENV.getBaseURL(), Settings.AppID, Settings.AppUID);
            Logger.Log(url);

            NetworkClient request = new NetworkClient(gallerexEventManager, url);
            request.OnDone = delegate(WWW www)
            {
                Logger.Log(www.text);
                BalanceDTO balanceDTO = new BalanceDTO(www.text);

                if (balanceDTO.isOK())
                {
                    if (GallerexEventManager.getBalanceSuccessEvent != null)
                    {
                        GallerexEventManager.getBalanceSuccessEvent(balanceDTO.Balances);
                    }
                }
                else
                {
                    Logger.Log("[zero]Bank.cs# getBalances(): Message= " + balanceDTO.error.Message);
                    if (GallerexEventManager.getBalanceErrorEvent != null)
                    {
                        GallerexEventManager.getBalanceErrorEvent(balanceDTO.error.InCode);
                    }
                }
            };
            request.OnFail = delegate(string error)
            {
                Logger.Log("[zero]Bank.cs# getBalances(): Message= " + error);

                if (GallerexEventManager.getBalanceErrorEvent != null)
                {
                    GallerexEventManager.getBalanceErrorEvent(ErrorCode.CONNECTION_ERROR);
                }
            };
            request.OnDisposed = delegate()
            {
                Logger.Log("[zero]Bank.cs# getBalances(): Message= " + ErrorCode.GetErrorMessage(ErrorCode.TIMEOUT_ERROR));
                if (GallerexEventManager.getBalanceErrorEvent != null)
                {
                    GallerexEventManager.getBalanceErrorEvent(ErrorCode.TIMEOUT_ERROR);
                }
            };
            request.SetDebugMode(Settings.IsNetworkDebug);
            request.Timeout = Settings.NetworkTimeOut;
            request.Request();
        }

        /// <summary>
        /// 트랜잭션 생성.
        /// </summary>
        /// <param name="success">콜백함수 - 성공</param>
        /// <param name="failed">콜백함수 - 실패. ErrorCode.숫자 반환</param>
        public static void createTransaction(Action<string> success, Action<long> failed)
        {
            // Refuses to start a new transaction while an earlier receipt check is still marked
            // PURCHASED; that status is cleared only by startPurchase receiving a server response.
            if (DataStore.ReadStatus () == TransactionStatus.PURCHASED)
            {
                failed(ErrorCode.PURCHASE_NOT_FINISH_ERROR);
                return;
            }
            string url = string.Format("{0}/currency/apps/{1}/appusers/{2}/transactions", ENV.getBaseURL(), Settings.AppID, Settings.AppUID);
            Logger.Log(url);
            NetworkClient request = new NetworkClient(gallerexEventManager, url);
            // The HTTP method is sent as a _method form field rather than as the request's own
            // verb.
            request.AddData("_method", "post");
            request.OnDone = delegate(WWW www)
            {
                TransactionDTO transactionDTO = new TransactionDTO(www.text);
                if (transactionDTO.isOK())
                {
                    purchaseTransactionID = transactionDTO.TransactionID;
                    // Persisted so that startPurchase or ContinuePurchase can find the transaction
                    // even after the static field is lost.
                    DataStore.WriteTransaction(purchaseTransactionID);

                    success(transactionDTO.TransactionID);
                }
                else
                {
                    Logger.Log("[zero]Bank.cs# createTransaction(): Message= " + ErrorCode.GetErrorMessage(transactionDTO.error.InCode));
                    failed(transactionDTO.error.InCode);
                }
            };
            request.OnFail = delegate(string error)
            {
                Logger.Log("[zero]Bank.cs# createTransaction(): Message= " + error);
                failed(ErrorCode.CONNECTION_ERROR);
            };
            request.OnDisposed = delegate()
            {
                Logger.Log("[zero]Bank.cs# createTransaction(): Message= " + ErrorCode.GetErrorMessage(ErrorCode.TIMEOUT_ERROR));
                failed(ErrorCode.TIMEOUT_ERROR);
            };
            request.SetDebugMode(Settings.IsNetworkDebug);
            request.Timeout = Settings.NetworkTimeOut;
            request.Request();
        }

        /// <summary>
        /// 트랜잭션 생성.
        /// </summary>
        /// <param name="product"> 구매할 상품 정보</param>
        /// <param name="success">콜백함수 - 성공</param>
        /// <param name="failed">콜백함수 - 실패. ErrorCode.숫자 반환</param>
        public static void createTransactionWithCheck(Product product, Action<string> success, Action<long> failed)
        {
            if (DataStore.ReadStatus () == TransactionStatus.PURCHASED)
            {
                failed(ErrorCode.PURCHASE_NOT_FINISH_ERROR);
                return;
            }
            string url = string.Format("{0}/currency/apps/{1}/appusers/{2}/transactions", ENV.getBaseURL(), Settings.AppID, Settings.AppUID);
            Logger.Log(url);
            NetworkClient request = new NetworkClient(gallerexEventManager, url);
            request.AddData("_method", "post");
            // Same as createTransaction, but also sends the product serial, group, market and a
            // version field of 2 with the new transaction.
            request.AddData("currency_product_id", product.Serial.ToString());
            request.AddData("group_id", product.GroupID.ToString());
            request.AddData("market_id", Settings.MarketID.ToString());
            request.AddData("ver", "2");
            request.OnDone = delegate(WWW www)
            {
                TransactionDTO transactionDTO = new TransactionDTO(www.text);
                if (transactionDTO.isOK())
                {
                    purchaseTransactionID = transactionDTO.TransactionID;
                    DataStore.WriteTransaction(purchaseTransactionID);

                    success(transactionDTO.TransactionID);
                }
                else
                {
                    Logger.Log("[zero]Bank.cs# createTransaction(): Message= " + ErrorCode.GetErrorMessage(transactionDTO.error.InCode));
                    failed(transactionDTO.error.InCode);
                }
            };
            request.OnFail = delegate(string error)
            {
                Logger.Log("[zero]Bank.cs# createTransaction(): Message= " + error);
                failed(ErrorCode.CONNECTION_ERROR);
            };
            request.OnDisposed = delegate()
            {
                Logger.Log("[zero]Bank.cs# createTransaction(): Message= " + ErrorCode.GetErrorMessage(ErrorCode.TIMEOUT_ERROR));
                failed(ErrorCode.TIMEOUT_ERROR);
            };
            request.SetDebugMode(Settings.IsNetworkDebug);
            request.Timeout = Settings.NetworkTimeOut;
            request.Request();
        }

        /// <summary>
        /// 영수증 검증
        /// </summary>
        /// <param name="productID">상품ID</param>
        /// <param name="token">영수증ID</param>
        /// <param name="orderID">마켓 주문 ID, 구글에서만 받음</param>
        public static void startPurchase(long productID, string token, string orderID)
        {
            // Expects the ID that createTransaction or createTransactionWithCheck stored; it
            // becomes the last path segment of the verification URL.
            string transactionID = DataStore.ReadTransaction();

            string url = string.Format("{0}/currency/apps/{1}/appusers/{2}/transactions/{3}"
                , ENV.getBaseURL(), Settings.AppID, Settings.AppUID, transactionID);

            NetworkClient request = new NetworkClient(gallerexEventManager, url);

            // Chooses the market code: 0 when DebugPurchase is set, otherwise 1 for an iPhone
            // target and 2 for any other target. For example, an Android build without debug
            // purchase sends 2.
            int market = 0;
            if (Settings.DebugPurchase)
            {
                market = 0;
            }
            else
            {
                if (Settings.TargetPlatform == RuntimePlatform.IPhonePlayer)
                {
                    market = 1;
                }
                else
                {
                    market = 2;
                }
            }

            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            request.AddData("_method", "put");
            request.AddData("product_id", "" + productID);
            // This checks the running platform, while the market code uses the configured target,
            // so the two can disagree in the editor.
            if (Application.platform == RuntimePlatform.Android)
            {
                request.AddData("market_order_id", orderID);
            }

            request.AddData("receipt_id", token);
            request.AddData("market_id", market.ToString());

            Logger.Log(request.GetFormData());

            // Status is reset to NONE on both server outcomes, which unblocks createTransaction.
            // The fail and disposed handlers below leave the status unchanged so that
            // ContinuePurchase can retry.
            request.OnDone = delegate(WWW www)
            {
                BaseDTO baseDTO = new BaseDTO();
                baseDTO.Update(www.text);

                if (baseDTO.isOK())
                {
                    DataStore.WriteStatus(TransactionStatus.NONE);
                    // SendMessage calls the named method on the event manager's scripts, passing
                    // the transaction ID.
                    EventManager.SendMessage("onPurchaseSuccess", transactionID);
                }
                else
                {
                    DataStore.WriteStatus(TransactionStatus.NONE);
                    Logger.Log("[zero]Bank.cs# startPurchase(): Message= " + baseDTO.error.Message);
                    EventManager.SendMessage("onPurchaseError", baseDTO.error.InCode);
                }
            };
            request.OnFail = delegate(string error)
            {
                Logger.Log("[zero]Bank.cs# startPurchase(): Message= " + error);
                EventManager.SendMessage("onPurchaseError", ErrorCode.CONNECTION_ERROR);
            };
            request.OnDisposed = delegate()
            {
                Logger.Log("[zero]Bank.cs# startPurchase(): Message= " + ErrorCode.GetErrorMessage(ErrorCode.TIMEOUT_ERROR));
                EventManager.SendMessage("onPurchaseError", ErrorCode.TIMEOUT_ERROR);
            };
            request.SetDebugMode(Settings.IsNetworkDebug);
            request.Timeout = Settings.NetworkTimeOut;
            request.Request();
        }

        /// <summary>
        /// 영수증 생성 실패.
        /// </summary>
        /// <param name="str">Message from SDK.</param>
        public static void errorPurchase(string str)
        {
            // The SDK message is not passed on; listeners always receive CONNECTION_ERROR.
            EventManager.SendMessage("onPurchaseError", ErrorCode.CONNECTION_ERROR);
        }

        /// <summary>
        /// 결제 수행중 네트워크 에러 떳을 때, 쿼리로 각 파라메타를 받은 상태에서 영수증 검증 재시도 하는것.
        /// </summary>
        public static void ContinuePurchase()
        {
            // Retries receipt verification from stored data; this works only while the status is
            // still PURCHASED, e.g. after startPurchase failed on the network.
            TransactionStatus status = DataStore.ReadStatus();
            int productID = DataStore.ReadPurchaseProductID();
            if (status != TransactionStatus.PURCHASED)
            {
                // Without a pending purchase there is nothing to resend, so listeners get a cancel
                // with PURCHASE_NOT_RESTART_DATA.
                EventManager.SendMessage("onPurchaseCancel", ErrorCode.PURCHASE_NOT_RESTART_DATA);
            }
            else
            {
                // The iOS receipt comes from receiptBinder and no order ID is sent. Android uses
                // the stored token and order ID. On any other platform nothing is sent and no
                // event fires.
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    startPurchase(productID, receiptBinder.getReceiptID(), null);
                }
                if (Application.platform == RuntimePlatform.Android)
                {
                    string storeToken = DataStore.ReadAndroidStoreToken();
                    string storeOrderID = DataStore.ReadAndroidStoreOrderID();
                    startPurchase(productID, storeToken, storeOrderID);
                }
            }
        }

        /// <summary>
        /// 월별 과금제한 정보 요청하기
        /// </summary>
        public static void RequestMonthlyPurchaseLimit()
        {
            // Requires no user ID. The parsed limits reach subscribers only through the static
            // success and error events.
            string url = string.Format("{0}/currency/apps/{1}/age_restrictions", ENV.getBaseURL(), Settings.AppID);
            NetworkClient request = new NetworkClient(gallerexEventManager, url);
            Logger.Log(url);
            request.OnDone = delegate(WWW www)
            {
                Logger.Log(www.text);

                monthlyPurchaseLimitDTO.Update(www.text);

                if (monthlyPurchaseLimitDTO.isOK())
                {
                    if (GallerexEventManager.getMonthlyPurchaseLimitSuccessEvent != null)
                    {
                        GallerexEventManager.getMonthlyPurchaseLimitSuccessEvent(monthlyPurchaseLimitDTO.GetLimitList());
                    }
                }
                else
                {
                    Logger.Log("[zero]Bank.cs# RequestMonthlyPurchaseLimit(): Message= " + monthlyPurchaseLimitDTO.error.Message);
                    if (GallerexEventManager.getMonthlyPurchaseLimitErrorEvent != null)
                    {
                        GallerexEventManager.getMonthlyPurchaseLimitErrorEvent(monthlyPurchaseLimitDTO.error.InCode);
                    }
                }
            };
            request.OnFail = delegate(string errorMessage)
            {
                Logger.Log("[zero]Bank.cs# RequestMonthlyPurchaseLimit(): Message= " + errorMessage);
                if (GallerexEventManager.getMonthlyPurchaseLimitErrorEvent != null)
                {
                    GallerexEventManager.getMonthlyPurchaseLimitErrorEvent(ErrorCode.CONNECTION_ERROR);
                }
            };
            request.OnDisposed = delegate()
            {
                Logger.Log("[zero]Bank.cs# RequestMonthlyPurchaseLimit(): Message= " + ErrorCode.GetErrorMessage(ErrorCode.TIMEOUT_ERROR));
                if (GallerexEventManager.getMonthlyPurchaseLimitErrorEvent != null)
                {
                    GallerexEventManager.getMonthlyPurchaseLimitErrorEvent(ErrorCode.TIMEOUT_ERROR);
                }
            };
            request.SetDebugMode(Settings.IsNetworkDebug);
            request.Timeout = Settings.NetworkTimeOut;
            request.Request();
        }

        /// <summary>
        /// 월별 과금제한 정보.
        /// </summary>
        /// <returns>The month purchase.</returns>
        public static int ReadMonthlyPurchase()
        {
            // Reads a locally stored value without any request; it may not match the server until
            // it is updated elsewhere.
            return DataStore.readMonthlyPurchase();
        }

        /// <summary>
        /// 상품구매가능여부 확인
        /// </summary>
        /// <param name="products">확인할 상품 정보</param>
        /// <param name="success">성공 callback함</param>
        /// <param name="failed">실패 callback함수</param>
        public static void CheckCurrencyProduct(List<Product> products, Action<List<Product>> success, Action<long> failed)
        {
            // Runs on the event manager's coroutine, so the callbacks fire on later frames, after
            // this method has returned.
            gallerexEventManager.StartCoroutine(CoCheckCurrencyProduct(products, success, failed));
        }

        private static IEnumerator CoCheckCurrencyProduct(List<Product> products, Action<List<Product>> success, Action<long> failed)
        {
            // Counts accumulate across all products, so one failed request does not stop the loop.
            // At the end a connection failure takes priority over a timeout, e.g. 1 failure plus 2
            // timeouts reports CONNECTION_ERROR.
            int errorCount = 0;
            int timeOutCount = 0;

            NetworkClient.FailedDelegate mOnFailed = null;
            NetworkClient.DisposedDelegate mOnDisposed = null;

            // Shared by every request in the loop; each one raises the error flag so that
            // nextCheck stops waiting for that product.
            mOnFailed = delegate(string errorMessage)
            {
                Logger.Log("[zero]Bank.cs# CheckCurrencyProduct(): Message= " + errorMessage);
                errorCount++;
                mCheckCurrencyProductError = true;
            };
            mOnDisposed = delegate
            {
                Logger.Log("[zero]Bank.cs# CheckCurrencyProduct(): Message= " + ErrorCode.GetErrorMessage(ErrorCode.TIMEOUT_ERROR));
                timeOutCount++;
                mCheckCurrencyProductError = true;
            };

            // Products are checked one at a time, each waiting for its own response before the
            // next request is sent.
            for (int i = 0; i < products.Count; i++)
            {
                //상품에 대한 조회 url로 요청보냈는지 여부 초기
                mCheckCurrencyProductNext = false;
                mCheckCurrencyProductError = false;

                string url = String.Format("{0}/currency/apps/{1}/appusers/{2}/currency_product_check?currency_product_id={3}&group_id={4}&market_id={5}",
                                 ENV.getBaseURL(), Settings.AppID, Settings.AppUID, products[i].Serial, products[i].GroupID, Settings.MarketID);
                Logger.Log("[zero]Bank.cs# CheckCurrencyProduct(): url= " + url);

                NetworkClient request = new NetworkClient(gallerexEventManager, url);
                // The delegate reads products[i] from the loop variable. It refers to the right
                // product only because the loop waits at the yield below until this handler sets
                // the next flag.
                NetworkClient.FinishedDelegate onFinished = delegate(WWW www)
                {
                    Logger.Log("[zero]Bank.cs# CheckCurrencyProduct(): response= " + www.text);
                    UserProductCheckDTO userProductCheckDTO = new UserProductCheckDTO(www.text);

                    if (userProductCheckDTO.isOK())
                    {
                        // UserBuyCount and UnavailableCode are written only when the response has
                        // values for them, so earlier values on the product remain otherwise.
                        products[i].IsAvailable = userProductCheckDTO.IsAvailable;
                        products[i].UserBuyCount = userProductCheckDTO.PaymentCount;
                        if (userProductCheckDTO.PaymentCount != null)
                        {
                            products[i].UserBuyCount = userProductCheckDTO.PaymentCount;
                        }
                        if (userProductCheckDTO.ErrorCode != null)
                        {
                            products[i].UnavailableCode = userProductCheckDTO.ErrorCode;
                        }
                    }
                    else
                    {
                        // A server-side rejection marks the product unavailable but is not counted
                        // as an error, so the overall call can still succeed.
                        products[i].IsAvailable = false;
                        products[i].UnavailableCode = userProductCheckDTO.error.InCode;
                    }

                    mCheckCurrencyProductNext = true;
                };
                request.OnDone = onFinished;
                request.OnFail = mOnFailed;
                request.OnDisposed = mOnDisposed;
                request.SetDebugMode(Settings.IsNetworkDebug);
                request.Timeout = Settings.NetworkTimeOut;
                request.Request();

                // Waits until the current product's response is handled or its request fails or
                // times out.
                yield return gallerexEventManager.StartCoroutine(nextCheck());
            }

            if (errorCount > 0)
            {
                failed(ErrorCode.CONNECTION_ERROR);
            }
            else if (timeOutCount > 0)
            {
                failed(ErrorCode.TIMEOUT_ERROR);
            }
            else
            {
                success(products);
            }
        }

        /// <summary>
        /// 구입가능여부 확인에 대해 응답이 있을 때까지 대기
        /// </summary>
        /// <returns>The check.</returns>
        private static IEnumerator nextCheck()
        {
            // Checks both flags once per frame, then waits one more frame before the loop sends
            // the next request.
            while (!mCheckCurrencyProductNext && !mCheckCurrencyProductError)
            {
                yield return null;
            }
            yield return null;
        }
    }
}
