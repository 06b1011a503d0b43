using System.Runtime.InteropServices;

namespace TorlaVex.ServerCommunicate
{
    /// <summary>
    /// 联想回调委托
    /// </summary>
    /// <param name="nRetCode"></param>
    /// <param name="orderNum"></param>
    // Both values come in from native code by value: no [Out] (Mono cannot build the callback with it).
    public delegate void BRILEZO_PAYSTATUS_CALLBACK(int nRetCode, string orderNum);
}
