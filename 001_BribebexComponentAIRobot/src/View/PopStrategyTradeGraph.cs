/*
 * A window that draws the profit curve of a running trade. A one-shot timer fires one second after
 * construction and then every 30 seconds. Each firing queries results from the stored position;
 * the result is applied on the UI thread, which moves the position on, appends the new details and
 * pushes the whole series to the chart page. The timer is re-armed only after a result is applied,
 * so queries never overlap. Closing sets mClosed, which stops re-arming, and then disposes the
 * timer and the browser.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using HSUCF.WPF.Controls;
using HSUCF.WPF.WebBrowser;
using Newtonsoft.Json.Linq;
using Bribebex.Engine.AIRobot;

namespace Bribebex.Component.AIRobot.View
{
    /// <summary>
    /// 策略交易收益曲线窗口：定时查询交易结果（QueryStrategyTradeResult）并画出曲线
    /// </summary>
    public class PopStrategyTradeGraph : HsWindow
    {
        #region 字段
        /// <summary>
        /// Its callback runs on a thread-pool thread, so all interface work is sent through the
        /// Dispatcher.
        /// </summary>
        System.Threading.Timer loopTimer = null;
        /// <summary>
        /// 交易编号
        /// </summary>
        private string mTradeId;
        /// <summary>
        /// 下次查询的位置
        /// </summary>
        private int mPosition;
        /// <summary>
        /// 已查询到的全部明细
        /// </summary>
        private List<BackTestDetailInfo> mDetails = new List<BackTestDetailInfo>();
        private HsWebBrowser dataWebBrowser;
        private TextBlock txtPrompt;
        /// <summary>
        /// Set on close. It is checked before re-arming and inside each dispatched result, so a
        /// result that arrives after closing is dropped.
        /// </summary>
        private bool mClosed;
        #endregion

        /// <summary>
        /// 构造收益曲线窗口
        /// </summary>
        /// <param name="tradeId">交易编号</param>
        public PopStrategyTradeGraph(string tradeId)
        {
            this.mTradeId = tradeId;
            // Position 0 makes the first query read the trade's results from the beginning.
            this.mPosition = 0;
            this.Title = "策略收益曲线";
            this.Width = 800;
            this.Height = 500;

            txtPrompt = new TextBlock() { Margin = new Thickness(5) };
            dataWebBrowser = new HsWebBrowser();
            dataWebBrowser.AfterBrowserCreated += OnAfterBrowserCreated;
            DockPanel panel = new DockPanel();
            // The prompt is docked at the bottom, and the browser is added last so it fills the
            // remaining space.
            DockPanel.SetDock(txtPrompt, Dock.Bottom);
            panel.Children.Add(txtPrompt);
            panel.Children.Add(dataWebBrowser);
            this.Content = panel;

            // Created disarmed; the first query starts one second after construction.
            loopTimer = new System.Threading.Timer(loopTimer_TimeOutCallback, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            // Subscribed before the timer is armed, so closing always disposes it.
            this.Closed += PopStrategyTradeGraph_Closed;
            LoopTimer(1000);
        }

        /// <summary>
        /// 时间循环器
        /// </summary>
        private void LoopTimer(int dueTime = 30 * 1000)
        {
            // After closing the timer is disposed, and calling Change on a disposed Timer throws
            // ObjectDisposedException.
            if (mClosed)
            {
                return;
            }
            loopTimer.Change(dueTime, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// 浏览器创建后加载空白曲线页
        /// </summary>
        private void OnAfterBrowserCreated(object sender, EventArgs e)
        {
            // The blank chart page is loaded from the application's base directory once the
            // browser exists.
            if (this.dataWebBrowser != null && this.dataWebBrowser.Browser != null)
                this.dataWebBrowser.StartUrl = (Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EchartTemplates\\loadNull.html"));
        }

        /// <summary>
        /// 定时器回调方法：从上次的位置继续查询交易结果
        /// </summary>
        private void loopTimer_TimeOutCallback(object state)
        {
            var ret = AIRobotStatic.Api.QueryStrategyTradeResult(this.mTradeId, this.mPosition);
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (mClosed)
                {
                    return;
                }
                // The position is left as it was, so the next poll, 30 seconds later, asks for the
                // same range again.
                if (ret.ErrorNo != 0 || ret.Result == null)
                {
                    this.txtPrompt.Text = "查询出错：" + ret.ErrorInfo;
                    this.LoopTimer();
                    return;
                }
                this.txtPrompt.Text = "";
                int position;
                // An offset that does not parse, such as "", leaves the position unchanged.
                if (int.TryParse(ret.Result.offset, out position))
                {
                    this.mPosition = position;
                }
                if (ret.Result.factor_info_list != null)
                {
                    // Details build up across polls, so mDetails holds the whole series read so
                    // far.
                    this.mDetails.AddRange(ret.Result.factor_info_list);
                }
                // The whole series is pushed on every poll, so a page that was not ready last
                // time still gets drawn.
                if (this.mDetails.Count > 0)
                {
                    ShowChart();
                }
                this.LoopTimer();
            }));
        }

        /// <summary>
        /// 把全部明细推给曲线页（与回测明细的曲线数据格式相同）
        /// </summary>
        private void ShowChart()
        {
            try
            {
                JObject pnlJObject = new JObject();
                pnlJObject.Add("date.data", new JArray(mDetails.Select(a => a.publish_time.ToString("yyyy-MM-dd")).ToArray()));
                // Returns are scaled to percent with four decimals. For example, 0.0123 becomes
                // "1.2300".
                pnlJObject.Add("algorithm_period_return.data", new JArray(mDetails.Select(a => (a.algorithm_period_return * 100).ToString("f4")).ToArray()));
                pnlJObject.Add("benchmark_period_return.data", new JArray(mDetails.Select(a => (a.benchmark_period_return * 100).ToString("f4")).ToArray()));
                // The algorithm return minus the benchmark return. For example, 0.05 and 0.03 give
                // "2.0000".
                pnlJObject.Add("deviation.data", new JArray(mDetails.Select(a => ((a.algorithm_period_return - a.benchmark_period_return) * 100).ToString("f4")).ToArray()));
                pnlJObject.Add("pnl.data", new JArray(mDetails.Select(a => a.pnl.ToString("f4")).ToArray()));
                // 与回测明细相同：盈亏分为非负与负两组，0 计入盈利
                pnlJObject.Add("pnl_up.data", new JArray(mDetails.Select(a => (a.pnl >= 0m ? a.pnl : 0m).ToString("f4")).ToArray()));
                // For example, a pnl of -3 puts "0.0000" in pnl_up and "-3.0000" in pnl_down.
                pnlJObject.Add("pnl_down.data", new JArray(mDetails.Select(a => (a.pnl < 0m ? a.pnl : 0m).ToString("f4")).ToArray()));
                // Sums the business_amount of buy transactions as long values. A day with no
                // transaction list counts as 0.
                pnlJObject.Add("buy_amount.data", new JArray(mDetails.Select(a => a.transactions == null ? 0 : a.transactions.Where(o => o.business_direction == "buy").Sum(o => (long)o.business_amount)).ToArray()));
                pnlJObject.Add("sell_amount.data", new JArray(mDetails.Select(a => a.transactions == null ? 0 : a.transactions.Where(o => o.business_direction == "sell").Sum(o => (long)o.business_amount)).ToArray()));

                // If the browser is not initialized yet, the data is not sent. The next poll sends
                // the full series again.
                if (this.dataWebBrowser != null && this.dataWebBrowser.Browser != null && this.dataWebBrowser.Browser.IsBrowserInitialized)
                {
                    // The JSON text of the object is passed as the literal argument of
                    // loadChartData.
                    this.dataWebBrowser.Browser.ExecuteJavaScriptAsync(string.Format("loadChartData({0})", pnlJObject.ToString()));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 关闭时停止查询、释放浏览器并通知 AIRobotContext
        /// </summary>
        private void PopStrategyTradeGraph_Closed(object sender, EventArgs e)
        {
            // Set first, so any pending dispatched result and any later LoopTimer call return
            // early.
            mClosed = true;
            loopTimer.Dispose();
            dataWebBrowser?.Dispose();
            AIRobotContext.CloseGraphWindow();
        }
    }
}
