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
                var Data = HttpHelp.GetHtmlContent(Url);
                PriceConfigContent = Data;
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

        public string GetPriceByVipType(string Platform, string ControlName, string VipType)
        {
            Newtonsoft.Json.Linq.JObject PriceInfo = Newtonsoft.Json.Linq.JObject.Parse(PriceConfigContent);
            if (PriceInfo.TryGetValue(Platform, out var config0))
                if (config0 is Newtonsoft.Json.Linq.JObject config1)
                    if (config1.TryGetValue(ControlName, out var config2))
                        if (config2 is Newtonsoft.Json.Linq.JObject config3)
                            if (config3.TryGetValue(VipType, out var result))
                            {
                                return result.ToString();
                            }


            return "";

        }

        public void GetPriceErrorThenBaceConfig()
        {
            var xc = @"{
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

            PriceConfigContent = xc;


        }
    }
}
