using System.Runtime.InteropServices;

namespace TorlaVex.ServerCommunicate
{
    /// <summary>
    /// 联想回调委托
    /// </summary>
    /// <param name="nRetCode"></param>
    /// <param name="orderNum"></param>
    public delegate void BRILEZO_PAYSTATUS_CALLBACK([Out] int nRetCode, [Out] string orderNum);
}
