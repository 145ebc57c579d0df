/*
 * Exercises the basic Motion calls against a simulated controller: connecting and closing, outputs
 * and inputs, moves, pausing and homing. Most tests share one connection, made once for the class
 * at its own address. A test that changes outputs, inputs or the bus axis count therefore puts
 * them back for the tests that follow. SimController sets inputs and user variables behind the
 * card and reports the commands sent and the axis enables.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using cszmcaux;
using Xunit;

namespace RENROVAN.Tests
{
    public class CardTests
    {
        const string IP = "127.0.1.1";
        static readonly Motion s_Motion = Machine.Connect(IP);

        [Fact]
        public void InitialCard_ConnectsAndScansInputs_FalseWithoutController()
        {
            Motion motion = new Motion { IP_Address = "127.0.1.2" };
            Assert.True(motion.Initial_Card());
            Assert.Equal(0f, motion.Bus_type);
            SimController.SetIn("127.0.1.2", 70, true);
            // The scanned flag changes only after a scan cycle, so the test polls instead of
            // reading it once.
            Machine.Until(() => motion.IO_Reselt[70]);

            motion.Close_Card();
            Assert.Equal(IntPtr.Zero, motion.g_handle);
            // The input is still on in the simulator, so the flag must drop because the card was
            // closed.
            Machine.Until(() => !motion.IO_Reselt[70]);

            Assert.False(new Motion { IP_Address = "192.0.2.1" }.Initial_Card());  // 此处没有控制器应答
            // With the BUS_TYPE variable removed, connecting must fail even though a controller
            // answers.
            SimController.SetUserVar("127.0.1.3", "BUS_TYPE", null);
            Assert.False(new Motion { IP_Address = "127.0.1.3" }.Initial_Card());
        }

        [Fact]
        public void EtherCatInit_RunsTheInitTask()
        {
            s_Motion.EtherCat_Init();
            Assert.Contains("RUNTASK 1,Ecat_Init", SimController.Commands(IP));
        }

        [Fact]
        public void ClearAlarm_EnablesTheAxis()
        {
            s_Motion.Clear_Alarm(3);
            Assert.True(SimController.AxisEnabled(IP, 3));
        }

        [Fact]
        public void Outputs_AreSetAndRead_InputsAreRead()
        {
            s_Motion.Set_Output(9, 1);
            // Outputs read back as 64 characters: 9 zeros, '1' at index 9, then 54 zeros. Inputs
            // read back as 96, so input 90 is followed by 5 zeros.
            Assert.Equal(new string('0', 9) + "1" + new string('0', 54), new string(s_Motion.GetzOutput_IO()));
            s_Motion.Set_Output(9, 0);
            SimController.SetIn(IP, 90, true);
            Assert.Equal(new string('0', 90) + "1" + new string('0', 5), new string(s_Motion.GetInput_IO()));
            SimController.SetIn(IP, 90, false);
        }

        [Fact]
        public void Axis_MovesPausesContinuesAndStops()
        {
            s_Motion.Set_Speed(1, 200);
            s_Motion.Set_Speed_Accel(1, 1000);
            s_Motion.Set_Speed_Decel(1, 1000);
            Assert.True(s_Motion.Move_ABS(1, 40));
            // Each move returns only after the axis arrives, so the position is read right away:
            // 40 absolute, then 15 back, gives 25.
            Assert.Equal(40f, s_Motion.GetMpos(1));
            Assert.True(s_Motion.Move(1, -15));
            Assert.Equal(25f, s_Motion.GetMpos(1));

            s_Motion.Vmove(1, 1);
            Machine.Until(() => s_Motion.GetMpos(1) > 26);
            s_Motion.Pause(1);
            float fPaused = s_Motion.GetMpos(1);
            Thread.Sleep(100);
            Assert.Equal(fPaused, s_Motion.GetMpos(1));
            s_Motion.Continue(1);
            Machine.Until(() => s_Motion.GetMpos(1) > fPaused);
            s_Motion.Stop(1);
            float fStopped = s_Motion.GetMpos(1);
            Thread.Sleep(100);
            Assert.Equal(fStopped, s_Motion.GetMpos(1));
        }

        [Fact]
        public async Task Home_RunsDatumThenZeroes()
        {
            s_Motion.Set_Speed(2, 500);
            s_Motion.Move_ABS(2, 30);
            bool bSeenHoming = false;
            Task<bool> home = Task.Run(() => s_Motion.Home(2));
            while (!home.IsCompleted)
            {
                // Homing runs on a worker task while this loop samples the status. The |= keeps
                // the flag set once status 64 has been seen.
                bSeenHoming |= s_Motion.Axis_Status(2) == 64;
                Thread.Sleep(10);
            }
            Assert.True(await home);
            Assert.True(bSeenHoming);
            Assert.Equal(0, s_Motion.Axis_Status(2));
            Assert.Equal(0f, s_Motion.GetMpos(2));
        }

        [Fact]
        public void AxisPastBusTotal_ReadsZeroAndHomeOnlyZeroes()
        {
            s_Motion.Set_Speed(5, 5000);
            s_Motion.Move_ABS(5, 500);
            Assert.Equal(500f, s_Motion.GetMpos(5));
            // Lowering the bus axis count to 2 puts axis 5 past it. Its position then reads 0, and
            // homing should only zero it instead of moving.
            SimController.SetUserVar(IP, "Bus_TotalAxisnum", 2);
            try
            {
                Assert.Equal(0f, s_Motion.GetMpos(5));
                Stopwatch sw = Stopwatch.StartNew();
                Assert.True(s_Motion.Home(5));
                Assert.True(sw.ElapsedMilliseconds < 5000);  // 回零运动需要 10 秒
            }
            finally
            {
                // Restored in finally so that a failed assert does not leave axes 2 to 7 past the
                // bus count for later tests.
                SimController.SetUserVar(IP, "Bus_TotalAxisnum", 8);
            }
            Assert.Equal(0f, s_Motion.GetMpos(5));
        }

        [Fact]
        public void HomeBoth_HomesTwoAxes_FalseAfter20s()
        {
            s_Motion.Set_Speed(6, 5000);
            s_Motion.Set_Speed(7, 5000);
            s_Motion.Move_ABS(6, 20);
            s_Motion.Move_ABS(7, 40);
            Assert.True(s_Motion.Home_Both(6, 7));
            Assert.Equal(0f, s_Motion.GetMpos(6));
            Assert.Equal(0f, s_Motion.GetMpos(7));

            s_Motion.Set_Speed(6, 5000);
            s_Motion.Move_ABS(6, 1100);  // 以回零速度 50 需要 22 秒
            // Home_Both gives up after 20 s, before the 22 s move ends, and returns false. Axis 6
            // is still moving and has to be stopped.
            Assert.False(s_Motion.Home_Both(6, 7));
            s_Motion.Stop(6);
        }
    }
}
