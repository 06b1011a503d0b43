/*
 * Signs a vendor request: drops empty values and "sign", joins the rest as key=value&... in key
 * order and signs the text with RSA2 (SHA256withRSA) under LyHelper.Key.
 */
using System.Collections.Generic;
using EasyPay.BrileZo;

namespace WellaRex.BrileZo.ApiSign
{
    public class SignGenereate
    {
        public static string CreateRequestMySign(SortedDictionary<string, string> parameters)
        {
            var text = SignCore.CreateLinkString(SignCore.FilterPara(parameters));
            return SignCore.Sign(text, LyHelper.Key);
        }
    }
}
