// 控制器替身 (stand-in): this file stands in for the maker's C# wrapper, class cszmcaux.zmcaux, and for
// the ZMotion controller behind it; no registry serves the wrapper and the controller is a device.
// It holds only the 27 zmcaux members that Motion.cs calls, and a simulated controller for each
// loopback address (127.x.x.x): its program's user variables, 96 inputs, 64 outputs and axes 0 to 7
// that move in real time. On the machine, the maker's zmcaux.cs and a real controller take its place.
// The static members of SimController play the machine's side for tests; src/ and example/ never call them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Text;

namespace cszmcaux
{
    /// <summary>
    /// 模拟轴: 位置随时间以 SPEED (回零退离时以 CREEP) 变化
    /// </summary>
    class SimAxis
    {
        /// <summary>
        /// 回零时退离原点开关的距离
        /// </summary>
        const double BACK_OFF = 10;

        /// <summary>
        /// Accel and decel are stored, but Update moves every axis at constant speed with no ramps,
        /// unlike a real controller, which accelerates and decelerates with these values.
        /// </summary>
        public float m_fSpeed = 100, m_fAccel = 1000, m_fDecel = 1000, m_fCreep = 10;
        public double m_dDpos, m_dOffset;   // MPOS = DPOS + m_dOffset
        public bool m_bEnable, m_bAlarm = true, m_bPause;   // 上电后驱动器报警, 需清除后才能使能
        public double? m_dTarget;           // 运动目标, null 为无定位运动
        public int m_nDir;                  // 连续运动方向, 0 为无
        public int m_nDatum;                // 回零阶段: 0 无, 1 回到 0, 2 退离原点开关
        double m_dLast;

        /// <summary>
        /// 把运动推进到时刻 dNow (秒)
        /// </summary>
        public void Update(double dNow)
        {
            double dStep = (dNow - m_dLast) * (m_nDatum == 2 ? m_fCreep : m_fSpeed);
            m_dLast = dNow;
            if (m_bPause)
            {
                return;
            }
            if (m_nDir != 0)
            {
                m_dDpos += m_nDir * dStep;
            }
            else if (m_dTarget.HasValue)
            {
                double dRest = m_dTarget.Value - m_dDpos;
                if (Math.Abs(dRest) > dStep)
                {
                    m_dDpos += Math.Sign(dRest) * dStep;
                    return;
                }
                m_dDpos = m_dTarget.Value;
                if (m_nDatum == 1)
                {
                    Start(m_dDpos + BACK_OFF, 0, 2);
                    return;
                }
                if (m_nDatum == 2)
                {
                    m_dDpos = 0;  // 回零完成, 原点处位置为 0
                    m_dOffset = 0;
                }
                Start(null, 0, 0);
            }
        }

        /// <summary>
        /// 开始新的运动 (全为空即停止)
        /// </summary>
        public void Start(double? dTarget, int nDir, int nDatum)
        {
            m_dTarget = dTarget;
            m_nDir = nDir;
            m_nDatum = nDatum;
        }
    }

    /// <summary>
    /// 一个地址上的模拟控制器, 状态在断开连接后保留
    /// </summary>
    public class SimController
    {
        static readonly object s_oLock = new object();
        static readonly Dictionary<string, SimController> s_Controllers = new Dictionary<string, SimController>();
        static readonly Stopwatch s_swClock = Stopwatch.StartNew();

        internal Dictionary<string, float> m_UserVars = new Dictionary<string, float> { { "BUS_TYPE", 0 }, { "Bus_TotalAxisnum", 8 } };
        internal List<string> m_Commands = new List<string>();
        internal bool[] m_bIn = new bool[96];
        internal bool[] m_bOut = new bool[64];
        SimAxis[] m_Axes = new SimAxis[8];

        SimController()
        {
            for (int n = 0; n < m_Axes.Length; n++)
            {
                m_Axes[n] = new SimAxis();
            }
        }

        /// <summary>
        /// 地址 strIp 上的控制器, 没有则新建
        /// </summary>
        internal static SimController At(string strIp)
        {
            lock (s_oLock)
            {
                SimController c;
                if (!s_Controllers.TryGetValue(strIp, out c))
                {
                    c = s_Controllers[strIp] = new SimController();
                }
                return c;
            }
        }

        /// <summary>
        /// 在 c 上加锁执行 act (c 为 null 时返回 false)
        /// </summary>
        internal static bool Run(SimController c, Func<SimController, bool> act)
        {
            lock (s_oLock)
            {
                return c != null && act(c);
            }
        }

        /// <summary>
        /// 运动推进到此刻的轴, 轴号超出范围时为 null
        /// </summary>
        internal SimAxis Axis(int iaxis)
        {
            if (iaxis < 0 || iaxis >= m_Axes.Length)
            {
                return null;
            }
            m_Axes[iaxis].Update(s_swClock.Elapsed.TotalSeconds);
            return m_Axes[iaxis];
        }

        /// <summary>
        /// 仅供测试: 设置输入口 (传感器)
        /// </summary>
        public static void SetIn(string strIp, int ionum, bool bOn)
        {
            Run(At(strIp), c => c.m_bIn[ionum] = bOn);
        }

        /// <summary>
        /// 仅供测试: 设置 (fValue 为 null 时删除) 控制器程序的全局变量
        /// </summary>
        public static void SetUserVar(string strIp, string strName, float? fValue)
        {
            Run(At(strIp), c =>
            {
                c.m_UserVars.Remove(strName);
                if (fValue.HasValue)
                {
                    c.m_UserVars[strName] = fValue.Value;
                }
                return true;
            });
        }

        /// <summary>
        /// 仅供测试: ZAux_Execute 收到的命令
        /// </summary>
        public static string[] Commands(string strIp)
        {
            string[] strCommands = null;
            Run(At(strIp), c =>
            {
                strCommands = c.m_Commands.ToArray();
                return true;
            });
            return strCommands;
        }

        /// <summary>
        /// 仅供测试: 轴是否已使能
        /// </summary>
        public static bool AxisEnabled(string strIp, int iaxis)
        {
            return Run(At(strIp), c => c.Axis(iaxis).m_bEnable);
        }
    }

    /// <summary>
    /// 厂家封装类 zmcaux 的替身: Motion.cs 调用的成员, 返回 0 为成功
    /// </summary>
    public static class zmcaux
    {
        /// <summary>
        /// 错误码: 句柄未知或已关闭, 编号超出范围, 变量未定义, 控制器不可达
        /// </summary>
        const int ERR_SIM = 1;

        static readonly Dictionary<IntPtr, SimController> s_Handles = new Dictionary<IntPtr, SimController>();
        static int s_nHandle;

        /// <summary>
        /// 在句柄的控制器上执行 act, act 返回 false 为参数错误
        /// </summary>
        static int Run(IntPtr handle, Func<SimController, bool> act)
        {
            return SimController.Run(Find(handle), act) ? 0 : ERR_SIM;
        }

        /// <summary>
        /// 在句柄的控制器的轴上执行 act
        /// </summary>
        static int Run(IntPtr handle, int iaxis, Action<SimAxis> act)
        {
            return Run(handle, c =>
            {
                SimAxis a = c.Axis(iaxis);
                if (a != null)
                {
                    act(a);
                }
                return a != null;
            });
        }

        static SimController Find(IntPtr handle)
        {
            lock (s_Handles)
            {
                SimController c;
                s_Handles.TryGetValue(handle, out c);
                return c;
            }
        }

        /// <summary>
        /// 把 first..end 号的位按低位在前打包进 data
        /// </summary>
        static bool Pack(bool[] bits, int first, int end, byte[] data)
        {
            if (first < 0 || end < first || end >= bits.Length || data.Length * 8 <= end - first)
            {
                return false;
            }
            Array.Clear(data, 0, (end - first) / 8 + 1);
            for (int n = first; n <= end; n++)
            {
                if (bits[n])
                {
                    data[(n - first) / 8] |= (byte)(1 << ((n - first) % 8));
                }
            }
            return true;
        }

        public static int ZAux_OpenEth(string ipaddr, out IntPtr phandle)
        {
            IPAddress ip;
            phandle = IntPtr.Zero;
            if (!IPAddress.TryParse(ipaddr ?? "", out ip) || !IPAddress.IsLoopback(ip))
            {
                return ERR_SIM;  // 此处只有回环地址上的模拟控制器
            }
            lock (s_Handles)
            {
                phandle = new IntPtr(++s_nHandle);
                s_Handles[phandle] = SimController.At(ipaddr);
            }
            return 0;
        }

        public static int ZAux_Close(IntPtr handle)
        {
            lock (s_Handles)
            {
                return s_Handles.Remove(handle) ? 0 : ERR_SIM;
            }
        }

        public static int ZAux_Execute(IntPtr handle, string pszCommand, StringBuilder psResponse, uint uiResponseLength)
        {
            return Run(handle, c =>
            {
                // The command is only recorded and the response is left empty, whereas the real
                // wrapper sends the command to the controller to run and fills psResponse with its
                // reply.
                c.m_Commands.Add(pszCommand);
                psResponse.Length = 0;
                return true;
            });
        }

        public static int ZAux_Direct_GetUserVar(IntPtr handle, string pVarName, ref float pValue)
        {
            float fValue = pValue;
            int ret = Run(handle, c => c.m_UserVars.TryGetValue(pVarName, out fValue));
            pValue = ret == 0 ? fValue : pValue;
            return ret;
        }

        public static int ZAux_Direct_SetOp(IntPtr handle, int ionum, uint iValue)
        {
            return Run(handle, c =>
            {
                if (ionum < 0 || ionum >= c.m_bOut.Length)
                {
                    return false;
                }
                c.m_bOut[ionum] = iValue != 0;
                return true;
            });
        }

        public static int ZAux_Direct_GetOp(IntPtr handle, int ionum, ref uint piValue)
        {
            byte[] data = new byte[1];
            int ret = ZAux_GetModbusOut(handle, ionum, ionum, data);
            piValue = ret == 0 ? data[0] : piValue;
            return ret;
        }

        public static int ZAux_Direct_GetIn(IntPtr handle, int ionum, ref uint piValue)
        {
            byte[] data = new byte[1];
            int ret = ZAux_GetModbusIn(handle, ionum, ionum, data);
            piValue = ret == 0 ? data[0] : piValue;
            return ret;
        }

        public static int ZAux_GetModbusIn(IntPtr handle, int ionumfirst, int ionumend, byte[] pValueList)
        {
            return Run(handle, c => Pack(c.m_bIn, ionumfirst, ionumend, pValueList));
        }

        public static int ZAux_GetModbusOut(IntPtr handle, int ionumfirst, int ionumend, byte[] pValueList)
        {
            return Run(handle, c => Pack(c.m_bOut, ionumfirst, ionumend, pValueList));
        }

        public static int ZAux_BusCmd_DriveClear(IntPtr handle, uint iaxis, int mode)
        {
            return Run(handle, (int)iaxis, a => a.m_bAlarm = false);
        }

        public static int ZAux_Direct_SetAxisEnable(IntPtr handle, int iaxis, int iValue)
        {
            return Run(handle, c =>
            {
                SimAxis a = c.Axis(iaxis);
                if (a == null || (a.m_bAlarm && iValue != 0))
                {
                    return false;  // 报警未清除时不能使能
                }
                a.m_bEnable = iValue != 0;
                return true;
            });
        }

        public static int ZAux_Direct_SetSpeed(IntPtr handle, int iaxis, float fValue)
        {
            return Run(handle, iaxis, a => a.m_fSpeed = fValue);
        }

        public static int ZAux_Direct_SetAccel(IntPtr handle, int iaxis, float fValue)
        {
            return Run(handle, iaxis, a => a.m_fAccel = fValue);
        }

        public static int ZAux_Direct_SetDecel(IntPtr handle, int iaxis, float fValue)
        {
            return Run(handle, iaxis, a => a.m_fDecel = fValue);
        }

        public static int ZAux_Direct_SetCreep(IntPtr handle, int iaxis, float fValue)
        {
            return Run(handle, iaxis, a => a.m_fCreep = fValue);
        }

        public static int ZAux_Direct_SetDpos(IntPtr handle, int iaxis, float fValue)
        {
            return Run(handle, iaxis, a =>
            {
                a.m_dOffset += a.m_dDpos - fValue;  // MPOS 不变
                a.m_dDpos = fValue;
            });
        }

        public static int ZAux_Direct_SetMpos(IntPtr handle, int iaxis, float fValue)
        {
            return Run(handle, iaxis, a => a.m_dOffset = fValue - a.m_dDpos);
        }

        public static int ZAux_Direct_GetMpos(IntPtr handle, int iaxis, ref float pfValue)
        {
            float fValue = pfValue;
            int ret = Run(handle, iaxis, a => fValue = (float)(a.m_dDpos + a.m_dOffset));
            pfValue = fValue;
            return ret;
        }

        public static int ZAux_Direct_GetIfIdle(IntPtr handle, int iaxis, ref int piValue)
        {
            int nValue = piValue;
            int ret = Run(handle, iaxis, a => nValue = a.m_dTarget.HasValue || a.m_nDir != 0 ? 0 : -1);
            piValue = nValue;
            return ret;
        }

        public static int ZAux_Direct_GetAxisStatus(IntPtr handle, int iaxis, ref int piValue)
        {
            int nValue = piValue;
            int ret = Run(handle, iaxis, a => nValue = a.m_nDatum != 0 ? 64 : 0);  // bit 64: 回零中
            piValue = nValue;
            return ret;
        }

        public static int ZAux_Direct_Single_Move(IntPtr handle, int iaxis, float fDistance)
        {
            return Run(handle, iaxis, a => a.Start(a.m_dDpos + fDistance, 0, 0));
        }

        public static int ZAux_Direct_Single_MoveAbs(IntPtr handle, int iaxis, float fDistance)
        {
            return Run(handle, iaxis, a => a.Start(fDistance, 0, 0));
        }

        public static int ZAux_Direct_Single_Vmove(IntPtr handle, int iaxis, int idir)
        {
            return Run(handle, iaxis, a => a.Start(null, idir > 0 ? 1 : -1, 0));
        }

        public static int ZAux_Direct_Single_Datum(IntPtr handle, int iaxis, int imode)
        {
            // imode is ignored here, and every datum moves to 0 and then backs off at creep speed;
            // on a real controller imode selects the homing method.
            return Run(handle, iaxis, a => a.Start(0, 0, 1));
        }

        public static int ZAux_Direct_Single_Cancel(IntPtr handle, int iaxis, int imode)
        {
            return Run(handle, iaxis, a =>
            {
                // imode is ignored and all motion stops at once, whereas the real call uses imode
                // to choose which moves to cancel, such as the current one, the buffered ones or
                // both.
                a.Start(null, 0, 0);
                a.m_bPause = false;
            });
        }

        public static int ZAux_Direct_MovePause(IntPtr handle, int iaxis, int imode)
        {
            return Run(handle, iaxis, a => a.m_bPause = true);
        }

        public static int ZAux_Direct_MoveResume(IntPtr handle, int iaxis)
        {
            return Run(handle, iaxis, a => a.m_bPause = false);
        }
    }
}
