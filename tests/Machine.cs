/*
 * Stands in for the machine around a simulated controller. A background thread reads the
 * controller outputs every 5 ms and calls a rules callback, which switches simulated sensor inputs
 * from those outputs and from axis positions. The constructor first clears 64 outputs and 96
 * inputs and waits for the scan before starting the thread. Dispose stops and joins the thread, so
 * tests wrap a Machine in using. Until is the 10 s polling helper the tests share.
 */
using System;
using System.Diagnostics;
using System.Threading;
using cszmcaux;
using Xunit;

namespace RENROVAN.Tests
{
    /// <summary>
    /// 测试用机器: 按控制器的输出和轴位置设置替身上的传感器输入 (阀的输出使其气缸到位感应亮)
    /// </summary>
    sealed class Machine : IDisposable
    {
        readonly Motion m_Motion;
        readonly string m_strIp;
        readonly Thread m_hThread;
        /// <summary>
        /// volatile so the loop sees the false written by Dispose.
        /// </summary>
        volatile bool m_bLife = true;
        /// <summary>
        /// Refreshed before each rules call, so Out reflects the outputs of the current cycle.
        /// </summary>
        char[] m_cOutputs;

        /// <summary>
        /// 清零全部输出和输入, 然后每 5 ms 按 rules 设置输入
        /// </summary>
        public Machine(Motion motion, Action<Machine> rules)
        {
            m_Motion = motion;
            m_strIp = motion.IP_Address;
            for (int n = 0; n < 64; n++)
            {
                motion.Set_Output(n, 0);
            }
            for (int n = 0; n < 96; n++)
            {
                In(n, false);
            }
            // Waits until every scanned input is off, so the rules start from a clean state.
            Until(() => Array.TrueForAll(motion.IO_Reselt, b => !b));
            m_hThread = new Thread(() =>
            {
                while (m_bLife)
                {
                    m_cOutputs = m_Motion.GetzOutput_IO();
                    rules(this);
                    Thread.Sleep(5);
                }
            });
            m_hThread.Start();
        }

        /// <summary>
        /// 连接地址 strIp 上的控制器
        /// </summary>
        public static Motion Connect(string strIp)
        {
            Motion motion = new Motion { IP_Address = strIp };
            Assert.True(motion.Initial_Card());
            return motion;
        }

        /// <summary>
        /// 等待条件成立, 10 秒不成立则失败
        /// </summary>
        public static void Until(Func<bool> condition)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!condition())
            {
                // Checked only after a failed condition, so a condition that is already true
                // returns at once.
                Assert.True(sw.ElapsedMilliseconds < 10000, "condition not met in 10 s");
                Thread.Sleep(5);
            }
        }

        public bool Out(int nOutput)
        {
            return m_cOutputs[nOutput] == '1';
        }

        public float Pos(int nAxis)
        {
            return m_Motion.GetMpos(nAxis);
        }

        /// <summary>
        /// 设置输入 (传感器)
        /// </summary>
        public void In(int nInput, bool bOn)
        {
            SimController.SetIn(m_strIp, nInput, bOn);
        }

        /// <summary>
        /// 设置输入并等到 IO 扫描读到它
        /// </summary>
        public void Set(int nInput, bool bOn)
        {
            In(nInput, bOn);
            Until(() => m_Motion.IO_Reselt[nInput] == bOn);
        }

        public void Dispose()
        {
            m_bLife = false;
            // Joining ensures that no rules call still sets inputs after the test ends or while
            // the next Machine starts.
            m_hThread.Join();
        }
    }
}
