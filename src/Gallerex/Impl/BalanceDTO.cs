/*
 * Parses a balance response. The constructor runs BaseDTO.Update, which fills free and charge only
 * when result is 0; otherwise Balances gives 0 and 0.
 */
using Gallerex.GALLANO;
using Newtonsoft.Json;

namespace Gallerex.Impl
{
    /// <summary>
    /// 재화 정보 응답.
    /// </summary>
    public class BalanceDTO : BaseDTO
    {
        [JsonProperty("free")]
        private long free;
        [JsonProperty("charge")]
        private long charge;

        public BalanceDTO(string json)
        {
            Update(json);
        }

        public Balance Balances { get { return new Balance(free, charge); } }
    }
}
