// 플러그인을 쓰는 게임의 예: 호스트(엔진)의 몫을 하고, 게임처럼 Bank 를 부른다.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

using Gallerex.GALLANO;
using Gallerex.Impl;

public class Program
{
    /// <summary>
    /// Answer sets this and Wait clears it. Every step must therefore reach Answer, directly or
    /// through Failed, or its Wait never returns.
    /// </summary>
    private static bool answered;

    public static void Main()
    {
        // Port 0 asks the OS for a free loopback port. The listener is stopped at once so that
        // CurrencyServer can bind the same port under ENV.BaseURL.
        TcpListener freePort = new TcpListener(IPAddress.Loopback, 0);
        freePort.Start();
        ENV.BaseURL = "http://127.0.0.1:" + ((IPEndPoint)freePort.LocalEndpoint).Port;
        freePort.Stop();
        CurrencyServer server = new CurrencyServer(ENV.BaseURL + "/");

        // Settings must be filled and EngineHost.Start called before any Bank call. Start runs the
        // [RuntimeInitializeOnLoadMethod] methods it finds, such as CreateEventManager, which
        // builds the event manager object.
        Settings.AppID = "app1";
        Settings.AppUID = "user1";
        Settings.MarketID = 2;
        Settings.TargetPlatform = RuntimePlatform.Android;
        Application.platform = RuntimePlatform.Android;
        EngineHost.Start();

        Bank.getProductIDs(delegate(List<Product> products)
        {
            foreach (Product product in products)
            {
                Answer("product " + product.Serial + " in group " + product.GroupID);
            }
        }, Failed);
        Wait();

        // The handlers are assigned before GetBalances so that a result finds them whenever it
        // arrives.
        GallerexEventManager.getBalanceSuccessEvent = delegate(Balance balance)
        {
            Answer("balance: free " + balance.free + ", charge " + balance.charge);
        };
        GallerexEventManager.getBalanceErrorEvent = Failed;
        Bank.GetBalances();
        Wait();

        Bank.createTransaction(delegate(string transactionID) { Answer("transaction: " + transactionID); }, Failed);
        Wait();

        GallerexEventManager.purchaseSuccessEvent = delegate(string transactionID) { Answer("purchase verified: " + transactionID); };
        // AcceptReceipts is never set on server here, so a receipt sent to it is answered with
        // result 1005.
        GallerexEventManager.purchaseErrorEvent = delegate(long errorCode) { Answer("receipt refused, error code " + errorCode); };
        Bank.startPurchase(1, "store-receipt", "store-order");
        Wait();

        // Closing the listener makes GetContext throw in the server thread, which ends that
        // thread's loop.
        server.Stop();
    }

    private static void Answer(string result)
    {
        Console.WriteLine("==> " + result);
        answered = true;
    }

    private static void Failed(long errorCode)
    {
        // Plugin codes and server result codes both go through GetErrorMessage; 1005, for example,
        // prints "Server error 1005".
        Answer("error " + errorCode + ": " + ErrorCode.GetErrorMessage(errorCode));
    }

    /// <summary>
    /// 응답이 올 때까지 엔진의 프레임을 돌린다.
    /// </summary>
    private static void Wait()
    {
        while (!answered)
        {
            // Each pass runs one engine frame, which steps running coroutines such as
            // NetworkClient's WWW polling. The 10 ms sleep stops the loop from spinning while the
            // request thread works.
            EngineHost.Update();
            Thread.Sleep(10);
        }
        // Clearing the flag makes the next Wait block until the next step answers.
        answered = false;
    }
}
