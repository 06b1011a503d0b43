/*
 * Keeps a saved, single-instance list of coupons, filters it by VIP type and price, and keeps each
 * coupon's pickup, expiry, visibility and countdown state up to date. GetInstance loads the list
 * once from an XML file under the application-data folder, or builds a default list when the file
 * is missing or unreadable, then merges coupon lists downloaded from fixed URLs. A shared
 * dispatcher timer calls CheckCouponsState on every coupon at each tick. Status property changes
 * raise CouponsStatusChanged and set a dirty flag, which a background thread checks every second
 * before rewriting the file through MD5EncryptEx.Encrypt. The coupon subclasses differ only in how
 * CaculateDiscount turns a price into a discounted price.
 */
using EasyPay;
using EasyPay.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using System.Xml.Serialization;

namespace CouponsMg.Coupons
{
    /// <summary>
    /// The XmlInclude attributes let XmlSerializer read and write the concrete coupon subclasses
    /// held in CouponsModels, which is typed as the abstract base. The same class is used both as
    /// the saved config and as the format of each downloaded coupon list.
    /// </summary>
    [System.Xml.Serialization.XmlInclude(typeof(CouponsBaseModel))]
    [System.Xml.Serialization.XmlInclude(typeof(FullReductionCouponsModel))]
    [System.Xml.Serialization.XmlInclude(typeof(DiscountCouponsModel))]
    public class CouponsConfig
    {
        /// <summary>
        /// XmlIgnore keeps the callback out of the saved file. It is invoked only from
        /// Coupons_PropertyChanged, so it fires for the four status properties and not for
        /// countdown digits or dates.
        /// </summary>
        [XmlIgnore]
        public Action CouponsStatusChanged { get; set; }
        private static readonly string AppName = "PDFConvert";
        /// <summary>
        /// Folder that holds the config file. AsynSave creates it before each write, so it need not
        /// exist beforehand.
        /// </summary>
        public static string CurrentPah = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                       + "\\" + AppName;
        public static string ConfigFilePath { get { return CurrentPah + "\\" + ConfigFileName; } }
        public const string ConfigFileName = "Coupons.xml";
        public static string QiNiuYun_Coupon_EvritraIntermodal = "http://coupons.example/PDFConvert-Coupon-EvritraIntermodal.xml";
        public static string QiNiuYun_Coupon_EvritraIntermodal_V5_0 = "http://coupons.example/PDFConvert-Coupon-EvritraIntermodal_V5_0.xml";
        public static string QiNiuYun_Coupon_Other = "http://coupons.example/PDFConvert-Coupon-Other.xml";
        public static string QiNiuYun_EnterpriseVip_Coupon = "http://coupons.example/PDFConvert-EnterpriseVip-Coupon_V5_0.xml";




        /// <summary>
        /// Set only inside GetInstance under locker, so the file is loaded at most once per process
        /// through that path.
        /// </summary>
        private static CouponsConfig Instance { get; set; }
        /// <summary>
        /// Compared against the saved VersionCode in VerityData. When they differ, the saved
        /// coupons are discarded and the defaults are rebuilt. The constructor overwrites it
        /// according to the platform.
        /// </summary>
        private static string UpdateCode = "1.0.0";
        /// <summary>
        /// Static, so every CouponsConfig instance adds its own Tick handler to the same timer.
        /// </summary>
        private static readonly DispatcherTimer _dispatcherTimer = new DispatcherTimer(DispatcherPriority.Render)
        {
            Interval = TimeSpan.FromMilliseconds(41)
        };
        /// <summary>
        /// Starts the state timer and the save thread before any data is loaded. XmlSerializer also
        /// runs this constructor when it creates an instance from XML.
        /// </summary>
        private CouponsConfig()
        {
            _dispatcherTimer.Tick += DispatcherTimer_Tick;
            _dispatcherTimer.Start();
            // Starts the polling thread that writes the file whenever Save has set HaveChange.
            AsynSave();
            if (UserAccountHelper.IsPutPlatform)
            {
                UpdateCode = "1.0.0";
            }
            else
            {
                UpdateCode = "1.0.3";
            }
        }

        /// <summary>
        /// Detaches this instance's handlers from the shared static timer and from each coupon, and
        /// stops the timer.
        /// </summary>
        ~CouponsConfig()
        {
            _dispatcherTimer.Tick -= DispatcherTimer_Tick;
            _dispatcherTimer.Stop();
            CouponsModels.ToList().ForEach(c =>
            {
                c.PropertyChanged -= Coupons_PropertyChanged;
            });
        }

        /// <summary>
        /// Double-checked only inside the lock, so concurrent first callers wait and all receive
        /// the same loaded instance.
        /// </summary>
        public static CouponsConfig GetInstance()
        {
            lock (locker)
            {
                if (Instance == null)
                    Instance = LoadConfigFromXML();
            }
            return Instance;
        }

        public string VersionCode { get; set; }
        public ObservableCollection<CouponsBaseModel> CouponsModels { get; set; } = new ObservableCollection<CouponsBaseModel>();

        /// <summary>
        /// 获取优惠券列表
        /// </summary>
        /// <param name="price"></param>
        /// <returns></returns>
        public List<CouponsBaseModel> GetCoupons(double price, int? vipType, string key)
        {
            List<CouponsBaseModel> couponsBaseModels = null;
            if (vipType == null || vipType == 13 || vipType == 12 || vipType == 7 || vipType == 1
                || (vipType == 36 && key == "0406"))
            {
                couponsBaseModels = CouponsModels.Where(c =>
c.ThresholdAmount <= price && c.CanBeShown
&& c.VipCouponType == VipCouponType.PersonalVIPCoupon).ToList();
            }
            else
            {
                couponsBaseModels = CouponsModels.Where(c =>
                c.ThresholdAmount <= price && c.CanBeShown
                && c.VipCouponType == VipCouponType.CorporateVIPCoupon).ToList();
            }

            return couponsBaseModels;
        }

        /// <summary>
        /// Brings freshly loaded data into its working state. Order matters: defaults are rebuilt
        /// first when the version differs or the list is empty, then GetCustomActivity replaces the
        /// collection, and only after that are handlers attached. Attaching earlier would leave
        /// them on the discarded collection's items.
        /// </summary>
        private void VerityData()
        {
            if (UpdateCode != VersionCode || CouponsModels.Count == 0)
            {
                CouponsModels.Clear();
                InitCouponsData();
            }
            GetCustomActivity();
            VersionCode = UpdateCode;
            // Subscribes every coupon so that its status changes trigger CouponsStatusChanged and
            // a save.
            CouponsModels.ToList().ForEach(c =>
            {
                c.PropertyChanged += Coupons_PropertyChanged;

            });
            // Marks the data dirty so the merged list, with its new VersionCode, is written by the
            // save thread.
            Save();
        }
        /// <summary>
        /// Filters on the four status properties only. Countdown digits change on every tick, and
        /// saving on each of those would rewrite the file constantly.
        /// </summary>
        private void Coupons_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CanBeShown" || e.PropertyName == "CanBePickup" || e.PropertyName == "IsExpired"
                || e.PropertyName == "IsPickedUp")
            {
                CouponsStatusChanged?.Invoke();
                Save();

            }
        }
        /// <summary>
        /// Builds the single built-in coupon, a full-reduction coupon whose values depend on the
        /// platform: threshold 100 with 30 off on TabletPC, otherwise threshold 70 with 20 off.
        /// IsSave is true so that GetCustomActivity keeps it when it strips downloaded coupons.
        /// </summary>
        private void InitCouponsData()
        {
            //default
            FullReductionCouponsModel fullReductionCouponsModel = null;
            if (UserAccountHelper.CurrentPlatform == CommonLibrary.Enums.DataServicesPlatform.TabletPC)
            {
                fullReductionCouponsModel = new FullReductionCouponsModel()
                {
                    VipCouponType = VipCouponType.PersonalVIPCoupon,
                    ThresholdAmount = 100,
                    IsStackable = false,
                    DiscountAmount = 30,
                    IsSave = true
                };
            }
            else
            {
                fullReductionCouponsModel = new FullReductionCouponsModel()
                {
                    VipCouponType = VipCouponType.PersonalVIPCoupon,
                    ThresholdAmount = 70,
                    IsStackable = false,
                    DiscountAmount = 20,
                    IsSave = true
                };

            }
            CouponsModels.Add(fullReductionCouponsModel);
        }

        #region Save
        /// <summary>
        /// Dirty flag shared between the UI-side callers of Save and the save thread. It is cleared
        /// only after a write succeeds, so a failed write is retried on the next poll.
        /// </summary>
        private bool HaveChange { get; set; }
        /// <summary>
        /// 加载配置
        /// </summary>
        /// <returns></returns>
        private static CouponsConfig LoadConfigFromXML()
        {
            if (File.Exists(ConfigFilePath))
            {
                try
                {
                    string xmlText = string.Empty;
                    string fileText = File.ReadAllText(ConfigFilePath, Encoding.UTF8);
                    if (fileText.Contains("CouponsBaseModel"))
                    {
                        xmlText = fileText;
                    }
                    else
                    {
                        xmlText = MD5EncryptEx.Decrypt(fileText);

                    }
                    using (MemoryStream fs = new MemoryStream(Encoding.UTF8.GetBytes(xmlText)))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(CouponsConfig));
                        CouponsConfig config = (CouponsConfig)serializer.Deserialize(fs);
                        // Rebuilds defaults if needed, merges downloaded coupons and attaches
                        // handlers before the instance is handed out.
                        config.VerityData();

                        return config;
                    }
                }
                catch (Exception)
                {
                    CouponsConfig couponsConfig = new CouponsConfig();
                    couponsConfig.VerityData();
                    couponsConfig.Save();
                    return couponsConfig;
                }
            }
            else
            {
                CouponsConfig couponsConfig = new CouponsConfig();
                couponsConfig.VerityData();
                couponsConfig.Save();
                return couponsConfig;

            }
        }

        /// <summary>
        /// Only flags the data as changed. The actual write happens on the save thread within about
        /// a second.
        /// </summary>
        private void Save()
        {
            HaveChange = true;
        }

        /// <summary>
        /// Runs a background thread for the life of the process that checks HaveChange each second.
        /// When it is set, the thread serializes this instance to the config path, reads the
        /// written XML back and overwrites the file with MD5EncryptEx.Encrypt of that text.
        /// Exceptions are swallowed, so HaveChange stays set and the write is tried again.
        /// </summary>
        private void AsynSave()
        {
            Thread thread = new Thread(() =>
            {

                while (true)
                {
                    if (HaveChange)
                    {
                        try
                        {
                            // Creates the folder under the application-data path if it is missing;
                            // File.Create would fail without it.
                            Directory.CreateDirectory(CurrentPah);
                            XmlSerializer serializer = new XmlSerializer(typeof(CouponsConfig));
                            using (Stream sw = System.IO.File.Create(ConfigFilePath))
                            {
                                serializer.Serialize(sw, this);
                            }
                            string encrypteText = MD5EncryptEx.Encrypt(File.ReadAllText(ConfigFilePath, Encoding.UTF8));
                            File.WriteAllText(ConfigFilePath, encrypteText);
                            HaveChange = false;
                        }
                        catch (Exception)
                        {
                        }
                    }

                    Thread.Sleep(1000);
                }

            })
            { IsBackground = true, Name = "ObservaSaveThread" };
            thread.Start();

        }

        #endregion
        /// <summary>
        /// Recomputes pickup, expiry, visibility and countdown for each coupon. ToList iterates a
        /// snapshot, so the loop is not affected if the collection is replaced or changed
        /// meanwhile.
        /// </summary>
        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            CouponsModels.ToList().ForEach(c => c.CheckCouponsState());
        }
        /// <summary>
        /// Drops every coupon with IsSave false, meaning those merged from an earlier download, so
        /// downloaded coupons do not pile up across runs. It then fetches the platform-specific
        /// list and the enterprise VIP list and merges both. An exception here leaves the
        /// collection as filtered so far.
        /// </summary>
        private void GetCustomActivity()
        {
            //获取活动
            try
            {
                List<CouponsBaseModel> couponslist = CouponsModels.ToList();
                couponslist.RemoveAll(x => x.IsSave == false);
                // Replaces the collection object instead of removing items in place, so anything
                // bound to the old collection no longer sees later changes.
                CouponsModels = new ObservableCollection<CouponsBaseModel>(couponslist);
                string result = string.Empty;


                if (UserAccountHelper.IsPutPlatform)
                {
                    if (IsBDSemPickManually() == 1)
                    {
                        result = GetHtmlStr(QiNiuYun_Coupon_EvritraIntermodal);
                    }

                    else
                    {
                        result = GetHtmlStr(QiNiuYun_Coupon_EvritraIntermodal_V5_0);
                    }
                }

                else
                {
                    result = GetHtmlStr(QiNiuYun_Coupon_Other);
                }
                GetCouponInfo(result);
                GetCouponInfo(GetHtmlStr(QiNiuYun_EnterpriseVip_Coupon));
            }

            catch (Exception)
            { }


        }

        /// <summary>
        /// Parses one downloaded list in the CouponsConfig XML format, drops
        /// anniversary-celebration coupons and inserts the rest at the front. Each item goes to
        /// index 0, so a list of A then B ends up as B, A, followed by the existing coupons. An
        /// empty or whitespace result is ignored.
        /// </summary>
        private void GetCouponInfo(string result)
        {
            if (!string.IsNullOrWhiteSpace(result))
            {
                using (MemoryStream fs = new MemoryStream(Encoding.UTF8.GetBytes(result)))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(CouponsConfig));
                    CouponsConfig campaign = (CouponsConfig)serializer.Deserialize(fs);
                    List<CouponsBaseModel> coupons = campaign.CouponsModels.ToList();
                    coupons.RemoveAll(x => x.ActivityType == ActivityEnum.AnniversaryCelebration);
                    foreach (var item in coupons)
                    {
                        CouponsModels.Insert(0, item);
                    }
                }
            }
        }

        /// <summary>
        /// 从HTTP获取活动
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public string GetHtmlStr(string url)
        {
            string ret = string.Empty;
            try
            {
                if (!String.IsNullOrEmpty(url))
                {
                    System.Net.WebRequest request = System.Net.WebRequest.Create(url);
                    request.Timeout = 10000;
                    System.Net.WebResponse myResponse = request.GetResponse();
                    System.IO.Stream respStream = myResponse.GetResponseStream();

                    System.IO.StreamReader reader = new System.IO.StreamReader(respStream, System.Text.Encoding.UTF8);
                    ret = reader.ReadToEnd();
                    reader.Close();
                    respStream.Close();
                    myResponse.Close();
                }
            }
            catch (Exception)
            { }

            return ret;
        }

        /// <summary>
        /// Returns 1 when UserAccountHelper.IsPutPlatform is true and 0 otherwise.
        /// </summary>
        public static int IsBDSemPickManually()
        {
            int toggleType = 0;

            if (UserAccountHelper.IsPutPlatform)
            {
                toggleType = 1;

            }
            return toggleType;

        }

        /// <summary>
        /// Guards the lazy creation in GetInstance.
        /// </summary>
        private static object locker = new object();


    }

    /// <summary>
    /// Base for one coupon. It carries its pickup window, its validity window after pickup and its
    /// status flags, and it raises PropertyChanged so that CouponsConfig and bindings can react.
    /// CheckCouponsState is the single entry point that recomputes the derived status and countdown
    /// from the current time.
    /// </summary>
    public abstract class CouponsBaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// 优惠券是否是个人VIP或者企业VIP拥有的
        /// </summary>
        public VipCouponType VipCouponType { get; set; }
        /// <summary>
        /// 是否是商业活动
        /// </summary>
        public bool IsSave { get; set; }
        /// <summary>
        /// 优惠券可领取周期类型
        /// </summary>
        public CouponsPeriod AvaliablePickupPeriodType { get; set; } = CouponsPeriod.TwoDays;

        /// <summary>
        /// Defaults to the moment of construction, and the end defaults to two days later, so a new
        /// coupon starts with an open pickup window.
        /// </summary>
        private DateTime avaliablePickUpStartTime = DateTime.Now;
        /// <summary>
        /// 优惠券可领取开始日期
        /// </summary>
        public DateTime AvaliablePickUpStartTime
        {
            get { return avaliablePickUpStartTime; }
            set
            {
                avaliablePickUpStartTime = value;
                if (CouponDeadline == CouponDeadlineType.FixedTime)
                {
                    // With a fixed deadline, setting the start also moves the end to start plus
                    // the integer value of AvaliablePickupPeriodType, taken as hours. This keeps
                    // the end at or after the start, which the end setter requires.
                    AvaliablePickUpEndTime = avaliablePickUpStartTime.AddHours((int)AvaliablePickupPeriodType);

                }
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 优惠券可领取结束日期 ，且小于等于生效开始日期
        /// </summary>
        private DateTime avaliablePickUpEndTime = DateTime.Now.AddDays(2);

        public DateTime AvaliablePickUpEndTime
        {
            get { return avaliablePickUpEndTime; }
            set
            {
                // Rejects an end earlier than the start. Any code that sets both must set the
                // start first or keep the end later than it.
                if (AvaliablePickUpStartTime > value)
                {
                    throw new ArgumentOutOfRangeException("优惠券可领取开始日期不能大于截止日期");
                }
                avaliablePickUpEndTime = value;
                OnPropertyChanged();

            }
        }
        /// <summary>
        /// 优惠券生效周期类型
        /// </summary>
        public CouponsPeriod EffectivePeriodType { get; set; } = CouponsPeriod.TwoDays;

        /// <summary>
        /// 截止日期周期类型
        /// </summary>
        public CouponDeadlineType CouponDeadline { get; set; } = CouponDeadlineType.FixedTime;

        private DateTime effectiveDate = DateTime.Now;
        /// <summary>
        /// 优惠券生效开始日期
        /// </summary>
        public DateTime EffectiveDate
        {
            get { return effectiveDate; }
            set
            {
                effectiveDate = value;
                if (CouponDeadline == CouponDeadlineType.FixedTime)
                {
                    // With a fixed deadline, ExpireDate becomes the effective date plus the
                    // integer value of EffectivePeriodType in hours. PickUp relies on this to
                    // start the validity period at pickup time.
                    ExpireDate = value.AddHours((int)EffectivePeriodType);
                }
                OnPropertyChanged();
            }
        }

        private DateTime expireDate = DateTime.Now.AddDays(2);
        /// <summary>
        /// 优惠券失效日期且大于等于生效开始日期
        /// </summary>
        public DateTime ExpireDate
        {
            get { return expireDate; }
            set
            {
                // Compares against the backing field, so an expiry earlier than the current
                // effective date throws.
                if (effectiveDate > value)
                {
                    throw new ArgumentOutOfRangeException("优惠券生效日期不能大于失效日期");
                }
                expireDate = value;
                OnPropertyChanged();
            }
        }

        private double thresholdAmount = 0;
        /// <summary>
        /// 优惠券使用界限金额
        /// </summary>
        public double ThresholdAmount
        {
            get { return thresholdAmount; }
            set
            {
                // Clamps zero and negative values to 0; for example -5 is stored as 0, which
                // CouponsTitle shows as no threshold.
                if (value <= 0)
                {
                    thresholdAmount = 0;
                }
                else
                {
                    thresholdAmount = value;
                }
                OnPropertyChanged();
            }
        }
        private bool isStackable = false;
        /// <summary>
        /// 优惠券是否可叠加使用
        /// </summary>
        public bool IsStackable
        {
            get { return isStackable; }
            set
            {
                isStackable = value;
                OnPropertyChanged();
            }
        }
        private bool isAutoPickUp = false;
        /// <summary>
        /// 优惠券是否自动领取
        /// </summary>
        public bool IsAutoPickUp
        {
            get { return isAutoPickUp; }
            set
            {
                isAutoPickUp = value;
                OnPropertyChanged();
            }
        }
        private bool isPickedUp = false;
        /// <summary>
        /// 优惠券是否已经被领取
        /// </summary>
        public bool IsPickedUp
        {
            // An auto-pickup coupon always reports as picked up, whatever the stored flag holds.
            // The stored value is still what gets compared and raised in the setter.
            get { if (IsAutoPickUp) return true; return isPickedUp; }
            set
            {
                // The setters of the status flags raise PropertyChanged only on an actual change.
                // This matters because each raise triggers a save in CouponsConfig and the timer
                // sets these values on every tick.
                if (isPickedUp != value)
                {
                    isPickedUp = value;
                    OnPropertyChanged();
                }
            }
        }
        private bool isExpired = false;
        /// <summary>
        /// 优惠券是否已经失效
        /// </summary>
        public bool IsExpired
        {
            get { return isExpired; }
            set
            {
                if (isExpired != value)
                {
                    isExpired = value;
                    OnPropertyChanged();
                }
            }
        }
        private bool canBePickup = true;
        /// <summary>
        /// 优惠券是否可被领取
        /// </summary>
        public bool CanBePickup
        {
            get { return canBePickup; }
            set
            {
                if (canBePickup != value)
                {
                    canBePickup = value;
                    OnPropertyChanged();
                }
            }
        }
        private bool canBeShown = true;
        /// <summary>
        /// 优惠券是否可被显示
        /// </summary>
        public bool CanBeShown
        {
            get { return canBeShown; }
            set
            {
                if (canBeShown != value)
                {
                    canBeShown = value;
                    OnPropertyChanged();
                }
            }
        }
        private ActivityEnum activityType;

        public ActivityEnum ActivityType
        {
            get { return activityType; }
            set
            {
                if (activityType != value)
                {
                    activityType = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Computed text with no setter. Nothing here raises a change for it when ThresholdAmount
        /// changes.
        /// </summary>
        public string CouponsTitle
        {
            get
            {
                if (ThresholdAmount > 0)
                    return string.Format("优惠券-满{0}可用", ThresholdAmount);
                else
                    return "优惠券-无门槛使用";
            }
        }
        public string CountdownTitle
        {
            get
            {
                if (IsPickedUp)
                    return "使用倒计时";
                else return "领取倒计时";
            }
        }
        public string StackableText
        {
            get
            {
                if (!IsStackable)
                    return "不可与其他优惠券叠加使用";
                else return "可与其他优惠券叠加使用";
            }
        }
        /// <summary>
        /// The four countdown fields hold zero-padded text written by CaculateRemaindTime: hours,
        /// minutes, seconds and milliseconds when less than two days remain, otherwise days, hours,
        /// minutes and seconds.
        /// </summary>
        private string firstNum = "0";
        public string FirstNum
        {
            get { return firstNum; }
            set
            {
                if (firstNum != value)
                {
                    firstNum = value;
                    OnPropertyChanged();

                }
            }
        }
        private string secondNum = "0";
        public string SecondNum
        {
            get { return secondNum; }
            set
            {
                if (secondNum != value)
                {
                    secondNum = value;
                    OnPropertyChanged();

                }
            }
        }
        private string thirdNum = "0";

        public string ThirdNum
        {
            get { return thirdNum; }
            set
            {
                if (thirdNum != value)
                {
                    thirdNum = value;
                    OnPropertyChanged();

                }
            }
        }
        private string fourthNum = "0";

        public string FourthNum
        {
            get { return fourthNum; }
            set
            {
                if (fourthNum != value)
                {
                    fourthNum = value;
                    OnPropertyChanged();

                }
            }
        }

        public abstract CouponsType CouponsType { get; }

        /// <summary>
        /// 由消费者领取
        /// </summary>
        public void PickUp()
        {
            if (CanBePickup)
            {
                IsPickedUp = true;
                CanBePickup = false;
                EffectiveDate = DateTime.Now;
                OnPropertyChanged("CountdownTitle");
            }

        }
        internal virtual double CaculateDiscount(double price)
        {
            return 0;
        }
        /// <summary>
        /// The order is required: pickup state is settled first, expiry depends on IsPickedUp,
        /// visibility depends on the IsExpired just computed, and the countdown is only updated for
        /// shown coupons.
        /// </summary>
        internal void CheckCouponsState()
        {
            CheckCouponsCanBePickupState();
            CheckCouponsExpireState();
            CheckCouponsCanBeShownState();
            CaculateRemaindTime();

        }


        /// <summary>
        /// Pickup is open only when the coupon is not yet picked up and now falls within the pickup
        /// window, start inclusive and end exclusive.
        /// </summary>
        private void CheckCouponsCanBePickupState()
        {
            if (IsPickedUp)
            {
                CanBePickup = false;
                return;
            }
            var currenttime = DateTime.Now;
            if (currenttime < AvaliablePickUpStartTime)
            {
                CanBePickup = false;
                return;
            }
            if (currenttime >= AvaliablePickUpEndTime)
            {
                CanBePickup = false;
                return;
            }
            CanBePickup = true;
        }

        /// <summary>
        /// Expiry is tracked only after pickup; an unpicked coupon keeps its previous IsExpired
        /// value.
        /// </summary>
        private void CheckCouponsExpireState()
        {
            if (!IsPickedUp)
                return;
            var currenttime = DateTime.Now;
            if (ExpireDate < currenttime)
            {

                IsExpired = true;
                return;
            }

            IsExpired = false;
        }

        /// <summary>
        /// A coupon is shown only when it is not expired and now is inside the pickup window. This
        /// also applies after pickup, so a picked-up coupon is hidden once its pickup window ends,
        /// even before ExpireDate.
        /// </summary>
        private void CheckCouponsCanBeShownState()
        {

            if (IsExpired)
            {
                CanBeShown = false;
                return;
            }
            var now = DateTime.Now;
            if (avaliablePickUpEndTime < now)
            {
                CanBeShown = false;
                return;
            }
            if (avaliablePickUpStartTime > now)
            {
                CanBeShown = false;
                return;
            }
            CanBeShown = true;

        }

        /// <summary>
        /// Counts down to the pickup start, the pickup end, or after pickup to ExpireDate. For
        /// example, 1 day 3 h 5 min 7 s 250 ms remaining is below two days, so the hours fold to 27
        /// and the fields become "27", "05", "07", "250". With 3 days 4 h remaining the fields
        /// become "03", "04" and then minutes and seconds.
        /// </summary>
        private void CaculateRemaindTime()
        {
            if (!CanBeShown)
                return;
            DateTime targetTime;
            if (DateTime.Now < AvaliablePickUpStartTime)
                targetTime = AvaliablePickUpStartTime;
            else targetTime = AvaliablePickUpEndTime;
            if (IsPickedUp)
                targetTime = ExpireDate;
            DateTime currenttime = DateTime.Now;

            var target = targetTime - currenttime;
            var day = target.Days;
            var hour = target.Hours;
            var minute = target.Minutes;
            var second = target.Seconds;
            var mill = target.Milliseconds;
            if (day < 2)
            {
                hour = hour + day * 24;
                FirstNum = $"{hour:D2}";
                SecondNum = $"{minute:D2}";
                ThirdNum = $"{second:D2}";
                FourthNum = $"{mill:D3}";
            }
            else
            {
                FirstNum = $"{day:D2}";
                SecondNum = $"{hour:D2}";
                ThirdNum = $"{minute:D2}";
                FourthNum = $"{second:D2}";
            }
        }
    }

    /// <summary>
    /// Coupon that subtracts a fixed amount from the price.
    /// </summary>
    public class FullReductionCouponsModel : CouponsBaseModel
    {
        private double discountAmount = 0;
        /// <summary>
        /// 减免金额
        /// </summary>
        public double DiscountAmount
        {
            get { return discountAmount; }
            set
            {
                // Negative amounts are ignored and leave the previous value in place.
                if (value < 0)
                {
                    return;
                }
                discountAmount = value;
                OnPropertyChanged();
            }
        }

        public override CouponsType CouponsType => CouponsType.FullReduction;


        /// <summary>
        /// Returns the price after the reduction, for example 100 - 30 = 70. The threshold is not
        /// checked here, and the result is not floored at zero.
        /// </summary>
        internal override double CaculateDiscount(double price)
        {
            return price - DiscountAmount;
        }
    }

    /// <summary>
    /// Coupon that multiplies the price by a rate. The default rate of 1 leaves the price
    /// unchanged.
    /// </summary>
    public class DiscountCouponsModel : CouponsBaseModel
    {
        private double discountRate = 1;
        /// <summary>
        /// 折扣比率,按原比例0.x格式填写
        /// </summary>
        public double DiscountRate
        {
            get { return discountRate; }
            set
            {
                // Values above 1 are ignored and the previous rate is kept; zero and negative
                // values are accepted.
                if (value > 1)
                {
                    return;
                }
                discountRate = value;
                OnPropertyChanged();
            }
        }

        public override CouponsType CouponsType => CouponsType.Discount;

        /// <summary>
        /// Returns the discounted price, for example 100 * 0.8 = 80.
        /// </summary>
        internal override double CaculateDiscount(double price)
        {
            return price * DiscountRate;
        }
    }
}
