/*
 * Puts the backtest history pagination control in a window. Once the close has gone through, it
 * tells AIRobotContext about it, so the next open creates a fresh window instead of reusing this
 * closed one.
 */
using System;
using HSUCF.WPF.Controls;

namespace Bribebex.Component.AIRobot.View
{
    /// <summary>
    /// 回测历史列表窗口，承载一个 StrategyBackTestListPagination
    /// </summary>
    public class StrategyBackTestListWindow : HsWindow
    {
        /// <summary>
        /// 构造回测历史列表窗口
        /// </summary>
        public StrategyBackTestListWindow()
        {
            this.Title = "回测历史";
            this.Content = new StrategyBackTestListPagination();
            // Subscribing to Closed rather than Closing means the notice fires only after the
            // close has actually happened.
            this.Closed += StrategyBackTestListWindow_Closed;
        }

        /// <summary>
        /// 关闭时通知 AIRobotContext，下次打开时重新创建
        /// </summary>
        private void StrategyBackTestListWindow_Closed(object sender, EventArgs e)
        {
            AIRobotContext.CloseHisWindow();
        }
    }
}
