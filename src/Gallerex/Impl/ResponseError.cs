namespace Gallerex.Impl
{
    /// <summary>
    /// 서버 응답의 에러 정보. InCode == 0 이면 성공.
    /// </summary>
    public class ResponseError
    {
        public long InCode;
        public string Message;
    }
}
