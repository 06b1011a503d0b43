/*
 * Reads one property value from a WMI class by building a WQL SELECT query and returning the first
 * non-null result.
 */
using System.Management;

namespace NetPowAnalysisMain.Utils
{
    public class WMIReader
    {
        /// <summary>
        /// 根据WMI参数读取一条数据属性
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="wmiScope">路径</param>
        /// <param name="wmiObjName">类名</param>
        /// <param name="wmiObjProperty">类属性字段名</param>
        /// <param name="condition">筛选条件</param>
        public T ReadByWMI<T>(string wmiScope, string wmiObjName, string wmiObjProperty, string condition = null)
        {
            string query = string.IsNullOrWhiteSpace(condition) ?
                "Select " + wmiObjProperty + " FROM " + wmiObjName : "Select " + wmiObjProperty + " FROM " + wmiObjName + " where " + condition;

            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(wmiScope, query))
            using (ManagementObjectCollection results = searcher.Get())
            {
                T result;
                result = default(T);
                foreach (ManagementObject mng in results)
                {
                    object obj = mng[wmiObjProperty];
                    if (obj != null)
                    {
                        result = (T)obj;
                        mng.Dispose();
                        return result;
                    }
                    mng.Dispose();
                }
                return result;
            }
        }
    }
}
