/*
 * Holds the limits list of a monthly limit response. There is no parsing constructor, so limits
 * stays null until Update runs with result 0.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Gallerex.Impl
{
    /// <summary>
    /// 월별 과금제한 정보 응답.
    /// </summary>
    public class MonthlyPurchaseLimitDTO : BaseDTO
    {
        [JsonProperty("limits")]
        private List<MonthlyPurchaseLimit> limits;

        public List<MonthlyPurchaseLimit> GetLimitList()
        {
            return limits;
        }
    }
}
