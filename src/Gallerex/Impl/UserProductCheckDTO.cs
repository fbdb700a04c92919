/*
 * Parses a purchase check response on construction. When result is not 0 the fields keep their
 * defaults: IsAvailable is false, and PaymentCount and ErrorCode are null.
 */
using Newtonsoft.Json;

namespace Gallerex.Impl
{
    /// <summary>
    /// 상품구매가능여부 응답.
    /// </summary>
    public class UserProductCheckDTO : BaseDTO
    {
        [JsonProperty("is_available")]
        public bool IsAvailable;
        [JsonProperty("payment_count")]
        public int? PaymentCount;
        [JsonProperty("error_code")]
        public long? ErrorCode;

        public UserProductCheckDTO(string json)
        {
            Update(json);
        }
    }
}
