/*
 * A WPF grid that shows one row of account cash and total value for the AI delegated-trading view.
 * It talks to the trading robot only through AIRobotContext messages. The refresh command
 * publishes a fund query on the AITradeQuery channel. The answer comes back to Observer as a
 * PTradeAIFund or PTradeAIFundError operation. Observer then rewrites DataSource and QueryPrompt,
 * which the template binds to.
 */
using HSUCF.WPF.Core;
using IUV.Core;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Bribebex.Engine.AIRobot;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// AI委托交易-账户资金明细组件
    /// </summary>
    public class FundDetailGrid : ComponentBase
    {
        /// <summary>
        /// The default collection is created once at registration; each instance gets its own in
        /// the constructor, so clearing or adding touches only that grid's rows.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(ObservableCollection<StrategyTradeFundViewModel>), typeof(FundDetailGrid), new PropertyMetadata(new ObservableCollection<StrategyTradeFundViewModel>()));

        [Browsable(true)]
        [Description("DataSource")]
        public ObservableCollection<StrategyTradeFundViewModel> DataSource
        {
            get { return (ObservableCollection<StrategyTradeFundViewModel>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// There is no default, so the command stays null until OnApplyTemplate assigns it; a
        /// button bound before then does nothing.
        /// </summary>
        public static readonly DependencyProperty RefreshCommandProperty = DependencyProperty.Register("RefreshCommand", typeof(System.Windows.Input.ICommand), typeof(FundDetailGrid));

        [Browsable(true)]
        [Description("刷新命令")]
        public System.Windows.Input.ICommand RefreshCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }
        }

        /// <summary>
        /// Empty means no message; Observer sets it to the error text on a failed query and clears
        /// it on a successful reply.
        /// </summary>
        public static readonly DependencyProperty QueryPromptProperty = DependencyProperty.Register("QueryPrompt", typeof(string), typeof(FundDetailGrid), new PropertyMetadata(""));

        [Browsable(true)]
        [Description("提示信息")]
        public string QueryPrompt
        {
            get { return (string)GetValue(QueryPromptProperty); }
            set { SetValue(QueryPromptProperty, value); }
        }
        static FundDetailGrid()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FundDetailGrid), new FrameworkPropertyMetadata(typeof(FundDetailGrid)));
        }

        public FundDetailGrid()
        {
            DataSource = new ObservableCollection<StrategyTradeFundViewModel>();
            // Subscribes to the PTradeAI channel, so replies to the fund query published from
            // RefreshCommand reach Observer.
            AIRobotContext.AddObserver(AIRobotPanel.PTradeAI, Observer);
            // Registers this grid as a publisher on AITradeQuery, the channel the refresh command
            // publishes its fund query to.
            AIRobotContext.RegisterPublish(AIRobotPanel.AITradeQuery);
        }
        /// <summary>
        /// 消息协调者回调
        /// </summary>
        private void Observer(AIRobotOperation operation, object e)
        {
            //收到【账户资金明细请求】的响应结果
            if (operation == AIRobotOperation.PTradeAIFund)
            {
                QueryPrompt = "";
                // A successful reply is expected as a two-element string array, cash first and
                // total value second.
                var pList = e as string[];
                // Any other length leaves the old row in place, but the prompt has already been
                // cleared above.
                if (pList.Length == 2)
                {
                    // Clearing before adding keeps the grid at a single row. For example,
                    // {"1000.00", "1500.00"} replaces any earlier row with cash 1000.00 and
                    // totalValue 1500.00.
                    DataSource.Clear();
                    var item = new StrategyTradeFundViewModel();
                    item.cash = pList[0];
                    item.totalValue = pList[1];
                    DataSource.Add(item);
                }
            }
            //【账户资金明细请求】的响应结果的异常响应
            else if (operation == AIRobotOperation.PTradeAIFundError)
            {
                // On an error the old figures are removed, so stale values are not shown next to
                // the error text.
                DataSource.Clear();
                QueryPrompt = e as string;
            }
        }

        /// <summary>
        /// 控件加载完成后
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            //刷新账户资金,发布消息,告诉机器人托管策略,去查资金
            RefreshCommand = new RelayCommand(() => AIRobotContext.Publish(AIRobotPanel.AITradeQuery, AIRobotOperation.Query, "查询账户资金明细"));
        }

        /// <summary>
        /// 资金明细信息显示模型。
        /// </summary>
        public class StrategyTradeFundViewModel : ViewModelBase
        {
            public string totalValue
            {
                get { return GetValue(() => totalValue); }
                set { SetValue(() => totalValue, value); }
            }

            public string cash
            {
                get { return GetValue(() => cash); }
                set { SetValue(() => cash, value); }
            }
        }
    }
}
