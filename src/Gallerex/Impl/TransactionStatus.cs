namespace Gallerex.Impl
{
    /// <summary>
    /// 결제 진행 상태.
    /// </summary>
    public enum TransactionStatus
    {
        NONE,
        PURCHASED
    }
}
