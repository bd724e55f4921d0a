/*
 * Shows fixed usage text for the robot in a wrapping text block inside a scroll viewer. When the
 * window is closed, it tells AIRobotContext, so the next request builds a new window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using HSUCF.WPF.Controls;

namespace Bribebex.Component.AIRobot.View
{
    /// <summary>
    /// 使用说明窗口
    /// </summary>
    public class UserManualWindow : HsWindow
    {
        /// <summary>
        /// 使用说明正文
        /// </summary>
        private const string ManualText =
            "智能机器人使用说明\r\n\r\n" +
            "一、策略设计\r\n" +
            "1. 选股条件：勾选条件并填写阈值，勾选后条件加入当前策略组合。\r\n" +
            "2. 风控条件：勾选行业均线条件，作为策略的风险控制。\r\n" +
            "3. 资金分配：勾选并填写委托参数（买卖点参考比例、资金利用比例等）。\r\n" +
            "4. 组合编辑：列出当前策略组合的全部条件，可删除单个条件，模型条件可查看参数。\r\n\r\n" +
            "二、回测\r\n" +
            "1. 在组合编辑中点击回测，弹出回测明细窗口；选择起止日期、初始资金与频率后开始回测。\r\n" +
            "2. 回测明细显示收益曲线、回测结果、交易明细、持仓明细和运行日志，可将组合保存为新策略或替换保存。\r\n" +
            "3. 回测历史列表列出以往的回测，可打开明细、改名或删除。\r\n\r\n" +
            "三、策略交易\r\n" +
            "1. 在交易面板选择频率后开始交易，运行中可停止交易。\r\n" +
            "2. 交易明细分为持仓、委托、成交、日志、资金等页，委托页可撤单，持仓页可一键卖出。\r\n" +
            "3. 曲线按钮打开当前交易的收益曲线。\r\n" +
            "4. 新股统购页列出当日新股与中签结果，勾选后可申购。\r\n";

        /// <summary>
        /// 构造使用说明窗口
        /// </summary>
        public UserManualWindow()
        {
            this.Title = "使用说明";
            this.Width = 600;
            this.Height = 480;
            // ScrollViewer's horizontal scroll bar is disabled by default, so the text block is
            // limited to the viewport width and TextWrapping.Wrap can break lines. A vertical bar
            // appears only when the wrapped text is taller than the window.
            this.Content = new ScrollViewer()
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Content = new TextBlock() { Text = ManualText, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(10) }
            };
            // The Closed event is used, not Closing, so the window is actually gone before
            // AIRobotContext is told to forget it.
            this.Closed += UserManualWindow_Closed;
        }

        /// <summary>
        /// 关闭时通知 AIRobotContext，下次打开时重新创建
        /// </summary>
        private void UserManualWindow_Closed(object sender, EventArgs e)
        {
            AIRobotContext.CloseUserManualWindow();
        }
    }
}
