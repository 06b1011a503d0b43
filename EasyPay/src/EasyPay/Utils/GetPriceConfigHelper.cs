/*
 * Supplies VIP prices by platform, control name and VIP type from one JSON document held by a
 * single shared instance. The first read of Instance builds that instance, and its constructor
 * downloads the document once through HttpHelp. If the result is empty or an exception occurs, the
 * embedded fallback table is loaded instead. GetPriceByVipType parses the held text on every call
 * and walks three object levels to the requested value. The URL is read only during that one
 * construction, so later changes to PriceConfigUrl have no effect.
 */
using System;

namespace EasyPay.Utils
{
    /// <summary>
    /// 获取价格配置信息
    /// </summary>
    public class GetPriceConfigHelper
    {
        private static readonly object lockObject = new object();
        private static GetPriceConfigHelper instance = null;

        public static GetPriceConfigHelper Instance
        {
            get
            {
                // Double-checked lock: the outer test skips locking once the instance exists, and
                // the inner test stops two threads that both saw null from each creating one.
                if (instance == null)
                    lock (lockObject)
                    {
                        if (instance == null)
                        {
                            instance = new GetPriceConfigHelper();
                        }

                    }
                return instance;
            }
        }

        private string PriceConfigContent { get; set; }
        /// <summary>
        /// Read only by the constructor through Url, so a new value must be assigned before
        /// Instance is first touched.
        /// </summary>
        public static string PriceConfigUrl = "http://scannerfeedback.example/PdfScanner/PdfScanner-VipPrice.json";
        public string Url
        {
            get =>
                PriceConfigUrl;
        }

        private GetPriceConfigHelper()
        {

            try
            {
                PriceConfigContent = HttpHelp.GetHtmlContent(Url);
                // HttpHelp returns an empty string rather than throwing when the download fails,
                // so this test, not the catch below, is the usual route to the fallback table.
                if (string.IsNullOrEmpty(PriceConfigContent))
                {
                    GetPriceErrorThenBaceConfig();
                }
            }
            catch (Exception)
            {
                GetPriceErrorThenBaceConfig();
            }

        }

        public string GetPriceByVipType(string platform, string controlName, string vipType)
        {
            // All three lookups must succeed, and the first two values found must be objects; any
            // miss falls through to the empty string. For example, ("X", "Vip", "12") returns the
            // text of X.Vip["12"], and key matching is case-sensitive.
            Newtonsoft.Json.Linq.JObject priceInfo = Newtonsoft.Json.Linq.JObject.Parse(PriceConfigContent);
            if (priceInfo.TryGetValue(platform, out var platformToken))
                if (platformToken is Newtonsoft.Json.Linq.JObject platformConfig)
                    if (platformConfig.TryGetValue(controlName, out var controlToken))
                        if (controlToken is Newtonsoft.Json.Linq.JObject controlConfig)
                            if (controlConfig.TryGetValue(vipType, out var result))
                            {
                                return result.ToString();
                            }


            return "";

        }

        public void GetPriceErrorThenBaceConfig()
        {
            // Overwrites whatever was loaded; every platform entry here holds one "Vip" object
            // with the same four type keys.
            PriceConfigContent = @"{
	""EvritraIntermodal"": {
		""Vip"": {
			""13"": ""78"",
			""24"": ""78"",
			""3"": ""38"",
			""12"": ""70""
		}
	},
	""QH360SEM"": {
		""Vip"": {
			""13"": ""88"",
			""24"": ""88"",
			""3"": ""38"",
			""12"": ""80""
		}
	},

	""BDSEM"": {
		""Vip"": {
			""13"": ""88"",
			""24"": ""88"",
			""3"": ""38"",
			""12"": ""80""
		}
	},

	""Huawei"": {
		""Vip"": {
			""13"": ""88"",
			""24"": ""88"",
			""3"": ""38"",
			""12"": ""80""
		}
	},

	""Evritra"": {
		""Vip"": {
			""13"": ""88"",
			""24"": ""88"",
			""3"": ""38"",
			""12"": ""80""
		}
	},

	""Tencent"": {
		""Vip"": {
			""13"": ""88"",
			""24"": ""88"",
			""3"": ""38"",
			""12"": ""80""
		}
	},

	""Onlinedown"": {
		""Vip"": {
			""13"": ""88"",
			""24"": ""88"",
			""3"": ""38"",
			""12"": ""80""
		}
	},

	""Qihu360"": {
		""Vip"": {
			""13"": ""88"",
			""24"": ""88"",
			""3"": ""38"",
			""12"": ""80""
		}
	},

	""Kingsoft"": {
		""Vip"": {
			""13"": ""88"",
			""24"": ""88"",
			""3"": ""38"",
			""12"": ""80""
		}
	},
	""MicrosoftStore"": {
		""Vip"": {
			""13"": ""88"",
			""24"": ""88"",
			""3"": ""38"",
			""12"": ""80""
		}
	}



}";



        }
    }
}
