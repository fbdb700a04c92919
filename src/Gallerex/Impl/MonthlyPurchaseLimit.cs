using Newtonsoft.Json;

namespace Gallerex.Impl
{
    /// <summary>
    /// 연령별 월 과금제한.
    /// </summary>
    public class MonthlyPurchaseLimit
    {
        [JsonProperty("age")]
        public int Age;
        [JsonProperty("limit")]
        public long Limit;
    }
}
