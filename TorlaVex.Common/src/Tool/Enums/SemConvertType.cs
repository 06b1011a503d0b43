namespace TorlaVex.Tool.Enums
{
    /// <summary>
    /// SEM回传转化类型
    /// </summary>
    public enum SemConvertType
    {
        /// <summary>
        /// 购买会员
        /// </summary>
        BuyVip
    }
}
