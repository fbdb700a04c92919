// iOS 스토어 영수증 브리지(네이티브)의 대역(stand-in): 테스트가 직접 정하지 않으면 영수증이 없다(빈 문자열).
public class receiptBinder
{
    public static string receiptID = "";

    public static string getReceiptID()
    {
        return receiptID;
    }
}
