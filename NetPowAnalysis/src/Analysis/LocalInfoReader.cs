/*
 * Collects hardware, OS, network and locale details once per process and exposes them as read-only
 * properties. The data comes from WMI queries, the registry, network interfaces and the current
 * culture. Instance creates the object and runs ReadInfo on first access, so the first caller pays
 * the whole cost. Later calls return the stored values. Most reads swallow errors, leaving a
 * property null, empty or zero instead of throwing.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace NetPowAnalysis.Analysis
{
    public class LocalInfoReader
    {
        static LocalInfoReader localInfoReader;
        private LocalInfoReader() { }

        /// <summary>
        /// Created lazily with no locking. ReadInfo runs inside this getter, so values never change
        /// after the first access.
        /// </summary>
        public static LocalInfoReader Instance
        {
            get
            {
                if (localInfoReader == null)
                {
                    localInfoReader = new LocalInfoReader();
                    localInfoReader.ReadInfo();
                }
                return localInfoReader;
            }
        }

        /// <summary>
        /// Comes from GetMacByNetworkInterface, which can fall back to the BIOS UUID. So this is
        /// not always a MAC address.
        /// </summary>
        public string MACAddress { get; private set; }
        public string IPAddress { get; private set; }
        public string TimeZone { get; private set; }
        public string Language { get; private set; }
        public string Country { get; private set; }
        public long UpdateTime { get; private set; }
        public long InstallTime { get; private set; }

        /// <summary>
        /// 设备类型
        /// </summary>
        public string Category { get { return "desk"; } }

        /// <summary>
        /// 操作系统
        /// </summary>
        public string OS { get { return "Windows"; } }

        /// <summary>
        /// 操作系统版本
        /// </summary>
        public string OSVersion { get; private set; }

        /// <summary>
        /// 设备厂商
        /// </summary>
        public string DeviceBrand { get; private set; }

        /// <summary>
        /// 设备型号       
        /// </summary>
        public string DeviceModels { get; private set; }

        /// <summary>
        /// 物理内存大小
        /// </summary>
        public string PhysicalMemory { get; private set; }

        /// <summary>
        /// 屏幕高
        /// </summary>
        public int ScreenHeight { get; private set; }

        /// <summary>
        /// 屏幕宽
        /// </summary>
        public int ScreenWidth { get; private set; }

        /// <summary>
        /// 屏幕分辨率
        /// </summary>
        public string ScreenResolution { get; private set; }
        /// <summary>
        /// Text of Guid.xml in the temp folder if that file exists; otherwise null.
        /// </summary>
        public string Guid { get; private set; }
        public string Uuid { get; private set; }
        public string MachineGUID { get; private set; }

        /// <summary>
        /// CPUID
        /// </summary>
        public string CpuId { get; set; }

        /// <summary>
        /// Builds "Select prop FROM obj", with " where cond" added when a condition is given. It
        /// returns the first non-null value cast to T. The cast is an unboxing, so T must match the
        /// WMI type exactly: asking for long instead of UInt64 throws InvalidCastException and
        /// returns 0. If nothing is found, or the query or cast fails, it returns default(T).
        /// </summary>
        private T ReadByWMI<T>(string wmiScope, string wmiObjName, string wmiObjProperty, string condition = null)
        {
            string query = string.IsNullOrWhiteSpace(condition) ?
                            "Select " + wmiObjProperty + " FROM " + wmiObjName :
                            "Select " + wmiObjProperty + " FROM " + wmiObjName + " where " + condition;
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(wmiScope, query))
                using (ManagementObjectCollection results = searcher.Get())
                {
                    T result = default(T);
                    foreach (ManagementObject mo in results)
                    {
                        object obj = mo[wmiObjProperty];
                        if (null != obj)
                        {
                            result = (T)obj;
                            mo.Dispose();

                            return result;
                        }
                        mo.Dispose();
                    }
                    return result;
                }
            }
            catch (ManagementException)
            {
                Console.WriteLine("查询失败");
                return default(T);
            }
            catch (System.InvalidCastException)
            {
                Console.WriteLine("转换值失败");
                return default(T);
            }
        }

        private void ReadInfo()
        {
            string manufacturer = ReadByWMI<string>("root\\cimv2", "Win32_Computersystem", "Manufacturer", null);
            string model = ReadByWMI<string>("root\\cimv2", "Win32_Computersystem", "Model", null);
            UInt64 totalMemory = ReadByWMI<UInt64>("root\\cimv2", "Win32_Computersystem", "TotalPhysicalMemory", null);

            // If no monitor reports a value, these come back as 0 and ScreenHeight and ScreenWidth
            // become 0.
            uint screenHeight = ReadByWMI<UInt32>("root\\cimv2", "Win32_DesktopMonitor", "ScreenHeight", null);
            uint screenWidth = ReadByWMI<UInt32>("root\\cimv2", "Win32_DesktopMonitor", "ScreenWidth", null);

            // cultureName holds the UI culture name, e.g. "en-US", which becomes Country. timezone
            // holds the base UTC offset, e.g. "08:00:00", which ignores daylight saving time.
            string cultureName = System.Globalization.CultureInfo.CurrentUICulture.Name;
            string language = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            string timezone = System.TimeZoneInfo.Local.BaseUtcOffset.ToString();
            string version = ReadByWMI<string>("root\\cimv2", "Win32_OperatingSystem", "Version", null);
            string osArchitecture = ReadByWMI<string>("root\\cimv2", "Win32_OperatingSystem", "OSArchitecture", null);
            ReadByWMI<string>("root\\cimv2", "Win32_NetworkAdapterConfiguration", "MacAddress", "IPEnabled  = true and MacAddress is not null");
            // IPAddress is an array per adapter. Only the first entry of the first matching
            // adapter is used later.
            string[] ipAddress = ReadByWMI <string[]>("root\\cimv2", "Win32_NetworkAdapterConfiguration ", "IPAddress", "IPEnabled  = true and MacAddress is not null");

            MACAddress = GetMacByNetworkInterface();

            // Any error reading the file is ignored, and Guid keeps its previous value.
            if (File.Exists(Path.Combine(Path.GetTempPath(), "Guid.xml")))
            {                
                try
                {
                    Guid = File.ReadAllText(Path.Combine(Path.GetTempPath(), "Guid.xml"));
                }
                catch (Exception)
                {

                }
            }

            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(new SelectQuery("select * from Win32_ComputerSystemProduct")))
                {
                    foreach (ManagementBaseObject mbo in searcher.Get())
                    {
                        using (mbo)
                        {
                            // Only the first product is read. A null UUID makes ToString throw,
                            // which is swallowed and leaves Uuid null.
                            Uuid = mbo["UUID"].ToString();
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            MachineGUID = GetMachineGUID();
            CpuId = GetCPUId();

            if (ipAddress != null && ipAddress.Length > 0)
            {
                IPAddress = ipAddress[0];
            }

            // Stays null unless both parts were read. When both are present, the result looks like
            // "10.0.x-64-bit".
            if (version != null && osArchitecture != null)
            {
                OSVersion = version + "-" + osArchitecture;
            }

            TimeZone = timezone;
            Language = language;
            Country = cultureName;
            ScreenHeight = (int)screenHeight;
            ScreenWidth = (int)screenWidth;
            // Integer division to MiB first, then division by 1024.0 and rounding up. For example,
            // 17,079,869,440 bytes gives 16288 MiB, then 15.9, then "16GB".
            PhysicalMemory = Math.Ceiling(totalMemory / 1024UL / 1024UL / 1024.0) + "GB";
            DeviceModels = model;
            DeviceBrand = manufacturer;
        }

        /// <summary>
        /// Returns the ProcessorId of the first processor. It returns "" when there is none, or on
        /// any error, including a null value.
        /// </summary>
        public string GetCPUId()
        {
            try
            {
                var processorClass = new ManagementClass("Win32_Processor");
                var processors = processorClass.GetInstances();
                
                foreach (ManagementObject processor in processors)
                {
                    return processor.Properties["ProcessorId"].Value.ToString();
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }            
        }

        /// <summary>
        /// Reads MachineGuid under HKLM\SOFTWARE\Microsoft\Cryptography from the 64-bit registry
        /// view first, then the 32-bit view. "default" marks a missing value. A missing subkey
        /// makes OpenSubKey return null, and the NullReferenceException that follows ends in "".
        /// </summary>
        public string GetMachineGUID()
        {
            try
            {
                RegistryKey localMachineRegistry64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                RegistryKey localMachineRegistry32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                RegistryKey localKey64 = localMachineRegistry64.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography", RegistryKeyPermissionCheck.ReadSubTree);
                RegistryKey localKey32 = localMachineRegistry32.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography", RegistryKeyPermissionCheck.ReadSubTree);

                object guid64Object = localKey64.GetValue("MachineGuid", "default");
                object guid32Object = localKey32.GetValue("MachineGuid", "default");

                localKey64.Close();
                localKey32.Close();
                localMachineRegistry64.Close();
                localMachineRegistry32.Close();

                localKey64.Dispose();
                localKey32.Dispose();
                localMachineRegistry64.Dispose();
                localMachineRegistry32.Dispose();

                if (guid64Object != null && guid64Object.ToString() != "default")
                {
                    return guid64Object.ToString();
                }
                else if (guid32Object != null && guid32Object.ToString() != "default")
                {
                    return guid32Object.ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Takes the first adapter that is up and whose address prefix is not in the list.
        /// BitConverter writes uppercase hex, and dashes are turned into colons, giving e.g.
        /// "00:1A:2B:3C:4D:5E".
        /// </summary>
        public string GetMacByNetworkInterface()
        {
            string mac = string.Empty;
            try
            {

                NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();

                // Each entry is compared against the first six hex digits, the first three bytes,
                // of the formatted address.
                string[] vmAddressMasks = new string[]
                {
                    "000569", "000C29", "005056", "001C14", "001C42", "0003FF", "000F4B", "00163E", "080027"
                };

                foreach (NetworkInterface adapter in nics)
                {
                    if (adapter.OperationalStatus == OperationalStatus.Up)
                    {
                        // An adapter with no physical address gives an empty string and is passed
                        // over.
                        mac = BitConverter.ToString(adapter.GetPhysicalAddress().GetAddressBytes()).Replace("-", ":");

                        if (!string.IsNullOrEmpty(mac))
                        {
                            string macPrefix = mac.Replace(":", "").Substring(0, 6);

                            if (!vmAddressMasks.Contains(macPrefix))
                            {
                                break;
                            }

                            // Cleared so that, if every adapter that is up matches the list, the
                            // UUID fallback below runs.
                            mac = string.Empty;
                        }
                    }
                }

                // The BIOS UUID then stands in for the MAC and is sent wherever MACAddress is
                // used.
                if (string.IsNullOrEmpty(mac))
                {
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(new SelectQuery("select * from Win32_ComputerSystemProduct")))
                    {
                        foreach (ManagementBaseObject mbo in searcher.Get())
                        {
                            using (mbo)
                            {
                                mac = mbo["UUID"].ToString();
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Empty when nothing was found, or when an exception was swallowed.
            return mac;
        }
    }
}
