/*
 * Drives Bank against a CurrencyServer on a free loopback port, with real HTTP and engine frames
 * pumped by hand. The constructor picks the port, points Settings at the test app, clears any
 * pending purchase status and routes every GallerexEventManager event into the single answer slot.
 * Tests then either pass callbacks through Call or trigger an event and read it with Wait. Because
 * there is one slot, each request must be waited on before the next is started.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

using Gallerex.GALLANO;
using Gallerex.Impl;

/// <summary>
/// Bank 의 일들: 플러그인이 스스로 만든 이벤트매니저와, 서버 대역으로의 실제 HTTP 를 거친다.
/// </summary>
public class BankTests : IDisposable
{
    private CurrencyServer server;
    /// <summary>
    /// Filled by callbacks and events and read by Wait, where null means no response has arrived
    /// yet, so a null result cannot be told from silence.
    /// </summary>
    private object answer;

    public BankTests()
    {
        EngineHost.Start();
        // The listener is stopped at once: it only finds a free port and writes it to ENV.BaseURL,
        // which the server on the next line must read and bind.
        ListenOnLoopback().Stop();
        server = new CurrencyServer(ENV.BaseURL + "/");
        Settings.AppID = "app1";
        Settings.AppUID = "user1";
        Settings.MarketID = 2;
        Settings.NetworkTimeOut = 10f;
        Settings.TargetPlatform = RuntimePlatform.Android;
        // Both are set; the ContinuePurchase test later switches only Application.platform.
        Application.platform = RuntimePlatform.Android;
        // Starts each test with no pending purchase, since PURCHASED status makes transaction
        // creation fail.
        DataStore.WriteStatus(TransactionStatus.NONE);
        GallerexEventManager.getBalanceSuccessEvent = delegate(Balance balance) { answer = balance; };
        GallerexEventManager.getBalanceErrorEvent = delegate(long errorCode) { answer = errorCode; };
        GallerexEventManager.getMonthlyPurchaseLimitSuccessEvent = delegate(List<MonthlyPurchaseLimit> limits) { answer = limits; };
        // The purchase events put a prefix before their value, so a test can tell which of the
        // three events fired.
        GallerexEventManager.purchaseSuccessEvent = delegate(string transactionID) { answer = "success " + transactionID; };
        GallerexEventManager.purchaseErrorEvent = delegate(long errorCode) { answer = "error " + errorCode; };
        GallerexEventManager.purchaseCancelEvent = delegate(long errorCode) { answer = "cancel " + errorCode; };
    }

    public void Dispose()
    {
        server.Stop();
    }

    /// <summary>
    /// 루프백의 빈 포트에 리스너를 열고, 그 주소를 ENV 에 둔다.
    /// </summary>
    private static TcpListener ListenOnLoopback()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        ENV.BaseURL = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
        return listener;
    }

    /// <summary>
    /// 응답이 올 때까지 엔진의 프레임을 돌린다.
    /// </summary>
    private object Wait()
    {
        // If no answer arrives within 20 seconds, the assertion inside the loop fails the test
        // with "no answer".
        DateTime end = DateTime.Now.AddSeconds(20);
        while (answer == null)
        {
            Assert.True(DateTime.Now < end, "no answer");
            // Responses arrive only while engine frames run, so the loop steps the engine itself.
            EngineHost.Update();
            Thread.Sleep(5);
        }
        object result = answer;
        // Clearing the slot makes the next Wait block until a new answer arrives.
        answer = null;
        return result;
    }

    /// <summary>
    /// 성공이면 결과를, 실패면 에러코드를 돌려준다.
    /// </summary>
    private object Call<T>(Action<Action<T>, Action<long>> call)
    {
        // Success stores the result and failure stores the long error code, so the caller tells
        // the two apart by the type it gets back.
        call(delegate(T result) { answer = result; }, delegate(long errorCode) { answer = errorCode; });
        return Wait();
    }

    [Fact]
    public void ProductIDs_AreDefaultAndTermProducts()
    {
        List<Product> products = (List<Product>)Call<List<Product>>(Bank.getProductIDs);
        Assert.Equal(new long[] { 1, 2, 3 }, products.ConvertAll(product => product.Serial));
    }

    [Fact]
    public void ProductGroupInfo_AnswersTheGroupsAsked_AndAnEmptyListWithoutARequest()
    {
        object groups = Call<List<ProductGroup>>((success, failed) => Bank.getProductGroupInfo(new List<string> { "20" }, success, failed));
        Assert.Equal("Monthly pass", Assert.Single((List<ProductGroup>)groups).Name);

        server.Stop();
        // The server is already stopped, so getting an empty list instead of CONNECTION_ERROR
        // shows that an empty group list is answered without a request.
        groups = Call<List<ProductGroup>>((success, failed) => Bank.getProductGroupInfo(new List<string>(), success, failed));
        Assert.Empty((List<ProductGroup>)groups);
    }

    [Fact]
    public void Balance_IsPassedToTheEventManager()
    {
        Bank.GetBalances();
        // The second value is 0 before any purchase; the purchase test sees it rise to 500.
        Assert.Equal(new Balance(100, 0), Wait());
    }

    [Fact]
    public void CreateTransaction_StoresTheID_AndIsRefusedWhilePurchased_OrForAnUnknownProduct()
    {
        string transactionID = (string)Call<string>(Bank.createTransaction);
        Assert.Equal(transactionID, DataStore.ReadTransaction());

        Product unknown = new Product { Serial = 99, GroupID = 10 };
        // Serial 99 is unknown to the server, so the failure callback gets the server's
        // UNKNOWN_PRODUCT code.
        Assert.Equal(CurrencyServer.UNKNOWN_PRODUCT, Call<string>((success, failed) => Bank.createTransactionWithCheck(unknown, success, failed)));

        DataStore.WriteStatus(TransactionStatus.PURCHASED);
        // With status PURCHASED, a new transaction is refused until the earlier purchase is
        // finished.
        Assert.Equal(ErrorCode.PURCHASE_NOT_FINISH_ERROR, Call<string>(Bank.createTransaction));
    }

    [Fact]
    public void Purchase_VerifiedReceiptIsCounted_ThenTheProductCanNoLongerBeBought()
    {
        // Receipts are verified only when this is set; the refused-receipt test leaves it false.
        server.AcceptReceipts = true;
        Product product = new Product { Serial = 2, GroupID = 10 };
        // CheckCurrencyProduct fills in fields on the Product objects passed to it, so the test
        // reads product and ignores the returned list.
        Call<List<Product>>((success, failed) => Bank.CheckCurrencyProduct(new List<Product> { product }, success, failed));
        Assert.True(product.IsAvailable);
        Assert.Equal(0, product.UserBuyCount);

        string transactionID = (string)Call<string>((success, failed) => Bank.createTransactionWithCheck(product, success, failed));
        // Sets the status that a finished store purchase leaves, which startPurchase needs before
        // it sends the receipt.
        DataStore.WriteStatus(TransactionStatus.PURCHASED);
        Bank.startPurchase(product.Serial, "store-receipt", "store-order");
        Assert.Equal("success " + transactionID, Wait());
        // Status returns to NONE once the server accepts the receipt.
        Assert.Equal(TransactionStatus.NONE, DataStore.ReadStatus());
        Bank.GetBalances();
        Assert.Equal(new Balance(100, 500), Wait());

        Call<List<Product>>((success, failed) => Bank.CheckCurrencyProduct(new List<Product> { product }, success, failed));
        // After one purchase, serial 2 has reached its limit: it is unavailable, its count is 1
        // and the server's code is PURCHASE_LIMIT.
        Assert.False(product.IsAvailable);
        Assert.Equal(1, product.UserBuyCount);
        Assert.Equal(CurrencyServer.PURCHASE_LIMIT, product.UnavailableCode);
        Assert.Equal(CurrencyServer.PURCHASE_LIMIT, Call<string>((success, failed) => Bank.createTransactionWithCheck(product, success, failed)));
    }

    [Fact]
    public void Purchase_RefusedReceiptIsPassedToTheGame()
    {
        Call<string>(Bank.createTransaction);
        DataStore.WriteStatus(TransactionStatus.PURCHASED);
        Bank.startPurchase(1, "store-receipt", "store-order");
        // With AcceptReceipts false, the error event carries the server's RECEIPT_REFUSED, and
        // status is still reset to NONE.
        Assert.Equal("error " + CurrencyServer.RECEIPT_REFUSED, Wait());
        Assert.Equal(TransactionStatus.NONE, DataStore.ReadStatus());
    }

    [Fact]
    public void ErrorPurchase_ReportsAConnectionError()
    {
        Bank.errorPurchase("store failed");
        Assert.Equal("error " + ErrorCode.CONNECTION_ERROR, Wait());
    }

    [Fact]
    public void ContinuePurchase_CancelsWithNothingPending_ElseVerifiesTheStoredReceipt()
    {
        Bank.ContinuePurchase();
        // Nothing is stored yet, so the cancel event fires with PURCHASE_NOT_RESTART_DATA.
        Assert.Equal("cancel " + ErrorCode.PURCHASE_NOT_RESTART_DATA, Wait());

        // 네이티브 스토어 브리지가 남기는 값들.
        server.AcceptReceipts = true;
        // On Android, ContinuePurchase reads the product ID, token and order ID back from these
        // PlayerPrefs keys.
        PlayerPrefs.SetInt(DataStore.PURCHASE_PRODUCT_ID_KEY, 1);
        PlayerPrefs.SetString(DataStore.ANDROID_STORE_TOKEN_KEY, "android-token");
        PlayerPrefs.SetString(DataStore.ANDROID_STORE_ORDER_ID_KEY, "android-order");
        string transactionID = (string)Call<string>(Bank.createTransaction);
        DataStore.WriteStatus(TransactionStatus.PURCHASED);
        Bank.ContinuePurchase();
        Assert.Equal("success " + transactionID, Wait());

        // On iPhone the receipt comes from receiptBinder.receiptID instead;
        // Settings.TargetPlatform stays Android.
        Application.platform = RuntimePlatform.IPhonePlayer;
        receiptBinder.receiptID = "ios-receipt";
        transactionID = (string)Call<string>(Bank.createTransaction);
        DataStore.WriteStatus(TransactionStatus.PURCHASED);
        Bank.ContinuePurchase();
        Assert.Equal("success " + transactionID, Wait());
        receiptBinder.receiptID = "";
    }

    [Fact]
    public void MonthlyPurchase_LimitsComeFromTheServer_AndTheReadIsTheStoredValue()
    {
        // Two requests in a row must give the same two age limits, the first being age 15 with a
        // limit of 50000.
        for (int request = 0; request < 2; request++)
        {
            Bank.RequestMonthlyPurchaseLimit();
            List<MonthlyPurchaseLimit> limits = (List<MonthlyPurchaseLimit>)Wait();
            Assert.Equal(2, limits.Count);
            Assert.Equal(15, limits[0].Age);
            Assert.Equal(50000, limits[0].Limit);
        }

        PlayerPrefs.SetInt(DataStore.MONTHLY_PURCHASE_KEY, 12000);
        // ReadMonthlyPurchase returns the value stored under MONTHLY_PURCHASE_KEY.
        Assert.Equal(12000, Bank.ReadMonthlyPurchase());
    }

    [Fact]
    public void NetworkFailures_AreConnectionAndTimeoutErrors()
    {
        server.Stop();
        // The stopped server's port refuses connections, which both calls report as
        // CONNECTION_ERROR.
        Assert.Equal(ErrorCode.CONNECTION_ERROR, Call<List<Product>>(Bank.getProductIDs));
        Assert.Equal(ErrorCode.CONNECTION_ERROR, Call<List<Product>>((success, failed) => Bank.CheckCurrencyProduct(new List<Product> { new Product() }, success, failed)));

        // ListenOnLoopback points ENV.BaseURL at this listener, which accepts connections but
        // never replies, so GetBalances hits the 0.5 second timeout.
        TcpListener silent = ListenOnLoopback();
        Settings.NetworkTimeOut = 0.5f;
        Bank.GetBalances();
        Assert.Equal(ErrorCode.TIMEOUT_ERROR, Wait());
        silent.Stop();
    }
}
