/*
 * Shows a stock code, a center date and a list of dated buy/sell entries in a small fixed-size
 * window. The constructor builds a header docked above a list box and then fills both through
 * InitStockQuoteKChart. That method can be called again later to show other data in the same
 * window. Closing only hides the window unless bClose is true, so one instance can be shown again.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using HSUCF.WPF.Controls;

namespace Bribebex.Component.AIRobot.View
{
    /// <summary>
    /// 个股K线窗口：显示股票、中心日期及其买卖日期（行情服务由宿主提供，此处只显示所给数据）
    /// </summary>
    public class StockQuoteKChart : HsWindow
    {
        private TextBlock m_Header;
        private ListBox m_DateList;

        /// <summary>
        /// 为 true 时关闭窗口，否则关闭只隐藏窗口以便再次使用
        /// </summary>
        public bool bClose { get; set; }

        /// <summary>
        /// 构造个股K线窗口
        /// </summary>
        /// <param name="stockCode">证券代码</param>
        /// <param name="dict">日期与买卖方向</param>
        /// <param name="centerDate">中心日期</param>
        public StockQuoteKChart(string stockCode, Dictionary<string, EntrustDirection> dict, string centerDate)
        {
            this.Width = 400;
            this.Height = 480;
            m_Header = new TextBlock() { Margin = new Thickness(10) };
            m_DateList = new ListBox() { Margin = new Thickness(10, 0, 10, 10) };
            DockPanel panel = new DockPanel();
            // The header is docked to the top and the list is added last. DockPanel's
            // LastChildFill is true by default, so the list fills all the space below the header.
            DockPanel.SetDock(m_Header, Dock.Top);
            panel.Children.Add(m_Header);
            panel.Children.Add(m_DateList);
            this.Content = panel;
            // Filling must come after the controls are created, because InitStockQuoteKChart
            // writes into m_Header and m_DateList.
            InitStockQuoteKChart(stockCode, dict, centerDate);
        }

        /// <summary>
        /// 显示股票、中心日期与买卖日期
        /// </summary>
        public void InitStockQuoteKChart(string stockCode, Dictionary<string, EntrustDirection> dict, string centerDate)
        {
            this.Title = stockCode;
            m_Header.Text = "证券代码：" + stockCode + "    中心日期：" + centerDate;
            // Entries are sorted by their key string, so dates appear in time order only if they
            // use a fixed-width, most-significant-first format. Each item reads as the key, four
            // spaces, then the direction label. A null dictionary gives an empty list, which
            // replaces any items shown before instead of leaving them in place.
            m_DateList.ItemsSource = dict == null ? new List<string>()
                : dict.OrderBy(a => a.Key).Select(a => a.Key + "    " + GetDirectionName(a.Value)).ToList();
        }

        private static string GetDirectionName(EntrustDirection direction)
        {
            switch (direction)
            {
                case EntrustDirection.Buy:
                    return "买入";
                case EntrustDirection.Sell:
                    return "卖出";
                // Any direction other than Buy or Sell falls back to the combined buy/sell label,
                // so a new enum value still shows text rather than failing.
                default:
                    return "买卖";
            }
        }

        /// <summary>
        /// 未设置 bClose 时取消关闭并隐藏窗口（AIRobotContext 保留该实例再次使用）
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (!bClose)
            {
                e.Cancel = true;
                this.Hide();
            }
            // The base handler runs even after cancelling, so Closing subscribers see e.Cancel
            // already set to true when the window is only hidden.
            base.OnClosing(e);
        }
    }
}
