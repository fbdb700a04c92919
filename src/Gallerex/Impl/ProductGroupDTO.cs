/*
 * Product group list response, filled by BaseDTO.Update only when result is 0.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Gallerex.Impl
{
    /// <summary>
    /// 상품그룹 정보 응답.
    /// </summary>
    public class ProductGroupDTO : BaseDTO
    {
        /// <summary>
        /// Update replaces this list rather than appending to it.
        /// </summary>
        [JsonProperty("groups")]
        public List<ProductGroup> productGroups;
    }
}
