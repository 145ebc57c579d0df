/*
 * Runs the station sequences of Motion against a simulated controller at its own address. Each
 * test runs inside a Machine whose rules mimic that station's sensors from its outputs and axis
 * positions. Sequences report through a bool and a message and are passed to Ok as method groups.
 * Within a test they run in an order where each step leaves the outputs, inputs and positions the
 * next one expects. Negative cases call a sequence directly and check the message and outputs it
 * leaves. The connection is shared across tests; each Machine resets the IO, but axis positions
 * carry over.
 */
using System.Diagnostics;
using cszmcaux;
using Xunit;

namespace RENROVAN.Tests
{
    public class StationTests
    {
        const string IP = "127.0.2.1";
        static readonly Motion s_Motion = Machine.Connect(IP);

        /// <summary>
        /// Fields, because the sequences return through out parameters; negative cases read them
        /// directly.
        /// </summary>
        bool m_bResult;
        string m_strMessage;

        delegate void Sequence(out bool Result, out string message);

        /// <summary>
        /// 运行一个流程, 断言它返回 true 和 "OK"
        /// </summary>
        void Ok(Sequence sequence)
        {
            sequence(out m_bResult, out m_strMessage);
            // The message is checked first so that a failure shows the sequence's own text.
            Assert.Equal("OK", m_strMessage);
            Assert.True(m_bResult);
        }

        [Fact]
        public void StartUp_ResetsIoAndHomesTurntableGrippersAndRobots()
        {
            using (Machine machine = new Machine(s_Motion, x => { }))
            {
                // Axes 0, 1, 2, 6 and 7 go to 10 plus their number, for example axis 6 to 16, so
                // homing has to move each of them back to 0.
                foreach (int nAxis in new[] { 0, 1, 2, 6, 7 })
                {
                    s_Motion.Set_Speed(nAxis, 1000);
                    s_Motion.Move_ABS(nAxis, 10 + nAxis);
                }
                // Output 17 is turned on so IO_Initial has something to clear. Afterwards only
                // outputs 4, 5 and 6 are on: 4 zeros, 3 ones, then 57 zeros.
                s_Motion.Set_Output(17, 1);
                machine.Set(83, true);  // 上料, 下料, 中转机械手在原点
                machine.Set(91, true);
                machine.Set(69, true);

                Ok(s_Motion.IO_Initial);
                Assert.Equal("0000111" + new string('0', 57), new string(s_Motion.GetzOutput_IO()));
                Ok(s_Motion.XuanZhuan_Initial);
                Ok(s_Motion.DingWei_Initial);
                Ok(s_Motion.Robot_Shangliao_Initial);
                Ok(s_Motion.Robot_Xialiao_Initial);
                foreach (int nAxis in new[] { 0, 1, 2, 6, 7 })
                {
                    Assert.Equal(0f, s_Motion.GetMpos(nAxis));
                }
                Assert.True(SimController.AxisEnabled(IP, 0));
            }
        }

        [Fact]
        public void Loader_InitialisesRisesFeedsPushesOutAndLowers()
        {
            // Captured by the rules, so setting it later stops input 16 from turning on.
            bool bStuck = false;                // 载玻片卡在格子里
            using (Machine machine = new Machine(s_Motion, x =>
            {
                x.In(13, x.Out(11));            // 气缸1 伸出
                x.In(14, !x.Out(11));           // 气缸1 缩回
                if (x.Out(9))
                {
                    // Only ever set on, so input 15 stays on once output 9 has been seen.
                    x.In(15, true);             // 推料电机后退到后感应
                }
                x.In(16, x.Out(8) && !bStuck);  // 吹气使载玻片到最前段
                x.In(9, x.Pos(3) >= 100);       // 载玻片到上料感应
                x.In(6, x.Pos(3) <= 0);         // 升降下降到位
            }))
            {
                machine.Set(12, true);
                Ok(s_Motion.ShangLiao_Initial);
                s_Motion.Set_Speed(3, 500);
                Ok(s_Motion.ShangLiaoJi_TiQianShangSheng);
                // The rise must stop at or past 100, where the rule turns input 9 on, and no
                // further than 200.
                Assert.InRange(s_Motion.GetMpos(3), 100f, 200f);
                Ok(s_Motion.ShangLiaoJi_ShangLiao);
                Ok(s_Motion.ShangLiaoJi_ChuLiao);
                bStuck = true;
                s_Motion.ShangLiaoJi_ChuLiao(out m_bResult, out m_strMessage);  // 5 秒内载玻片未离开格子
                Assert.False(m_bResult);
                Assert.Equal("上料机出料异常", m_strMessage);
                Ok(s_Motion.ShangLiaoJi_HuanLiao);
                Assert.InRange(s_Motion.GetMpos(3), -100f, 0f);
                // Characters 4 to 11: output 4 on, outputs 5 to 11 off.
                Assert.Equal("10000000", new string(s_Motion.GetzOutput_IO(), 4, 8));  // 推料电机在前, 吹气, 推料, 气缸关闭
            }
        }

        [Fact]
        public void Belts_InitialiseAndPassSlidesThroughBothBelts()
        {
            using (Machine machine = new Machine(s_Motion, x =>
            {
                // Inputs 17 and 18 change only while their belt outputs run, so each step relies
                // on where the previous one left them.
                if (x.Out(14))
                {
                    x.In(17, x.Out(18));        // 皮带1: 挡杆关时载玻片停在 17, 打开时离开
                }
                if (x.Out(19) || x.Out(15))
                {
                    x.In(18, !x.Out(19));       // 皮带2: 单独运行时载玻片到 18, 两框同传时离开
                }
                x.In(20, x.Out(17));            // 推片气缸伸出
                x.In(21, !x.Out(17));           // 推片气缸缩回
                x.In(19, x.Out(14) && x.Out(16));
            }))
            {
                Ok(s_Motion.PiDai_Initial);
                Ok(s_Motion.PiDai_1_RuLiao);
                Ok(s_Motion.PiDai_1_ChuLiao);
                Ok(s_Motion.PiDai_2_RuLiao);
                Ok(s_Motion.PiDai_2_ChuLiao_ShuangPan);
                Ok(s_Motion.PiDai_2_ChuLiao_DanPan);
                Ok(s_Motion.PiDai_3_ChuLiao);
                // Characters 14 to 20: outputs 14 to 18 off, 19 and 20 on.
                Assert.Equal("0000011", new string(s_Motion.GetzOutput_IO(), 14, 7));  // 皮带, 推片, 挡杆停; 两框同传, 双盘电机开
            }
        }

        [Fact]
        public void Unloader_InitialisesRisesTakesSlidePassesThroughAndLowers()
        {
            using (Machine machine = new Machine(s_Motion, x =>
            {
                x.In(39, x.Out(26));            // 下降气缸在上
                x.In(40, !x.Out(26));           // 下降气缸在下
                x.In(41, !x.Out(27));           // 翻片气缸
                x.In(42, x.Out(27));
                x.In(43, !x.Out(28));           // 推片气缸
                x.In(44, x.Out(28));
                x.In(46, !x.Out(29));           // 合片气缸
                x.In(47, x.Out(29));
                x.In(48, x.Out(30));
                x.In(49, x.Out(31));
                // Inputs 45 and 37 follow axis 5: on at or above 50, and at or below 0.
                x.In(45, x.Pos(5) >= 50);       // 升降上升到位
                x.In(37, x.Pos(5) <= 0);        // 升降下降到位
            }))
            {
                Ok(s_Motion.XiaLiao_Initial);
                // XiaLiao_Initial has to bring axis 5 to exactly 0, wherever earlier tests left
                // it.
                Assert.Equal(0f, s_Motion.GetMpos(5));
                s_Motion.Set_Speed(5, 500);
                Ok(s_Motion.XiaLiao_ShangLiao);
                Assert.True(s_Motion.GetMpos(5) >= 50);
                Ok(s_Motion.XiaLiao_RuLiao);
                Ok(s_Motion.XiaLiao_ZhiTong);
                Ok(s_Motion.XiaLiao_HuanLiao);
                Assert.InRange(s_Motion.GetMpos(5), -100f, 0f);
                // Characters 26 to 31: output 26 on, 27 to 31 off. Output 6 is also left on.
                Assert.Equal("100000", new string(s_Motion.GetzOutput_IO(), 26, 6));  // 下降气缸复位, 其余气缸关
                Assert.Equal('1', s_Motion.GetzOutput_IO()[6]);
            }
        }

        [Fact]
        public void OkStation_TakesSlidesFromBeltStoresChangesAndLifts()
        {
            // Not started until Restart, so before that t stays 0 and inputs 22 and 23 never turn
            // on. That is why the first OK_ChuLiao times out.
            Stopwatch swSlide = new Stopwatch();  // 载玻片进入 OK 皮带后的时间
            using (Machine machine = new Machine(s_Motion, x =>
            {
                long t = swSlide.ElapsedMilliseconds;
                // After a Restart, with belt output 20 on, the slide passes 23 between 50 and 400
                // ms and 22 between 500 and 900 ms.
                x.In(23, x.Out(20) && t > 50 && t < 400);  // 皮带运行时依次经过 23 和 22
                x.In(22, x.Out(20) && t > 500 && t < 900);
                x.In(31, x.Out(25));            // 夹紧气缸
                x.In(33, x.Pos(4) >= 60);       // 托盘上的载玻片到感应
                x.In(25, x.Pos(4) <= 0);        // 下降到位
            }))
            {
                s_Motion.Set_Speed(4, 500);
                s_Motion.OK_ChuLiao(out m_bResult, out m_strMessage);  // 6 秒内载玻片未到 23
                Assert.False(m_bResult);
                Assert.Equal("OK-皮带入料超时", m_strMessage);
                // Restarted before each sequence that waits for the slide, so its timing starts
                // with that sequence.
                swSlide.Restart();
                Ok(s_Motion.OK_ChuLiao);
                swSlide.Restart();
                Ok(s_Motion.OK_CunLiao);
                // OK_CunLiao leaves axis 4 between 30 and 60, short of or at 60, where input 33
                // turns on.
                Assert.InRange(s_Motion.GetMpos(4), 30f, 60f);
                Ok(s_Motion.OK_HuanLiao);
                Assert.True(s_Motion.GetMpos(4) <= 0);
                Ok(s_Motion.OK_ShangLiao);
                Assert.InRange(s_Motion.GetMpos(4), 30f, 60f);
                char[] cOutputs = s_Motion.GetzOutput_IO();
                Assert.Equal("000000", new string(cOutputs, 20, 6));  // 皮带, 反片, 夹紧关
                Assert.Equal("111", new string(cOutputs, 4, 3));
            }
        }

        [Fact]
        public void NgStation_InitialisesStorageTakesAndGivesSlides()
        {
            using (Machine machine = new Machine(s_Motion, x =>
            {
                x.In(27, !x.Out(13));           // 下降气缸原位
                x.In(29, !x.Out(21));           // 合片气缸原位
                x.In(32, !x.Out(25));           // 夹紧气缸原位
                x.In(56, x.Out(59));            // 光源打开后扫码完成
                x.In(59, x.Out(60));
                x.In(57, x.Out(58));            // 移载气缸到位
                x.In(58, x.Out(61));            // 移载气缸复位
            }))
            {
                s_Motion.Set_Speed(4, 1000);
                // Axis 4 is moved off 0 so NG_Initial must home it, as checked below.
                s_Motion.Move_ABS(4, 20);
                s_Motion.CunLiao_Initial(out m_bResult, out m_strMessage);  // NG 存料处无料
                Assert.False(m_bResult);
                Assert.Equal("NG存料处，无料，回原失败，请人工放料", m_strMessage);
                machine.Set(48, true);          // NG 存料处有料
                Ok(s_Motion.NG_Initial);
                Assert.Equal(0f, s_Motion.GetMpos(4));
                Ok(s_Motion.CunLiao_Initial);
                Ok(s_Motion.NG_Cunliao_QuLiao);
                Ok(s_Motion.NG_Cunliao_ChuLiao);
                char[] cOutputs = s_Motion.GetzOutput_IO();
                // Characters 58 to 61 are off, and outputs 26 to 31 are again 26 on, the rest off.
                Assert.Equal("0000", new string(cOutputs, 58, 4));  // 移载气缸, 光源关
                Assert.Equal("100000", new string(cOutputs, 26, 6));
            }
        }

        [Fact]
        public void Sequences_RefuseWhatTheirSensorsForbid()
        {
            // The rules do nothing, so only inputs this test sets are on; the constructor has
            // cleared the rest, including 83.
            using (Machine machine = new Machine(s_Motion, x => { }))
            {
                s_Motion.Robot_Shangliao_Initial(out m_bResult, out m_strMessage);  // 上料机械手不在原位 (83)
                Assert.False(m_bResult);
                Assert.Equal("上料机械手回原超时，机械手夹爪禁止回原！", m_strMessage);

                // Output 11 is turned on first, so the check below shows the refused ChuLiao
                // turning it off.
                s_Motion.Set_Output(11, 1);
                machine.Set(17, true);          // 前方皮带有料
                s_Motion.ShangLiaoJi_ChuLiao(out m_bResult, out m_strMessage);
                Assert.False(m_bResult);
                Assert.Equal("前面皮带有料，无法出料", m_strMessage);
                Assert.Equal('0', s_Motion.GetzOutput_IO()[11]);

                // Inputs set here stay on for the later cases in this test, since the rules never
                // clear them.
                machine.Set(26, true);          // NG 存料已满: 25 未亮而 33 亮
                machine.Set(33, true);
                s_Motion.PiDai_3_ChuLiao(out m_bResult, out m_strMessage);
                Assert.False(m_bResult);
                Assert.Equal("NG", m_strMessage);
                Assert.Equal('0', s_Motion.GetzOutput_IO()[17]);

                machine.Set(33, false);         // 托盘上没有载玻片到 33
                // A fast axis 4, so the failing OK_ShangLiao still finishes its move. It is
                // expected to end at 589 with output 25 on.
                s_Motion.Set_Speed(4, 5000);
                s_Motion.OK_ShangLiao(out m_bResult, out m_strMessage);
                Assert.False(m_bResult);
                Assert.Equal("OK托盘上没有料", m_strMessage);
                Assert.Equal(589f, s_Motion.GetMpos(4));
                Assert.Equal('1', s_Motion.GetzOutput_IO()[25]);
            }
        }
    }
}
