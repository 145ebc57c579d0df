using System;

namespace RENROVAN.Example
{
    /// <summary>
    /// 示例: 只用 Motion 的公开成员连接控制器, 复位 IO, 移动并回零一根轴, 试一个启动流程
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            Motion motion = new Motion { IP_Address = args.Length > 0 ? args[0] : "127.0.0.1" };
            if (!motion.Initial_Card())
            {
                Console.WriteLine("No controller answers at " + motion.IP_Address);
                Environment.Exit(1);  // Motion 的日志线程不会结束
            }
            Console.WriteLine("Connected to " + motion.IP_Address + ", bus type " + motion.Bus_type);
            motion.EtherCat_Init();
            Console.WriteLine("EtherCAT initialisation started");

            bool bResult;
            string strMessage;
            motion.IO_Initial(out bResult, out strMessage);
            Console.WriteLine("IO_Initial: " + strMessage + ", outputs " + new string(motion.GetzOutput_IO()));

            motion.Set_Speed(3, 200);
            motion.Move_ABS(3, 100);
            Console.WriteLine("Move_ABS(3, 100): axis 3 at " + motion.GetMpos(3));
            motion.Move(3, -40);
            Console.WriteLine("Move(3, -40): axis 3 at " + motion.GetMpos(3));
            motion.Home(3);
            Console.WriteLine("Home(3): axis 3 at " + motion.GetMpos(3));

            motion.Robot_Shangliao_Initial(out bResult, out strMessage);
            Console.WriteLine("Robot_Shangliao_Initial: " + bResult + ", " + strMessage);

            motion.Close_Card();
            Console.WriteLine("Card closed");
            // Calling Exit instead of returning from Main ends the process for the same reason as
            // the exit with code 1 above.
            Environment.Exit(0);
        }
    }
}
