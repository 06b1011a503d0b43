/*
 * Queues analytics messages and uploads them from one background thread, which takes one message
 * at a time from a shared queue and starts a separate task for each. Post and FunctionSendPost add
 * to the queue under lockObj and signal autoReset. PostJsonString waits on that signal whenever
 * the queue is empty. Each task calls Send up to three times. Send sets the VIP state, merges
 * extra user fields, gzips the JSON, posts it and also caches a copy locally. A first send that
 * fails is stored through DBHelper, and the constructor re-queues today's stored failures as
 * ReSend, so a later success removes them.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace NetPowAnalysisMain.Utils
{
    public class PostClient
    {

        public Action<string, string,long> SendMsgReport;
        /// <summary>
        /// File name and folder for the local copy of the latest report. CoverOrSaveStringToFile
        /// joins them under GetRootFolder, giving
        /// ApplicationData\PDFConvert\ReportLocation\ReportLocation.json.
        /// </summary>
        public const string currentReports = "ReportLocation.json";
        public const string currentReportsFoderName = "ReportLocation";
        /// <summary>
        /// Base address for every upload in Send; api is appended as the request resource. The host
        /// may point it elsewhere.
        /// </summary>
        public static string url = "https://warehouse.example";
        private const string url1 = "http://203.0.113.37";
        private const string api = "/api/log/gzip/receive";

        /// <summary>
        /// Current VIP flag, updated by the "TrackVip" messenger registration. It is copied into
        /// UserInfo.IsVip at send time, so a stored message is resent with the flag as it is then,
        /// not as it was when queued.
        /// </summary>
        public bool ChangeVip { get; set; }
        private static PostClient instance;
        private static readonly object instanceLock = new object();
        private Thread postThread;
        /// <summary>
        /// Lazily creates the single instance on first access, under a lock so that concurrent
        /// first calls share one. Constructing it starts the post thread and queues stored
        /// failures, so that work happens on whichever call first touches Instance.
        /// </summary>
        public static PostClient Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new PostClient();
                    }
                }
                return instance;

            }
        }
        /// <summary>
        /// Decides what happens after an upload. FirstSend failures are stored and ReSend successes
        /// are deleted from storage. Health messages are neither stored nor deleted.
        /// </summary>
        public enum MsgKind
        {
            ReSend,
            FirstSend,
            Health
        }
        /// <summary>
        /// Worker loop of postThread. It never returns; as a background thread it ends when the
        /// process exits.
        /// </summary>
        private void PostJsonString()
        {
            while (true)
            {
                MsgModels.NetPowAnalysisParamModel sendMsg = null;
                MsgKind msgKind = MsgKind.FirstSend;
                // Only the dequeue is done under the lock, so callers of Post are not blocked
                // while a message is being sent.
                lock (lockObj)
                {
                    if (objMsg.Count > 0)
                    {
                        var queued = objMsg.Dequeue(); 
                        sendMsg = queued.Item2;
                        msgKind = queued.Item1;
                    }
                }
                if (sendMsg != null)
                {
                    // Each message gets its own task and the loop moves on at once. Several
                    // uploads can therefore run in parallel, and their order of arrival at the
                    // server may differ from queue order.
                    Task.Run(() =>
                    {
                        // The text as stored, taken before Send sets the VIP flag on the message.
                        string storedJson = JsonConvert.SerializeObject(sendMsg);
                        bool sendSuc = false;
                        // Up to three attempts with no delay between them. Send catches its own
                        // exceptions and returns false, so a throw counts as one failed attempt.
                        for (int i = 0; i < 3; i++)
                        {
                            sendSuc = Send(sendMsg);
                            if (sendSuc)
                            {
                                break;
                            }
                        }
                        // A resent message that now succeeded is removed from the failure store,
                        // identified by its JSON text as it was stored.
                        if (sendSuc && msgKind == MsgKind.ReSend)
                        {
                            DBHelper.DeleteUploadFailString(storedJson);
                        }
                        // Only first sends are stored on failure. A ReSend that fails again is
                        // neither stored again nor deleted, and a failed Health message is simply
                        // dropped.
                        if (!sendSuc && msgKind == MsgKind.FirstSend)
                        {
                            DBHelper.SetUploadFailString(JsonConvert.SerializeObject(sendMsg));
                        }
                    });
                }
                else
                {
                    // Sleeps until Post or FunctionSendPost calls Set. An AutoResetEvent stays
                    // signalled until a waiter consumes it, so a Set that lands between the empty
                    // check and this wait is not lost.
                    autoReset.WaitOne();
                }
            }
        }
        private object lockObj = new object();
        /// <summary>
        /// Created signalled, so the first WaitOne returns immediately and the loop checks the
        /// queue once more before blocking.
        /// </summary>
        private AutoResetEvent autoReset = new AutoResetEvent(true);
        /// <summary>
        /// Shared FIFO of pending messages, each paired with its MsgKind; every access holds
        /// lockObj.
        /// </summary>
        private Queue<Tuple<MsgKind, MsgModels.NetPowAnalysisParamModel>> objMsg = new Queue<Tuple<MsgKind, MsgModels.NetPowAnalysisParamModel>>();

        /// <summary>
        /// Stored failures are queued before the thread starts, so they are the first messages
        /// sent. An exception while loading them ends the loading; the thread and the messenger
        /// registration still start.
        /// </summary>
        public PostClient()
        {
            try
            {
                var unSendJson = DBHelper.GetUploadFailStringForToday();
                if (unSendJson.Length != 0)
                {
                    foreach (var item in unSendJson)
                    {
                        lock (lockObj)
                        {
                            var unSendModel = JsonConvert.DeserializeObject<MsgModels.NetPowAnalysisParamModel>(item, new MsgModels.StoredEventParamConverter());
                            objMsg.Enqueue(new Tuple<MsgKind, MsgModels.NetPowAnalysisParamModel>(MsgKind.ReSend, unSendModel));
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
            postThread = new Thread(PostJsonString) { IsBackground = true, Name = "PostThread" };
            postThread.Start();
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<bool>(this, "TrackVip", ChangeUserInfoVip, false);
        }
        public void ChangeUserInfoVip(bool isVip)
        {
            ChangeVip = isVip;
        }
        /// <summary>
        /// Makes one upload attempt. It returns true only when RestSharp reports a completed
        /// request with HTTP 200, IsSuccessful set and no error message. Every other outcome,
        /// thrown or not, is passed to NetPowAnalysisManager.ExceptionAction when one is set, and
        /// yields false.
        /// </summary>
        private bool Send(MsgModels.NetPowAnalysisParamModel msg)
        {
            bool ret = false;
            try
            {
                // Writes into the queued object itself, so these values stay on it across retries.
                // A null UserInfo makes every attempt fail through the catch.
                msg.UserInfo.IsVip = this.ChangeVip;
                msg.UserInfo.Type = "b";
                var client = new RestClient(url) { Timeout = 10000, ThrowOnAnyError = false };
                var request = new RestRequest(api);
                // The message is turned into a dictionary so extra user fields can be merged.
                // UserInfo is round-tripped through JSON to get a Dictionary<string, object>.
                // DataHandle.AddRange extends it with NetPowParamFactory.UserAngle, and it is
                // stored back under the same key.
                var msgMap=NetPowAnalysis.Utils.DataHandle.ObjectToMap(msg, false);
                msgMap.TryGetValue("UserInfo",out var userInfo);
                var userInfoMap=JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(userInfo));
               
                NetPowAnalysis.Utils.DataHandle.AddRange(userInfoMap, NetPowParamFactory.UserAngle);
                msgMap["UserInfo"] = userInfoMap;
                NetPowAnalysis.Utils.DataHandle.ChangeDicKey(msgMap);
                // The upload body is serialized here, before CoverOrSaveStringToFile replaces the
                // "ep" and "en" entries of msgMap, so those cache edits never reach the server.
                string msgJson = JsonConvert.SerializeObject(msgMap);
                Trace.WriteLine("PDFConverter:\r\n" + msgJson);
                CoverOrSaveStringToFile(msgMap);//缓存到指定目录
                // The gzipped UTF-8 JSON goes out as a multipart file part named "body" with an
                // empty file name.
                request.AddFileBytes("body", GZipCompressString(msgJson),"","multipart/form-data");
                var response = client.Execute<object>(request, Method.POST);
                if (response.ResponseStatus == ResponseStatus.Completed
                    && response.StatusCode == System.Net.HttpStatusCode.OK
                    && response.IsSuccessful
                    && string.IsNullOrEmpty(response.ErrorMessage))
                {
                    ret = true;
                }
                else
                {
                    NetPowAnalysisManager.ExceptionAction?.Invoke(new Exception(response.ErrorMessage));
                }
            }
            catch (Exception e)
            {
                NetPowAnalysisManager.ExceptionAction?.Invoke(e);
            }

            return ret;
        }
        /// <summary>
        /// Returns null for a null or empty string instead of compressing zero bytes; otherwise it
        /// gzips the string's UTF-8 bytes.
        /// </summary>
        public static byte[] GZipCompressString(string rawString)
        {
            if (string.IsNullOrEmpty(rawString) || rawString.Length == 0)
            {
                return null;
            }

            return Compress(Encoding.UTF8.GetBytes(rawString));
        }
        /// <summary>
        /// leaveOpen is true, so the MemoryStream is still readable after the gzip stream closes.
        /// Close must come before ToArray because it flushes the remaining compressed data and the
        /// gzip footer.
        /// </summary>
        public static byte[] Compress(byte[] rawData)
        {
            MemoryStream ms = new MemoryStream();
            GZipStream compressedzipStream = new GZipStream(ms, CompressionMode.Compress, true);
            compressedzipStream.Write(rawData, 0, rawData.Length);
            compressedzipStream.Close();
            return ms.ToArray();
        }
        /// <summary>
        /// Queues a message and, unless isSendPublicEvent is false, also a derived click message
        /// built by PostPublicEvent. The Health test matches any PageEventParamModel, including its
        /// AppLaunch and PurchaseVip subclasses, with EventName "page_event" and PageURL "Health".
        /// Exceptions, such as one from a null obj, are swallowed.
        /// </summary>
        public void Post(MsgModels.NetPowAnalysisParamModel obj, bool isSendPublicEvent = true)
        {
            try
            {
                lock (lockObj)
                {
                    MsgKind msgKind = MsgKind.FirstSend;
                    if (obj.EventName == "page_event")
                    {
                        if (obj.EventParam is MsgModels.PageEventParamModel pageEventParamModel)
                        {
                            if (pageEventParamModel.PageURL == "Health")
                            {
                                msgKind = MsgKind.Health;
                            }
                        }
                    }
                    objMsg.Enqueue(new Tuple<MsgKind, MsgModels.NetPowAnalysisParamModel>(msgKind,obj));
                    autoReset.Set();
                }
                if (isSendPublicEvent)
                {
                    PostPublicEvent(obj);
                }
            }
            catch (Exception e)
            {

                
            }
        }
        /// <summary>
        /// Builds a generic button-click message from a page event or a VIP purchase event and
        /// queues it through FunctionSendPost. FunctionSendPost does not call back here, so each
        /// message produces at most one derived message.
        /// </summary>
        public void PostPublicEvent(MsgModels.NetPowAnalysisParamModel obj)
        {
            try
            {
                // An exact type comparison, so AppLaunchEventParamModel and
                // PurchaseVipEventParamModel never enter this branch. A null EventParam throws
                // here, and the catch ends the method.
                if (obj.EventParam.GetType() == typeof(MsgModels.PageEventParamModel))
                {
                    if (obj.EventParam is MsgModels.PageEventParamModel pageEventParamModel)
                    {
                        // Health heartbeats get no derived click message.
                        if (!string.IsNullOrEmpty(pageEventParamModel.PageURL) && pageEventParamModel.PageURL.Equals("Health"))
                        {
                            return;
                        }
                        string Location = pageEventParamModel.Location;
                        string ActionType = pageEventParamModel.ActionType;
                        var model = NetPowParamFactory.Instance.GetButton_Click_CustomEventProperty(Location, ActionType, pageEventParamModel.Statue);
                        FunctionSendPost(model);
                    }
                }
                if (obj.EventParam.GetType() == typeof(MsgModels.PurchaseVipEventParamModel))
                {
                    // A purchase-VIP payload carried by the "应用启动" event gets no derived click
                    // message.
                    if ("应用启动".Equals(obj.EventName))
                    {
                        return;
                    }
                    if (obj.EventParam is MsgModels.PurchaseVipEventParamModel purchaseVipEventParamModel)
                    {
                        string Location = purchaseVipEventParamModel.VipSource;
                        // VipSource serves as the location, and PaidSucc picks between the success
                        // and failure action texts.
                        string ActionType = purchaseVipEventParamModel.PaidSucc ? "购买成功" : "购买失败";
                        var model = NetPowParamFactory.Instance.GetButton_Click_CustomEventProperty(Location, ActionType, purchaseVipEventParamModel.Statue);
                        FunctionSendPost(model);
                    }
                }
                
            }
            catch (Exception e)
            {

            }

        }
        /// <summary>
        /// Same enqueue logic as Post, but with no derived message; used for messages that are
        /// themselves derived.
        /// </summary>
        public void FunctionSendPost(MsgModels.NetPowAnalysisParamModel obj)
        {
            try
            {
                lock (lockObj)
                {
                    MsgKind msgKind = MsgKind.FirstSend;
                    if (obj.EventName == "page_event")
                    {
                        if (obj.EventParam is MsgModels.PageEventParamModel pageEventParamModel)
                        {
                            if (pageEventParamModel.PageURL == "Health")
                            {
                                msgKind = MsgKind.Health;
                            }
                        }
                    }
                    objMsg.Enqueue(new Tuple<MsgKind, MsgModels.NetPowAnalysisParamModel>(msgKind, obj));
                    autoReset.Set();
                }
            }
            catch (Exception e)
            {

               
            }

        }
        /// <summary>
        /// Overwrites the local report file with the payload that was just uploaded. It edits the
        /// passed dictionary in place, so after the call the caller's "ep" and "en" entries hold
        /// the new values.
        /// </summary>
        public static void CoverOrSaveStringToFile(Dictionary<string, object> dict)
        {
            try
            {
                // Hyphens separate the time parts as well as the date parts; 9:05:30 becomes
                // 09-05-30.
                string lastUpdate = DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss");
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                dictionary.Add("last_update", lastUpdate);
                // Remove comes before Add because Dictionary.Add throws on an existing key. The
                // cached payload keeps only last_update, and the event name becomes "UnInstall".
                dict.Remove("ep");
                dict.Add("ep", dictionary);
                dict.Remove("en");
                dict.Add("en", "UnInstall");
                string val = JsonConvert.SerializeObject(dict);
                Utils.TxtFileOverwrite(Utils.CreatReportSavePath(currentReports, currentReportsFoderName), val);
            }
            catch (Exception e)
            {

               
            }

        }
    }
}
