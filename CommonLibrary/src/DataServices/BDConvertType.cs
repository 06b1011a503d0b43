/*
 * Conversion types reported for the search-ad platforms (BaiduSEM, SEMHaoKan); the plug-in raises
 * Purchase when a paid order completes there.
 */
namespace CommonLibrary.DataServices
{
    public enum BDConvertType
    {
        Purchase
    }
}
