namespace Gallerex.Impl
{
    /// <summary>
    /// 서버 환경.
    /// </summary>
    public class ENV
    {
        /// <summary>
        /// 재화 서버 주소. 게임이 설정한다.
        /// </summary>
        public static string BaseURL;

        public static string getBaseURL()
        {
            return BaseURL;
        }
    }
}
