/*
 * Store of uploads that failed, kept per calendar day. Each day has one UTF-8 text file under
 * GetRootFolder()\UploadFail, named by the date, with one JSON message per line. PostClient adds a
 * message after a failed first send, reads today's messages back when it starts, and removes one
 * by its exact text once a resend succeeds. Every access holds one lock, since uploads run in
 * parallel tasks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace NetPowAnalysisMain.Utils
{
    public static class DBHelper
    {
        private const string folderName = "UploadFail";
        private static readonly object fileLock = new object();

        /// <summary>
        /// Today's file, e.g. ...\PDFConvert\UploadFail\2024-05-01.txt; the folder is created if
        /// needed.
        /// </summary>
        private static string TodayFile()
        {
            return Utils.CreatReportSavePath(DateTime.Now.ToString("yyyy-MM-dd") + ".txt", folderName);
        }

        /// <summary>
        /// Today's stored messages in the order they were stored; empty when there are none.
        /// </summary>
        public static string[] GetUploadFailStringForToday()
        {
            lock (fileLock)
            {
                string path = TodayFile();
                if (!File.Exists(path))
                {
                    return new string[0];
                }
                return File.ReadAllLines(path, Encoding.UTF8).Where(v => v.Length > 0).ToArray();
            }
        }

        /// <summary>
        /// Adds one message to today's file. Newtonsoft writes it on one line.
        /// </summary>
        public static void SetUploadFailString(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            lock (fileLock)
            {
                File.AppendAllText(TodayFile(), json + Environment.NewLine, Encoding.UTF8);
            }
        }

        /// <summary>
        /// Removes every line of today's file that equals json.
        /// </summary>
        public static void DeleteUploadFailString(string json)
        {
            lock (fileLock)
            {
                string path = TodayFile();
                if (!File.Exists(path))
                {
                    return;
                }
                List<string> lines = File.ReadAllLines(path, Encoding.UTF8).Where(v => v.Length > 0 && v != json).ToList();
                File.WriteAllLines(path, lines, Encoding.UTF8);
            }
        }
    }
}
