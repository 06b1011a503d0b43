/*
 * Signs a request to the vendor cloud: the parameters without sign and without empty values,
 * joined as key=value&... in key order, signed RSA2 (SHA256withRSA) with the vendor private key
 * given to the ServerCommunicateManager constructor.
 */
using System.Collections.Generic;

namespace TorlaVex.ServerCommunicate.Utility
{
    internal class SignGen
    {
        public static string CreateRequestMySign(SortedDictionary<string, string> paras)
        {
            return SignCore.Sign(SignCore.CreateLinkString(SignCore.FilterPara(paras)), ServerCommunicateManager.EvritraKey);
        }
    }
}
