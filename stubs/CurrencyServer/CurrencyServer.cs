// 게임 재화 서버의 대역(stand-in): 주어진 루프백 주소에서 HttpListener 로 답한다.
// 카탈로그는 옆의 currency.json 에서 읽고, 트랜잭션, 구매 횟수와 재화는 메모리에 둔다.
// 영수증은 테스트가 직접 AcceptReceipts 를 켜지 않으면 거절한다(미결제).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class CurrencyServer
{
    public const long UNKNOWN_REQUEST = 1000;
    public const long UNKNOWN_USER = 1001;
    public const long UNKNOWN_PRODUCT = 1002;
    public const long PURCHASE_LIMIT = 1003;
    public const long UNKNOWN_TRANSACTION = 1004;
    public const long RECEIPT_REFUSED = 1005;

    public volatile bool AcceptReceipts;

    private HttpListener listener = new HttpListener();
    private JObject data;
    private Dictionary<string, string> transactions = new Dictionary<string, string>();
    private Dictionary<string, int> payments = new Dictionary<string, int>();

    /// <param name="url">루프백 주소, 예: http://127.0.0.1:5080/</param>
    public CurrencyServer(string url)
    {
        data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "currency.json")));
        listener.Prefixes.Add(url);
        listener.Start();
        Thread thread = new Thread(Serve);
        thread.IsBackground = true;
        thread.Start();
    }

    public void Stop()
    {
        listener.Close();
    }

    private void Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            byte[] body = Encoding.UTF8.GetBytes(Answer(context.Request).ToString(Formatting.None));
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }

    private JObject Answer(HttpListenerRequest request)
    {
        NameValueCollection args = HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
        args.Add(request.QueryString);
        // currency/apps/{app}/{resource}/...
        string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
        string resource = path.Length > 3 ? path[3] : "";
        if (resource == "currency_products")
        {
            return Ok("products", data["products"]);
        }
        if (resource == "currency_product_terms")
        {
            return Ok("products", data["term_products"]);
        }
        if (resource == "age_restrictions")
        {
            return Ok("limits", data["limits"]);
        }
        if (resource == "currency_product_group" && path.Length == 5)
        {
            List<string> ids = new List<string>(path[4].Split(','));
            JArray groups = new JArray();
            foreach (JToken group in data["groups"])
            {
                if (ids.Contains((string)group["group_id"]))
                {
                    groups.Add(group);
                }
            }
            return Ok("groups", groups);
        }
        if (resource != "appusers" || path.Length < 5)
        {
            return Result(UNKNOWN_REQUEST, "unknown request");
        }

        string uid = path[4];
        JObject user = (JObject)data["users"][uid];
        string action = path.Length > 5 ? path[5] : "";
        if (user == null)
        {
            return Result(UNKNOWN_USER, "unknown user");
        }
        if (path.Length == 5)
        {
            JObject balance = Ok("free", user["free"]);
            balance["charge"] = user["charge"];
            return balance;
        }
        if (action == "currency_product_check")
        {
            return Check(uid, args["currency_product_id"], args["group_id"]);
        }
        if (action == "transactions" && path.Length == 6 && args["_method"] == "post")
        {
            if (args["ver"] == "2")
            {
                JObject check = Check(uid, args["currency_product_id"], args["group_id"]);
                if ((long)check["result"] != 0)
                {
                    return check;
                }
                if (!(bool)check["is_available"])
                {
                    return Result(PURCHASE_LIMIT, "purchase limit reached");
                }
            }
            string transactionID = Guid.NewGuid().ToString("N");
            transactions[transactionID] = uid;
            return Ok("transaction_id", transactionID);
        }
        if (action == "transactions" && path.Length == 7 && args["_method"] == "put")
        {
            string owner;
            JToken product = FindProduct(args["product_id"], null);
            if (!transactions.TryGetValue(path[6], out owner) || owner != uid)
            {
                return Result(UNKNOWN_TRANSACTION, "unknown transaction");
            }
            if (product == null)
            {
                return Result(UNKNOWN_PRODUCT, "unknown product");
            }
            if (!AcceptReceipts || String.IsNullOrEmpty(args["receipt_id"]))
            {
                return Result(RECEIPT_REFUSED, "receipt refused");
            }
            transactions.Remove(path[6]);
            payments[uid + "/" + product["serial"]] = PaymentCount(uid, product) + 1;
            user["charge"] = (long)user["charge"] + (long)product["amount"];
            return Result(0, "ok");
        }
        return Result(UNKNOWN_REQUEST, "unknown request");
    }

    private JObject Check(string uid, string serial, string groupID)
    {
        JToken product = FindProduct(serial, groupID);
        if (product == null)
        {
            return Result(UNKNOWN_PRODUCT, "unknown product");
        }
        int count = PaymentCount(uid, product);
        bool available = count < (int)product["limit"];
        JObject answer = Ok("is_available", available);
        answer["payment_count"] = count;
        answer["error_code"] = available ? JValue.CreateNull() : new JValue(PURCHASE_LIMIT);
        return answer;
    }

    private JToken FindProduct(string serial, string groupID)
    {
        foreach (JToken product in ((JArray)data["products"]).Union((JArray)data["term_products"]))
        {
            if ((string)product["serial"] == serial && (groupID == null || (string)product["group_id"] == groupID))
            {
                return product;
            }
        }
        return null;
    }

    private int PaymentCount(string uid, JToken product)
    {
        int count;
        payments.TryGetValue(uid + "/" + product["serial"], out count);
        return count;
    }

    private JObject Ok(string key, JToken value)
    {
        JObject answer = Result(0, null);
        answer[key] = value;
        return answer;
    }

    private JObject Result(long code, string message)
    {
        JObject answer = new JObject();
        answer["result"] = code;
        answer["message"] = message;
        return answer;
    }
}
