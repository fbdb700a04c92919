/*
 * Game code receives plugin results through static delegates. The game assigns the Action fields,
 * and each on... method passes its argument to the matching delegate, doing nothing while that
 * delegate is null. CreateEventManager runs at engine load. It creates a GameObject named after
 * this type and attaches the component, so the object can be looked up by that name and its
 * handlers reached through SendMessage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Gallerex.GALLANO;
using Gallerex.Impl;

/// <summary>
/// 플러그인 이벤트매니저. 게임은 static 콜백을 등록해서 결과를 받는다.
/// </summary>
public class GallerexEventManager : MonoBehaviour
{
    public static Action<Balance> getBalanceSuccessEvent;
    public static Action<long> getBalanceErrorEvent;
    public static Action<List<MonthlyPurchaseLimit>> getMonthlyPurchaseLimitSuccessEvent;
    public static Action<long> getMonthlyPurchaseLimitErrorEvent;

    public static Action<string> purchaseSuccessEvent;
    public static Action<long> purchaseErrorEvent;
    public static Action<long> purchaseCancelEvent;

    /// <summary>
    /// 플러그인 생성시 이벤트매니저 객체를 자동생성.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    private static void CreateEventManager()
    {
        // ToString of the type gives its full name, which is plain GallerexEventManager because
        // the class has no namespace; a lookup by name has to use exactly that string.
        GameObject eventManager = new GameObject(typeof(GallerexEventManager).ToString());
        eventManager.AddComponent<GallerexEventManager>();
        DontDestroyOnLoad(eventManager);
    }

    public void onPurchaseSuccess(string transactionID)
    {
        if (purchaseSuccessEvent != null)
        {
            purchaseSuccessEvent(transactionID);
        }
    }

    public void onPurchaseError(long errorCode)
    {
        if (purchaseErrorEvent != null)
        {
            purchaseErrorEvent(errorCode);
        }
    }

    public void onPurchaseCancel(long errorCode)
    {
        if (purchaseCancelEvent != null)
        {
            purchaseCancelEvent(errorCode);
        }
    }
}
