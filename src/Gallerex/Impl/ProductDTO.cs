using System.Collections.Generic;
using Newtonsoft.Json;

namespace Gallerex.Impl
{
    /// <summary>
    /// 상품 목록 응답.
    /// </summary>
    public class ProductDTO : BaseDTO
    {
        [JsonProperty("products")]
        public List<Product> ProductList;
    }
}
