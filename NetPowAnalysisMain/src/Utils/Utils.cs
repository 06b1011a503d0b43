/*
 * Static file-system helpers. They resolve and create folders under the user's roaming application
 * data folder, overwrite text files, add a folder access rule and parse enum names.
 * CreatReportSavePath relies on CreateFileDirectoryIfNeed, which relies on GetRootFolder.
 */
using System;
using System.IO;
using System.Management;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;

namespace NetPowAnalysisMain.Utils
{
    public static class Utils
    {
        private static readonly string AppName = "PDFConvert";
        /// <summary>
        /// Enum.Parse accepts an exact, case-sensitive name or a numeric string. It throws
        /// ArgumentException for an unknown name and when T is not an enum type.
        /// </summary>
        public static T ToEnum<T>(this string str)
        {
             return (T)Enum.Parse(typeof(T), str);
        }
        /// <summary>
        /// 获取要保存的报告绝对路径
        /// </summary>
        /// <param name="fileName">文件名称</param>
        /// <param name="foderName">文件父级名称</param>
        /// <returns></returns>
        public static string CreatReportSavePath(string fileName, string foderName)
        {
            string foderPath = CreateFileDirectoryIfNeed(foderName);

            if (string.IsNullOrEmpty(fileName))
            {
                return "";
            }
            return Path.Combine(foderPath, fileName);
        }

        /// <summary>
        /// 在应用数据目录下创建文件夹
        /// </summary>
        /// <param name="directoryName"></param>
        /// <returns>返回可用的文件路径</returns>
        public static string CreateFileDirectoryIfNeed(string directoryName)
        {
            string folderPath = Utils.GetRootFolder();
            if (!string.IsNullOrEmpty(directoryName))
            {
                folderPath = Path.Combine(folderPath, directoryName);
            }
            //添加的文件夹

            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            return folderPath;
        }

        /// <summary>
        /// Joins the roaming ApplicationData folder with \PDFConvert; nothing is created here.
        /// </summary>
        public static string GetRootFolder()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + AppName;
        }
        /// <summary>
        /// 向一个文件写入文本数据
        /// </summary>
        /// <param name="filePath">文件名 带后缀</param>
        /// <param name="txtConteng">文本内容；如果想覆盖数据，记得先删除原有报告，或者之前文件打印文件已经关闭</param>
        public static void TxtFileOverwrite(string filePath, string txtConteng)
        {
            try
            {
                //创建文件，如果文件存已存在，则将存档原内容标记为待删除，再新建文件
                using (FileStream fs1 = new FileStream(filePath, FileMode.Create))//文件覆盖写
                {
                    byte[] bytesArray = Encoding.Default.GetBytes(txtConteng);
                    fs1.Write(bytesArray, 0, bytesArray.Length);//文件覆盖写
                    fs1.Flush();
                    fs1.Close();
                }
            }
            catch (Exception e)
            {

               
            }

        }
        //添加安全控制
        public static bool AddSecurityControll2Folder(string dirPath)
        {
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(dirPath);
                DirectorySecurity dirSecurity = dirInfo.GetAccessControl(AccessControlSections.Access);
                InheritanceFlags inherits = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;//继承标志，这里的设置表示该规则由其子目录和文件继承
                FileSystemAccessRule currentUserFileSystemAccessRule = new FileSystemAccessRule(WindowsIdentity.GetCurrent().User, FileSystemRights.FullControl, inherits, PropagationFlags.None, AccessControlType.Allow);//添加访问规则，该规则表示当前用户对指定文件夹完全控制的权限
                bool modified;
                dirSecurity.ModifyAccessRule(AccessControlModification.Add, currentUserFileSystemAccessRule, out modified);
                dirInfo.SetAccessControl(dirSecurity);
                return modified;
            }
            catch (Exception e)
            {

                return false;
            }
        }
    }
}
