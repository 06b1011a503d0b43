/*
 * Holds one purchasable membership plan for data binding, raising change notifications from its
 * observable setters so bound views refresh. Setting RealPrice or VIPType recomputes SloganText
 * from both current values. The result is correct once both have been set, whatever their order.
 * If RealPrice is set first, the earlier call sees the default VIPType. Until then SloganText
 * keeps its initial campaign text.
 */
using GalaSoft.MvvmLight;
using TorlaVex.Common.Enums;
using TorlaVex.Payment.Model;
using TorlaVex.Tool.Utils;

namespace TorlaVex.AccountPay.Model
{
    /// <summary>
    /// 订单购买项目，用于显示项目价格、内容等信息
    /// </summary>
    public class PurchaseItem : ViewModelBase
    {
        /// <summary>
        /// 当前购买项目的原始特权项目对象
        /// </summary>
        public PrivilegeItem OriginalPrivilegeItem { get; set; }

        /// <summary>
        /// 订单名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 计价单位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 订单描述
        /// </summary>
        public string Description { get; set; }

        private string displayPrice;
        /// <summary>
        /// 显示金额
        /// </summary>
        public string DisplayPrice
        {
            get
            {
                // With no explicit display text, the getter falls back to Price's default
                // formatting, so a Price of 30 shows as "30".
                if (string.IsNullOrWhiteSpace(displayPrice))
                {
                    return Price.ToString();
                }

                return displayPrice;
            }
            set
            {
                displayPrice = value;
            }
        }

        /// <summary>
        /// 实际价格，用于划线显示
        /// </summary>
        public double Price { get; set; }

        private string realPrice;
        /// <summary>
        /// 显示的原价格
        /// </summary>
        public string RealPrice
        {
            get
            {
                return realPrice;
            }
            set
            {
                realPrice = value;
                // Subscribers see the new price before the slogan derived from it changes.
                RaisePropertyChanged(nameof(RealPrice));
                UpdateSloganText();
            }
        }

        private double discount;
        /// <summary>
        /// 折扣
        /// </summary>
        public double Discount {
            get
            {
                return discount;
            }
            set
            {
                discount = value;
                RaisePropertyChanged(nameof(Discount));
            }
        }

        private bool isRecommand;
        /// <summary>
        /// 是否为推荐价格
        /// </summary>
        public bool IsRecommand
        {
            get
            {
                return isRecommand;
            }
            set
            {
                isRecommand = value;
                RaisePropertyChanged(nameof(IsRecommand));
            }
        }

        private PrivilegeCategory vipType;
        /// <summary>
        /// 会员类型
        /// </summary>
        public PrivilegeCategory VIPType
        {
            get
            {
                return vipType;
            }
            set
            {
                vipType = value;
                // 更新广告语
                UpdateSloganText();
                RaisePropertyChanged(nameof(VIPType));
            }
        }

        /// <summary>
        /// 购买项目的商店ID
        /// </summary>
        public string StoreID { get; set; }

        /// <summary>
        /// 广告语字符串
        /// </summary>
        private string sloganText = "周年特别活动价";
        /// <summary>
        /// 广告语
        /// </summary>
        public string SloganText
        {
            get
            {
                return sloganText;
            }
            set
            {
                sloganText = value;
                RaisePropertyChanged(nameof(SloganText));
            }
        }

        /// <summary>
        /// 更新广告语
        /// </summary>
        private void UpdateSloganText()
        {
            // The slogan is rewritten only when RealPrice parses to a positive number; otherwise
            // the previous text stays as it is.
            var price = DataConversionUtils.GetDoubleFromString(RealPrice);
            if (price > 0)
            {
                // Each case divides the original price by a fixed plan length in days and formats
                // the per-day cost with two decimals in the current culture's currency format.
                switch (VIPType)
                {
                    // 更新广告语
                    case PrivilegeCategory.Month:
                        // For example, 60 / 30 gives 2, shown as 2.00 with the culture's currency
                        // symbol.
                        var dayPrice1 = price / 30;
                        SloganText = string.Format($"低至{dayPrice1:C2}/天");
                        break;

                    case PrivilegeCategory.Quarter:
                        // For example, 270 / 90 gives 3.00 per day.
                        var dayPrice2 = price / 90;
                        SloganText = string.Format($"低至{dayPrice2:C2}/天");
                        break;

                    case PrivilegeCategory.Year:
                        // For example, 365 / 365 gives 1.00 per day.
                        var dayPrice3 = price / 365;
                        SloganText = string.Format($"低至{dayPrice3:C2}/天");
                        break;

                    // A lifetime plan ignores the amount, but it still needs a positive price to
                    // reach this case.
                    case PrivilegeCategory.Life:
                        SloganText = "永久尊享";
                        break;

                    // Any other category leaves the current slogan unchanged.
                    default:
                        break;
                }
            }
        }
    }
}
