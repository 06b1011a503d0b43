/*
 * Shared base for VIP purchase view models: it holds product and enterprise purchase items, the
 * coupons shown for the selected item, and helpers that fetch and reprice privilege items. Prices
 * are recomputed from CouponsConfig when the selection changes and whenever the coupon service
 * reports a status change. Each item that has coupons receives its best discounted price, its
 * discount and a matching privilege DigitalPrice, and subclasses are then told through
 * OnProductPriceChanged. Repricing uses GetPriceConfigHelper on the listed platforms and fixed
 * markups for original prices.
 */
using CommonLibrary.Tools;
using CouponsMg.Coupons;
using EasyPay.Model;
using EasyPay.Utils;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using HandyControl.Tools.Extension;
using NetPowAnalysisMain.TorlaVexAnsay;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace EasyPay.ViewModel
{
    /// <summary>
    /// VIP的基础类
    /// 
    /// </summary>
    public class VipBaseViewModel : ViewModelBase, IDialogResultable<bool>
    {

        /// <summary>
        /// 选定的产品项
        /// </summary>
        private PurchaseItem selectedPurchaseItem;
        public virtual PurchaseItem SelectedPurchaseItem
        {
            get { return selectedPurchaseItem; }
            set
            {
                Set(ref selectedPurchaseItem, value);
                // Runs after Set even when the value is unchanged; a null value leaves the coupon
                // list as it was.
                UpdateCouponsForSelectedPurchaseItem(value);
            }
        }

        /// <summary>
        /// 优惠
        /// </summary>
        public CommonLibrary.Categories.ConcurrentObservableCollection<CouponsBaseModel> CouponsModels { get; set; } = new CommonLibrary.Categories.ConcurrentObservableCollection<CouponsBaseModel>();
        public RelayCommand<CouponsBaseModel> CouponsPickupCmd { get; set; }


        protected void UpdateProductDiscountInformation()
        {
            // Iterates over a copy made by ToList while each item is updated.
            ProductsPurchaseItems.ToList().ForEach(p =>
            {
                double price = CommonLibrary.Tools.Utils.GetDoubleFromString(p.DisplayPrice);
                // Items whose price string yields zero or less are skipped, and items with no
                // coupons keep their earlier RealPrice and Discount.
                if (price > 0)
                {
                    List<CouponsBaseModel> coupons = CouponsConfig.GetInstance().GetCoupons(price, p.VIPType, p.Key);

                    if (coupons?.Count > 0)
                    {
                        //计算最大优惠
                        double dPrice = this.CaculateBestDiscountPrice(coupons, price);
                        // Example: a DisplayPrice of 100 and a best price of 70 give RealPrice
                        // "70" and Discount "30".
                        double discount = price - dPrice;

                        p.RealPrice = dPrice.ToString();
                        p.Discount = discount.ToString();

                        // Keeps the privilege whose key equals the item's StoreID in step with the
                        // discounted price.
                        UserAccountHelper.DefaultAccount.Privileges.FirstOrDefault(v => v.Key == p.StoreID).DigitalPrice = dPrice;

                        OnProductPriceChanged(p);
                    }
                }
            });


            // The same calculation as above, applied to the enterprise list.
            EnterprisePurchaseItems.ToList().ForEach(p =>
            {
                double price = CommonLibrary.Tools.Utils.GetDoubleFromString(p.DisplayPrice);
                if (price > 0)
                {
                    List<CouponsBaseModel> coupons = CouponsConfig.GetInstance().GetCoupons(price, p.VIPType, p.Key);

                    if (coupons?.Count > 0)
                    {
                        //计算最大优惠
                        double dPrice = this.CaculateBestDiscountPrice(coupons, price);
                        double discount = price - dPrice;

                        p.RealPrice = dPrice.ToString();
                        p.Discount = discount.ToString();

                        UserAccountHelper.DefaultAccount.Privileges.FirstOrDefault(v => v.Key == p.StoreID).DigitalPrice = dPrice;
                        OnProductPriceChanged(p);

                    }
                }
            });
        }

        private void UpdateCouponsForSelectedPurchaseItem(PurchaseItem purchaseItem)
        {
            if (purchaseItem == null)
            {
                return;
            }
            double price = CommonLibrary.Tools.Utils.GetDoubleFromString(purchaseItem.DisplayPrice);
            // With a non-positive price, the previously shown coupons stay listed.
            if (price > 0)
            {
                List<CouponsBaseModel> coupons = CouponsConfig.GetInstance().GetCoupons(price, purchaseItem.VIPType, purchaseItem.Key);

                // The collection is cleared and refilled in place, so bindings to that same
                // collection see the new coupons; the extra notice covers views bound to the
                // property itself.
                CouponsModels.Clear();
                CouponsModels.AddRange(coupons);
                RaisePropertyChanged("CouponsModels");

            }
        }
        /// <summary>
        /// 计算最优折扣
        /// </summary>
        /// <returns></returns>
        public double CaculateBestDiscountPrice(List<CouponsBaseModel> coupons, double price)
        {
            // The result is the lower of two routes: chaining every stackable coupon, or the
            // single best coupon applied alone. Example: at 100, if the stacked chain ends at 72
            // and one coupon alone gives 70, then 70 is returned.
            double discountPrice = price;

            // Eligibility is tested against the original price, not the running discounted one,
            // and requires the coupon to be picked up and unexpired.
            List<CouponsBaseModel> stackableCoupons = coupons.Where(c => c.IsStackable && c.ThresholdAmount <= price && c.IsPickedUp && !c.IsExpired).ToList();

            //全减
            List<CouponsBaseModel> fullReductionCoupons = stackableCoupons.Where(c => c.CouponsType == CouponsType.FullReduction).ToList();

            // Discount-type coupons are applied before full-reduction ones, each taking the
            // previous result as its input.
            stackableCoupons.Where(c => c.CouponsType == CouponsType.Discount).ToList().ForEach(c =>
            {
                discountPrice = c.CaculateDiscount(discountPrice);
            });

            fullReductionCoupons.ForEach(c =>
            {
                discountPrice = c.CaculateDiscount(discountPrice);
            });

            // Every eligible coupon, stackable or not, is tried alone on the original price; this
            // is the only way a non-stackable coupon affects the result.
            coupons.Where(c => c.ThresholdAmount <= price && c.IsPickedUp && !c.IsExpired).ToList().ForEach(c =>
            {
                double tempPrice = c.CaculateDiscount(price);
                if (tempPrice < discountPrice)
                {
                    discountPrice = tempPrice;
                }
            });

            return discountPrice;
        }

        /// <summary>
        /// 领取
        /// </summary>
        /// <param name="coupon"></param>
        public bool CanPickupCoupons(CouponsBaseModel coupon)
        {
            // A null argument counts as executable.
            if (coupon == null)
            {
                return true;
            }

            return coupon.CanBePickup;
        }

        public void PickupCoupons(CouponsBaseModel coupon)
        {
            coupon?.PickUp();
            // Re-queries CanPickupCoupons so the command's enabled state follows the coupon's new
            // pickup state.
            CouponsPickupCmd.RaiseCanExecuteChanged();

        }

        public bool Result { get; set; }
        public Action CloseAction { get; set; }

        public ObservableCollection<PurchaseItem> ProductsPurchaseItems { get; set; } = new ObservableCollection<PurchaseItem>();
        public ObservableCollection<PurchaseItem> EnterprisePurchaseItems { get; set; } = new ObservableCollection<PurchaseItem>();

        public VipBaseViewModel()
        {
            // The handler is attached to the shared coupon config. It refreshes the selected
            // item's coupons before recomputing every item's price.
            CouponsConfig.GetInstance().CouponsStatusChanged += () =>
            {
                UpdateCouponsForSelectedPurchaseItem(SelectedPurchaseItem);
                UpdateProductDiscountInformation();
            };

            CouponsPickupCmd = new RelayCommand<CouponsBaseModel>(PickupCoupons, CanPickupCoupons);
        }

        /// <summary>
        /// 折扣信息改变的时候需要
        /// </summary>
        protected virtual void OnProductPriceChanged(PurchaseItem purchaseItem)
        {

        }

        /// <summary>
        /// Requests privilege items with three enterprise keys always, plus three more keys on the
        /// listed platforms. That gives six keys on a listed platform and three otherwise.
        /// </summary>
        protected async void GetItemPriceById24Between72()
        {
            List<string> extraKeys = new List<string>();

            switch (UserAccountHelper.CurrentPlatform)
            {
                case CommonLibrary.Enums.DataServicesPlatform.Kingsoft:
                case CommonLibrary.Enums.DataServicesPlatform.Onlinedown:
                case CommonLibrary.Enums.DataServicesPlatform.Huawei:
                case CommonLibrary.Enums.DataServicesPlatform.Evritra:
                case CommonLibrary.Enums.DataServicesPlatform.EvritraBd2:
                case CommonLibrary.Enums.DataServicesPlatform.EvritraNewland:
                case CommonLibrary.Enums.DataServicesPlatform.Haer:
                case CommonLibrary.Enums.DataServicesPlatform.Sf2:
                case CommonLibrary.Enums.DataServicesPlatform.Bbk1:
                case CommonLibrary.Enums.DataServicesPlatform.Bbk2:
                case CommonLibrary.Enums.DataServicesPlatform.Bbk3:
                case CommonLibrary.Enums.DataServicesPlatform.Bbk4:
                case CommonLibrary.Enums.DataServicesPlatform.HsgzOrange:
                case CommonLibrary.Enums.DataServicesPlatform.Wingoo:
                case CommonLibrary.Enums.DataServicesPlatform.hyjt:
                    extraKeys = new List<string>() { "0408", "0409", "0410" };
                    break;
            }

            var enterpriseKeys = new List<string> { "0365", "0364", "0363" };
            extraKeys.AddRange(enterpriseKeys);

            // Awaited here, but because the method is async void its caller cannot wait for the
            // request to finish.
            await UserAccountHelper.DefaultAccount.GetAllPrivilegeItem(extraKeys.ToArray());


        }
        /// <summary>
        /// Unlike the method above, this sends no enterprise keys, and a platform outside the list
        /// sends an empty key array.
        /// </summary>
        protected async void GetItemPriceById()
        {
            List<string> extraKeys = new List<string>();

            switch (UserAccountHelper.CurrentPlatform)
            {
                case CommonLibrary.Enums.DataServicesPlatform.Tencent:
                case CommonLibrary.Enums.DataServicesPlatform.Kingsoft:
                case CommonLibrary.Enums.DataServicesPlatform.Onlinedown:
                case CommonLibrary.Enums.DataServicesPlatform.Huawei:
                case CommonLibrary.Enums.DataServicesPlatform.Evritra:
                case CommonLibrary.Enums.DataServicesPlatform.Haer:
                case CommonLibrary.Enums.DataServicesPlatform.Sf2:
                case CommonLibrary.Enums.DataServicesPlatform.Bbk1:
                case CommonLibrary.Enums.DataServicesPlatform.Bbk2:
                case CommonLibrary.Enums.DataServicesPlatform.Bbk3:
                case CommonLibrary.Enums.DataServicesPlatform.Bbk4:
                case CommonLibrary.Enums.DataServicesPlatform.EvritraBd2:
                case CommonLibrary.Enums.DataServicesPlatform.HsgzOrange:
                case CommonLibrary.Enums.DataServicesPlatform.EvritraNewland:
                case CommonLibrary.Enums.DataServicesPlatform.Wingoo:
                case CommonLibrary.Enums.DataServicesPlatform.hyjt:
                    extraKeys = new List<string>() { "0408", "0409", "0410" };
                    break;
            }

            await UserAccountHelper.DefaultAccount.GetAllPrivilegeItem(extraKeys.ToArray());


        }

        protected void RepricingProduct(PrivilegeItem item)
        {
            // Only the listed platforms are repriced; on any other platform the item is left
            // untouched, DigitalPrice included.
            switch (UserAccountHelper.CurrentPlatform)
            {
                case CommonLibrary.Enums.DataServicesPlatform.Tencent:
                case CommonLibrary.Enums.DataServicesPlatform.Evritra:
                case CommonLibrary.Enums.DataServicesPlatform.Huawei:
                case CommonLibrary.Enums.DataServicesPlatform.Onlinedown:
                case CommonLibrary.Enums.DataServicesPlatform.Kingsoft:
                case CommonLibrary.Enums.DataServicesPlatform.Bbk1:
                case CommonLibrary.Enums.DataServicesPlatform.Bbk2:
                case CommonLibrary.Enums.DataServicesPlatform.Bbk3:
                case CommonLibrary.Enums.DataServicesPlatform.HsgzOrange:
                case CommonLibrary.Enums.DataServicesPlatform.Bbk4:
                case CommonLibrary.Enums.DataServicesPlatform.Wingoo:
                case CommonLibrary.Enums.DataServicesPlatform.hyjt:
                case CommonLibrary.Enums.DataServicesPlatform.EvritraBd2:
                case CommonLibrary.Enums.DataServicesPlatform.EvritraNewland:


                    GetPriceConfigHelper priceConfig = GetPriceConfigHelper.Instance;
                    // The enum member name is used as the top-level key in the price JSON, so the
                    // names must match exactly.
                    var platformName = UserAccountHelper.CurrentPlatform.ToString();
                    var controlName = "Vip";
                    // Stays 0 when the lookup returns an empty string or non-integer text, so a
                    // missing entry prices types 3, 12 and 13 at "0".
                    int configuredPrice = 0;
                    if (item.VIPType != null)
                        int.TryParse(priceConfig.GetPriceByVipType(platformName, controlName, item.VIPType.Value.ToString()), out configuredPrice);

                    // Type 1 gets a fixed price, types 3, 12 and 13 take the configured integer,
                    // and any other type keeps its price. Example: a fallback entry with "12":
                    // "80" sets Price to "80" and DigitalPrice to 80.
                    if (item.VIPType != null)
                        switch (item.VIPType.Value)
                        {
                            case 1:
                                item.Price = "0.02";
                                break;

                            case 3:
                                item.Price = configuredPrice.ToString();
                                break;

                            case 12:
                                item.Price = configuredPrice.ToString();
                                break;

                            case 13:
                                item.Price = configuredPrice.ToString();
                                break;
                        }

                    // DigitalPrice follows Price only when Price parses, so a non-numeric Price
                    // leaves the old number in place.
                    if (Double.TryParse(item.Price, out double dValue))
                    {
                        item.DigitalPrice = dValue;
                    }

                    break;
            }
        }

        /// <summary>
        /// Sets OriginalPrice to the current Price plus a fixed amount per VIP type, then mirrors
        /// Price into DigitalPrice. It reads Price as it stands, so when run after RepricingProduct
        /// the markup is added to the repriced value.
        /// </summary>
        protected void RepricingOriginalPrice(PrivilegeItem item)
        {
            if (item.VIPType != null)
            {

                double basePrice = Convert.ToDouble(item.Price);

                // Example: type 12 with Price "80" gives OriginalPrice "98"; types not listed keep
                // their OriginalPrice.
                switch (item.VIPType.Value)
                {

                    case 1:
                        item.OriginalPrice = string.Format("{0}", basePrice + 10);
                        break;


                    case 3:
                        item.OriginalPrice = string.Format("{0}", basePrice + 10);
                        break;

                    case 12:
                        item.OriginalPrice = string.Format("{0}", basePrice + 18);
                        break;

                    case 13:
                        item.OriginalPrice = string.Format("{0}", basePrice + 50);
                        break;


                    // Type 36 gets a markup only for key "0406"; other keys of this type are left
                    // unchanged.
                    case 36:
                        if (item.Key.Equals("0406"))
                            item.OriginalPrice = string.Format("{0}", basePrice + 80);
                        break;

                }


                if (Double.TryParse(item.Price, out double dValue))
                {
                    item.DigitalPrice = dValue;
                }
            }
        }
    }
}
