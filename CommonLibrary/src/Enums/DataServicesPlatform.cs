/*
 * Distribution channels the host is built for. Its name is sent as the channel (NetPowAnalysis) and picks
 * channel codes and prices (EasyPayPlug, EasyPay). Values start at 1: 0 is the unnamed default, which EasyPayPlug's
 * ChangedChannelName matches with case default(DataServicesPlatform).
 */
namespace CommonLibrary.Enums
{
    public enum DataServicesPlatform
    {
        OB = 1,
        VersionCompatible,
        VerderSoft,
        XMZuiRan,
        DomobPage,
        ALDO,
        BDMonitorAPK,
        BDMonitorPC,
        EvritraIntermodal,
        BaiduSEM,
        SEMHaoKan,
        TengjingPage,
        OneBoy2020PC,
        AldoPC,
        NwePCtencentPartner,
        Evritra,
        EvritraBd2,
        EvritraNewland,
        LY,
        TabletPC,
        HWLPC,
        HWLPC_PGC,
        Huawei,
        Kingsoft,
        Onlinedown,
        Tencent,
        AmazonPico,
        OneStoreAPP,
        Haer,
        Sf2,
        Bbk1,
        Bbk2,
        Bbk3,
        Bbk4,
        HsgzOrange,
        Wingoo,
        hyjt,
        礼品中心,
        拼图侠,
        阿里巴巴,
        软件助手,
        奇珍阁,
    }
}
