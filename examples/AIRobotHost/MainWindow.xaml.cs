/*
 * Hosts the strategy panels and starts the account query bridge. On close it has the panels store
 * their choices, saves the user settings and releases the panels, in that order.
 */
using System.ComponentModel;
using System.Windows;
using Bribebex.Component.AIRobot;
using Bribebex.Engine.AIRobot;

namespace AIRobotHost
{
    /// <summary>
    /// 宿主主窗口：放置策略设计与策略交易面板，应答账户查询，关闭时保存用户设置
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// 构造主窗口
        /// </summary>
        public MainWindow()
        {
            // 关闭时在 AIRobotMain 上发布 Close：先注册为发布者，面板的订阅才会挂到这个频道上
            AIRobotContext.RegisterPublish(AIRobotPanel.AIRobotMain);
            InitializeComponent();
            // This must follow InitializeComponent, which creates the named ErrorPrompt element;
            // before that call the field is null.
            AccountQueryBridge.Start(ErrorPrompt);
        }

        private void HisButton_Click(object sender, RoutedEventArgs e)
        {
            AIRobotContext.OpenHisWindow();
        }

        private void ManualButton_Click(object sender, RoutedEventArgs e)
        {
            AIRobotContext.OpenUserManualWindow();
        }

        /// <summary>
        /// 关闭：面板写入选择，保存用户设置，关闭弹出窗口，释放面板
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // base.OnClosing raises Closing, and a handler may cancel it. In that case nothing is
            // saved and the panels stay alive.
            if (e.Cancel)
            {
                return;
            }
            // 各条件表收到 Close 后把勾选和数值写入内存中的用户设置
            AIRobotContext.Publish(AIRobotPanel.AIRobotMain, AIRobotOperation.Close, null);
            // The save comes after the Close publish so that the values the tables just wrote are
            // included. The relative path resolves against the working directory.
            AIRobotStatic.Config.AIRobotUserConfig.Save("data/AIRobot_user_config.json");
            AIRobotContext.ClearPopWindow(true);
            CombinTable.Dispose();
            TradePanel.Dispose();
            TradeTable.Dispose();
        }
    }
}
