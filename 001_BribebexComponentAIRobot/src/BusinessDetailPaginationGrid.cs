/*
 * Shows a paged WPF grid of trade execution rows for a date chosen in a picker, filled through
 * AIRobotContext publish/observe channels. A date pick, a pager refresh or page change,
 * RefreshCommand, or a new contract id on the AIRobotTrade channel calls StrategyTradeQuery. That
 * method publishes a query on AITradeQuery: a live query for today and a historical one carrying
 * the date for other days. DataListSourced receives deal lists or errors on the PTradeAI channel,
 * rebuilds DataSource and adjusts the pager. QueryDate stays null until OnApplyTemplate finds the
 * picker, so queries made earlier do nothing.
 */
using HSUCF.WPF.Controls;
using HSUCF.WPF.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Bribebex.Engine.AIRobot;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// OnApplyTemplate looks these parts up by name; if either is missing, its setup is skipped.
    /// </summary>
    [TemplatePart(Name = "PART_PickerQueryDate", Type = typeof(HsDatePicker)),
    TemplatePart(Name = "PART_Pagination", Type = typeof(HsPagination))]
    public class BusinessDetailPaginationGrid : IUV.Core.ComponentBase
    {
        /// <summary>
        /// The default collection in the metadata is one instance shared by every grid that never
        /// sets the property, so the constructor assigns a fresh one.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
           DependencyProperty.Register("DataSource",
               typeof(ObservableCollection<StrategyTradeBusinessViewModel>),
               typeof(BusinessDetailPaginationGrid),
               new PropertyMetadata(new ObservableCollection<StrategyTradeBusinessViewModel>()
               ));

        [Browsable(true), Description("DataSource")]
        public ObservableCollection<StrategyTradeBusinessViewModel> DataSource
        {
            get { return (ObservableCollection<StrategyTradeBusinessViewModel>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// OnApplyTemplate assigns a RelayCommand that runs StrategyTradeQuery, so bindings see
        /// null until the template is applied.
        /// </summary>
        public static readonly DependencyProperty RefreshCommandProperty =
           DependencyProperty.Register("RefreshCommand",
               typeof(ICommand),
               typeof(BusinessDetailPaginationGrid));

        /// <summary>
        /// 刷新命令
        /// </summary>
        [Browsable(true), Description("刷新命令")]
        public ICommand RefreshCommand
        {
            get { return (ICommand)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }
        }

        /// <summary>
        /// Cleared when rows arrive, set to a fixed key for an empty or null result list, and set
        /// to the message text on PTradeAIDealError.
        /// </summary>
        public static readonly DependencyProperty QueryPromptProperty =
           DependencyProperty.Register("QueryPrompt",
               typeof(string),
               typeof(BusinessDetailPaginationGrid),
                   new PropertyMetadata(""));

        /// <summary>
        /// 提示
        /// </summary>
        [Description("提示信息"), Browsable(true)]
        public string QueryPrompt
        {
            get { return (string)GetValue(QueryPromptProperty); }
            set { SetValue(QueryPromptProperty, value); }
        }

        /// <summary>
        /// Last id received on the AIRobotTrade channel; a repeat of the same id starts no new
        /// query.
        /// </summary>
        private string ContractId;

        HsPagination PART_Pagination;
        HsDatePicker PART_PickerQueryDate;

        //查询时间
        DateTime mQueryDate = DateTime.Today;

        /// <summary>
        /// Set by a date pick so the next deal list puts the pager back on page one; cleared once
        /// it has been used.
        /// </summary>
        bool IsPickerChanged;

        /// <summary>
        /// Picked date as a yyyyMMdd string, compared with today's date in the same format to
        /// choose a live or a historical query.
        /// </summary>
        string QueryDate;

        int PageIndex = 1;

        /// <summary>
        /// One grid row; ID is the row's 1-based position in the received list.
        /// </summary>
        public class StrategyTradeBusinessViewModel : ViewModelBase
        {
            public int ID { get => GetValue(() => ID); set => SetValue(() => ID, value); }

            public string entrust_no { get => GetValue(() => entrust_no); set => SetValue(() => entrust_no, value); }

            public string business_id { get => GetValue(() => business_id); set => SetValue(() => business_id, value); }

            public string business_time { get => GetValue(() => business_time); set => SetValue(() => business_time, value); }

            public string stock_code { get => GetValue(() => stock_code); set => SetValue(() => stock_code, value); }

            public string stock_name { get => GetValue(() => stock_name); set => SetValue(() => stock_name, value); }

            public string order_direction { get => GetValue(() => order_direction); set => SetValue(() => order_direction, value); }

            public long business_amount { get => GetValue(() => business_amount); set => SetValue(() => business_amount, value); }

            public decimal business_price { get => GetValue(() => business_price); set => SetValue(() => business_price, value); }

            public decimal business_balance { get => GetValue(() => business_balance); set => SetValue(() => business_balance, value); }
        }

        static BusinessDetailPaginationGrid()
        {
            //This OverrideMetadata call tells the system that this element wants to provide a style that is different than its base class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BusinessDetailPaginationGrid), new FrameworkPropertyMetadata(typeof(BusinessDetailPaginationGrid)));
        }

        public BusinessDetailPaginationGrid()
        {
            // Each grid has its own rows.
            DataSource = new ObservableCollection<StrategyTradeBusinessViewModel>();
            // ContractChanged observes trade panel messages and DataListSourced observes result
            // messages; registering as publisher on AITradeQuery lets StrategyTradeQuery publish
            // there.
            AIRobotContext.AddObserver(AIRobotPanel.AIRobotTrade, ContractChanged);
            AIRobotContext.AddObserver(AIRobotPanel.PTradeAI, DataListSourced);
            AIRobotContext.RegisterPublish(AIRobotPanel.AITradeQuery);
        }

        void PART_Pagination_RefreshButtonClick(object sender, RoutedEventArgs e)
        {
            StrategyTradeQuery();
        }

        void PART_Pagination_PageIndexChanged(DependencyObject sender, PageIndexChangedEventArgs e)
        {
            // Takes the page number from the pager rather than from the event args.
            PageIndex = PART_Pagination.CurrentPageIndex;
            StrategyTradeQuery();
        }

        void PART_PickerQueryDate_TextChanged(object sender, RoutedEventArgs e)
        {
            // A cleared picker gives a null QueryDate, and the query below then returns at once.
            QueryDate = PART_PickerQueryDate.Value?.ToString("yyyyMMdd");
            // A new date restores the default page size of 50, which DataListSourced may have
            // raised to fit a longer list.
            PART_Pagination.PageSize = 50;
            PageIndex = 1;
            IsPickerChanged = true;
            StrategyTradeQuery();
        }

        /// <summary>
        /// Only publishes the request; the grid is filled when DataListSourced gets a reply.
        /// </summary>
        void StrategyTradeQuery()
        {
            try
            {
                if (QueryDate == null)
                {
                    return;
                }
                if (QueryDate == DateTime.Today.ToString("yyyyMMdd"))
                {
                    AIRobotContext.Publish(AIRobotPanel.AITradeQuery, AIRobotOperation.Query, "all_index");
                }
                else
                {
                    MsgModel requestHis = new MsgModel();
                    // The picked date is sent as a yyyyMMdd number in nDate.
                    requestHis.nDate = int.Parse(PART_PickerQueryDate.Value?.ToString("yyyyMMdd"));
                    requestHis.strType = "all_index";
                    AIRobotContext.Publish(AIRobotPanel.AITradeQuery, AIRobotOperation.QueryHis, requestHis);
                }

            }
            catch { }
        }

        void ContractChanged(AIRobotOperation operation, object message)
        {
            // Only Trade operations count; a message that is not a string is read as a null id.
            if (operation == AIRobotOperation.Trade)
            {
                string execDetail = message as string;
                if (ContractId != execDetail)
                {
                    ContractId = execDetail;
                    StrategyTradeQuery();
                }
            }
        }

        /// <summary>
        /// Live and historical deal lists rebuild the rows, an error clears them, and all other
        /// operations are ignored.
        /// </summary>
        void DataListSourced(AIRobotOperation operation, object message)
        {
            try
            {
                if (operation == AIRobotOperation.PTradeAIDeal || operation == AIRobotOperation.PTradeAIDealHis)
                {
                    if (operation == AIRobotOperation.PTradeAIDeal)
                    {
                        // Live deal lists are dropped while a past date is shown, so they cannot
                        // replace the historical rows on screen.
                        if (QueryDate != DateTime.Today.ToString("yyyyMMdd"))
                        {
                            return;
                        }
                    }
                    // The whole list is replaced on each delivery, so rows are never merged with
                    // earlier results.
                    DataSource.Clear();
                    if (IsPickerChanged)
                    {
                        PART_Pagination.CurrentPageIndex = 1;
                        IsPickerChanged = false;
                    }
                    List<StrategyTradeBusinessInfo> dataModelsSource = message as List<StrategyTradeBusinessInfo>;
                    if (dataModelsSource == null || dataModelsSource.Count == 0)
                    {
                        QueryPrompt = "INTERNAL_DICTIONARY_NOT_FOUND_PROMPT";
                        if (PART_Pagination != null)
                        {
                            PART_Pagination.RecordCount = 0;
                        }
                        return;
                    }
                    QueryPrompt = ("");

                    // Page size grows to hold the whole list on one page; with 120 rows and a page
                    // size of 50, the page size becomes 120.
                    if (dataModelsSource.Count > PART_Pagination.PageSize)
                    {
                        PART_Pagination.PageSize = (uint)dataModelsSource.Count;
                    }
                    // A change in record count returns to page 1; a list of the same length keeps
                    // the current page.
                    if (PART_Pagination.RecordCount != dataModelsSource.Count)
                    {
                        PART_Pagination.RecordCount = dataModelsSource.Count;
                        PART_Pagination.CurrentPageIndex = 1;
                    }
                    for (int i = 0; i < dataModelsSource.Count; i++)
                    {
                        StrategyTradeBusinessInfo src = dataModelsSource[i];
                        var dest = new StrategyTradeBusinessViewModel();
                        // IDs restart at 1 for each delivery, following list order.
                        dest.ID = i + 1;
                        dest.entrust_no = src.entrust_no;
                        dest.business_id = src.business_id;
                        // The time is shown as text in year/month/day 24-hour format.
                        dest.business_time = src.business_time.ToString("yyyy/MM/dd HH:mm:ss");
                        dest.business_amount = src.business_amount;
                        dest.order_direction = src.order_direction;
                        dest.business_price = src.business_price;
                        dest.business_balance = src.business_balance;
                        dest.stock_code = src.stock_code;
                        dest.stock_name = src.stock_name;
                        DataSource.Add(dest);
                    }
                }
                else if (operation == AIRobotOperation.PTradeAIDealError)
                {
                    // Errors clear the rows and show the message text in place of data.
                    DataSource.Clear();
                    QueryPrompt = message as string;
                    if (PART_Pagination != null)
                    {
                        PART_Pagination.RecordCount = 0;
                        PART_Pagination.CurrentPageIndex = 1;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// 绑定模板和相关功能
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            PART_Pagination = GetTemplateChild("PART_Pagination") as HsPagination;
            if (PART_Pagination != null)
            {
                // Page-size choice is hidden because the control sets the page size itself.
                PART_Pagination.PageSizeVisibility = false;
                PART_Pagination.PageSize = 50;
                PART_Pagination.CurrentPageIndex = 1;
                PART_Pagination.RecordCount = 0;
                // The handlers are attached only when the part exists, so the pager can raise no
                // queries without it.
                PART_Pagination.RefreshButtonClick += PART_Pagination_RefreshButtonClick;
                PART_Pagination.PageIndexChanged += PART_Pagination_PageIndexChanged;
            }
            PART_PickerQueryDate = GetTemplateChild("PART_PickerQueryDate") as HsDatePicker;
            if (PART_PickerQueryDate != null)
            {
                // The picker is set to today before TextChanged is subscribed, so this assignment
                // does not run the handler or send a query.
                PART_PickerQueryDate.Value = DateTime.Today;
                QueryDate = PART_PickerQueryDate.Value?.ToString("yyyyMMdd");
                PART_PickerQueryDate.TextChanged += PART_PickerQueryDate_TextChanged;
            }
            // Created here after the parts are found, so the command uses the picker's current
            // date.
            RefreshCommand = new RelayCommand(StrategyTradeQuery);
        }
    }
}
