/*
 * Drives a motion controller over Ethernet through the zmcaux library. It connects, reads and
 * writes digital IO, moves and homes axes, and runs fixed step sequences for the loading, belt
 * transfer, unloading, OK and NG storage stations. Initial_Card opens the connection held in
 * g_handle and, once the controller reports a bus type, starts a background task that copies the
 * 96 digital inputs into IO_Reselt every 10 ms. Most sequences switch outputs by number and then
 * poll IO_Reselt, or read an input directly, until a sensor changes, so Initial_Card must succeed
 * before any of them runs. The sequences report through the out parameters Result and message,
 * most log through the shared CLog, and they block the calling thread with Thread.Sleep, with a
 * time limit on only some waits.
 */
using System;
using System.Text;
using cszmcaux;
using DorleDex;


namespace RENROVAN
{
    /// <summary>
    /// Holds one controller connection and the latest input snapshot. Every public method goes
    /// through g_handle, so an instance works only with the controller that Initial_Card last
    /// opened.
    /// </summary>
    public class Motion
    {
        /// <summary>
        /// 连接句柄
        /// </summary>
        public IntPtr g_handle;

        /// <summary>
        /// Set to true only on the successful path of Initial_Card. Nothing in this class sets it
        /// back to false.
        /// </summary>
        public bool g_basflag = false;
        public int g_InitStatus = -1;

        /// <summary>
        /// 外围调用变量
        /// </summary>
        public string IP_Address;
        /// <summary>
        /// Filled from the controller's BUS_TYPE variable. Its starting value is -1, and
        /// Initial_Card treats a reading of -1 as "controller not ready".
        /// </summary>
        public float Bus_type = -1;
        /// <summary>
        /// Latest state of inputs 0 to 95, where the index equals the input number. Only Scan_IO
        /// writes it. Until that task has run once, every element is false, so any wait for a true
        /// input would never end.
        /// </summary>
        public bool[] IO_Reselt = new bool[96];
        /// <summary>
        /// Shared log writer. The finally blocks of most sequences write their closing message
        /// through it, so that line is logged whether the step succeeded, was refused or threw.
        /// </summary>
        CLog m_cLog = new CLog(@"C:\RENROVAN\Log\", "Log.Txt");

        /// <summary>
        /// Returns true only when three checks pass: the Ethernet open produced a non-zero handle,
        /// the BUS_TYPE read returned 0, and the value read is not -1. The IO scan task is started
        /// only in that case.
        /// </summary>
        public bool Initial_Card()
        {
            //释放连接
            if (g_handle != IntPtr.Zero)
            {
                // Closing first means a reconnect does not leave the previous connection open.
                // Close_Card also zeroes g_handle, so the check after the open reflects only the
                // new connection.
                Close_Card();
            }
            //连接控制器
            zmcaux.ZAux_OpenEth(IP_Address, out g_handle); 
            // ZAux_OpenEth leaves g_handle at zero when no connection is made. That zero is the
            // only failure signal checked for the open.
            if (g_handle != IntPtr.Zero)
            {

                //检测总线类型
                int ret = zmcaux.ZAux_Direct_GetUserVar(g_handle, "BUS_TYPE", ref Bus_type);
                if (ret == 0)
                {
                    // -1 is both the field's starting value and the rejected value, so a
                    // controller reporting -1 counts as not ready. Example: BUS_TYPE 2 returns
                    // true and starts the scan, while BUS_TYPE -1 returns false and no scan is
                    // started.
                    if (Bus_type != -1)
                    {
                        g_basflag = true;
                        // The scan task has no stop condition and lives as long as the process.
                        // Each successful call starts another such task, and every one of them
                        // writes the same IO_Reselt array.
                        var task = new System.Threading.Tasks.Task(new Action(Scan_IO));
                        task.Start();

                        return true;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// //释放连接
        /// </summary>
        /// <returns></returns>
        public void Close_Card()
        {
            // Releases the controller connection and clears g_handle. Initial_Card relies on that
            // cleared value to tell that nothing is open.
            zmcaux.ZAux_Close(g_handle);
            g_handle = IntPtr.Zero;
        }

        /// <summary>
        /// EtherCat初始化
        /// </summary>
        public void EtherCat_Init()
        {
            //传入参数
            int iRet;
            //直接执行EtherCAT初始化
            StringBuilder sbRev = new StringBuilder(1024 * 10);
            // Asks the controller to run its own routine Ecat_Init as task 1. sbRev holds up to
            // 10240 characters of reply text, and neither the reply nor iRet is returned to the
            // caller.
            iRet = zmcaux.ZAux_Execute(g_handle, "RUNTASK 1,Ecat_Init", sbRev, 0);
            if (iRet != 0)//判断返回值
            {
            }
        }

        /// <summary>
        /// 机械故障报警消除
        /// </summary>
        /// <param name="m_axisnum">清除的轴号</param>
        public void Clear_Alarm(int m_axisnum)
        {
            // Clears the drive fault, waits 300 ms, then enables the axis. IO_Initial calls this
            // for axes 0 to 6, so the fixed waits alone cost about 2.1 s there.
            zmcaux.ZAux_BusCmd_DriveClear(g_handle, (uint)m_axisnum, 0);
            System.Threading.Thread.Sleep(300);
            zmcaux.ZAux_Direct_SetAxisEnable(g_handle, m_axisnum, 1);
        }

        /// <summary>
        /// 获取当前位置
        /// </summary>
        /// <param name="m_axisnum">轴号</param>
        /// <returns>返回当前反馈位置</returns>
        public float GetMpos(int m_axisnum)
        {
            float m_mpos = 0;
            float pValue = 0;
            // Bus_TotalAxisnum is a controller user variable holding the axis count. Axis numbers
            // at or above it are not queried and return 0. Example: with the variable at 8, axis 7
            // returns its feedback position and axis 8 returns 0.
            zmcaux.ZAux_Direct_GetUserVar(g_handle, "Bus_TotalAxisnum", ref pValue);
            if (m_axisnum < pValue)
            {
                zmcaux.ZAux_Direct_GetMpos(g_handle, m_axisnum, ref m_mpos);
            }
            else
            { }
            return m_mpos;
        }

        /// <summary>
        /// 获取轴状态
        /// </summary>
        /// <param name="m_axisnum">轴号</param>
        public int Axis_Status(int m_axisnum)
        {
            //传入参数
            int m_status = 0;
            //获取轴状态
            zmcaux.ZAux_Direct_GetAxisStatus(this.g_handle, m_axisnum, ref m_status);
            // Returns the controller's axis status word unchanged. Home compares this same word
            // against 64.
            return m_status;
        }

        /// <summary>
        /// 获取读取IO口状态
        /// </summary>
        /// <returns></returns>

        public char[] GetInput_IO()
        {


            //控制器返回二进制给此转换方法处理
            string s = "";
            char[] cArray;
            string[] sArr = new string[12];//取12个字节
            string[] outarr = new string[12];
            byte[] datainput = new byte[12];
            // Reads inputs 0 through 95 as packed bits into the 12-byte buffer, eight inputs per
            // byte.
            zmcaux.ZAux_GetModbusIn(g_handle, 0, 95, datainput);
            // Convert.ToString in base 2 writes the highest bit first and drops leading zeros, so
            // PadLeft restores all eight digits. Example: 5 becomes "101", then "00000101".
            for (int n = 0; n < datainput.Length; n++)
            {
                // 转换为二进制字符串
                outarr[n] = Convert.ToString(datainput[n], 2).PadLeft(8, '0');

            }


            for (int n = 0; n <12; n++)
            {

                // Reversing puts the lowest bit first, so a character's position within its byte
                // equals the input offset. Example: "00000101" becomes "10100000", which marks
                // inputs 0 and 2 of that byte.
                char[] arr = outarr[n].ToCharArray();
                Array.Reverse(arr);
                sArr[n] = new string(arr);

            }

            // Joining the bytes in order puts bit j of byte k at character 8*k+j, so the
            // 96-character result is indexed directly by input number. Example: a value of 128 in
            // byte 1 sets character 15.
            for (int i = 0; i < 12; i++)
            {
                s += sArr[i];//将数组赋给字符串   arr 

            }

            //字符串转换为字符数组
            cArray = s.ToCharArray();
            return cArray;
        }

        /// <summary>
        /// 获取输出IO口状态
        /// </summary>
        /// <returns></returns>
        public char[] GetzOutput_IO()
        {

            //控制器返回二进制给此转换方法处理
            string s = "";
            char[] cArray;
            string[] sArr = new string[8];//取8个字节
            string[] outarr = new string[8];
            byte[] datas = new byte[8];

            // Uses the same conversion as GetInput_IO, but for outputs 0 through 63 packed into 8
            // bytes, giving 64 characters indexed by output number. Scan_IO uses only the input
            // version, so output states never reach IO_Reselt.
            zmcaux.ZAux_GetModbusOut(g_handle, 0, 63, datas);

            for (int n = 0; n < datas.Length; n++)
            {
                // 转换为二进制字符串
                outarr[n] = Convert.ToString(datas[n], 2).PadLeft(8, '0');
            }

            for (int n = 0; n < 8; n++)
            {
                char[] arr = outarr[n].ToCharArray();
                Array.Reverse(arr);
                sArr[n] = new string(arr);
            }

            for (int i = 0; i < 8; i++)
            {
                s += sArr[i];//将数组赋给字符串   arr 

            }
            //字符串转换为字符数组
            cArray = s.ToCharArray();
            return cArray;
        }

        /// <summary>
        /// 控制器输出IO
        /// </summary>
        /// <param name="IO_Num">输出口编号</param>
        /// <param name="IO_Result">输出值</param>
        /// <returns></returns>
        public void Set_Output(int IO_Num, uint IO_Result)
        {
            // The value is passed straight through. The sequences in this class use 1 to switch an
            // output on and 0 to switch it off.
            zmcaux.ZAux_Direct_SetOp(g_handle, IO_Num, IO_Result); ;
        }


        /// <summary>
        /// 停止当前轴运行
        /// </summary>
        /// <param name="m_axisnum">选择的轴号</param>
        /// <returns></returns>
        public void Stop(int m_axisnum)
        {
            // Cancels the axis's motion with mode 3. The sequences call this after Vmove or
            // MoveAbs, as soon as their sensor condition is met.
            zmcaux.ZAux_Direct_Single_Cancel(g_handle, m_axisnum, 3);

        }

        /// <summary>
        /// 轴暂停
        /// </summary>
        /// <param name="m_axisnum">选择的轴号</param>
        /// <returns></returns>
        public void Pause(int m_axisnum)
        {
            // Holds the axis's motion. Continue resumes it through MoveResume on the same axis.
            zmcaux.ZAux_Direct_MovePause(g_handle, m_axisnum, 0);
        }

        /// <summary>
        /// 轴暂停后继续
        /// </summary>
        /// <param name="m_axisnum">选择的轴号</param>
        /// <returns></returns>
        public void Continue(int m_axisnum)
        {
            zmcaux.ZAux_Direct_MoveResume(g_handle, m_axisnum);
        }

        /// <summary>
        /// 设置速度
        /// </summary>
        /// <param name="m_axisnum">选择的轴号</param>
        /// <param name="Speed">速度</param>
        /// <returns></returns>
        public void Set_Speed(int m_axisnum, float Speed)
        {
            // These speed, accel and decel values stay on the controller until changed again.
            // Move_ABS, Home and Home_Both overwrite accel and decel with 500, and Home also sets
            // speed 50, so earlier settings do not survive those calls.
            zmcaux.ZAux_Direct_SetSpeed(g_handle, m_axisnum, Speed);
        }

        /// <summary>
        /// 设置加速度
        /// </summary>
        /// <param name="m_axisnum">选择的轴号</param>
        /// <param name="accel">加速度</param>
        /// <returns></returns>
        public void Set_Speed_Accel(int m_axisnum, float accel)
        {
            zmcaux.ZAux_Direct_SetAccel(g_handle, m_axisnum, accel);
        }


        /// <summary>
        /// 设置减速度
        /// </summary>
        /// <param name="m_axisnum">选择的轴号</param>
        /// <param name="decell">减速度</param>
        /// <returns></returns>
        public void Set_Speed_Decel(int m_axisnum, float decell)
        {
            zmcaux.ZAux_Direct_SetDecel(g_handle, m_axisnum, decell);
        }
        
        /// <summary>
        /// 轴速度运动
        /// </summary>
        /// <param name="m_axisnum">选择的轴号</param>
        /// <param name="idir">方向</param>
        /// <returns></returns>
        public bool Vmove(int m_axisnum, int idir)
        {
            // Starts continuous motion in direction idir and returns at once. Every use in this
            // class ends the motion with Stop after a sensor changes. The true result is returned
            // without checking the controller's reply.
            zmcaux.ZAux_Direct_Single_Vmove(g_handle, m_axisnum, idir);
            return true;
        }

        /// <summary>
        /// 轴相对距离运动
        /// </summary>
        /// <param name="m_axisnum">选择的轴号</param>
        /// <param name="distance">相对距离单位</param>
        /// <returns></returns>
        public bool Move(int m_axisnum, float distance)
        {
            int[] Axis_Value = new int[2];
            // Starts a relative move, then blocks, polling every 10 ms until the idle flag reads
            // -1. There is no time limit, so a move that never finishes never returns.
            zmcaux.ZAux_Direct_Single_Move(g_handle, m_axisnum, distance);

            while (true)
            {
                System.Threading.Thread.Sleep(10);
                zmcaux.ZAux_Direct_GetIfIdle(g_handle, m_axisnum, ref Axis_Value[1]);
                if (Axis_Value[1] == -1)
                {
                    break;
                }

            }
            return true;
        }


        /// <summary>
        /// 轴绝对距离运动
        /// </summary>
        /// <param name="m_axisnum">选择的轴号</param>
        /// <param name="distance">绝对距离单位</param>
        /// <returns></returns>
        public bool Move_ABS(int m_axisnum, float distance)
        {
            int[] Axis_Value = new int[2];
            // Accel and decel are forced to 500 before every absolute move, replacing any value
            // from Set_Speed_Accel or Set_Speed_Decel. Speed is left as it was. The wait that
            // follows works like the one in Move.
            zmcaux.ZAux_Direct_SetAccel(g_handle, m_axisnum, 500);
            zmcaux.ZAux_Direct_SetDecel(g_handle, m_axisnum, 500);
            zmcaux.ZAux_Direct_Single_MoveAbs(g_handle, m_axisnum, distance);

            while (true)
            {
                System.Threading.Thread.Sleep(10);
                zmcaux.ZAux_Direct_GetIfIdle(g_handle, m_axisnum, ref Axis_Value[0]);
                if (Axis_Value[0] == -1)
                {
                    break;
                }

            }
            return true;
        }


        /// <summary>
        /// 回零
        /// </summary>
        /// <param name="m_axisnum">选择的轴号</param>
        /// <returns></returns>
        public bool Home(int m_axisnum)//带HOME信号定原点
        {
            //判断轴是否存在
            float pValue = 0;
            // The axis count from Bus_TotalAxisnum decides whether a homing run happens. For an
            // axis at or above the count, only the positions are zeroed. The method returns true
            // in both cases.
            zmcaux.ZAux_Direct_GetUserVar(g_handle, "Bus_TotalAxisnum", ref pValue);


            if (m_axisnum <pValue)
            {
                int[] Axis_Value = new int[2];
                // Applies a fixed homing profile: speed 50, accel and decel 500, creep 20, then
                // datum mode 14. Any speed set earlier with Set_Speed is replaced.
                zmcaux.ZAux_Direct_SetSpeed(g_handle, m_axisnum, 50);
                zmcaux.ZAux_Direct_SetAccel(g_handle, m_axisnum, 500);
                zmcaux.ZAux_Direct_SetDecel(g_handle, m_axisnum, 500);
                zmcaux.ZAux_Direct_SetCreep(g_handle, m_axisnum, 20);
                zmcaux.ZAux_Direct_Single_Datum(g_handle, m_axisnum, 14);

                // Two waits run in turn: first until the status word equals 64 exactly, then until
                // the idle flag reads -1. Because the first is an equality test, any other status
                // bit set alongside keeps it waiting. Neither wait has a time limit.
                while (true)
                {
                    System.Threading.Thread.Sleep(30);
                    zmcaux.ZAux_Direct_GetAxisStatus(g_handle, m_axisnum, ref Axis_Value[0]);


                    if (Axis_Value[0] == 64)
                    {
                        break;
                    }
                }

                while (true)
                {
                    System.Threading.Thread.Sleep(30);
                    zmcaux.ZAux_Direct_GetIfIdle(g_handle, m_axisnum, ref Axis_Value[1]);
                    if (Axis_Value[1] == -1)
                    {
                        break;
                    }

                }
                // The demand position is zeroed first, then the feedback position, with 500 ms
                // after each. Afterwards GetMpos reads 0 for the axis.
                zmcaux.ZAux_Direct_SetDpos(g_handle, m_axisnum, 0);
                System.Threading.Thread.Sleep(500);
                zmcaux.ZAux_Direct_SetMpos(g_handle, m_axisnum, 0);
                System.Threading.Thread.Sleep(500);
            }
            else
            {
                // Axes outside the reported count are zeroed the same way but are not moved.
                zmcaux.ZAux_Direct_SetDpos(g_handle, m_axisnum, 0);
                System.Threading.Thread.Sleep(500);
                zmcaux.ZAux_Direct_SetMpos(g_handle, m_axisnum, 0);
                System.Threading.Thread.Sleep(500);
            }


            return true;
        }
        /// <summary>
        /// 玻璃托盘定位夹爪回原
        /// </summary>
        /// <param name="m_axisnum_1">第一个轴号</param>
        /// <param name="m_axisnum_2">第二个轴号</param>
        /// <returns></returns>
        public bool Home_Both(int m_axisnum_1,int m_axisnum_2)//带HOME信号定原点
        {
            // Homes two axes together with the same fixed profile as Home, but without checking
            // the axis count. Unlike Home, it gives up after a time limit and returns false.
            int[] Axis_Value = new int[2];
            zmcaux.ZAux_Direct_SetSpeed(g_handle, m_axisnum_1, 50);
            zmcaux.ZAux_Direct_SetAccel(g_handle, m_axisnum_1, 500);
            zmcaux.ZAux_Direct_SetDecel(g_handle, m_axisnum_1, 500);
            zmcaux.ZAux_Direct_SetCreep(g_handle, m_axisnum_1, 20);

            zmcaux.ZAux_Direct_SetSpeed(g_handle, m_axisnum_2 , 50);
            zmcaux.ZAux_Direct_SetAccel(g_handle, m_axisnum_2, 500);
            zmcaux.ZAux_Direct_SetDecel(g_handle, m_axisnum_2, 500);
            zmcaux.ZAux_Direct_SetCreep(g_handle, m_axisnum_2, 20);
            // Both datum runs start back to back, so the axes home at the same time. A 300 ms
            // pause follows before the idle flags are first read.
            zmcaux.ZAux_Direct_Single_Datum(g_handle, m_axisnum_1, 14);
            zmcaux.ZAux_Direct_Single_Datum(g_handle, m_axisnum_2, 14);

            System.Threading.Thread.Sleep(300);

            // Timing starts after the 300 ms pause, and each pass waits 50 ms before reading both
            // idle flags. Example: if the second axis is still busy after 19999 ms, false is
            // returned and neither axis has its position zeroed.
            DateTime _now = DateTime.Now;
            while (true)
            {
                System.Threading.Thread.Sleep(50);
                zmcaux.ZAux_Direct_GetIfIdle(g_handle, m_axisnum_1, ref Axis_Value[0]);
                zmcaux.ZAux_Direct_GetIfIdle(g_handle, m_axisnum_2, ref Axis_Value[1]);


                // The time check runs before the idle check. So if both axes finish in the same
                // pass in which the limit runs out, the result is still false.
                if (_now.AddMilliseconds(19999) < DateTime.Now)
                {
                    return false;

                }
                if (Axis_Value[0] == -1 && Axis_Value[1] == -1)
                {
                    // Zeroes the demand position of both axes, then the feedback position of both
                    // 200 ms later. The log line joins the two axis numbers directly: axes 1 and 2
                    // give "12".
                    zmcaux.ZAux_Direct_SetDpos(g_handle, m_axisnum_1, 0);
                    zmcaux.ZAux_Direct_SetDpos(g_handle, m_axisnum_2, 0);
                    System.Threading.Thread.Sleep(200);
                    zmcaux.ZAux_Direct_SetMpos(g_handle, m_axisnum_1, 0);
                    zmcaux.ZAux_Direct_SetMpos(g_handle, m_axisnum_2, 0);
                    m_cLog.SendLogMsg(m_axisnum_1.ToString() + m_axisnum_2.ToString() + "回原成功！");
                    break;

                }
            }

            return true;
        }

        #region 初始化转台电机
        /// <summary>
        /// 转台初始化
        /// </summary>
        /// <param name="Result">初始化结果</param>
        /// <param name="message">初始化返回信息</param>
        public void XuanZhuan_Initial(out bool Result, out string message)
        {
            // Homes axis 0 only when inputs 83, 91 and 69 are all on. Home's return value is not
            // checked, so Result is true whenever the inputs allow homing. The finally log runs on
            // the refused and exception paths too.
            try
            {
                if (IO_Reselt[83] & IO_Reselt[91] & IO_Reselt[69])//上料，下料，中转机械手回原点状态
                    {
                        ////机械手回原点 
                        Home(0);

                        Result = true;
                        message = "OK";
                    }
                    else
                    {
                        Result = false;
                        message = "机械手回原超时，转台禁止回原！";
                    }
                
            }

         catch (Exception ex)
            {
                Result = false;
                message = ex.ToString();
            }
            finally
            {
                m_cLog.SendLogMsg("转台回原正常结束");
            }
        }
        #endregion

        #region 初始化第1轴和第2轴玻璃托盘定位气缸
        /// <summary>
        /// 底部玻璃托盘定位气缸初始化
        /// </summary>
        /// <param name="Result">初始化结果</param>
        /// <param name="message">初始化返回信息</param>
        public void DingWei_Initial(out bool Result, out string message)
        {
            // Switches output 17 off, then homes axes 1 and 2 together. Failure comes only from
            // Home_Both's roughly 20 s time limit or from an exception.
            try
            {
                zmcaux.ZAux_Direct_SetOp(g_handle, 17, 0);//关闭推紧气缸

                if (Home_Both(1,2))
                {
                    m_cLog.SendLogMsg("底部定位气缸回原成功，DPOS清零");

                    Result = true;
                    message = "OK";

                }
                else
                {
                    Result = false;
                    message = "底部定位气缸不在原位，无法回原，请检查转盘底部定位气缸！";

                }
            }

            catch (Exception ex)
            {
                Result = false;
                message = ex.ToString();
                return;
            }
            finally
            {
                m_cLog.SendLogMsg("底部定位气缸回原正常结束");
            }
        }
        #endregion

        #region 开始初始化上料机
        /// <summary>
        ///上料机初始化
        /// </summary>
        /// <param name="Result">初始化结果</param>
        /// <param name="message">初始化返回信息</param>
        public void ShangLiao_Initial(out bool Result, out string message)
        {
            // Clear_Alarm and the output 4 write run before the try block. An exception from
            // either reaches the caller instead of becoming a failed Result.
            Clear_Alarm(3);//清除报警信号
            //上料机推料电机运行到前运动状态
            zmcaux.ZAux_Direct_SetOp(g_handle, 4, 1);
            // Initial_State moves from 0 to 1 within the first pass, so the loop body effectively
            // runs once. Either input 15 is already on, or output 9 is held on until it is.
            int Initial_State = 0;
            try
            {
                while (true)
                {
                    System.Threading.Thread.Sleep(30);
                    ////上料机状态1：上料电机在后感应处
                    if ((IO_Reselt[15] == true) && (Initial_State == 0))
                    {
                        m_cLog.SendLogMsg("上料机推料电机在后感应处，Initial_State = 1");
                        Initial_State = 1;
                    }

                    // The first test has already moved the state to 1 when input 15 is on, so this
                    // branch runs only when it was off. Its inner wait has no time limit.
                    if ((IO_Reselt[15] == false) && (Initial_State == 0))
                    {
                        zmcaux.ZAux_Direct_SetOp(g_handle, 9, 1);
                        while (IO_Reselt[15] == false)
                        {
                            System.Threading.Thread.Sleep(10);
                        }
                        zmcaux.ZAux_Direct_SetOp(g_handle, 9, 0);
                        m_cLog.SendLogMsg("上料机推料电机已经移动至后感应处，Initial_State = 1");

                        Initial_State = 1;
                    }

                    // Outputs 10 and 11 go off, then after a fixed 1 s inputs 12 and 14 are read
                    // once. If either is off, there is no retry and axis 3 is not homed.
                    if (Initial_State == 1)
                    {
                        zmcaux.ZAux_Direct_SetOp(g_handle, 10, 0);////升降气缸下降
                        zmcaux.ZAux_Direct_SetOp(g_handle, 11, 0);//气缸1
                        System.Threading.Thread.Sleep(1000);

                        if ((IO_Reselt[12] == true) && (IO_Reselt[14] == true))
                        {
                            m_cLog.SendLogMsg("上料机气缸复位完成");
                            // Home's result is not checked. Result depends only on the cylinder
                            // input check.
                            Home(3);
                            m_cLog.SendLogMsg("上料机回原成功");
                            Result = true;
                            message = "OK";
                        }
                        else
                        {
                            m_cLog.SendLogMsg("上料机气缸复位异常");
                            Result = false;
                            message = "气缸复位异常，请检查感应磁簧";
                        }
                        
                        break;
                    }
                }
            }

            catch (Exception ex)
            {
                Result = false;
                message = ex.ToString();
                return;
            }
            finally
            {
                m_cLog.SendLogMsg("上料机回原正常结束");
            }
        }
        #endregion

        #region 开始初始化Ng机
        /// <summary>
        ///NG机初始化
        /// </summary>
        /// <param name="Result">初始化结果</param>
        /// <param name="message">初始化返回信息</param>
        public void NG_Initial(out bool Result, out string message)
        {
            // Unlike ShangLiao_Initial, state 0 reads no sensor. The state advances on the first
            // pass, and the log line is written regardless of the pusher's position.
            Clear_Alarm(4);//清除报警信号
            //NG机推料电机运行到前运动状态
            zmcaux.ZAux_Direct_SetOp(g_handle, 5, 1);
            int Initial_State = 0;
            try
            {
                while (true)
                {
                    System.Threading.Thread.Sleep(30);
                    if (Initial_State == 0)
                    {
                        m_cLog.SendLogMsg("NG推料电机在前感应处，Initial_State = 1");
                        Initial_State = 1;
                    }

                    if (Initial_State == 1)
                    {
                        // Outputs 13, 21, 22 and 25 go off. After 1 s, inputs 27, 29 and 32 must
                        // all be on before axis 4 is homed.
                        zmcaux.ZAux_Direct_SetOp(g_handle, 13, 0);//下降气缸复位
                        zmcaux.ZAux_Direct_SetOp(g_handle, 21, 0);//合片气缸
                        zmcaux.ZAux_Direct_SetOp(g_handle, 22, 0);////flipper
                        zmcaux.ZAux_Direct_SetOp(g_handle, 25, 0);

                        System.Threading.Thread.Sleep(1000);

                        if ((IO_Reselt[27]== true) && (IO_Reselt[29]== true) && (IO_Reselt[32] == true))
                        {
                            m_cLog.SendLogMsg("NG气缸复位完成");
                            Home(4);
                            m_cLog.SendLogMsg("NG回原成功");
                            Result = true;
                            message = "OK";
                        }
                        else
                        {
                            m_cLog.SendLogMsg("NG气缸复位异常");
                            Result = false;
                            message = "NG气缸复位异常，请检查感应磁簧";
                        }
                        break;
                    }
                }
            }

            catch (Exception ex)
            {
                Result = false;
                message = ex.ToString();
                return;
            }
            finally
            {
                m_cLog.SendLogMsg("NG回原正常结束");
            }
        }
        #endregion

        #region 开始初始化下料机
        /// <summary>
        ///下料机初始化
        /// </summary>
        /// <param name="Result">初始化结果</param>
        /// <param name="message">初始化返回信息</param>
        public void XiaLiao_Initial(out bool Result, out string message)
        {
            // Follows the same pattern as NG_Initial, for axis 5 with output 6 switched on first.
            Clear_Alarm(5);//清除报警信号
            //下料机推料电机运行到后运动状态
            zmcaux.ZAux_Direct_SetOp(g_handle, 6, 1);
            int Initial_State = 0;
            try
            {
                while (true)
                {
                    System.Threading.Thread.Sleep(30);
                    if (Initial_State == 0)
                    {
                        m_cLog.SendLogMsg("下料机推料电机在后感应处，Initial_State = 1");
                        Initial_State = 1;
                    }

                    if (Initial_State == 1)
                    {
                        // Outputs 26 to 29 go off for 1 s, then output 26 alone comes back on for
                        // another 1 s before inputs 39, 41, 43 and 46 are read. Counting the alarm
                        // clear, this takes at least 2.3 s before any homing starts.
                        zmcaux.ZAux_Direct_SetOp(g_handle, 26, 0);//下降气缸关闭
                        zmcaux.ZAux_Direct_SetOp(g_handle, 27, 0);//平片气缸1关闭
                        zmcaux.ZAux_Direct_SetOp(g_handle, 28, 0);
                        zmcaux.ZAux_Direct_SetOp(g_handle, 29, 0);
                        System.Threading.Thread.Sleep(1000);

                        zmcaux.ZAux_Direct_SetOp(g_handle, 26, 1);//下降气缸复位
                        System.Threading.Thread.Sleep(1000);

                        if ((IO_Reselt[39] == true) && (IO_Reselt[41] == true) && (IO_Reselt[43] == true) && (IO_Reselt[46] == true))
                        {
                            m_cLog.SendLogMsg("下料机气缸复位完成");
                            Home(5);
                            m_cLog.SendLogMsg("下料机回原成功");
                            Result = true;
                            message = "OK";
                        }
                      else
                        {
                            m_cLog.SendLogMsg("下料机气缸复位异常");
                            Result = false;
                            message = "下料气缸复位异常，请检查感应磁簧";
                        }
                        break;
                    }
                }
            }

            catch (Exception ex)
            {
                Result = false;
                message = ex.ToString();
                return;
            }
            finally
            {
                m_cLog.SendLogMsg("下料机回原正常结束");
            }
        }
        #endregion

        #region 开始初始化上料机械手
        /// <summary>
        /// 上料机械手初始化
        /// </summary>
        /// <param name="Result">初始化结果</param>
        /// <param name="message">初始化返回信息</param>
        public void Robot_Shangliao_Initial(out bool Result, out string message)
        {
            try
            {
                // Input 83 gates the homing of axis 6. When it is off, the axis is left untouched
                // and the refusal message is returned at once.
                if (IO_Reselt[83])////检查当前上料机械手是否在原位
                {
                    ////机械手回原点
                    Home(6);
                    Result = true;
                    message = "OK";
                }
                else
                {
                    Result = false;
                    message = "上料机械手回原超时，机械手夹爪禁止回原！";
                }
            }

            catch (Exception ex)
            {
                Result = false;
                message = ex.ToString();
                return;
            }
            finally
            {
                m_cLog.SendLogMsg("机械手夹爪回原正常结束");
            }
        }
        #endregion

        #region 开始初始化下料机械手
        /// <summary>
        /// 下料机械手初始化
        /// </summary>
        /// <param name="Result">初始化结果</param>
        /// <param name="message">初始化返回信息</param>
        public void Robot_Xialiao_Initial(out bool Result, out string message)
        {
            try
            {
                // Applies the same gate on input 91, for axis 7.
                if (IO_Reselt[91])////检查当前下料机械手是否在原位
                {
                    ////机械手回原点
                    Home(7);
                    Result = true;
                    message = "OK";
                }
                else
                {
                    Result = false;
                    message = "下料机械手回原超时，机械手夹爪禁止回原！";
                }
            }

            catch (Exception ex)
            {
                Result = false;
                message = ex.ToString();
                return;
            }
            finally
            {
                m_cLog.SendLogMsg("下料机械手夹爪回原正常结束");
            }
        }
        #endregion



        #region 开始初始化升降皮带
        /// <summary>
        /// 升降皮带电机初始化
        /// </summary>
        /// <param name="Result">初始化结果</param>
        /// <param name="message">初始化返回信息</param>
        public void PiDai_Initial(out bool Result, out string message)
        {
            // The state steps through 0, 1 and 2 within the first pass and no sensor is read.
            // Result is therefore true unless an exception is thrown.
            int Initial_State = 0;
            try
            {
                while (true)
                {
                    System.Threading.Thread.Sleep(30);

                    if (Initial_State == 0)
                    {
                        m_cLog.SendLogMsg("升降皮带气缸在下位，Initial_State = 1");
                        Initial_State = 1;
                    }

                    if (Initial_State == 1)
                    {
                        // Switches output 18 on and 19 off, waits 300 ms, then starts both belt
                        // outputs 14 and 15.
                        zmcaux.ZAux_Direct_SetOp(g_handle, 18, 1);//隔开两个皮带的中间挡板
                        zmcaux.ZAux_Direct_SetOp(g_handle, 19, 0);//隔开两个皮带的中间挡板
                        System.Threading.Thread.Sleep(300);
                        zmcaux.ZAux_Direct_SetOp(g_handle, 14, 1);
                        zmcaux.ZAux_Direct_SetOp(g_handle, 15, 1);
                        Initial_State = 2;
                    }

                    if (Initial_State == 2)
                    {
                        // The belts run empty until the first 50 ms poll after 2000 ms has passed,
                        // then outputs 14 and 15 are switched off.
                        DateTime _now = DateTime.Now;
                        while (true)
                        {
                            System.Threading.Thread.Sleep(50);
                            if (_now.AddMilliseconds(2000) < DateTime.Now)
                            {
                                m_cLog.SendLogMsg("皮带空转3秒");
                                zmcaux.ZAux_Direct_SetOp(g_handle, 14, 0);
                                zmcaux.ZAux_Direct_SetOp(g_handle, 15, 0);
                                break;
                            }
                        }
                        m_cLog.SendLogMsg("皮带复位成功");
                        Result = true;
                        message = "OK";
                        break;
                    }
                }

            }
            catch (Exception ex)
            {
                Result = false;
                message = ex.ToString();
                return;
            }
            finally
            {
                m_cLog.SendLogMsg("皮带回原正常结束");
            }
        }

        #endregion

        #region 开始初始化其余IO
        /// <summary>
        /// IO信号初始化
        /// </summary>
        /// <param name="Result">初始化结果</param>
        /// <param name="message">初始化返回信息</param>
        public void IO_Initial(out bool Result, out string message)
        {
            try
            {
                // Each Clear_Alarm call includes a 300 ms wait, so clearing axes 0 to 6 takes at
                // least 2.1 s.
                for (int axisnum = 0; axisnum < 7; axisnum++)
                {
                    Clear_Alarm(axisnum);
                }
                ////气缸元件初始化归零
                for (int IO_Num = 7; IO_Num < 63; IO_Num++)
                {
                    // Switches outputs 7 through 62 off. Output 63 and outputs 0 to 6 are not
                    // touched by this loop.
                    zmcaux.ZAux_Direct_SetOp(g_handle, IO_Num, 0);
                }

                // Then switches outputs 4, 5 and 6 on. This is the same state that the loading, NG
                // and unloading sequences set before they run.
                zmcaux.ZAux_Direct_SetOp(g_handle, 4, 1);
                zmcaux.ZAux_Direct_SetOp(g_handle, 5, 1);
                zmcaux.ZAux_Direct_SetOp(g_handle, 6, 1);

                m_cLog.SendLogMsg("IO清零，调速电机全部停止");
                Result = true;
                message = "OK";

            }

            catch (Exception ex)
            {
                Result = false;
                message = ex.ToString();
                return;
            }
            finally
            {
                m_cLog.SendLogMsg("IO信号初始化结束");
            }
        }
        #endregion

        #region 开始初始化存料机构

        /// <summary>
        ///存料机构初始化
        /// </summary>
        /// <param name="Result">初始化结果</param>
        /// <param name="message">初始化返回信息</param>
        public void CunLiao_Initial(out bool Result, out string message)
        {

            //关闭所有储料气缸
            zmcaux.ZAux_Direct_SetOp(g_handle, 29, 0);
            // Together with the write just before, outputs 29, 30 and 31 go off. This method has
            // no try block, so exceptions from the controller calls reach the caller and no log
            // line is written.
            zmcaux.ZAux_Direct_SetOp(g_handle, 30, 0);
            zmcaux.ZAux_Direct_SetOp(g_handle, 31, 0);

            // Input 48 must be on. Otherwise the method fails at once, before any transfer
            // cylinder moves.
            if (IO_Reselt[48])
            {

            }
            else
            {
                Result = false;
                message = "NG存料处，无料，回原失败，请人工放料";
                return;
            }
            // With inputs 57 and 58 both on, nothing moves. Otherwise output 61 is held until
            // input 58 comes on, then output 58 is held until input 57 comes on, neither wait
            // having a limit. Example: with 58 already on, output 61 is on for only one 50 ms
            // poll.
            if (IO_Reselt[57] && IO_Reselt[58])
            {////判断储料移载气缸是否都在原位
                Result = true;
                message = "OK";
            }
            else
            {
                zmcaux.ZAux_Direct_SetOp(g_handle, 61, 1);//移载气缸必须打开才能复位

                while (true)
                {
                    System.Threading.Thread.Sleep(50);
                    if (IO_Reselt[58])//后限位感应计开启，数值变为1
                    {
                        zmcaux.ZAux_Direct_SetOp(g_handle, 61, 0);//复位后下降
                        break;
                    }
                }

                zmcaux.ZAux_Direct_SetOp(g_handle, 58, 1);////复位移载气缸后缩

                while (true)
                {
                    System.Threading.Thread.Sleep(50);
                    if (IO_Reselt[57])
                    {
                        zmcaux.ZAux_Direct_SetOp(g_handle, 58, 0); ////复位后缩加紧气缸关闭
                        break;
                        
                    }
                }
                Result = true;
                message = "OK";
            }
            

        }
        #endregion

        #region 上料机搬运

        /// <summary>
        /// 上料机上料
        /// </summary>
        /// <param name="Result">成功标志位</param>
        /// <param name="message">返回信息</param>
        public void ShangLiaoJi_ShangLiao(out bool Result, out string message)
        {
            // Output 4 is set before the try block.
            zmcaux.ZAux_Direct_SetOp(g_handle, 4, 1);//上料机推料电机在前
            try
            {
                // Input 9 on means material is already at the sensor, so the lift is skipped and
                // only the cylinders run: output 11 until input 13, 10 ms, then output 10 until
                // input 12. Neither wait has a time limit.
                if (IO_Reselt[9] == true)////
                {
                    m_cLog.SendLogMsg("上料感应器，感应到状态，直接气缸动作");
                    zmcaux.ZAux_Direct_SetOp(g_handle, 11, 1);
                    while (IO_Reselt[13] == false)
                    {
                        System.Threading.Thread.Sleep(50);
                    }
                    System.Threading.Thread.Sleep(10);
                    zmcaux.ZAux_Direct_SetOp(g_handle, 10, 1);
                    while (IO_Reselt[12] == false)
                    {
                        System.Threading.Thread.Sleep(50);
                    }
                    Result = true;
                    message = "OK";
                }
                else
                {
                    int Axis_Value = 0;
                    // Otherwise axis 3 moves to absolute position 620, polled every 5 ms. The move
                    // ends at 620 when the idle flag reads -1, or by Stop as soon as input 9 comes
                    // on, whichever is seen first.
                    zmcaux.ZAux_Direct_Single_MoveAbs(g_handle, 3, 620);
                    while (true)
                    {
                        System.Threading.Thread.Sleep(5);
                        zmcaux.ZAux_Direct_GetIfIdle(g_handle, 3, ref Axis_Value);
                        if (Axis_Value == -1)
                        {
                            break;
                        }
                        else
                        {
                            if (IO_Reselt[9] == true)
                            {
                                Stop(3);
                                break;
                            }
                        }
                    }

                    // After 50 ms, input 9 decides the result. A move that reached 620 without the
                    // sensor coming on returns "NG" and leaves the cylinders untouched.
                    System.Threading.Thread.Sleep(50);
                    if (IO_Reselt[9] == true)////
                    {
                        zmcaux.ZAux_Direct_SetOp(g_handle, 11, 1);
                        while (IO_Reselt[13] == false)
                        {
                            System.Threading.Thread.Sleep(50);
                        }
                        // Runs the same cylinder steps as the first branch, but with 100 ms and
                        // 300 ms pauses where that branch uses 10 ms and none.
                        System.Threading.Thread.Sleep(100);
                        zmcaux.ZAux_Direct_SetOp(g_handle, 10, 1);
                        while (IO_Reselt[12] == false)
                        {
                            System.Threading.Thread.Sleep(50);
                        }
                        System.Threading.Thread.Sleep(300);
                        Result = true;
                        message = "OK";
                    }
                    else
                    {
                        Result = false;
                        message = "NG";
                    }
                }
            }
            catch (Exception ex)
            {
                Result = false;
                message = ex.ToString();
                return;
            }
            finally
            {
                m_cLog.SendLogMsg("上料机-上料结束");
            }
        }

        /// <summary>
        /// 上料机提前上升
        /// </summary>
        /// <param name="Result">成功标志位</param>
        /// <param name="message">返回信息</param>
        public void ShangLiaoJi_TiQianShangSheng(out bool Result, out string message)
        {
            // Performs the same lift as ShangLiaoJi_ShangLiao, but reads input 9 directly from the
            // controller every 5 ms instead of from IO_Reselt, so the stop does not wait for the
            // next scan. Result is true whether the axis reached 620 or was stopped by the sensor.
            zmcaux.ZAux_Direct_SetOp(g_handle, 4, 1);//上料机推料电机在前
            try
            {
                int Axis_Value = 0;
                uint Input_State = 0;
                zmcaux.ZAux_Direct_Single_MoveAbs(g_handle, 3, 620);
                while (true)
                {
                    System.Threading.Thread.Sleep(5);
                    zmcaux.ZAux_Direct_GetIfIdle(g_handle, 3, ref Axis_Value);
                    zmcaux.ZAux_Direct_GetIn(g_handle, 9, ref Input_State);

                    if (Axis_Value == -1)
                    {
                        break;
                    }
                    else
                    {
                        if (Input_State == 1)
                        {
                            Stop(3);
                            break;
                        }
                    }
                }
                Result = true;
                message = "OK";
            }
            catch (Exception ex)
            {
                Result = false;
                message = ex.ToString();
                return;
            }
            finally
            {
                m_cLog.SendLogMsg("上料机-提前上升结束");
            }
        }

        /// <summary>
        /// 上料机出料
        /// </summary>
        /// <param name="Result">成功标志位</param>
        /// <param name="message">返回信息</param>
        public void ShangLiaoJi_ChuLiao(out bool Result, out string message)
        {
            try
            {
                // After a 300 ms settle, input 17 on means the belt ahead is occupied. Outputs 10
                // and 11 then go off and the method fails without starting the blow.
                System.Threading.Thread.Sleep(300);

                if (IO_Reselt[17] == true)////前方皮带有料
                {
                    zmcaux.ZAux_Direct_SetOp(g_handle, 10, 0);

                    zmcaux.ZAux_Direct_SetOp(g_handle, 11, 0);

                                Result = false;
                                message = "前面皮带有料，无法出料";
                            }
                        else
                        {

                        System.Threading.Thread.Sleep(300);
                        // Output 8 starts the blow, and the loop waits in 10 ms steps for input
                        // 16.
                        zmcaux.ZAux_Direct_SetOp(g_handle, 8, 1);////启动吹气

                        DateTime _now = DateTime.Now;
                        while (true)////等待载玻片出去光点感应
                        {
                            System.Threading.Thread.Sleep(10);
                            // After 5 s, the loop fails only if input 8 is off. With input 8 on,
                            // it keeps waiting for input 16 with no further limit. Example: input
                            // 16 at 3 s gives OK, while input 16 never arriving with input 8 off
                            // fails just after 5 s.
                            if (_now.AddMilliseconds(5000) < DateTime.Now)
                            {
                                if (IO_Reselt[8] == false)////是否感应超时，没感应到载玻片离开定位格子到最前段
                                {

                                    zmcaux.ZAux_Direct_SetOp(g_handle, 8, 0);///关闭喷气08号
                                    m_cLog.SendLogMsg("上料机出料异常");
                                    Result = false;
                                    message = "上料机出料异常";
                                    break;
                                }
                            }
                            if (IO_Reselt[16] == true)////是否载玻片离开定位格子到最前段
                            {
                                zmcaux.ZAux_Direct_SetOp(g_handle, 8, 0);///载玻片离开定位格子到最前段
                                Result = true;
                                message = "OK";
                                break;


                            }

                        }

                        // The pusher return and the release of outputs 10 and 11 run after both
                        // outcomes of the blow loop, so the mechanism is reset even when Result is
                        // false. The wait for input 15 has no limit.
                        zmcaux.ZAux_Direct_SetOp(g_handle, 9, 1);//推料气缸回退


                        while (true)
                        {
                            System.Threading.Thread.Sleep(10);
                            if (IO_Reselt[15] == true)
                            {
                                zmcaux.ZAux_Direct_SetOp(g_handle, 9, 0);//推料气缸回退
                                m_cLog.SendLogMsg("上料机-出料电机后退到位");
                                break;
                            }
                        }

                        zmcaux.ZAux_Direct_SetOp(g_handle, 10, 0);

                        zmcaux.ZAux_Direct_SetOp(g_handle, 11, 0);


                    }
            }
            catch (Exception ex)
            {
                Result = false;
                message = ex.ToString();
                return;
            }
            finally
            {
                m_cLog.SendLogMsg("上料机-出料结束");
            }
        }

        /// <summary>
        /// 上料机换料
        /// </summary>
        /// <param name="Result">成功标志位</param>
        /// <param name="message">返回信息</param>
        public void ShangLiaoJi_HuanLiao(out bool Result, out string message)
        {
            try
            {
                // Axis 3 runs in the negative direction until input 6 comes on, then stops. There
                // is no time limit, so without that input the axis keeps moving and the call stays
                // blocked.
                Vmove(3, -1);//升降机构下降


                while (true)
                {
                    System.Threading.Thread.Sleep(50);
                    if (IO_Reselt[6] == true)////检查是否下降到位
                    {
                        Stop(3);
                        m_cLog.SendLogMsg("上料机-下降到位可以换料");
                        break;
                    }
                }

                Result = true;
                message = "OK";

            }

            catch (Exception ex)
            {
                Result = false;
                message = ex.ToString();
                return;
            }
            finally
            {
                m_cLog.SendLogMsg("上料机-换料结束");
            }
        }
        #endregion

        #region 皮带上下料
        /// <summary>
        /// 皮带1入料;
        /// </summary>
        /// <param name="Result">成功标志位</param>
        /// <param name="message">返回信息</param>
        public void PiDai_1_RuLiao(out bool Result, out string message)
        {
            try
            {
                // Switches output 14 on, then rewrites it on every 50 ms pass.
                zmcaux.ZAux_Direct_SetOp(g_handle, 14, 1);//升降机构上升,上料机出料
                DateTime _now = System.DateTime.Now;
                while (true)
                {
                    System.Threading.Thread.Sleep(50);
                    zmcaux.ZAux_Direct_SetOp(g_handle, 14, 1);//升降机构上升,上料机出料
                    // Failure needs both more than 9999 ms elapsed and input 17 still off. This is
                    // checked before the success test, but both cannot hold in the same pass.
                    if (_now.AddMilliseconds(9999) < DateTime.Now && IO_Reselt[17] == false)
                    {
                        zmcaux.ZAux_Direct_SetOp(g_handle, 14, 0);
                        m_cLog.SendLogMsg("皮带1-入料超时");
                        Result = false;
                        message = "皮带1-入料超时";
                        return;
                    }
                    else
                    {
                        // From 700 ms onward, output 18 is written on every pass. Before that, the
                        // barrier output keeps whatever state it had.
                        if (_now.AddMilliseconds(700) < DateTime.Now)
                        {
                            zmcaux.ZAux_Direct_SetOp(g_handle, 18, 1);   ////把中间档杆关闭
                        }

                        // Once input 17 is on, the belt runs 150 ms more before output 14 goes
                        // off.
                        if (IO_Reselt[17] == true)
                        {
                            System.Threading.Thread.Sleep(150);
                            zmcaux.ZAux_Direct_SetOp(g_handle, 14, 0);
                            Result = true;
                            message = "OK";////

                            break;
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                Result = false;
                message = ex.ToString();
                return;
            }
            finally
            {
                m_cLog.SendLogMsg("皮带1-入料完成");
            }
        }

        /// <summary>
        /// 皮带1出料;
        /// </summary>
        /// <param name="Result">成功标志位</param>
        /// <param name="message">返回信息</param>
        public void PiDai_1_ChuLiao(out bool Result, out string message)
        {
            try
            {
                // Switches output 18 off, waits 200 ms, then starts outputs 14 and 15 together.
                // Success is input 17 going off, after which only output 14 is stopped and 15 is
                // left on.
                zmcaux.ZAux_Direct_SetOp(g_handle, 18, 0);   ////打开中间档杆
                System.Threading.Thread.Sleep(200);
                zmcaux.ZAux_Direct_SetOp(g_handle, 14, 1);//升降机构上升,皮带盘出料
                zmcaux.ZAux_Direct_SetOp(g_handle, 15, 1);//下皮带联动启动
                DateTime _now = System.DateTime.Now;
                while (true)
                {
                    System.Threading.Thread.Sleep(50);

                    // Mirrors the time limit in PiDai_1_RuLiao with the sensor reversed: after
                    // 9999 ms with input 17 still on, both belts stop and the method fails.
                    if (_now.AddMilliseconds(9999) < DateTime.Now && IO_Reselt[17] == true)
                    {
                        zmcaux.ZAux_Direct_SetOp(g_handle, 14, 0);
                        zmcaux.ZAux_Direct_SetOp(g_handle, 15, 0);
                        m_cLog.SendLogMsg("皮带1-出料超时");
                        Result = false;
                        message = "皮带1-出料超时";
                        return;
                    }
                    else
                    {
                        if (IO_Reselt[17] == false)
                        {
                            zmcaux.ZAux_Direct_SetOp(g_handle, 14, 0);
                            //上皮带电机不关闭，直接下片到下皮带
                            Result = true;
                            message = "OK";
                            break;
                        }
                    }

                }

            }

            catch (Exception ex)
            {
                Result = false;
                message = ex.ToString();
                return;
            }
            finally
            {
                m_cLog.SendLogMsg("皮带1-出料完成");
            }
        }


        /// <summary>
        /// 皮带2入料;
        /// </summary>
        /// <param name="Result">成功标志位</param>
        /// <param name="message">返回信息</param>
        public void PiDai_2_RuLiao(out bool Result, out string message)
        {
            try
            {
                // Output 15 runs the belt. From 100 ms onward, output 19 is written off on every
                // pass.
                zmcaux.ZAux_Direct_SetOp(g_handle, 15, 1);//下皮带联动启动
                DateTime _now = System.DateTime.Now;
                while (true)
                {
                    System.Threading.Thread.Sleep(50);

                    // Fails after 9999 ms if input 18 is still off. On success, the belt runs 300
                    // ms more before output 15 goes off.
                    if (_now.AddMilliseconds(9999) < DateTime.Now && IO_Reselt[18] == false)
                    {
                        zmcaux.ZAux_Direct_SetOp(g_handle, 15, 0);
                        m_cLog.SendLogMsg("皮带2-入料超时");
                        Result = false;
                        message = "皮带2-入料超时";
                        return;

                    }
                    else
                    {
                        if (_now.AddMilliseconds(100) < DateTime.Now)
                        {
                            zmcaux.ZAux_Direct_SetOp(g_handle, 19, 0);
                        }

                        if (IO_Reselt[18] == true)
                        {
                            System.Threading.Thread.Sleep(300);
                            zmcaux.ZAux_Direct_SetOp(g_handle, 15, 0);
                            Result = true;
                            message = "OK";

                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Result = false;
                message = ex.ToString();
                return;
            }
            finally
            {
                m_cLog.SendLogMsg("皮带2-入料完成");
            }
        }


      


        /// <summary>
        /// 皮带2双盘出料;
        /// </summary>
        /// <param name="Result">成功标志位</param>
        /// <param name="message">返回信息</param>
        public void PiDai_2_ChuLiao_ShuangPan(out bool Result, out string message)
        {
            // Has no try block and writes no log line, so exceptions reach the caller. Output 18
            // goes off, 19 on, and belts 14, 15 and 20 start.
            zmcaux.ZAux_Direct_SetOp(g_handle, 18, 0);////打开中间档杆
            zmcaux.ZAux_Direct_SetOp(g_handle, 19, 1);//两框同传
            
            zmcaux.ZAux_Direct_SetOp(g_handle, 14, 1);   //启动前进皮带
            zmcaux.ZAux_Direct_SetOp(g_handle, 15, 1);   //启动后退皮带
            zmcaux.ZAux_Direct_SetOp(g_handle, 20, 1);//双盘皮带电机

            DateTime _now = System.DateTime.Now;

            // This loop has no Sleep, so it spins for 2 s before deciding. At that point, input 18
            // still on is treated as a jam: the belts stop, output 19 is left on, and the method
            // fails. Input 18 off lets the sequence continue.
            while (true)
            {
                if (_now.AddMilliseconds(2000) < DateTime.Now && IO_Reselt[18] == true)
                {
                    zmcaux.ZAux_Direct_SetOp(g_handle, 18, 0);   ////打开中间档杆
                    zmcaux.ZAux_Direct_SetOp(g_handle, 19, 1);
                    zmcaux.ZAux_Direct_SetOp(g_handle, 14, 0);
                    zmcaux.ZAux_Direct_SetOp(g_handle, 15, 0);
                    zmcaux.ZAux_Direct_SetOp(g_handle, 20, 0);//双盘皮带电机
                    Result = false;
                    message = "皮带2卡料，请人工处理！";
                    return;
                }
                else if (_now.AddMilliseconds(2000) < DateTime.Now && IO_Reselt[18] == false)
                {
                    break;
                }
            }

            // Waits in 10 ms steps. Inputs 17 and 18 both off stops output 14 and switches 19 off.
            // Inputs 17, 18 and 63 all on is treated as a jam, which stops 14 and 15 but leaves
            // output 20 as it was.
            while (true)
            {
                System.Threading.Thread.Sleep(10);
                if (IO_Reselt[17] == false && IO_Reselt[18] == false) //两个皮带里都没有料
                {
                    zmcaux.ZAux_Direct_SetOp(g_handle, 14, 0);
                    zmcaux.ZAux_Direct_SetOp(g_handle, 19, 0);
                    break;
                }
                else if (IO_Reselt[17] == true && IO_Reselt[18] == true && IO_Reselt[63] == true)
                {

                    zmcaux.ZAux_Direct_SetOp(g_handle, 18, 0);   ////打开中间档杆
                    zmcaux.ZAux_Direct_SetOp(g_handle, 19, 1);
                    zmcaux.ZAux_Direct_SetOp(g_handle, 14, 0);
                    zmcaux.ZAux_Direct_SetOp(g_handle, 15, 0);
                    Result = false;
                    message = "皮带2卡料，请人工处理！";
                    return;
                }
            }

            // Finally waits, with no limit, for input 18 to come on again, then stops output 15.
            // Output 20 is not switched off on this path.
            while (true)
            {
                System.Threading.Thread.Sleep(10);
                if (IO_Reselt[18] == true)
                {
                    zmcaux.ZAux_Direct_SetOp(g_handle, 15, 0);
                    Result = true;
                    message = "OK";
                    break;
                }
            }

        }

        /// <summary>
        /// 皮带2单盘出料;
        /// </summary>
        /// <param name="Result">成功标志位</param>
        /// <param name="message">返回信息</param>
        public void PiDai_2_ChuLiao_DanPan(out bool Result, out string message)
        {
            // Outputs 19, 15 and 20 go on, and 15 and 19 are rewritten every 10 ms while waiting
            // for input 18 to go off. After 9999 ms with input 18 still on, only output 15 is
            // stopped and the method fails.
            zmcaux.ZAux_Direct_SetOp(g_handle, 19, 1);//两框同传
            zmcaux.ZAux_Direct_SetOp(g_handle, 15, 1);//启动前进皮带
            zmcaux.ZAux_Direct_SetOp(g_handle, 20, 1);//双盘皮带电机



            DateTime _now = System.DateTime.Now;


            while (true)
            {
                System.Threading.Thread.Sleep(10);

                zmcaux.ZAux_Direct_SetOp(g_handle, 15, 1);//启动前进皮带

                zmcaux.ZAux_Direct_SetOp(g_handle, 19, 1);//两框同传

                if (_now.AddMilliseconds(9999) < DateTime.Now && IO_Reselt[18] == true)//
                {
                    zmcaux.ZAux_Direct_SetOp(g_handle, 15, 0);//停止前进皮带
                    m_cLog.SendLogMsg("皮带2-出料超时");
                    Result = false;
                    message = "皮带2-出料超时";
                    return;
                }
                else if (IO_Reselt[18] == false)
                {
                    break;
                }
            }

            // The first loop exits only after seeing input 18 off, so this second check normally
            // ends on its first pass. Output 20 stays on afterwards.
            while (true)
            {
                System.Threading.Thread.Sleep(10);

                if (IO_Reselt[18] == false)
                {
                    zmcaux.ZAux_Direct_SetOp(g_handle, 15, 0);
                    Result = true;
                    message = "OK";
                    break;

                }
            }

        }


        /// <summary>
        /// 升降皮带卸料结束返程;
        /// </summary>
        /// <param name="Result">成功标志位</param>
        /// <param name="message">返回信息</param>
        public void PiDai_3_ChuLiao(out bool Result, out string message)
        {
            try
            {
                // Reads inputs 25, 26 and 33 directly from the controller rather than from
                // IO_Reselt. The transfer is refused when input 33 is on and at least one of 25 or
                // 26 is off. Example: 25=1, 26=0, 33=1 refuses, while 25=1, 26=1, 33=1 proceeds.
                uint Dian_state_1 = 0;
                uint Dian_state_2 = 0;
                uint NG_state = 0;
                zmcaux.ZAux_Direct_GetIn(g_handle, 25, ref Dian_state_1);
                zmcaux.ZAux_Direct_GetIn(g_handle, 26, ref Dian_state_2);
                zmcaux.ZAux_Direct_GetIn(g_handle, 33, ref NG_state);
                if (((Dian_state_1 == 0) || (Dian_state_2 == 0)) && NG_state == 1)
                {
                    Result = false;
                    message = "NG";
                    m_cLog.SendLogMsg("后站NG存料已满，请人工拿走");
                }
                else
                {
                    zmcaux.ZAux_Direct_SetOp(g_handle, 18, 0);

                    // Output 17 is held on until input 20 comes on, with no limit. Then outputs 14
                    // and 16 start.
                    zmcaux.ZAux_Direct_SetOp(g_handle, 17, 1);//推片气缸打开
                    while (IO_Reselt[20] == false)
                    {
                        System.Threading.Thread.Sleep(50);
                    }

                    zmcaux.ZAux_Direct_SetOp(g_handle, 14, 1);
                    zmcaux.ZAux_Direct_SetOp(g_handle, 16, 1);//下皮带联动,玻璃往下一层的上皮带传送
                    DateTime _now = System.DateTime.Now;
                    while (true)
                    {
                        System.Threading.Thread.Sleep(50);

                        // Allows 19999 ms for input 19 to come on. On success, only output 14
                        // stops and 16 keeps running.
                        if (_now.AddMilliseconds(19999) < DateTime.Now && IO_Reselt[19] == false)
                        {
                            zmcaux.ZAux_Direct_SetOp(g_handle, 14, 0);
                            zmcaux.ZAux_Direct_SetOp(g_handle, 16, 0);
                            m_cLog.SendLogMsg("皮带2-下端出料超时");
                            Result = false;
                            message = "皮带2-下端出料超时";
                            return;
                        }
                        else
                        {
                            if (IO_Reselt[19] == true)
                            {
                                zmcaux.ZAux_Direct_SetOp(g_handle, 14, 0);
                                break;
                            }
                        }

                    }

                    while (true)
                    {
                        System.Threading.Thread.Sleep(10);
                        // Inputs 19 and 23 must both read off twice, 500 ms apart, before outputs
                        // 16 and 17 go off. A brief gap between pieces therefore does not end the
                        // transfer.
                        if (IO_Reselt[19] == false && IO_Reselt[23] == false)
                        {
                            System.Threading.Thread.Sleep(500);
                            //延迟500毫秒后再次检查玻璃是否已经离开
                            if (IO_Reselt[19] == false && IO_Reselt[23] == false)
                            {

                                zmcaux.ZAux_Direct_SetOp(g_handle, 16, 0);//下皮带联动,玻璃往下一层的上皮带传送
                                zmcaux.ZAux_Direct_SetOp(g_handle, 17, 0);
                                break;
                            }

                        }
                    }

                    // Last, waits with no limit for input 21 before reporting OK.
                    while (true)
                    {
                        System.Threading.Thread.Sleep(50);
                        if (IO_Reselt[21] == true)
                        {
                            break;
                        }
                    }
                    Result = true;
                    message = "OK";
                }


            }

            catch (Exception ex)
            {
                Result = false;
                message = ex.ToString();
            }
            finally
            {
                m_cLog.SendLogMsg("皮带2-下端出料完成");
            }
        }

        #endregion

        #region 下料机搬运
        /// <summary>
        /// 下料机直通出料
        /// </summary>
        /// <param name="Result">成功标志位</param>
        /// <param name="message">返回信息</param>
        public void XiaLiao_ZhiTong(out bool Result, out string message)
        {
            try
            {
                /////合片气缸打开
                zmcaux.ZAux_Direct_SetOp(g_handle, 29, 1);
                // Runs four cylinder steps, each waiting without limit for its sensor: output 29
                // until input 47, output 30 until input 48, then 30 off, 100 ms, 29 off until
                // input 46, and finally output 31 until input 49.
                while (IO_Reselt[47] == false)
                {
                    System.Threading.Thread.Sleep(50);
                }
                ////翻片气缸打开顶片
                zmcaux.ZAux_Direct_SetOp(g_handle, 30, 1);
                while (IO_Reselt[48] == false)
                {
                    System.Threading.Thread.Sleep(10);
                }
                // Output 30 is released before output 29, with 100 ms between them, and the
                // release of 29 is confirmed by input 46.
                zmcaux.ZAux_Direct_SetOp(g_handle, 30, 0);
                System.Threading.Thread.Sleep(100);
                zmcaux.ZAux_Direct_SetOp(g_handle, 29, 0);
                while (IO_Reselt[46] == false)
                {
                    System.Threading.Thread.Sleep(50);
                }

                zmcaux.ZAux_Direct_SetOp(g_handle, 31, 1);
                while (IO_Reselt[49] == false)
                {
                    System.Threading.Thread.Sleep(50);
                }
                zmcaux.ZAux_Direct_SetOp(g_handle, 31, 0);
                Result = true;
                message = "OK";
            }

            catch (Exception ex)
            {
                Result = false;
                message = ex.ToString();
            }
            finally
            {
                m_cLog.SendLogMsg("直通模式出料完成");
            }

        }

        /// <summary>
        /// 下料机入料
        /// </summary>
        /// <param name="Result">成功标志位</param>
        /// <param name="message">返回信息</param>
        public void XiaLiao_RuLiao(out bool Result, out string message)
        {
            // Output 6 is set before the try block. Input 45 decides whether the upward run of
            // axis 5 is skipped.
            zmcaux.ZAux_Direct_SetOp(g_handle, 6, 1);//阻尼气缸下料电机在前 
            try
            {
                if (IO_Reselt[45] == true)////检查是否提前上升到位
                {
                    m_cLog.SendLogMsg("下料机-已经上升到位可以放料");
                    // Cylinder order, each wait without limit: output 27 until input 42, output 28
                    // until input 44, 27 off, output 26 off until input 40, 28 off, wait for input
                    // 43, then output 26 on until input 39.
                    zmcaux.ZAux_Direct_SetOp(g_handle, 27, 1);   //翻片气缸打开
                    while (IO_Reselt[42] == false)  //感应平片器到位,气缸打开
                    {
                        System.Threading.Thread.Sleep(50);
                    }
                    zmcaux.ZAux_Direct_SetOp(g_handle, 28, 1);  //推片气缸打开 片子碰到限位侧边
                    while (IO_Reselt[44] == false) //感应到推片器限位，气缸打开
                    {
                        System.Threading.Thread.Sleep(50);
                    }

                    System.Threading.Thread.Sleep(100);
                    zmcaux.ZAux_Direct_SetOp(g_handle, 27, 0);   //翻片气缸关闭
                    System.Threading.Thread.Sleep(100);
                    zmcaux.ZAux_Direct_SetOp(g_handle, 26, 0); //升降机构下降开始压
                    while (IO_Reselt[40] == false) //下降光电感应，下降未到位，一直做
                    {
                        System.Threading.Thread.Sleep(50);
                    }
                    zmcaux.ZAux_Direct_SetOp(g_handle, 28, 0); //推片气缸关闭 同时结束推片

                    while (IO_Reselt[43] == false)//回原的下降光电感应，检测到回复原位，下降到压玻璃完成
                    {
                        System.Threading.Thread.Sleep(50);
                    }
                    zmcaux.ZAux_Direct_SetOp(g_handle, 26, 1);//下降气缸恢复
                    while (IO_Reselt[39] == false) //检测到下降复位到下降气缸原位上升完成，表示玻璃已经下料至下片HW上
                    {
                        System.Threading.Thread.Sleep(50);
                    }
                }
                else
                {
                    // When input 45 is off, axis 5 runs upward until input 45 comes on and is
                    // stopped. The same cylinder order then runs, with a 500 ms pause before
                    // output 26 instead of 100 ms.
                    Vmove(5, 1);
                    while (true)
                    {
                        System.Threading.Thread.Sleep(50);
                        if (IO_Reselt[45] == true)////是否升降机构上升到位
                        {
                            Stop(5);
                            m_cLog.SendLogMsg("下料机-上升到位可以放料");

                            ////翻片气缸打开
                            zmcaux.ZAux_Direct_SetOp(g_handle, 27, 1);   //翻片气缸打开
                            while (IO_Reselt[42] == false)
                            {
                                System.Threading.Thread.Sleep(50);
                            }
                            zmcaux.ZAux_Direct_SetOp(g_handle, 28, 1);  ////推片气缸打开
                            while (IO_Reselt[44] == false)
                            {
                                System.Threading.Thread.Sleep(50);
                            }


                            System.Threading.Thread.Sleep(100);
                            zmcaux.ZAux_Direct_SetOp(g_handle, 27, 0);   //翻片气缸关闭
                            System.Threading.Thread.Sleep(500);
                            zmcaux.ZAux_Direct_SetOp(g_handle, 26, 0); ////下降气缸开始下降
                            while (IO_Reselt[40] == false)
                            {
                                System.Threading.Thread.Sleep(50);
                            }
                            zmcaux.ZAux_Direct_SetOp(g_handle, 28, 0);   ////推片气缸关闭

                            while (IO_Reselt[43] == false)
                            {
                                System.Threading.Thread.Sleep(50);
                            }
                            zmcaux.ZAux_Direct_SetOp(g_handle, 26, 1);//下降气缸复位上升
                            while (IO_Reselt[39] == false)
                            {
                                System.Threading.Thread.Sleep(50);
                            }
                            break;
                        }
                    }
                }

                // Both paths end by running axis 5 downward until input 45 or input 38 reads off.
                // If input 45 is already off, the axis stops at the first 50 ms check.
                Vmove(5, -1);//下料机构下降
                while (true)
                {
                    System.Threading.Thread.Sleep(50);
                    if ((IO_Reselt[45] == false) || (IO_Reselt[38] == false))
                    {
                        Stop(5);
                        break;
                    }
                }

                Result = true;
                message = "OK";

            }

            catch (Exception ex)
            {
                Result = false;
                message = ex.ToString();
            }
            finally
            {
                m_cLog.SendLogMsg("下料机入料完成");
            }
        }

        /// <summary>
        /// 下料机提前上升
        /// </summary>
        /// <param name="Result">成功标志位</param>
        /// <param name="message">返回信息</param>
        public void XiaLiao_ShangLiao(out bool Result, out string message)
        {
            // Outputs 6 and 26 are set before the try block, then axis 5 runs upward until input
            // 45, with no limit. Having input 45 on in this way lets XiaLiao_RuLiao take its first
            // branch.
            zmcaux.ZAux_Direct_SetOp(g_handle, 6, 1);//阻尼气缸下料电机在前 
            zmcaux.ZAux_Direct_SetOp(g_handle, 26, 1);//降低气缸回升
            try
            {
                Vmove(5, 1);
                while (true)
                {
                    System.Threading.Thread.Sleep(10);
                    if (IO_Reselt[45] == true)////检查是否上升到位
                    {
                        Stop(5);

                        break;
                    }
                }
                Result = true;
                message = "OK";
            }

            catch (Exception ex)
            {
                Result = false;
                message = ex.ToString();
            }
            finally
            {
                m_cLog.SendLogMsg("下料机提前上升");
            }
        }

        /// <summary>
        /// 下料机换料
        /// </summary>
        /// <param name="Result">成功标志位</param>
        /// <param name="message">返回信息</param>
        public void XiaLiao_HuanLiao(out bool Result, out string message)
        {
            try
            {
                // Axis 5 runs downward until input 37 comes on, with no limit.
                Vmove(5, -1);//升降机构下降
                while (true)
                {
                    System.Threading.Thread.Sleep(50);
                    if (IO_Reselt[37] == true)////检查是否下降到位
                    {
                        Stop(5);
                        m_cLog.SendLogMsg("下料机-下降到位可以换料");
                        break;
                    }
                }

                Result = true;
                message = "OK";

            }

            catch (Exception ex)
            {
                Result = false;
                message = ex.ToString();
            }
            finally
            {
                m_cLog.SendLogMsg("下料机-换料结束");
            }
        }


        #endregion

        #region OK搬运

        /// <summary>
        /// Outputs 22 and 21 go off and belt output 20 runs. Input 23 must come on within 6000 ms,
        /// or the belt stops and the method fails.
        /// </summary>
        public void OK_ChuLiao(out bool Result, out string message)
        {
            try
            {
                zmcaux.ZAux_Direct_SetOp(g_handle, 22, 0);//关闭反片气缸
                zmcaux.ZAux_Direct_SetOp(g_handle, 21, 0);//关闭合片气缸
                ////皮带启动
                zmcaux.ZAux_Direct_SetOp(g_handle, 20, 1);
                DateTime _now = System.DateTime.Now;
                while (true)
                {
                    System.Threading.Thread.Sleep(50);
                    if (_now.AddMilliseconds(6000) < DateTime.Now && IO_Reselt[23] == false)
                    {
                        zmcaux.ZAux_Direct_SetOp(g_handle, 20, 0);
                        m_cLog.SendLogMsg("OK-皮带入料超时");
                        Result = false;
                        message = "OK-皮带入料超时";
                        return;
                    }
                    if (IO_Reselt[23] == true) //OK皮带载玻片已经到位了
                    {
                        break;
                    }
                }
                // Waits up to 5000 ms for input 22 to come on and continues either way. The next
                // loop waits for input 22 to go off, which ends at once if it never came on.
                DateTime _nows = System.DateTime.Now;
                while (true)
                {
                    System.Threading.Thread.Sleep(50);
                    if (_nows.AddMilliseconds(5000) < DateTime.Now && IO_Reselt[22] == false)
                    {
                        break;
                    }
                    else if (IO_Reselt[22] == true)
                    {
                        break;
                    }
                }
                while (true)
                {
                    System.Threading.Thread.Sleep(50);
                    if (IO_Reselt[22] == false)
                    {
                        break;
                    }
                }

                // The belt runs another 500 ms after that before output 20 stops.
                System.Threading.Thread.Sleep(500);

                zmcaux.ZAux_Direct_SetOp(g_handle, 20, 0);

                Result = true;
                message = "OK";

            }

            catch (Exception ex)
            {
                Result = false;
                message = ex.ToString();
            }
            finally
            {
                m_cLog.SendLogMsg("OK皮带出料完成");
            }
        }

        public void OK_CunLiao(out bool Result, out string message)
        {
            // Output 5 is set before the try block. Then output 21 goes on, 22 off and belt 20
            // runs, and input 23 must appear within 19999 ms, polled every 5 ms.
            zmcaux.ZAux_Direct_SetOp(g_handle, 5, 1);//NG机推料电机运行到前运动状态

            try
            {
                zmcaux.ZAux_Direct_SetOp(g_handle, 21, 1);//反片前伸气缸打开
                zmcaux.ZAux_Direct_SetOp(g_handle, 22, 0);//反片气缸关闭
                //////皮带启动
                zmcaux.ZAux_Direct_SetOp(g_handle, 20, 1);
                DateTime _now = System.DateTime.Now;
                while (true)
                {
                    System.Threading.Thread.Sleep(5);
                    if (_now.AddMilliseconds(19999) < DateTime.Now && IO_Reselt[23] == false)
                    {
                        zmcaux.ZAux_Direct_SetOp(g_handle, 20, 0);
                        m_cLog.SendLogMsg("OK-皮带入料超时");
                        Result = false;
                        message = "OK-皮带入料超时";
                        return;
                    }
                    if (IO_Reselt[23] == true) //OK皮带载玻片已经到位了
                    {
                        break;
                    }
                }

                // Then waits without limit for inputs 23 and 19 to both be off, before stopping
                // the belt and switching output 22 on.
                while (true)
                {
                    System.Threading.Thread.Sleep(50);
                    if ((IO_Reselt[23] == false) && (IO_Reselt[19] == false)) //OK皮带与玻璃往下皮带
                    {
                        break;
                    }
                }
                zmcaux.ZAux_Direct_SetOp(g_handle, 20, 0);
                // Positions axis 4 on input 33. If it is already on, the axis backs down until it
                // goes off, pauses 300 ms, and climbs until it comes on again; otherwise it only
                // climbs. In both cases axis 4 stops where input 33 switches on while moving
                // upward.
                zmcaux.ZAux_Direct_SetOp(g_handle, 22, 1);
                ////判断皮带上有料还是无料
                if (IO_Reselt[33] == true)////
                {
                    ////后退
                    Vmove(4, -1);
                    while (IO_Reselt[33] == true)
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                    Stop(4);
                    System.Threading.Thread.Sleep(300);
                    //再次载玻片到位感应，感应不到后再往前运动
                    Vmove(4, 1);
                    while (IO_Reselt[33] == false)////等限位感应器
                    {
                        System.Threading.Thread.Sleep(10);
                    }
                    Stop(4);
                }
                else
                {
                    Vmove(4, 1);
                    while (IO_Reselt[33] == false)
                    {
                        System.Threading.Thread.Sleep(10);
                    }
                    Stop(4);
                }

                // Output 25 is held until input 31 confirms it. Then axis 4 runs downward until
                // input 33 goes off or input 26 comes on.
                zmcaux.ZAux_Direct_SetOp(g_handle, 25, 1);////气缸打开动作

                while (IO_Reselt[31] == false)//
                {
                    System.Threading.Thread.Sleep(50);
                }

                Vmove(4, -1);
                while (true)
                {
                    System.Threading.Thread.Sleep(10);
                    if ((IO_Reselt[33] == false) || IO_Reselt[26] == true)
                    {
                        Stop(4);
                        break;
                    }
                }

                // Outputs 25, 22 and 21 are released before a second, identical downward run. If
                // that run's stop condition already holds, it is stopped at the first 10 ms check.
                zmcaux.ZAux_Direct_SetOp(g_handle, 25, 0);//载玻片夹紧气缸关闭

                //////关闭OK皮带夹紧机构
                zmcaux.ZAux_Direct_SetOp(g_handle, 22, 0);//反片气缸关闭
                zmcaux.ZAux_Direct_SetOp(g_handle, 21, 0);//反片前伸气缸关闭


                Vmove(4, -1);
                while (true)
                {
                    System.Threading.Thread.Sleep(10);
                    if ((IO_Reselt[33] == false) || IO_Reselt[26] == true)
                    {
                        Stop(4);
                        break;
                    }
                }

                Result = true;
                message = "OK";

            }

            catch (Exception ex)
            {
                Result = false;
                message = ex.ToString();
            }
            finally
            {
                m_cLog.SendLogMsg("OK皮带存料完成");
            }
        }

        /// <summary>
        /// OK换料
        /// </summary>
        /// <param name="Result">成功标志位</param>
        /// <param name="message">返回信息</param>
        public void OK_HuanLiao(out bool Result, out string message)
        {
            try
            {
                // Axis 4 runs downward until input 25 comes on, with no limit.
                Vmove(4, -1);//下降
                while (true)
                {
                    System.Threading.Thread.Sleep(50);
                    if (IO_Reselt[25] == true)////检查是否下降到位
                    {
                        Stop(4);
                        m_cLog.SendLogMsg("NG-下降到位可以换料");
                        break;
                    }
                }


                Result = true;
                message = "OK";

            }

            catch (Exception ex)
            {
                Result = false;
                message = ex.ToString();
            }
            finally
            {
                m_cLog.SendLogMsg("OK下料-换料结束");
            }
        }


        /// <summary>
        /// Outputs 4, 5 and 6 on and 25 off are set before the try block. Axis 4 then moves toward
        /// absolute position 589, stopping early as soon as input 33 comes on.
        /// </summary>
        public void OK_ShangLiao(out bool Result, out string message)
        {
            //上料机构动作

            zmcaux.ZAux_Direct_SetOp(g_handle, 4, 1);
            zmcaux.ZAux_Direct_SetOp(g_handle, 5, 1);//NG机推料电机运行到前运动状态
            zmcaux.ZAux_Direct_SetOp(g_handle, 6, 1);
            zmcaux.ZAux_Direct_SetOp(g_handle, 25, 0);//载玻片夹紧气缸关闭
            try
            {
                int[] Axis_Value = new int[2];
                zmcaux.ZAux_Direct_Single_MoveAbs(g_handle, 4, 589);
                while (true)
                {
                    System.Threading.Thread.Sleep(5);
                    zmcaux.ZAux_Direct_GetIfIdle(g_handle, 4, ref Axis_Value[1]);
                    if (Axis_Value[1] == -1)
                    {
                        break;
                    }
                    else
                    {
                        if (IO_Reselt[33] == true)
                        {
                            Stop(4);
                            break;
                        }
                    }

                }

                // Input 33 on means material was found: axis 4 backs down until the sensor clears
                // and the method succeeds. Otherwise the axis stays where it ended, output 25 is
                // switched back on, and the method fails.
                if (IO_Reselt[33] == true)////
                {
                    Vmove(4, -1);
                    while (IO_Reselt[33] == true)
                    {
                        System.Threading.Thread.Sleep(10);
                    }
                    Stop(4);
                    Result = true;
                    message = "OK";
                }
                else
                {
                    zmcaux.ZAux_Direct_SetOp(g_handle, 25, 1);            
                    Result = false;
                    message = "OK托盘上没有料";
                }
            }
            catch (Exception ex)
            {
                Result = false;
                message = ex.ToString();
            }
            finally
            {
                m_cLog.SendLogMsg("ok-上料正常结束！");
            }

        }

        #endregion

        #region NG搬运
        /// <summary>
        /// NG存料取料
        /// </summary>
        /// <param name="Result">成功标志位</param>
        /// <param name="message">返回信息</param>
        public void NG_Cunliao_QuLiao(out bool Result, out string message)
        {
            // Has no try block and writes no log line. Outputs 29, 30 and 31 start off, and input
            // 56 decides whether the light stage runs before the cylinder cycle.
            zmcaux.ZAux_Direct_SetOp(g_handle, 29, 0);//合片气缸关闭
            zmcaux.ZAux_Direct_SetOp(g_handle, 30, 0);//翻片气缸关闭
            zmcaux.ZAux_Direct_SetOp(g_handle, 31, 0);///翻片气缸关闭


            ////判断NG存料有没有物料
            if (IO_Reselt[56] == true)////NG工位上有料
            {

                // This cylinder cycle is timed, not sensed: six 500 ms pauses, 3 s in all, around
                // 30 on, 29 on, 31 on, 29 off, then 30 and 31 off. No input confirms any of these
                // steps.
                System.Threading.Thread.Sleep(500);

                zmcaux.ZAux_Direct_SetOp(g_handle, 30, 1);////打开翻片气缸   OPEN	30
                System.Threading.Thread.Sleep(500);

                zmcaux.ZAux_Direct_SetOp(g_handle, 29, 1);////打开合片气缸   OPEN	29
                System.Threading.Thread.Sleep(500);

                zmcaux.ZAux_Direct_SetOp(g_handle, 31, 1);////打开翻片气缸   OPEN		31
                System.Threading.Thread.Sleep(500);

                zmcaux.ZAux_Direct_SetOp(g_handle, 29, 0);////关闭合片气缸   
                System.Threading.Thread.Sleep(500);

                zmcaux.ZAux_Direct_SetOp(g_handle, 30, 0);////关闭翻片气缸   30
                zmcaux.ZAux_Direct_SetOp(g_handle, 31, 0);///关闭翻片气缸   31

                System.Threading.Thread.Sleep(500);

                // Output 58 is held until input 57 comes on, with no limit.
                zmcaux.ZAux_Direct_SetOp(g_handle, 58, 1);   //前进气缸// OPEN	58 

                while (true)
                {
                    System.Threading.Thread.Sleep(50);
                    if (IO_Reselt[57] == true)//感应前进气缸状态
                    {
                        zmcaux.ZAux_Direct_SetOp(g_handle, 58, 0);
                        break;
                    }
                }
                Result = true;
                message = "OK";
            }
            else
            {
                // Output 59 is switched on and read back every 50 ms, and a read of 0 switches it
                // on again. It stays on until input 56 appears, after which it is switched off,
                // once inside the loop and once after it.
                zmcaux.ZAux_Direct_SetOp(g_handle, 59, 1);////两个LED_CCD光源打开，准备扫描AN条码   OPEN		59

                uint pValue = 0;
                while (true)
                {
                    System.Threading.Thread.Sleep(50);
                    zmcaux.ZAux_Direct_GetOp(g_handle, 59, ref pValue);
                    if (pValue == 0)
                    {
                        zmcaux.ZAux_Direct_SetOp(g_handle, 59, 1);
                    }
                    if (IO_Reselt[56] == true)
                    {
                        zmcaux.ZAux_Direct_SetOp(g_handle, 59, 0);////感应到已经扫码完成，光源关闭
                        break;
                    }

                }
                zmcaux.ZAux_Direct_SetOp(g_handle, 59, 0);////感应到已经扫码完成，光源关闭


                System.Threading.Thread.Sleep(500);

                // Runs the same timed cycle and output 58 wait as the branch where input 56 was
                // already on.
                zmcaux.ZAux_Direct_SetOp(g_handle, 30, 1);////打开翻片气缸   OPEN	30
                System.Threading.Thread.Sleep(500);

                zmcaux.ZAux_Direct_SetOp(g_handle, 29, 1);////打开合片气缸   OPEN	29
                System.Threading.Thread.Sleep(500);

                zmcaux.ZAux_Direct_SetOp(g_handle, 31, 1);////打开翻片气缸   OPEN		31
                System.Threading.Thread.Sleep(500);

                zmcaux.ZAux_Direct_SetOp(g_handle, 29, 0);////关闭合片气缸   
                System.Threading.Thread.Sleep(500);

                zmcaux.ZAux_Direct_SetOp(g_handle, 30, 0);////关闭翻片气缸   30
                zmcaux.ZAux_Direct_SetOp(g_handle, 31, 0);///关闭翻片气缸   31

                System.Threading.Thread.Sleep(500);

                zmcaux.ZAux_Direct_SetOp(g_handle, 58, 1);   //启动NG推料气缸开关// OPEN	58 

                while (true)
                {
                    System.Threading.Thread.Sleep(50);
                    if (IO_Reselt[57] == true)//感应NG推料气缸状态到位
                    {
                        zmcaux.ZAux_Direct_SetOp(g_handle, 58, 0);
                        break;
                    }
                }
                Result = true;
                message = "OK";
            }

        }

        /// <summary>
        /// NG存料出料
        /// </summary>
        /// <param name="Result">成功标志位</param>
        /// <param name="message">返回信息</param>
        public void NG_Cunliao_ChuLiao(out bool Result, out string message)
        {
            // Has no try block and writes no log line. Output 26 goes on, then output 60 is held
            // until input 59, then output 61 until input 58. Neither wait has a limit, and Result
            // is true whenever both end.
            zmcaux.ZAux_Direct_SetOp(g_handle, 26, 1);//下降气缸
                                                      //////开始扫描打开CCD扫描照明


            zmcaux.ZAux_Direct_SetOp(g_handle, 60, 1);////LED_CCD光源打开，准备扫描条码   OPEN		60
            while (true)
            {
                System.Threading.Thread.Sleep(50);
                if (IO_Reselt[59] == true)
                {
                    zmcaux.ZAux_Direct_SetOp(g_handle, 60, 0);////感应到已经扫码完成，光源关闭

                    break;
                }

            }

            zmcaux.ZAux_Direct_SetOp(g_handle, 61, 1);   //移载气缸复位 OPEN	61

            while (true)
            {
                System.Threading.Thread.Sleep(50);
                if (IO_Reselt[58] == true)//后限位感应计开启，数值变为1
                {
                    zmcaux.ZAux_Direct_SetOp(g_handle, 61, 0);//复位后下降
                    break;
                }
            }

            Result = true;
            message = "OK";
        }
        #endregion

        /// <summary>
        /// 循环刷新输入IO状态
        /// </summary>
        private void Scan_IO()
        {
            // Runs on the task started by Initial_Card, reading all 96 inputs every 10 ms and
            // overwriting IO_Reselt one element at a time. A reader can therefore see elements
            // from two different scans. An exception from GetInput_IO ends the task, and IO_Reselt
            // then keeps its last values.
            while (true)
            {
                System.Threading.Thread.Sleep(10);
                char[] Input_IO = GetInput_IO();
                // GetInput_IO returns 96 characters, matching the 96 elements of IO_Reselt. Any
                // character other than '1' is stored as false.
                for (int n = 0; n < Input_IO.Length; n++)
                {
                    if (Input_IO[n] == '1')
                    {
                        IO_Reselt[n] = true;
                    }
                    else
                    {
                        IO_Reselt[n] = false;
                    }
                }
            }
        }
    }
}
