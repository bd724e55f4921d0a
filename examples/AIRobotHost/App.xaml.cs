/*
 * Starts the host. With no argument it shows the usage text and shuts down. Otherwise it fills the
 * engine's static login fields from the first argument and then opens the main window.
 */
using System.Windows;
using Bribebex.Engine.AIRobot;
using IUV.Core;

namespace AIRobotHost
{
    /// <summary>
    /// 宿主程序：登录（用户编号取自第一个参数）后打开主窗口
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// 启动：设置宿主的登录信息，设置项由引擎从输出目录的 data/ 读取
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            if (e.Args.Length < 1)
            {
                MessageBox.Show("用法：AIRobotHost <用户编号>", "智能机器人");
                this.Shutdown();
                // Shutdown does not end this method, so the return keeps the window from being
                // created.
                return;
            }

            // 宿主的登录信息：用户、回测权限、账户类型
            AIRobotStatic.USER_ID = e.Args[0];
            AIRobotStatic.IsCanBackTest = true;
            AIRobotStatic.accountType = AIRobotStatic.AccountType.AccountType_PT;

            MainWindow window = new MainWindow();
            IuvContext.MainWidow = window;
            this.MainWindow = window;
            window.Show();
        }
    }
}
