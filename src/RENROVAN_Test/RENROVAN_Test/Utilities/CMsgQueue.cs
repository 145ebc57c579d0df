/*
 * Runs a background file logger. Callers queue timestamped messages under the queue's SyncRoot
 * lock, and a worker thread started by the constructor writes them to a per-day file named path +
 * name + "_yyyy_MM_dd.txt". The constructor and DeleteLog both delete files in the log directory
 * that look older than 30 days or whose names don't end in a parsable date. The worker calls
 * DeleteLog about once a day. Destroy clears the run flag, stops the worker and writes any queued
 * messages directly.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections;
using System.Diagnostics;

namespace DorleDex
{
    public class CLog
    {
        /// <summary>
        /// The directory and file name are joined with no separator, so the path must end with one
        /// for the log files to go inside the directory.
        /// </summary>
        private string m_strFilePath = null;
        private string m_strFileName = null;
        private Thread m_hThreadProcMsg = null;

        public string FilePath
        {
            get
            {
                return m_strFilePath;
            }
            set
            {
                m_strFilePath = value;
            }
        }

        public string FileName
        {
            get
            {
                return m_strFileName;
            }
            set
            {
                m_strFileName = value;
            }
        }
        private object m_oLock = new object();
        /// <summary>
        /// Holds formatted message strings; every access is made inside a lock on its SyncRoot.
        /// </summary>
        private Queue m_cMsgQueue = new Queue();
        /// <summary>
        /// Only the worker loop reads this flag; once it is false, the loop ends after its current
        /// pass.
        /// </summary>
        private bool m_bThreadLife = true;

        /// <summary>
        /// Measures the time since the last cleanup, so the worker can run DeleteLog again after 24
        /// hours.
        /// </summary>
        private Stopwatch m_swDelLog = new Stopwatch();

        public CLog(string strFilePath, string strFileName)
        {
            m_strFilePath = strFilePath;
            m_strFileName = strFileName;

            DateTime dtToday = DateTime.Today;
            DateTime dtTempDate = new DateTime();

            if (Directory.Exists(m_strFilePath))
            {
                // 获取目录下, 文件名称
                string[] strFileNames = Directory.GetFiles(m_strFilePath);

                // 删除文件
                foreach (string strLogFilePath in strFileNames)
                {
                    try
                    {
                        // Uses the last 14 characters, i.e. the "yyyy_MM_dd.txt" suffix that
                        // ProcMsg writes. A name shorter than 14 characters makes Substring throw,
                        // which leads to the catch below.
                        string strTempFileName = strLogFilePath.Substring((strLogFilePath.Length - 14));
                        dtTempDate = DateTime.ParseExact(System.IO.Path.GetFileNameWithoutExtension(strTempFileName),
                                                         "yyyy_MM_dd",
                                                         null);

                        // Approximates the age in days with 365-day years and 30-day months. For
                        // example, today being day 1 and the file being day 31 of the previous
                        // month gives 30 + (1 - 31) = 0.
                        int nGap = (dtToday.Year - dtTempDate.Year) * 365 +
                                   (dtToday.Month - dtTempDate.Month) * 30 +
                                   (dtToday.Day - dtTempDate.Day);

                        if (nGap > 30)
                        {
                            System.IO.File.Delete(strLogFilePath);
                        }
                    }
                    catch (Exception)
                    {
                        // Any file whose suffix fails to parse as a date is deleted, whatever it
                        // is.
                        System.IO.File.Delete(strLogFilePath);
                    }
                }
            }
            else
            {
                System.IO.Directory.CreateDirectory(m_strFilePath);
            }

            // 스레드 시작			
            m_hThreadProcMsg = new Thread(ProcMsg);
            // The worker starts before the first message is queued, so the start marker is written
            // by it.
            m_hThreadProcMsg.Start();

            // 로그 시작
            SendLogMsg("==============Log Start================");

            m_swDelLog.Restart();
        }

        ~CLog()
        {

        }

        public void Destroy()
        {
            lock (m_cMsgQueue.SyncRoot)
            {
                // 스레드 종료 플래그 체크
                m_bThreadLife = false;
                // Remaining messages are written only while the worker is no longer alive. Each
                // one opens and closes the day's file, and the loop repeats until the queue is
                // empty.
                m_hThreadProcMsg.Abort();

                // 메시지큐 잔여 메시지 처리
                while (m_cMsgQueue.Count != 0)
                {
                    if (!m_hThreadProcMsg.IsAlive)
                    {
                        string strTempMsg = (string)m_cMsgQueue.Dequeue();
                        DateTime dtNow = DateTime.Now;

                        // 파일 오픈
                        StreamWriter sw2 = new StreamWriter(m_strFilePath + m_strFileName + dtNow.ToString("_yyyy_MM_dd") + ".txt", true, Encoding.UTF8);
                        sw2.WriteLine(strTempMsg);
                        sw2.Close();
                    }
                }
            }
        }

        /// <summary>
        /// The timestamp (HH:mm:ss:fff) is added when the message is queued, so it records the call
        /// time, not the write time.
        /// </summary>
        public void SendLogMsg(string strMsg)
        {
            lock (m_cMsgQueue.SyncRoot)
            {
                // 로그 메시지 시간 붙이기 (2020.01.14)
                strMsg = DateTime.Now.ToString("HH:mm:ss:fff") + " -- " + strMsg;

                // 메시지 큐에 넣기
                m_cMsgQueue.Enqueue(strMsg);
            }
        }

        /// <summary>
        /// Applies the same 30-day rule as the constructor. It does nothing if the directory is
        /// missing.
        /// </summary>
        public void DeleteLog()
        {
            DateTime dtToday = DateTime.Today;
            DateTime dtTempDate = new DateTime();

            if (Directory.Exists(m_strFilePath))
            {
                // 获取目录下, 文件名称
                string[] strFileNames = Directory.GetFiles(m_strFilePath);

                // 删除文件
                foreach (string strFilePath in strFileNames)
                {
                    try
                    {
                        string strTempFileName = strFilePath.Substring((strFilePath.Length - 14));
                        dtTempDate = DateTime.ParseExact(System.IO.Path.GetFileNameWithoutExtension(strTempFileName),
                                                         "yyyy_MM_dd",
                                                         null);

                        int nGap = (dtToday.Year - dtTempDate.Year) * 365 +
                                   (dtToday.Month - dtTempDate.Month) * 30 +
                                   (dtToday.Day - dtTempDate.Day);

                        if (nGap > 30)
                        {
                            System.IO.File.Delete(strFilePath);
                        }
                    }
                    catch (Exception)
                    {
                        System.IO.File.Delete(strFilePath);
                    }
                }
            }
        }

        /// <summary>
        /// Sleeps 5 ms per pass. It holds the queue lock while writing, so SendLogMsg blocks until
        /// a batch is written.
        /// </summary>
        private void ProcMsg()
        {
            while (m_bThreadLife)
            {
                Thread.Sleep(5);

                lock (m_cMsgQueue.SyncRoot)
                {
                    // 메시지가 존재하지 않으면 다시 루프로 간다.
                    if (m_cMsgQueue.Count == 0)
                        continue;

                    try
                    {
                        string strTempMsg = "";

                        // 메시지 카운트 변수 (2019.12.24)
                        int nTempMsgCount = 0;

                        DateTime dtNow = DateTime.Now;

                        // 파일 오픈
                        StreamWriter sw2 = new StreamWriter(m_strFilePath + m_strFileName + dtNow.ToString("_yyyy_MM_dd") + ".txt", true, Encoding.UTF8);

                        do
                        {
                            strTempMsg = (string)m_cMsgQueue.Dequeue();
                            sw2.WriteLine(strTempMsg);
                            nTempMsgCount++;
                        }
                        while (m_cMsgQueue.Count > 0 && nTempMsgCount < 20);

                        sw2.Close();
                    }
                    catch (Exception)
                    {
                    }
                }

                // 로그 메시지 월 단위 삭제
                if (m_swDelLog.ElapsedMilliseconds > (1000 * 60 * 60 * 24))
                {
                    DeleteLog();
                    m_swDelLog.Restart();
                }
            }
        }
    }
}
