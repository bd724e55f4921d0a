/*
 * Shows a strategy's trade positions one page at a time in a templated WPF grid, with a date
 * picker, a pager, and commands to refresh or sell all. The strategy arrives through
 * AIRobotContext Trade notifications. Refresh uses the stored date, page and strategy to decide
 * each load. For past dates, rows are fetched from AIRobotStatic.Api on a pool thread and applied
 * on the dispatcher. For today's date, Refresh only publishes a query request, and rows are filled
 * from PTradeAIPosition notifications on a single page. The pager and picker exist only after
 * OnApplyTemplate, which also stores the date that Refresh needs before it does anything.
 */
using HSUCF.WPF.Controls;
using HSUCF.WPF.Core;
using IUV.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Bribebex.Engine.AIRobot;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// OnApplyTemplate looks up these two parts by name. A template that names them differently
    /// leaves paging and date selection unwired.
    /// </summary>
    [TemplatePart(Name = "PART_Pagination", Type = typeof(HsPagination))]
    [TemplatePart(Name = "PART_PickerQueryDate", Type = typeof(HsDatePicker))]
    public class PositionDetailPaginationGrid : ComponentBase
    {
        #region DependencyProperty
        /// <summary>
        /// 数据集合的依赖属性
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(ObservableCollection<StrategyTradePositionViewModel>), typeof(PositionDetailPaginationGrid), new PropertyMetadata(new ObservableCollection<StrategyTradePositionViewModel>()));

        /// <summary>
        /// 刷新命令的依赖属性
        /// </summary>
        public static readonly DependencyProperty RefreshCommandProperty =
              DependencyProperty.Register("RefreshCommand", typeof(ICommand), typeof(PositionDetailPaginationGrid));

        /// <summary>
        /// 一键清仓
        /// </summary>
        public static readonly DependencyProperty AllSellCommandProperty =
            DependencyProperty.Register("AllSellCommand", typeof(ICommand), typeof(PositionDetailPaginationGrid));



        /// <summary>
        /// 查询提示
        /// </summary>
        public static readonly DependencyProperty QueryPromptProperty =
            DependencyProperty.Register("QueryPrompt", typeof(string), typeof(PositionDetailPaginationGrid),new PropertyMetadata(""));


        #endregion

        #region Properties
        /// <summary>
        /// 当前界面绑定的数据集合
        /// </summary>
        [Description("DataSource")]
        [Browsable(true)]
        public ObservableCollection<StrategyTradePositionViewModel> DataSource
        {
            // The metadata default is one collection shared by all instances. The constructor
            // replaces it for each grid, and every later update clears and adds to this collection
            // rather than assigning a new one.
            get { return (ObservableCollection<StrategyTradePositionViewModel>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }


        /// <summary>
        /// 刷新命令
        /// </summary>
        [Browsable(true)]
        [Description("刷新命令")]
        public ICommand RefreshCommand
        {
            // Assigned in OnApplyTemplate to a RelayCommand over ExecuteRefresh, so it stays null
            // until a template is applied.
            get { return (ICommand)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }
        }





        /// <summary>
        /// 一键清仓
        /// </summary>
        [Description("一键清仓")]
        [Browsable(true)]
        public ICommand AllSellCommand
        {
            // Assigned in OnApplyTemplate to a RelayCommand over ExecuteAllSell, so it stays null
            // until a template is applied.
            get { return (ICommand)GetValue(AllSellCommandProperty); }
            set { SetValue(AllSellCommandProperty, value); }
        }


        /// <summary>
        /// 提示信息
        /// </summary>
        [Description("提示信息")]
        [Browsable(true)]
        public string QueryPrompt
        {
            // Holds the text of the last query error or pushed error. Each successful or empty
            // load resets it to an empty string.
            get { return (string)GetValue(QueryPromptProperty); }
            set { SetValue(QueryPromptProperty, value); }
        }
        #endregion

        #region Fields
        /// <summary>
        /// 策略交易持仓信息
        /// </summary>
        public class StrategyTradePositionViewModel : ViewModelBase
        {            
            /// <summary>
            /// The brushes are static, so every row shares these three instances; font_color picks
            /// among them.
            /// </summary>
            private static SolidColorBrush m_redBrush = new SolidColorBrush(Colors.Red);
            private static SolidColorBrush m_greenBrush = new SolidColorBrush(Colors.Green);
            private static SolidColorBrush m_blankBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F9FCFF"));
            /// <summary>
            /// ID
            /// </summary>
            public int ID
            {
                // Row number shown in the grid. It counts from 1 across pages for API results, and
                // from 1 within a pushed list.
                get { return GetValue(() => ID); }
                set { SetValue(() => ID, value); }
            }

            /// <summary>
            /// Already formatted text, built with AppConfig.TradeOrderDateTimeFormat when a row is
            /// created.
            /// </summary>
            public string position_time
            {
                get { return GetValue(() => position_time); }
                set { SetValue(() => position_time, value); }
            }

            /// <summary>
            /// 股票代码
            /// </summary>
            public string stock_code
            {
                get { return GetValue(() => stock_code); }
                set { SetValue(() => stock_code, value); }
            }

            /// <summary>
            /// 股票名称
            /// </summary>
            public string stock_name
            {
                get { return GetValue(() => stock_name); }
                set { SetValue(() => stock_name, value); }
            }

            /// <summary>
            /// 股票余额
            /// </summary>
            public long current_amount
            {
                get { return GetValue(() => current_amount); }
                set { SetValue(() => current_amount, value); }
            }

            /// <summary>
            /// 可用余额
            /// </summary>
            public long enable_amount
            {
                get { return GetValue(() => enable_amount); }
                set { SetValue(() => enable_amount, value); }
            }

            /// <summary>
            /// 冻结数量
            /// </summary>
            public long hold_amount
            {
                get { return GetValue(() => hold_amount); }
                set { SetValue(() => hold_amount, value); }
            }

            /// <summary>
            /// 成本价
            /// </summary>
            public decimal cost_basis
            {
                get { return GetValue(() => cost_basis); }
                set { SetValue(() => cost_basis, value); }
            }

            /// <summary>
            /// 当前价
            /// </summary>
            public decimal last_price
            {
                get { return GetValue(() => last_price); }
                set { SetValue(() => last_price, value); }
            }

            /// <summary>
            /// 盈亏金额
            /// </summary>
            public decimal income_balance
            {
                get { return GetValue(() => income_balance); }
                set { SetValue(() => income_balance, value); }
            }

            /// <summary>
            /// 盈亏比例%
            /// </summary>
            public decimal income_ratio
            {
                // Percent gain of the last price over cost, rounded to two places when the row is
                // built. For example, cost 10.00 and last 12.50 give (1.25 - 1) * 100 = 25.00.
                get { return GetValue(() => income_ratio); }
                set { SetValue(() => income_ratio, value); }
            }

            /// <summary>
            /// 市值
            /// </summary>
            public decimal market_value
            {
                get { return GetValue(() => market_value); }
                set { SetValue(() => market_value, value); }
            }

            /// <summary>
            /// Computed from income_balance on each read: above zero gives the red brush, below
            /// zero the green one, and exactly zero the third brush. Rows are fully filled before
            /// being added, so the colour matches the shown balance.
            /// </summary>
            public SolidColorBrush font_color
            {
                get
                {
                    if (income_balance > 0) return m_redBrush;
                    else if (income_balance < 0) return m_greenBrush;
                    else return m_blankBrush;
                }
            }
        }

        /// <summary>
        /// Null until a Trade notification carries a strategy. While it is null, past-date
        /// refreshes empty the grid and sell-all is refused.
        /// </summary>
        private string m_strategyID = null;
        private HsPagination m_paginationControl;
        private HsDatePicker m_pickerDate;
        /// <summary>
        /// Set by a date change so that the next result applied, from either the API query or a
        /// push, first moves the pager back to page 1 and then clears this flag.
        /// </summary>
        private bool m_notFoundStrategy = false;
        /// <summary>
        /// Day of the last push check. When a push arrives on a later day, the picker is moved to
        /// today and that push's rows are not shown.
        /// </summary>
        private DateTime m_lastRefreshPositionTime = DateTime.Today;
        /// <summary>
        /// Selected date as text in AppConfig.DateFormat. It is null before the template is applied
        /// or when the picker is empty. Refresh does nothing while it is null, and compares it with
        /// today's text to choose between publishing and querying the API.
        /// </summary>
        private string m_lastStrategyTradeDate = null;
        /// <summary>
        /// Page sent in the next API query. It is kept apart from the pager so a reply can be
        /// checked against the page that was actually requested.
        /// </summary>
        private int m_lastStrategyQueryPageIndex = 1;
        #endregion

        #region Constructor

        static PositionDetailPaginationGrid()
        {
            // Points the default style key at this type so the theme's style and template for this
            // control are used.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PositionDetailPaginationGrid), new FrameworkPropertyMetadata(typeof(PositionDetailPaginationGrid)));
        }

        public PositionDetailPaginationGrid()
        {
            // The control subscribes on construction for the rest of its life, and it registers as
            // the publisher of today's query requests. Each grid has its own rows.
            DataSource = new ObservableCollection<StrategyTradePositionViewModel>();
            AIRobotContext.AddObserver(AIRobotPanel.AIRobotTrade, NotifyEventHandler);
            AIRobotContext.AddObserver(AIRobotPanel.PTradeAI, NotifyPTradeAIEventHandler);
            AIRobotContext.RegisterPublish(AIRobotPanel.AITradeQuery);
        }
        #endregion

        #region Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            m_paginationControl = GetTemplateChild("PART_Pagination") as HsPagination;
            if(m_paginationControl != null)
            {
                // Page size is fixed at 50 and its selector is hidden. Only a push of more than 50
                // rows or a date change alters it afterwards.
                m_paginationControl.PageSizeVisibility = false;
                m_paginationControl.PageSize = 50;
                m_paginationControl.CurrentPageIndex = 1;
                m_paginationControl.RecordCount = 0;
                m_paginationControl.RefreshButtonClick += m_paginationControl_RefreshButtonClick;
                m_paginationControl.PageIndexChanged +=M_paginationControl_PageIndexChanged;
            }
            m_pickerDate = GetTemplateChild("PART_PickerQueryDate") as HsDatePicker;
            if (m_pickerDate != null)
            {
                // The date is set before TextChanged is subscribed, so storing it here triggers no
                // refresh. The first load waits for a notification, the refresh button or a date
                // change.
                m_pickerDate.Value = DateTime.Today;
                m_lastStrategyTradeDate = m_pickerDate.Value?.ToString(AppConfig.DateFormat);
                m_pickerDate.TextChanged += Picker_TextChanged;
            }
            // Commands are created here, so bindings receive them only once a template is applied.
            RefreshCommand = new RelayCommand(ExecuteRefresh);
            AllSellCommand = new RelayCommand(ExecuteAllSell);
        }

        /// <summary>
        /// 执行的刷新
        /// </summary>
        private void RefreshPositionAction()
        {
            // The strategy, date and page of this query are kept, so a reply that a newer query has
            // overtaken is dropped and rows are numbered for the page that was asked for.
            string strategyID = m_strategyID;
            string tradeDate = m_lastStrategyTradeDate;
            int pageIndex = m_lastStrategyQueryPageIndex;
            // This blocking API call runs on the pool thread started by Refresh; only the
            // dispatcher callback below touches the control.
            var ret = AIRobotStatic.Api.StrategyTradePositionInfoQry(strategyID, tradeDate, pageIndex);
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (strategyID != m_strategyID || tradeDate != m_lastStrategyTradeDate || pageIndex != m_lastStrategyQueryPageIndex)
                {
                    return;
                }
                DataSource.Clear();
                // After a date change, the pager returns to page 1 once, on the first result
                // applied.
                if (m_notFoundStrategy)
                {
                    m_paginationControl.CurrentPageIndex = 1;
                    m_notFoundStrategy = false;
                }
                // On error the grid stays empty, the pager shows no records, and the error text
                // goes to QueryPrompt.
                if (ret.ErrorNo != 0)
                {
                    QueryPrompt = "" + ret.ErrorInfo;
                    if (m_paginationControl != null)
                    {
                        m_paginationControl.RecordCount = 0;
                    }
                    return;
                }
                QueryPrompt = "";
                var positionList = ret.Result.positions;
                if (positionList == null || positionList.Count == 0)
                {
                    QueryPrompt = "";
                    if (m_paginationControl != null)
                    {
                        m_paginationControl.RecordCount = 0;
                    }
                    return;
                }
                int recordCount = positionList.Count;
                StrategyTradePositionInfo positionInfo = null;
                StrategyTradePositionViewModel positionViewModel = null;
                // The pager's total comes from total_business, not from the number of rows on this
                // page.
                if (m_paginationControl.RecordCount != ret.Result.total_business)
                {
                    m_paginationControl.RecordCount = ret.Result.total_business;
                }
                // Row numbers continue across pages: with page size 50, page 3 starts at 50 * 2 +
                // 1 = 101. The index is the page index that was sent in the query.
                int baseID = (int)m_paginationControl.PageSize * (pageIndex - 1);
                for (int i = 0; i < recordCount; i++)
                {
                    positionInfo = positionList[i];
                    positionViewModel = new StrategyTradePositionViewModel();
                    positionViewModel.ID = baseID + i + 1;
                    positionViewModel.cost_basis = positionInfo.cost_basis;
                    positionViewModel.current_amount = positionInfo.current_amount;
                    positionViewModel.enable_amount = positionInfo.enable_amount;
                    positionViewModel.hold_amount = positionInfo.hold_amount;
                    positionViewModel.income_balance = positionInfo.income_balance;
                    positionViewModel.last_price = positionInfo.last_price;
                    positionViewModel.market_value = positionInfo.market_value;
                    positionViewModel.position_time = positionInfo.position_time.ToString(AppConfig.TradeOrderDateTimeFormat);
                    positionViewModel.stock_code = positionInfo.stock_code;
                    positionViewModel.stock_name = positionInfo.stock_name;
                    // A cost of zero or less would divide by zero or give a negative base, so the
                    // ratio is shown as 0 instead.
                    if (positionInfo.cost_basis <= 0) positionViewModel.income_ratio = 0;
                    else positionViewModel.income_ratio = Math.Round((positionInfo.last_price / positionInfo.cost_basis - 1.0m) * 100, 2);
                    DataSource.Add(positionViewModel);
                }
            }));
        }

        /// <summary>
        /// 响应ai助手交易
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="innerInfo"></param>
        private void NotifyEventHandler(AIRobotOperation operation, object innerInfo)
        {
            if (operation == AIRobotOperation.Trade)
            {
                //获取策略ID
                string strategyId = innerInfo as string;
                // Only a different strategy triggers Refresh; repeating the same ID is ignored. A
                // payload that is not a string becomes null, which makes the next past-date
                // refresh empty the grid.
                if(m_strategyID!=strategyId)
                {
                    m_strategyID = strategyId;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// 响应盘面AI助手事件处理
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="innerInfo"></param>
        private void NotifyPTradeAIEventHandler(AIRobotOperation operation, object innerInfo)
        {
            // Any exception inside is discarded, so a failed push leaves the grid however far the
            // update got.
            try
            {
                if (operation == AIRobotOperation.PTradeAIPosition)
                {
                    //判断交易日期是否为当前的日期，如果不为当前的日期设置为当日
                    if (m_lastRefreshPositionTime != DateTime.Today && m_pickerDate != null)
                    {
                        // After midnight, the first push only moves the picker to today and
                        // returns without showing its rows.
                        m_lastRefreshPositionTime = DateTime.Today;
                        m_pickerDate.Value = m_lastRefreshPositionTime;
                        return;
                    }
                    // Pushes are applied only while today's date is selected; they are ignored
                    // while another date is shown.
                    if (m_lastStrategyTradeDate != DateTime.Today.ToString(AppConfig.DateFormat))
                    {
                        return;
                    }
                    {
                        DataSource.Clear();
                        if (m_notFoundStrategy)
                        {
                            m_paginationControl.CurrentPageIndex = 1;
                            m_notFoundStrategy = false;
                        }    
                        List<StrategyTradePositionInfo> positionList = innerInfo as List<StrategyTradePositionInfo>;                    
                        if (positionList == null || positionList.Count == 0)
                        {
                            QueryPrompt = "";
                            if (m_paginationControl != null)
                            {
                                m_paginationControl.RecordCount = 0;
                            }
                            return;
                        }
                        QueryPrompt = "";
                        // All pushed rows go on one page. The page size grows to the list count;
                        // for example, 73 rows set it to 73 and IDs run 1 to 73. A later date
                        // change resets it to 50.
                        if (positionList.Count > m_paginationControl.PageSize) m_paginationControl.PageSize = (uint)positionList.Count;
                        // The pager returns to page 1 only when the pushed count differs from the
                        // current record count.
                        if (m_paginationControl.RecordCount != positionList.Count)
                        {
                            m_paginationControl.RecordCount = positionList.Count;
                            m_paginationControl.CurrentPageIndex = 1;
                        }
                        StrategyTradePositionInfo positionInfo = null;
                        StrategyTradePositionViewModel positionViewModel = null;
                        for(int i= 0;i<positionList.Count; i++)
                        {
                            positionInfo = positionList[i];
                            positionViewModel = new StrategyTradePositionViewModel();
                            positionViewModel.ID = i+1;
                            positionViewModel.cost_basis = positionInfo.cost_basis;
                            positionViewModel.current_amount = positionInfo.current_amount;
                            positionViewModel.enable_amount = positionInfo.enable_amount;
                            positionViewModel.hold_amount = positionInfo.hold_amount;
                            positionViewModel.income_balance = positionInfo.income_balance;
                            positionViewModel.last_price = positionInfo.last_price;
                            positionViewModel.market_value = positionInfo.market_value;
                            positionViewModel.position_time = positionInfo.position_time.ToString(AppConfig.TradeOrderDateTimeFormat);
                            positionViewModel.stock_code = positionInfo.stock_code;
                            positionViewModel.stock_name = positionInfo.stock_name;
                            if (positionInfo.cost_basis <= 0) positionViewModel.income_ratio = 0;
                            else positionViewModel.income_ratio = Math.Round((positionInfo.last_price / positionInfo.cost_basis - 1.0m) * 100, 2);
                            DataSource.Add(positionViewModel);
                        }                        
                    }
                }
                else if(operation == AIRobotOperation.PTradeAIPositionError)
                {
                    //清空当前的交易持仓记录
                    DataSource.Clear();
                    // The pushed error text replaces the prompt, and the pager is reset to no
                    // records on page 1.
                    string error = innerInfo as string;
                    QueryPrompt = error;
                    if (m_paginationControl != null)
                    {
                        m_paginationControl.RecordCount = 0;
                        m_paginationControl.CurrentPageIndex = 1;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 刷新命令执行
        /// </summary>
        private void ExecuteRefresh()
        {
            Refresh(); 
        }

        /// <summary>
        /// 执行一键清仓
        /// </summary>
        private void ExecuteAllSell()
        {
            // Refused with a message when no strategy is known or the grid currently shows no
            // rows.
            if (m_strategyID == null || DataSource.Count <= 0)
            {
                HsMessageBox.Show(AppConfig.RichTextResourceTag.GetUIMessage("pTradeAIWinIncomeFlag13"), "提示");
                return;
            }
            // The sale proceeds only when the user answers OK in the confirmation box; Cancel or
            // closing the box stops here.
            if(HsMessageBox.Show(AppConfig.RichTextResourceTag.GetUIMessage("pTradeAIWinIncomeFlag14"),"提示", MessageBoxButton.OKCancel)!=MessageBoxResult.OK)
            {
                return;
            }
            // Runs synchronously on the UI thread, and the grid is not refreshed afterwards by
            // this method.
            var ret = AIRobotStatic.Api.PositionSellAll(m_strategyID);
            if (ret.ErrorNo == 0)
            {
                // On success, the returned ErrorInfo text is shown as the message. On failure, a
                // resource text is prefixed to it.
                HsMessageBox.Show(ret.ErrorInfo, "提示");
            }
            else
            {
                HsMessageBox.Show(AppConfig.RichTextResourceTag.GetUIMessage("pTradeAIWinIncomeFlag15") + ret.ErrorInfo, "提示");
            }
        }

        private void M_paginationControl_PageIndexChanged(System.Windows.DependencyObject sender, PageIndexChangedEventArgs e)
        {
            // The new page is stored before refreshing so RefreshPositionAction requests it. For
            // today's date, Refresh publishes instead and the stored page is not sent.
            m_lastStrategyQueryPageIndex = m_paginationControl.CurrentPageIndex;
            ExecuteRefresh();
        }

        private void m_paginationControl_RefreshButtonClick(object sender, RoutedEventArgs e)
        {
            // Reloads using the currently stored strategy, date and page, without changing any of
            // them.
            Refresh();
        }

        private void Picker_TextChanged(object sender, RoutedEventArgs e)
        {
            // An empty picker gives null here, and Refresh then does nothing.
            m_lastStrategyTradeDate = m_pickerDate.Value?.ToString(AppConfig.DateFormat);
            // A new date undoes any page size grown by a push, returns to page 1, and flags the
            // pager to reset when the next result arrives.
            m_paginationControl.PageSize = 50;
            m_lastStrategyQueryPageIndex = 1;
            m_notFoundStrategy = true;
            Refresh();
        }

        /// <summary>
        /// Chooses the data source. A null date does nothing. Today's date publishes a Query on
        /// AITradeQuery with a resource message and leaves the rows to PTradeAI pushes. A missing
        /// strategy empties the grid. Otherwise the API query runs on a pool thread.
        /// </summary>
        private void Refresh() 
        {
            try
            {
                if (m_lastStrategyTradeDate == null) return;
                if (m_lastStrategyTradeDate == DateTime.Today.ToString(AppConfig.DateFormat))
                {
                    AIRobotContext.Publish(AIRobotPanel.AITradeQuery, AIRobotOperation.Query, AppConfig.RichTextResourceTag.GetUIMessage("pTradeAIWinIncomeFlag31"));
                    return;
                }
                if (m_strategyID == null)
                {
                    DataSource.Clear();
                    QueryPrompt = "";
                    if (m_paginationControl != null)
                    {
                        m_paginationControl.RecordCount = 0;
                        m_paginationControl.CurrentPageIndex = 1;
                    }
                    return;
                }
                // The query runs off the UI thread. Its exceptions happen on that thread, not
                // inside this try block.
                Task.Run(new Action(RefreshPositionAction));
            }
            catch
            {
            }
        }

        #endregion
    }
}
