/*
 * Turns an error code into a message. The four negative constants are the plugin's own codes and
 * get fixed texts; any other value becomes "Server error" followed by the number, so 1002 gives
 * "Server error 1002".
 */
namespace Gallerex.Impl
{
    /// <summary>
    /// 플러그인 에러코드. 그 밖의 코드는 서버의 result.
    /// </summary>
    public class ErrorCode
    {
        public const long CONNECTION_ERROR = -1;
        public const long TIMEOUT_ERROR = -2;
        public const long PURCHASE_NOT_FINISH_ERROR = -3;
        public const long PURCHASE_NOT_RESTART_DATA = -4;

        public static string GetErrorMessage(long code)
        {
            switch (code)
            {
                case CONNECTION_ERROR:
                    return "Connection error";
                case TIMEOUT_ERROR:
                    return "Timeout";
                case PURCHASE_NOT_FINISH_ERROR:
                    return "Previous purchase is not finished";
                case PURCHASE_NOT_RESTART_DATA:
                    return "No purchase to continue";
                // Zero also lands here and gives "Server error 0", even though result 0 means
                // success.
                default:
                    return "Server error " + code;
            }
        }
    }
}
