using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Gallerex.Impl
{
    /// <summary>
    /// 서버 응답. result 와 message 를 error 에 읽고, 성공이면 하위 클래스의 [JsonProperty] 멤버를 채운다.
    /// </summary>
    public class BaseDTO
    {
        public ResponseError error = new ResponseError();

        public BaseDTO()
        {
        }

        public void Update(string json)
        {
            JObject response = JObject.Parse(json);
            error.InCode = (long)response["result"];
            error.Message = (string)response["message"];
            if (isOK())
            {
                JsonSerializerSettings settings = new JsonSerializerSettings();
                settings.ObjectCreationHandling = ObjectCreationHandling.Replace;
                JsonConvert.PopulateObject(json, this, settings);
            }
        }

        public bool isOK()
        {
            return error.InCode == 0;
        }
    }
}
