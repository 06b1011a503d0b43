namespace TorlaVex.Tool.Enums
{
    /// <summary>
    /// 功能受限原因
    /// </summary>
    public enum LimitedRensonEnum
    {
        /// <summary>
        /// 免费次数已用完
        /// </summary>
        ToolTime,
        /// <summary>
        /// 会员专享
        /// </summary>
        ToolvipSmooth
    }
}
