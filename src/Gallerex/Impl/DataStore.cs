/*
 * Reads and writes purchase progress in PlayerPrefs under fixed keys. Status and transaction ID
 * are both read and written here; product ID, Android store token, order ID and the monthly
 * purchase value are only read. Each getter returns a default when its key is unset: NONE, an
 * empty string or 0.
 */
using UnityEngine;

namespace Gallerex.Impl
{
    /// <summary>
    /// 결제 정보 저장소. 네이티브 스토어 브리지도 같은 키에 쓴다.
    /// </summary>
    public class DataStore
    {
        /// <summary>
        /// Stored values are found only by these exact strings, so renaming a key makes its earlier
        /// value unreadable.
        /// </summary>
        public const string STATUS_KEY = "GallerexTransactionStatus";
        public const string TRANSACTION_KEY = "GallerexTransactionID";
        public const string PURCHASE_PRODUCT_ID_KEY = "GallerexPurchaseProductID";
        public const string ANDROID_STORE_TOKEN_KEY = "GallerexAndroidStoreToken";
        public const string ANDROID_STORE_ORDER_ID_KEY = "GallerexAndroidStoreOrderID";
        public const string MONTHLY_PURCHASE_KEY = "GallerexMonthlyPurchase";

        public static TransactionStatus ReadStatus()
        {
            // The status is kept as an int. A stored number that matches no enum member still
            // casts, giving a TransactionStatus with no name, for example (TransactionStatus)5.
            return (TransactionStatus)PlayerPrefs.GetInt(STATUS_KEY, (int)TransactionStatus.NONE);
        }

        public static void WriteStatus(TransactionStatus status)
        {
            PlayerPrefs.SetInt(STATUS_KEY, (int)status);
        }

        public static string ReadTransaction()
        {
            return PlayerPrefs.GetString(TRANSACTION_KEY, "");
        }

        public static void WriteTransaction(string transactionID)
        {
            PlayerPrefs.SetString(TRANSACTION_KEY, transactionID);
        }

        public static int ReadPurchaseProductID()
        {
            return PlayerPrefs.GetInt(PURCHASE_PRODUCT_ID_KEY, 0);
        }

        public static string ReadAndroidStoreToken()
        {
            return PlayerPrefs.GetString(ANDROID_STORE_TOKEN_KEY, "");
        }

        public static string ReadAndroidStoreOrderID()
        {
            return PlayerPrefs.GetString(ANDROID_STORE_ORDER_ID_KEY, "");
        }

        public static int readMonthlyPurchase()
        {
            return PlayerPrefs.GetInt(MONTHLY_PURCHASE_KEY, 0);
        }
    }
}
