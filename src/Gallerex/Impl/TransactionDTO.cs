/*
 * Parses a transaction response on construction; TransactionID stays null unless result is 0.
 */
using Newtonsoft.Json;

namespace Gallerex.Impl
{
    /// <summary>
    /// 트랜잭션 생성 응답.
    /// </summary>
    public class TransactionDTO : BaseDTO
    {
        [JsonProperty("transaction_id")]
        public string TransactionID;

        public TransactionDTO(string json)
        {
            Update(json);
        }
    }
}
