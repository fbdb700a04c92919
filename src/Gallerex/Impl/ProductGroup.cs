/*
 * Maps a group_id and name pair from the server's JSON onto fields.
 */
using Newtonsoft.Json;

namespace Gallerex.Impl
{
    /// <summary>
    /// 상품그룹 정보.
    /// </summary>
    public class ProductGroup
    {
        [JsonProperty("group_id")]
        public long GroupID;
        [JsonProperty("name")]
        public string Name;
    }
}
