using HSUCF.WPF.Core;
using IUV.Core;
using Bribebex.Engine.AIRobot;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// 成交明细报表组件
    /// </summary>
    /// <remarks>
    /// 实现自动查询成交明细数据
    /// </remarks>
    public class BusinessDetailGrid : ComponentBase, IDisposable
    {
        #region 字段
        System.Threading.Timer loopTimer = null;
        /// <summary>
        /// 账户
        /// </summary>
        private string mUserAccount = null;
        #endregion

        #region 依赖属性

        /// <summary>
        /// 数据源依赖属性
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(ObservableCollection<StrategyTradeBusinessViewModel>),
            typeof(BusinessDetailGrid), new PropertyMetadata(new ObservableCollection<StrategyTradeBusinessViewModel>()));

        /// <summary>
        /// 刷新命令依赖属性
        /// </summary>
        public static readonly DependencyProperty RefreshCommandProperty =
            DependencyProperty.Register("RefreshCommand", typeof(ICommand), typeof(BusinessDetailGrid));

        /// <summary>
        /// 查询日期依赖属性
        /// </summary>
        public static readonly DependencyProperty QueryDateProperty =
            DependencyProperty.Register("QueryDate", typeof(DateTime), typeof(BusinessDetailGrid), new PropertyMetadata(DateTime.Now));

        /// <summary>
        /// 查询提示信息依赖属性
        /// </summary>
        public static readonly DependencyProperty QueryPromptProperty =
            DependencyProperty.Register("QueryPrompt", typeof(string), typeof(BusinessDetailGrid), new PropertyMetadata(""));
        #endregion

        #region 构造
        static BusinessDetailGrid()
        {
            // Lets the theme style keyed by this type supply the control template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BusinessDetailGrid),
                new FrameworkPropertyMetadata(typeof(BusinessDetailGrid)));
        }

        /// <summary>
        /// 交易报表
        /// </summary>
        public BusinessDetailGrid()
        {
            this.mUserAccount = null;
            // Each grid has its own rows and starts on the day it is created.
            this.DataSource = new ObservableCollection<StrategyTradeBusinessViewModel>();
            this.QueryDate = DateTime.Now;

            loopTimer?.Dispose();
            // Created disarmed, with infinite due time and period, so no query runs until
            // LoopTimer is called, by the refresh command or by a callback re-arming it.
            loopTimer = new System.Threading.Timer(loopTimer_TimeOutCallback, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
        }
        #endregion

        #region 属性

        /// <summary>
        /// 数据源
        /// </summary>
        [Description("DataSource")]
        [Browsable(true)]
        public ObservableCollection<StrategyTradeBusinessViewModel> DataSource
        {
            // The constructor gives each instance its own collection.
            get { return (ObservableCollection<StrategyTradeBusinessViewModel>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// 刷新命令
        /// </summary>
        [Description("刷新命令")]
        [Browsable(true)]
        public ICommand RefreshCommand
        {
            get { return (ICommand)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }
        }

        /// <summary>
        /// 日期
        /// </summary>
        [Description("查询时间")]
        [Browsable(true)]
        public DateTime QueryDate
        {
            get { return (DateTime)GetValue(QueryDateProperty); }
            set { SetValue(QueryDateProperty, value); }
        }

        /// <summary>
        /// 查询提示信息
        /// </summary>
        [Description("提示信息")]
        [Browsable(true)]
        public string QueryPrompt
        {
            get { return (string)GetValue(QueryPromptProperty); }
            set { SetValue(QueryPromptProperty, value); }
        }
        #endregion

        #region 方法
        /// <summary>
        /// 时间循环器
        /// </summary>
        /// <param name="dueTime"></param>
        public void LoopTimer(int dueTime = 30 * 1000)
        {
            // One-shot: the period is infinite, so each callback has to re-arm the timer itself.
            // Calling this again before it fires moves the due time instead of adding a second
            // query. After Dispose the timer is null and nothing is armed.
            loopTimer?.Change(dueTime, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// 定时器回调方法
        /// </summary>
        /// <param name="state"></param>
        private void loopTimer_TimeOutCallback(object state)
        {
            // Runs on a thread-pool thread, so the remote query does not block the UI. The date is
            // a dependency property, so it is read on the UI thread, and sent as eight digits,
            // year then month then day.
            string queryDate = this.Dispatcher.Invoke(() => this.QueryDate.ToString("yyyyMMdd"));
            var ret = AIRobotStatic.Api.StrategyTradeBusinessInfoQry(this.mUserAccount, queryDate, 1);
            // The prompt and the bound collection belong to the UI thread, so all results are
            // applied through the dispatcher.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // On a non-zero error code the rows already shown stay, the message is shown, and
                // polling goes on at the 30 second default.
                if (ret.ErrorNo != 0)
                {
                    this.QueryPrompt = "查询出错：" + ret.ErrorInfo;
                    this.LoopTimer();
                    return;
                }
                this.QueryPrompt = "";

                var stBus = ret.Result;
                var list = stBus.transactions;
                // Only a null list counts as no data, and leaves the grid as it was. An empty list
                // clears the prompt and the grid.
                if (list == null)
                {
                    this.QueryPrompt = "查询无数据";
                    this.LoopTimer();
                    return;
                }

                // Each answer holds the day's full list, so it replaces the rows shown.
                this.DataSource.Clear();
                int count = list.Count;
                StrategyTradeBusinessInfo item = null;
                StrategyTradeBusinessViewModel model = null;
                for (int i = 0; i < count; i++)
                {
                    item = list[i];
                    model = new StrategyTradeBusinessViewModel()
                    {
                        entrust_no = item.entrust_no,
                        business_time = item.business_time.ToString("yyyyMMdd HH:mm:ss fff"),
                        business_amount = item.business_amount,
                        order_direction = item.order_direction,
                        business_price = item.business_price,
                        business_balance = item.business_balance,
                        stock_code = item.stock_code,
                        stock_name = item.stock_name,
                    };
                    this.DataSource.Add(model);
                }

                // Re-armed only after the results are applied, so the next query starts 30 seconds
                // after this one finishes and two queries never overlap.
                this.LoopTimer();
            }));
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Stops further callbacks. A result already queued on the dispatcher can still be
            // applied, but no longer re-arms the timer.
            loopTimer?.Dispose();
            loopTimer = null;
        }

        /// <summary>
        /// 模板加载时触发
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The grid is cleared on Loaded, before any query has been started.
            this.Loaded += BusinessDetailGrid_Loaded;
            // Replaces any command assigned before the template was applied.
            RefreshCommand = new RelayCommand(RefreshCommand_Click);
        }

        /// <summary>
        /// 加载时清空数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BusinessDetailGrid_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataSource.Clear();
        }

        /// <summary>
        /// 刷新查询
        /// </summary>
        private void RefreshCommand_Click()
        {
            // Starts the first query after one second. Later queries follow every 30 seconds.
            this.LoopTimer(1000);
        }
        #endregion

        #region 视图模型
        /// <summary>
        /// 策略成交查询对象
        /// </summary>
        public class StrategyTradeBusinessViewModel : ViewModelBase
        {
            /// <summary>
            /// 委托编号		委托编号
            /// </summary>
            public string entrust_no { get { return GetValue(() => entrust_no); } set { SetValue(() => entrust_no, value); } }

            /// <summary>
            /// 成交时间		精确到ms
            /// </summary>
            public string business_time { get { return GetValue(() => business_time); } set { SetValue(() => business_time, value); } }

            /// <summary>
            /// 证券代码		证券代码
            /// </summary>
            public string stock_code { get { return GetValue(() => stock_code); } set { SetValue(() => stock_code, value); } }

            /// <summary>
            /// 证券名称
            /// </summary>
            public string stock_name { get { return GetValue(() => stock_name); } set { SetValue(() => stock_name, value); } }

            /// <summary>
            /// 委托方向
            /// </summary>
            public string order_direction { get { return GetValue(() => order_direction); } set { SetValue(() => order_direction, value); } }

            /// <summary>
            /// 总成交数量
            /// </summary>
            public long business_amount { get { return GetValue(() => business_amount); } set { SetValue(() => business_amount, value); } }

            /// <summary>
            /// 成交均价
            /// </summary>
            public decimal business_price { get { return GetValue(() => business_price); } set { SetValue(() => business_price, value); } }

            /// <summary>
            /// 累计成交金额
            /// </summary>
            public decimal business_balance { get { return GetValue(() => business_balance); } set { SetValue(() => business_balance, value); } }
        }
        #endregion
    }
}
