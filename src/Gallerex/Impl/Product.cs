using Newtonsoft.Json;

namespace Gallerex.Impl
{
    /// <summary>
    /// 재화 상품. 구매가능여부는 Bank.CheckCurrencyProduct 가 채운다.
    /// </summary>
    public class Product
    {
        [JsonProperty("serial")]
        public long Serial;
        [JsonProperty("group_id")]
        public long GroupID;
        public bool IsAvailable;
        public int? UserBuyCount;
        public long? UnavailableCode;
    }
}
