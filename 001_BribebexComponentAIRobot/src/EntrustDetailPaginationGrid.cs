/*
 * Shows one date's strategy entrust records in a paged grid and lets the user cancel selected
 * records or every eligible one. OnApplyTemplate wires the pagination and date picker parts. Date
 * changes, page changes, refresh clicks and trading-account switches all call OrderEntrustHandle.
 * That method publishes a query on AIRobotContext: a plain query for today, or a history query
 * carrying the picked date. Results come back through OnPTradeAIChanged, which rebuilds DataSource
 * in place. The IsWithDrawing flag is shared by all of these: while a cancel runs, new queries are
 * not sent and result pushes are dropped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Bribebex.Engine.AIRobot;
using HSUCF.WPF.Core;
using HSUCF.WPF.Controls;
using System.ComponentModel;
using System.Windows.Input;
using IUV.Core;
using System.Linq.Expressions;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// 策略委托明细分页表格
    /// </summary>
    [TemplatePart(Name = "PART_PickerQueryDate", Type = typeof(HsDatePicker))]
    [TemplatePart(Name = "PART_Pagination", Type = typeof(HsPagination))]
    public class EntrustDetailPaginationGrid : ComponentBase
    {
        /// <summary>
        /// 当前交易账号UID
        /// </summary>
        private string tradeUid;

        /// <summary>
        /// 分页
        /// </summary>
        private HsPagination Pagination;

        /// <summary>
        /// 查询日期选择框
        /// </summary>
        private HsDatePicker PickerQueryDate;
        /// <summary>
        /// 查询日期
        /// </summary>
        private DateTime _QueryDate = DateTime.Today;
        /// <summary>
        /// 是否正在执行撤单
        /// </summary>
        private bool IsWithDrawing = false;
        /// <summary>
        /// 是否正在查询
        /// </summary>
        private bool IsOrdering = false;
        /// <summary>
        /// 对内查询日期
        /// </summary>
        private int intQueryDate = 0;
        /// <summary>
        /// 当前页码
        /// </summary>
        private int intLastDate = 1;

        /// <summary>
        /// 数据源
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(ObservableCollection<StrategyTradeEntrustViewModel>), typeof(EntrustDetailPaginationGrid),
            new PropertyMetadata(new ObservableCollection<StrategyTradeEntrustViewModel>()));

        /// <summary>
        /// 数据源
        /// </summary>
        [Browsable(true),
        Description("DataSource")]
        public ObservableCollection<StrategyTradeEntrustViewModel> DataSource
        {
            // Returns the per-instance collection created in the constructor. OnPTradeAIChanged
            // clears and refills this same instance rather than assigning a new one, so anything
            // bound to it sees the Clear and Add changes.
            get { return (ObservableCollection<StrategyTradeEntrustViewModel>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// 刷新命令
        /// </summary>
        public static readonly DependencyProperty RefreshCommandProperty =
            DependencyProperty.Register("RefreshCommand", typeof(ICommand), typeof(EntrustDetailPaginationGrid));

        /// <summary>
        /// 刷新命令
        /// </summary>
        [Description("刷新命令"),
        Browsable(true)]
        public ICommand RefreshCommand
        {
            // Null until OnApplyTemplate assigns a RelayCommand. That assignment also replaces any
            // value set from outside before the template was applied.
            get { return (ICommand)this.GetValue(EntrustDetailPaginationGrid.RefreshCommandProperty); }
            set { this.SetValue(EntrustDetailPaginationGrid.RefreshCommandProperty, value); }
        }


        /// <summary>
        /// 撤单命令
        /// </summary>
        public static readonly DependencyProperty WithDrawCommandProperty =
            DependencyProperty.Register("WithDrawCommand", typeof(ICommand), typeof(EntrustDetailPaginationGrid));

        /// <summary>
        /// 撤单命令
        /// </summary>
        [Description("撤单命令"),
        Browsable(true)]
        public ICommand WithDrawCommand
        {
            // The RelayCommand assigned in OnApplyTemplate runs WithDrawButtonClicked, which
            // cancels only the rows whose IsChecked is true.
            get { return (ICommand)this.GetValue(EntrustDetailPaginationGrid.WithDrawCommandProperty); }
            set { this.SetValue(EntrustDetailPaginationGrid.WithDrawCommandProperty, value); }
        }

        /// <summary>
        /// 一键撤单命令
        /// </summary>
        public static readonly DependencyProperty AllWithDrawCommandProperty =
            DependencyProperty.Register("AllWithDrawCommand", typeof(ICommand), typeof(EntrustDetailPaginationGrid));

        /// <summary>
        /// 一键撤单命令
        /// </summary>
        [Browsable(true),
        Description("一键撤单命令")]
        public ICommand AllWithDrawCommand
        {
            // The RelayCommand assigned in OnApplyTemplate runs AllWithDrawCommandClicked, which
            // ignores IsChecked and works from order_status alone.
            get { return (ICommand)this.GetValue(EntrustDetailPaginationGrid.AllWithDrawCommandProperty); }
            set { this.SetValue(EntrustDetailPaginationGrid.AllWithDrawCommandProperty, value); }
        }

        /// <summary>
        /// 提示信息
        /// </summary>
        public static readonly DependencyProperty QueryPromptProperty =
            DependencyProperty.Register("QueryPrompt", typeof(string), typeof(EntrustDetailPaginationGrid),
            new PropertyMetadata(""));

        /// <summary>
        /// 提示信息
        /// </summary>
        [Browsable(true),
        Description("提示信息")]
        public string QueryPrompt
        {
            // Set to a fixed message when a result list is null or empty, and to the pushed text
            // on an error push. It is reset to empty as soon as a non-empty list arrives.
            get { return (string)GetValue(QueryPromptProperty); }
            set { SetValue(QueryPromptProperty, value); }
        }

        /// <summary>
        /// 静态构造
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static EntrustDetailPaginationGrid()
        {
            // Makes WPF look up the default style by this type. That template has to supply the
            // two TemplatePart elements, which OnApplyTemplate fetches by name.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EntrustDetailPaginationGrid),
                new FrameworkPropertyMetadata(typeof(EntrustDetailPaginationGrid)));
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EntrustDetailPaginationGrid() : base()
        {
            // intQueryDate keeps its 0 here. Any query triggered before OnApplyTemplate sets the
            // date, such as an account switch, therefore returns early in OrderEntrustHandle.
            this._QueryDate = DateTime.Today;
            intLastDate = 1;
            // Each grid has its own rows.
            DataSource = new ObservableCollection<StrategyTradeEntrustViewModel>();
            //订阅交易客户端上下文同步事件
            AIRobotContext.AddObserver(AIRobotPanel.AIRobotTrade, OnAIRobotTradeSwitch);

            // Result and error pushes for entrust queries arrive on this channel. The AITradeQuery
            // channel registered next is the one OrderEntrustHandle publishes requests on.
            AIRobotContext.AddObserver(AIRobotPanel.PTradeAI, OnPTradeAIChanged);

            //注册上下文发布器
            AIRobotContext.RegisterPublish(AIRobotPanel.AITradeQuery);
        }

        /// <summary>
        /// 分页刷新按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Pagination_RefreshButtonClick(object sender, RoutedEventArgs e)
        {
            // Re-sends the query for the current date. The page index and page size are left as
            // they are.
            OrderEntrustHandle();
        }

        /// <summary>
        /// 分页切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Pagination_PageIndexChanged(DependencyObject sender, PageIndexChangedEventArgs e)
        {
            // Stores the new page index and then re-queries. The request itself carries no page
            // number, so it is the same request that a refresh sends.
            intLastDate = Pagination.CurrentPageIndex;

            OrderEntrustHandle();
        }

        /// <summary>
        /// 查询日期变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PickerQueryDate_TextChanged(object sender, RoutedEventArgs e)
        {
            // Turns the picked date into an eight-digit year-month-day integer. A cleared picker
            // gives 0, and OrderEntrustHandle then returns without publishing anything.
            intQueryDate = PickerQueryDate.Value.HasValue ? int.Parse(PickerQueryDate.Value.GetValueOrDefault().ToString("yyyyMMdd")) : 0;

            // Restores the default page size of 50, because OnPTradeAIChanged may have enlarged it
            // to fit an earlier, larger result.
            Pagination.PageSize = 50;
            intLastDate = 1;

            // Tells OnPTradeAIChanged to move the pagination back to page 1 when the next result
            // arrives. That handler then clears the flag.
            IsOrdering = true;

            OrderEntrustHandle();
        }

        /// <summary>
        /// 查询下单记录
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OrderEntrustHandle()
        {
            // Any exception from parsing or publishing is swallowed here. The grid keeps whatever
            // it showed before.
            try
            {
                // Nothing is sent while a cancel is in progress, because the cancel handlers
                // re-query themselves once they finish. Nothing is sent either while no date is
                // chosen (0).
                if (IsWithDrawing || intQueryDate == 0)
                {
                    return;
                }

                // A date equal to today's eight-digit integer gets the live query. Any other date
                // gets the history query, which carries the date.
                if (intQueryDate == int.Parse(DateTime.Today.ToString("yyyyMMdd")))
                {
                    AIRobotContext.Publish(AIRobotPanel.AITradeQuery, AIRobotOperation.Query, "策略下单查询请求");
                }
                else
                {
                    MsgModel msgModel = new MsgModel();
                    // The history request carries the picked date as the same eight-digit integer
                    // in nDate.
                    msgModel.nDate = int.Parse(PickerQueryDate.Value.HasValue ? PickerQueryDate.Value.GetValueOrDefault().ToString("yyyyMMdd") : null);
                    msgModel.strType = "策略下单查询请求";
                    AIRobotContext.Publish(AIRobotPanel.AITradeQuery, AIRobotOperation.QueryHis, msgModel);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 处理交易切换事件
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="value"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnAIRobotTradeSwitch(AIRobotOperation operation, object value)
        {
            // Only Trade operations are handled. A value that is not a string becomes a null
            // account UID.
            if (operation == AIRobotOperation.Trade)
            {
                string uid = value as string;
                // Re-queries only when the account actually changes, so the same UID pushed twice
                // sends a single query.
                if (this.tradeUid != uid)
                {
                    this.tradeUid = uid;
                    OrderEntrustHandle();
                }
            }
        }

        /// <summary>
        /// 处理策略委托数据推送
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="value"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPTradeAIChanged(AIRobotOperation operation, object value)
        {
            try
            {
                // Both live and history result pushes share the row-building path below. They
                // differ only in the date check and in IsEnable.
                if (operation == AIRobotOperation.PTradeAIEntrust ||
                    operation == AIRobotOperation.PTradeAIEntrustHis)
                {
                    // Pushes that arrive during a cancel are dropped, so DataSource is not cleared
                    // while the cancel loops enumerate it.
                    if (IsWithDrawing)
                    {
                        return;
                    }

                    // A live result is ignored unless today's date is selected. A history result
                    // is accepted whatever date is shown.
                    if (operation == AIRobotOperation.PTradeAIEntrust)
                    {
                        int today = int.Parse(DateTime.Today.ToString("yyyyMMdd"));
                        if (intQueryDate != today)
                        {
                            return;
                        }
                    }
                    // Rows are cleared before the list is checked, so an empty result leaves the
                    // grid empty.
                    DataSource.Clear();

                    // Applies the page reset requested by a date change, once per date change.
                    if (IsOrdering)
                    {
                        this.Pagination.CurrentPageIndex = 1;
                        IsOrdering = false;
                    }

                    List<StrategyTradeEntrustInfo> lstEntrust = value as List<StrategyTradeEntrustInfo>;
                    // A missing or empty list resets the record count to 0 and shows the
                    // empty-result prompt instead of rows.
                    if (lstEntrust == null || lstEntrust.Count == 0)
                    {
                        this.QueryPrompt = "暂无委托记录";
                        if (this.Pagination != null)
                        {
                            this.Pagination.RecordCount = 0;
                        }
                        return;
                    }
                    else
                    {
                        this.QueryPrompt = "";
                    }

                    // Grows the page size so the whole result fits on one page. For example, 120
                    // records with a page size of 50 raise the page size to 120. Every record is
                    // added to DataSource either way.
                    if (lstEntrust.Count > this.Pagination.PageSize)
                    {
                        this.Pagination.PageSize = (uint)lstEntrust.Count;
                    }
                    // A change in record count sends the pagination back to page 1. The same count
                    // leaves the current page index alone.
                    if (this.Pagination.RecordCount != lstEntrust.Count)
                    {
                        this.Pagination.RecordCount = lstEntrust.Count;
                        this.Pagination.CurrentPageIndex = 1;
                    }

                    for (int i = 0; i < lstEntrust.Count; i++)
                    {
                        StrategyTradeEntrustInfo record = lstEntrust[i];
                        StrategyTradeEntrustViewModel viewModel = new StrategyTradeEntrustViewModel();
                        viewModel.IsChecked = false;
                        // Only rows from a live (current-day) push are enabled. Rows from a
                        // history push are disabled.
                        viewModel.IsEnable = operation == AIRobotOperation.PTradeAIEntrust;
                        // A 1-based position within this result; the third record gets ID 3.
                        viewModel.ID = i + 1;
                        viewModel.entrust_no = record.entrust_no;
                        // The time is stored as display text, so the grid shows it exactly in this
                        // format.
                        viewModel.entrust_time = record.entrust_time.ToString("yyyy-MM-dd HH:mm:ss");
                        viewModel.order_amount = record.order_amount;
                        viewModel.order_direction = record.order_direction;
                        viewModel.order_price = record.order_price;
                        viewModel.order_status = record.order_status;
                        viewModel.stock_code = record.stock_code;
                        viewModel.stock_name = record.stock_name;

                        DataSource.Add(viewModel);
                    }
                }
                else if (operation == AIRobotOperation.PTradeAIEntrustError)
                {
                    // An error push empties the grid and shows the pushed text as the prompt; a
                    // non-string value gives a null prompt. It also resets the pagination.
                    DataSource.Clear();
                    this.QueryPrompt = value as string;
                    if (this.Pagination != null)
                    {
                        this.Pagination.RecordCount = 0;
                        this.Pagination.CurrentPageIndex = 1;
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 应用模板
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A template without this part leaves Pagination null. The null checks below then skip
            // the setup and event wiring.
            this.Pagination = this.GetTemplateChild("PART_Pagination") as HsPagination;
            if (this.Pagination != null)
            {
                // Hides the page-size selector and fixes the starting page size at 50. Later code
                // changes the size only to fit a large result or to restore 50 on a date change.
                this.Pagination.PageSizeVisibility = false;
                this.Pagination.PageSize = 50;
                this.Pagination.CurrentPageIndex = 1;
                this.Pagination.RecordCount = 0;
                this.Pagination.RefreshButtonClick += Pagination_RefreshButtonClick;
                this.Pagination.PageIndexChanged += Pagination_PageIndexChanged;
            }

            this.PickerQueryDate = this.GetTemplateChild("PART_PickerQueryDate") as HsDatePicker;
            if (this.PickerQueryDate != null)
            {
                // The date and intQueryDate are set before the TextChanged handler is attached, so
                // this first assignment does not go through PickerQueryDate_TextChanged.
                this.PickerQueryDate.Value = DateTime.Today;
                intQueryDate = int.Parse(DateTime.Today.ToString("yyyyMMdd"));
                this.PickerQueryDate.TextChanged += PickerQueryDate_TextChanged;
            }

            // The commands are created here rather than in the constructor, so they exist only
            // once the template parts have been looked up.
            this.RefreshCommand = new RelayCommand(RefreshButtonClicked);
            this.WithDrawCommand = new RelayCommand(WithDrawButtonClicked);
            this.AllWithDrawCommand = new RelayCommand(AllWithDrawCommandClicked);
        }



        /// <summary>
        /// 刷新按钮点击
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshButtonClicked()
        {
            // Same path as the pagination refresh button. It does nothing while a cancel is
            // running or no date is chosen.
            OrderEntrustHandle();
        }

        /// <summary>
        /// 撤单按钮点击
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WithDrawButtonClicked()
        {
            // Set before any checks, so queries and pushes stay held off while the selection is
            // checked and the dialogs are open. Every early return below clears it again.
            this.IsWithDrawing = true;

            bool isDone = false;

            // The first pass only confirms that at least one row is checked. No request goes out
            // until the account check and the confirmation pass.
            foreach (StrategyTradeEntrustViewModel tradeEntrust in DataSource)
            {
                if (tradeEntrust.IsChecked)
                {
                    isDone = true;
                    break;
                }
            }

            if (!isDone)
            {
                HsMessageBox.Show("请先选择要撤单的记录", "消息");
                this.IsWithDrawing = false;
                return;
            }

            // Without a trading account UID from OnAIRobotTradeSwitch, no cancel can be addressed.
            if (tradeUid == null)
            {
                HsMessageBox.Show("请先登录交易账户", "消息");
                this.IsWithDrawing = false;
                return;
            }

            // Anything other than OK clears the flag and leaves the rows untouched.
            MessageBoxResult result = HsMessageBox.Show("确定执行撤单?", "消息", MessageBoxButton.OKCancel);
            if (result != MessageBoxResult.OK)
            {
                this.IsWithDrawing = false;
                return;
            }

            string strCancel = null;
            string strFormat = null;
            

            foreach (StrategyTradeEntrustViewModel tradeEntrust in DataSource)
            {
                if (tradeEntrust.IsChecked)
                {
                    isDone = true;
                    // A checked row whose order_status is not 1, 2, 5 or 6 gets a report line but
                    // no request.
                    if (tradeEntrust.order_status != "1" && tradeEntrust.order_status != "2" &&
                        tradeEntrust.order_status != "5" && tradeEntrust.order_status != "6")
                    {
                        strFormat = "申报编号：" + tradeEntrust.entrust_no + "，"
                                            + "证券代码：" + tradeEntrust.stock_code + "，" + "接口返回：当前状态无法撤单\r\n";
                        strCancel = strCancel + strFormat;
                        continue;
                    }

                    string WithDrawType = null;
                    // Stock codes containing "SH" send withdraw type "1"; all others send "0".
                    if (tradeEntrust.stock_code.Contains("SH"))
                    {
                        WithDrawType = "1";
                    }
                    else
                    {
                        WithDrawType = "0";
                    }
                    // One synchronous API call per eligible checked row. An ErrorNo of 0 counts as
                    // success, and any other value reports the returned ErrorInfo.
                    AIRobotApiResult apiResult = AIRobotStatic.Api.WithDrawEntrustStock(this.tradeUid, tradeEntrust.entrust_no, WithDrawType);
                    if (apiResult.ErrorNo == 0)
                    {
                        strFormat = "申报编号：" + tradeEntrust.entrust_no + "，"
                                            + "证券代码：" + tradeEntrust.stock_code + "，" + "撤单成功\r\n";
                        strCancel = strCancel + strFormat;
                    }
                    else
                    {
                        strFormat = "申报编号：" + tradeEntrust.entrust_no + "，"
                                            + "证券代码：" + tradeEntrust.stock_code + "，" + "接口返回：" + apiResult.ErrorInfo + ";撤单失败\r\n";
                        strCancel = strCancel + strFormat;
                    }
                }
            }
            // Cleared before the re-query, because OrderEntrustHandle returns at once while this
            // flag is set.
            this.IsWithDrawing = false;
            if (isDone)
            {
                // One message lists the outcome for every checked row in order. The re-query then
                // refreshes the statuses.
                HsMessageBox.Show(strCancel, "消息");

                OrderEntrustHandle();
            }
            else
            {
                HsMessageBox.Show("请先选择要撤单的记录", "消息");
            }
        }

        /// <summary>
        /// 一键撤单按钮点击
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AllWithDrawCommandClicked()
        {
            // As with a single cancel, no request goes out before a trading account is logged in.
            if (tradeUid == null)
            {
                HsMessageBox.Show("请先登录交易账户", "消息");
                return;
            }

            // The flag is set only after confirmation, so cancelling the dialog needs no cleanup.
            MessageBoxResult result = HsMessageBox.Show("执行一键撤单将撤回所有未成交交易单，それOK?", "消息", MessageBoxButton.OKCancel);
            if (result != MessageBoxResult.OK)
            {
                return;
            }

            this.IsWithDrawing = true;

            bool isDone = false;
            string strTradall = null;
            string strTrad = null;

            // Walks every loaded row, whatever its IsChecked or IsEnable value. Rows whose status
            // is 1, 2, 5 or 6 each get a cancel request.
            foreach (StrategyTradeEntrustViewModel tradeEntrust in DataSource)
            {
                if (tradeEntrust.order_status == "1" || tradeEntrust.order_status == "2" ||
                    tradeEntrust.order_status == "5" || tradeEntrust.order_status == "6")
                {
                    isDone = true;
                    string WithDrawType = null;
                    if (tradeEntrust.stock_code.Contains("SH"))
                    {
                        WithDrawType = "1";
                    }
                    else
                    {
                        WithDrawType = "0";
                    }
                    AIRobotApiResult apiResult = AIRobotStatic.Api.WithDrawEntrustStock(this.tradeUid, tradeEntrust.entrust_no, WithDrawType);
                    if (apiResult.ErrorNo == 0)
                    {
                        strTrad = "申报编号：" + tradeEntrust.entrust_no + "，"
                                            + "证券代码：" + tradeEntrust.stock_code + "，" + "撤单成功\r\n";
                        strTradall = strTradall + strTrad;
                    }
                    else
                    {
                        strTrad = "申报编号：" + tradeEntrust.entrust_no + "，"
                                            + "证券代码：" + tradeEntrust.stock_code + "，" + "接口返回：" + apiResult.ErrorInfo + ";撤单失败\r\n";
                        strTradall = strTradall + strTrad;
                    }
                }
            }
            // Cleared before the re-query for the same reason as in the single cancel.
            this.IsWithDrawing = false;
            if (isDone)
            {
                HsMessageBox.Show(strTradall, "消息");
                OrderEntrustHandle();
            }
            else
            {
                // Shown when no loaded row has one of the cancellable statuses. In that case no
                // request was sent.
                HsMessageBox.Show("无可以撤单的记录", "消息");
            }
        }

        /// <summary>
        /// 策略委托
        /// </summary>
        public class StrategyTradeEntrustViewModel : ViewModelBase
        {
            /// <summary>
            /// 是否选中
            /// </summary>
            public bool IsChecked
            {
                // Read by WithDrawButtonClicked to choose rows. OnPTradeAIChanged sets it to false
                // on every rebuild, so a selection does not survive a re-query.
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return this.GetValue(() => IsChecked); }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { this.SetValue(() => IsChecked, value); }
            }

            /// <summary>
            /// 是否可用
            /// </summary>
            public bool IsEnable
            {
                // True only for rows built from a live push.
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return this.GetValue(() => IsEnable); }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { this.SetValue(() => IsEnable, value); }
            }

            /// <summary>
            /// ID
            /// </summary>
            public int ID
            {
                // Assigned from the row's position at build time, starting at 1.
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return this.GetValue(() => ID); }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { this.SetValue(() => ID, value); }
            }

            /// <summary>
            /// 委托编号
            /// </summary>
            public string entrust_no
            {
                // Passed as-is to WithDrawEntrustStock and echoed in each report line.
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return this.GetValue(() => entrust_no); }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { this.SetValue(() => entrust_no, value); }
            }

            /// <summary>
            /// 委托时间
            /// </summary>
            public string entrust_time
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return this.GetValue(() => entrust_time); }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { this.SetValue(() => entrust_time, value); }
            }

            /// <summary>
            /// 证券代码
            /// </summary>
            public string stock_code
            {
                // Checked for "SH" to choose the withdraw type, and shown in report lines.
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return this.GetValue(() => stock_code); }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { this.SetValue(() => stock_code, value); }
            }

            /// <summary>
            /// 证券名
            /// </summary>
            public string stock_name
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return this.GetValue(() => stock_name); }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { this.SetValue(() => stock_name, value); }
            }

            /// <summary>
            /// 委托方向
            /// </summary>
            public string order_direction
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return this.GetValue(() => order_direction); }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { this.SetValue(() => order_direction, value); }
            }

            /// <summary>
            /// 委托数量
            /// </summary>
            public long order_amount
            {
                // Copied unchanged from the record.
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return this.GetValue(() => order_amount); }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { this.SetValue(() => order_amount, value); }
            }

            /// <summary>
            /// 委托价格
            /// </summary>
            public decimal order_price
            {
                // Kept as decimal, as copied from the record.
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return this.GetValue(() => order_price); }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { this.SetValue(() => order_price, value); }
            }

            /// <summary>
            /// 委托状态
            /// </summary>
            public string order_status
            {
                // Compared as text against the codes 1, 2, 5 and 6 to decide whether a cancel
                // request is sent.
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return this.GetValue(() => order_status); }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set { this.SetValue(() => order_status, value); }
            }
        }
    }
}
