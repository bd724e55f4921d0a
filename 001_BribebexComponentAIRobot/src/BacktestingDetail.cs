/*
 * Runs a stock-strategy backtest through AIRobotBackTestEngine and shows its progress, logs,
 * summary figures, chart, trade and holding tables and the list of strategy criteria. A host calls
 * InitBacktestingDetail to prepare a new run or InitHisBacktestingDetail to reattach to an
 * existing one. Both create the engine, subscribe its events and fill the criteria list, which
 * LoadContentDetail fetches on a worker thread. The start/stop command calls the engine on a
 * worker thread, and every engine event is marshalled to the UI thread with Dispatcher.BeginInvoke
 * before it touches controls or collections. UpdateResult turns each result message into summary
 * rows, chart JSON and table rows, and InitUI resets them between runs.
 */
using HSUCF.WPF.Controls;
using HSUCF.WPF.Core;
using HSUCF.WPF.WebBrowser;
using ICSharpCode.AvalonEdit;
using IUV.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Linq.Expressions;
using System.IO;
using Bribebex.Engine.AIRobot;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// OnApplyTemplate looks up each named part with GetTemplateChild and an as-cast, so a template
    /// without a part, or with one of another type, leaves the matching field null.
    /// </summary>
    [TemplatePart(Name = "PART_datePickerEnd", Type = typeof(HsDatePicker))]
    [TemplatePart(Name = "Part_TradeDetail", Type = typeof(BackTestTradeDetailGridEx))]
    [TemplatePart(Name = "PART_outErrorPutView", Type = typeof(TextEditor))]
    [TemplatePart(Name = "PART_btnBackTest", Type = typeof(HsButton))]
    [TemplatePart(Name = "PART_datePickerStart", Type = typeof(HsDatePicker))]
    [TemplatePart(Name = "PART_outNormalPutView", Type = typeof(TextEditor))]
    [TemplatePart(Name = "Part_HoldingDetail", Type = typeof(BackTestHoldingDetailGridEx))]
    [TemplatePart(Name = "Part_ContentDetail", Type = typeof(BackTestConentDetail))]
    [TemplatePart(Name = "PART_cboFrequencySet", Type = typeof(ComboBox))]
    [TemplatePart(Name = "Part_ResultBrowser", Type = typeof(HsWebBrowser))]
    public class BacktestingDetail : ComponentBase
    {
        #region 回测相关字段
        /// <summary>
        /// These visibility strings are stored in the string-typed visibility properties and match
        /// names of System.Windows.Visibility values.
        /// </summary>
        public const string VisibilityVisible = "Visible";
        public const string VisibilityHidden = "Hidden";
        /// <summary>
        /// 策略组合回测
        /// </summary>
        public const string FactorBacktest = "策略因子组合回测";

        /// <summary>
        /// 策略组合选股
        /// </summary>
        public const string FactorStockChoose = "策略因子组合筛选";

        /// <summary>
        /// 全策略回测
        /// </summary>
        public const string StrategyBacktest = "全策略回测";

        /// <summary>
        /// 全策略选股
        /// </summary>
        public const string StrategyStockChoose = "全策略筛选";
        #endregion

        #region 回测相关依赖属性
        /// <summary>
        /// Set true when a start succeeds or a history run is reattached. Set false when the final
        /// result arrives or the engine confirms a stop.
        /// </summary>
        public static readonly DependencyProperty IsRunningProperty =
            DependencyProperty.Register("IsRunning", typeof(bool), typeof(BacktestingDetail), new PropertyMetadata(false));

        /// <summary>
        /// Defaults to true. InitHisBacktestingDetail sets it false, after which the start action
        /// shows a message and returns, and the end of a run keeps the start button disabled.
        /// </summary>
        public static readonly DependencyProperty IsControlEnableProperty =
            DependencyProperty.Register("IsControlEnable", typeof(bool), typeof(BacktestingDetail), new PropertyMetadata(true));

        /// <summary>
        /// Has no default value. OnApplyTemplate assigns a fresh collection, and InitUI fills it
        /// with twelve placeholder rows when it is empty.
        /// </summary>
        public static readonly DependencyProperty ResultCollectionProperty =
            DependencyProperty.Register("ResultCollection", typeof(ObservableCollection<ResultModel>), typeof(BacktestingDetail));

        /// <summary>
        /// Both init methods replace these default dates. A new run uses the three years ending
        /// yesterday, and a history run uses its stored start and end times.
        /// </summary>
        public static readonly DependencyProperty StartDateProperty =
            DependencyProperty.Register("StartDate", typeof(DateTime), typeof(BacktestingDetail), new PropertyMetadata(new DateTime(2018, 2, 1)));

        public static readonly DependencyProperty EndDateProperty =
            DependencyProperty.Register("EndDate", typeof(DateTime), typeof(BacktestingDetail), new PropertyMetadata(new DateTime(2018, 2, 28)));

        /// <summary>
        /// Sent to the engine as decimal text. The start action rejects zero or negative values
        /// before anything is sent.
        /// </summary>
        public static readonly DependencyProperty StartBalanceProperty =
            DependencyProperty.Register("StartBalance", typeof(Decimal), typeof(BacktestingDetail), new PropertyMetadata(100000M));

        /// <summary>
        /// Set to a connecting message when a start begins, then overwritten by each engine
        /// MessageEvent.
        /// </summary>
        public static readonly DependencyProperty BackTestPromptProperty =
         DependencyProperty.Register("BackTestPrompt", typeof(string), typeof(BacktestingDetail), new PropertyMetadata(""));


        /// <summary>
        /// Holds one of two fixed labels, chosen by run type in the init methods.
        /// </summary>
        public static readonly DependencyProperty ContentDetailProperty =
            DependencyProperty.Register("ContentDetail", typeof(string), typeof(BacktestingDetail), new PropertyMetadata(""));

        /// <summary>
        /// Hidden for stock-choose runs, for custom strategies, when no detailInfo is set, and when
        /// the factor set has no model ids.
        /// </summary>
        public static readonly DependencyProperty VisibilityStatusProperty =
            DependencyProperty.Register("VisibilityStatus", typeof(String), typeof(BacktestingDetail), new PropertyMetadata(VisibilityVisible));

        /// <summary>
        /// The label also acts as the save mode: ExecuteSaveCommand compares it with the two fixed
        /// labels to choose between saving as new and replacing.
        /// </summary>
        public static readonly DependencyProperty StrategyButtonNameProperty =
            DependencyProperty.Register("StrategyButtonName", typeof(string), typeof(BacktestingDetail), new PropertyMetadata("保存为新策略"));

        /// <summary>
        /// Both run types set this to visible.
        /// </summary>
        public static readonly DependencyProperty VisibilityTimeProperty =
          DependencyProperty.Register("VisibilityTime", typeof(string), typeof(BacktestingDetail), new PropertyMetadata(VisibilityVisible));

        /// <summary>
        /// The three commands are created in OnApplyTemplate, so they are null until the template
        /// is applied.
        /// </summary>
        public static readonly DependencyProperty BackTestCommandProperty =
            DependencyProperty.Register("BackTestCommand", typeof(ICommand), typeof(BacktestingDetail));

        public static readonly DependencyProperty SaveCommandProperty =
            DependencyProperty.Register("SaveCommand", typeof(ICommand), typeof(BacktestingDetail));

        public static readonly DependencyProperty MoreLogCommandProperty =
            DependencyProperty.Register("MoreLogCommand", typeof(ICommand), typeof(BacktestingDetail));

        /// <summary>
        /// Hidden by default. A normal log message with IsOver set makes it visible.
        /// </summary>
        public static readonly DependencyProperty VisibilityMoreLogProperty =
         DependencyProperty.Register("VisibilityMoreLog", typeof(string), typeof(BacktestingDetail), new PropertyMetadata(VisibilityHidden));
        #endregion

        static BacktestingDetail()
        {
            // Points the default style key at this type, so WPF looks up the theme style keyed by
            // BacktestingDetail rather than the base class's style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BacktestingDetail), new FrameworkPropertyMetadata(typeof(BacktestingDetail)));
        }

        #region 回测相关实体属性
        /// <summary>
        /// Created once in the constructor and never replaced, so grids bound in OnApplyTemplate
        /// keep seeing the same instances. InitUI clears the trade and holding collections; the
        /// content collection is only appended to.
        /// </summary>
        private ObservableCollection<TradeDetailModel> tradeDetailCollection;
        private ObservableCollection<HoldingDetailModel> holdingDetailCollection;
        private ObservableCollection<ContentDetailVm> contentDetailCollection;
        /// <summary>
        /// Grids and browser from the template; each is null when the template lacks that part.
        /// </summary>
        private BackTestTradeDetailGridEx gridtrade;
        private BackTestHoldingDetailGridEx gridholding;
        private BackTestConentDetail gridcontent;
        private HsWebBrowser dataWebBrowser;
        /// <summary>
        /// Frequency selector. Both init methods fill it with the daily entry at index 0 and the
        /// per-minute entry at index 1.
        /// </summary>
        private ComboBox cboSet;
        private HsButton btnBackTest;
        /// <summary>
        /// Factor set used by the start action and the save dialog. InitBacktestingDetail stores a
        /// clone here, and InitContentDetail overwrites it from the worker thread with each factor
        /// it fetches.
        /// </summary>
        private StrategyFactorDetailInfo detailInfo;

        /// <summary>
        /// 启动回测的引擎
        /// </summary>
        private AIRobotBackTestEngine engine;
        
        /// <summary>
        /// 正在进行的回测信息
        /// </summary>
        private string currentBacktestId;

        /// <summary>
        /// 回测类型
        /// </summary>
        private BackTestType currentType;

        /// <summary>
        /// Holds one of the fixed markers set by the constructor and the init methods. It is sent
        /// unchanged to the engine as BackTestInfo.testType.
        /// </summary>
        private string lastDateString;

        /// <summary>
        /// Log views that the engine log handlers append to and InitUI clears.
        /// </summary>
        private TextEditor txtErrorView;
        private TextEditor txtNormalView;
        private HsProgressRing progressRing;

        /// <summary>
        /// 自动回测时，回测的交易日期
        /// </summary>
        private string[] bktestDate;

        /// <summary>
        /// Date pickers whose selectable range OnApplyTemplate limits.
        /// </summary>
        private HsDatePicker datePickerStart;
        private HsDatePicker datePickerEnd;
        /// <summary>
        /// Passed through to StartBacktest. It comes from InitBacktestingDetail and is null for
        /// history runs.
        /// </summary>
        private List<TradeFactorKeyValue> tradeFactorKeys;
        #endregion

        #region 控制是否正在回测属性
        /// <summary>
        /// This and the following CLR properties only wrap GetValue and SetValue. Bindings set the
        /// dependency property directly, so logic added to these setters would not run for bound
        /// changes.
        /// </summary>
        [Browsable(true)]
        [Description("是否正在回测")]
        public bool IsRunning
        {
            get { return (bool)GetValue(IsRunningProperty); }
            set { SetValue(IsRunningProperty, value); }
        }
        #endregion

        #region 控制界面是否可编辑属性
        /// <summary>
        /// 回测选项是否可用
        /// 如果从二级界面进来已设置为不可用
        /// </summary>
        [Browsable(true)]
        [Description("控件是否可用")]
        public bool IsControlEnable
        {
            get { return (bool)GetValue(IsControlEnableProperty); }
            set { SetValue(IsControlEnableProperty, value); }
        }
        #endregion

        #region 回测结果属性
        [Description("回测结果")]
        [Browsable(true)]
        public ObservableCollection<ResultModel> ResultCollection
        {
            get { return (ObservableCollection<ResultModel>)GetValue(ResultCollectionProperty); }
            set { SetValue(ResultCollectionProperty, value); }
        }
        #endregion

        [Description("回测开始时间")]
        [Browsable(true)]
        public DateTime StartDate
        {
            get { return (DateTime)GetValue(StartDateProperty); }
            set { SetValue(StartDateProperty, value); }
        }

        [Browsable(true)]
        [Description("回测结束时间")]
        public DateTime EndDate
        {
            get { return (DateTime)GetValue(EndDateProperty); }
            set { SetValue(EndDateProperty, value); }
        }

        [Browsable(true)]
        [Description("回测金额")]
        public Decimal StartBalance
        {
            get { return (Decimal)GetValue(StartBalanceProperty); }
            set { SetValue(StartBalanceProperty, value); }
        }

        [Browsable(true)]
        [Description("回测提示信息")]
        public string BackTestPrompt
        {
            get { return (string)GetValue(BackTestPromptProperty); }
            set { SetValue(BackTestPromptProperty, value); }
        }

        [Description("组合还是策略")]
        [Browsable(true)]
        public string ContentDetail
        {
            get { return (string)GetValue(ContentDetailProperty); }
            set { SetValue(ContentDetailProperty, value); }
        }

        [Browsable(true)]
        [Description("保存策略是否可见")]
        public String VisibilityStatus
        {
            get { return (string)GetValue(VisibilityStatusProperty); }
            set { SetValue(VisibilityStatusProperty, value); }
        }

        [Description("策略保存按钮名称")]
        [Browsable(true)]
        public string StrategyButtonName
        {
            get { return (string)GetValue(StrategyButtonNameProperty); }
            set { SetValue(StrategyButtonNameProperty, value); }
        }

        [Browsable(true)]
        [Description("时间是否可见")]
        public string VisibilityTime
        {
            get { return (string)GetValue(VisibilityTimeProperty); }
            set { SetValue(VisibilityTimeProperty, value); }
        }

        [Description("开始回测命令")]
        [Browsable(true)]
        public ICommand BackTestCommand
        {
            get { return (ICommand)GetValue(BackTestCommandProperty); }
            set { SetValue(BackTestCommandProperty, value); }
        }

        [Description("保存命令")]
        [Browsable(true)]
        public ICommand SaveCommand
        {
            get { return (ICommand)GetValue(SaveCommandProperty); }
            set { SetValue(SaveCommandProperty, value); }
        }

        [Description("更多日志")]
        [Browsable(true)]
        public ICommand MoreLogCommand
        {
            get { return (ICommand)GetValue(MoreLogCommandProperty); }
            set { SetValue(MoreLogCommandProperty, value); }
        }

        [Description("更多日志按钮是否可见")]
        [Browsable(true)]
        public string VisibilityMoreLog
        {
            get { return (string)GetValue(VisibilityMoreLogProperty); }
            set { SetValue(VisibilityMoreLogProperty, value); }
        }

        /// <summary>
        /// 克隆一份当前因子组合实例，用于回测
        /// 作用：不直接使用原有因子组合实例，当修改过日期后，再次修改因子组合会影响到回测中的日期值，导致数据异常。
        /// </summary>
        private StrategyFactorDetailInfo CloneStrategyFactor(StrategyFactorDetailInfo info)
        {
            // Relies on the StrategyFactorDetailInfo constructor to create strategy, risk, entrust
            // and model_id_list, because the copies below write into them directly.
            StrategyFactorDetailInfo newInfo = new StrategyFactorDetailInfo();

            //继承
            newInfo.user_id = info.user_id;
            // The factor id is copied so the start action can send it as factor_id for factor
            // backtests.
            newInfo.factor_id = info.factor_id;
            newInfo.factor_name = info.factor_name;

            // A custom strategy makes InitBacktestingDetail take the custom-strategy branch, and
            // its id is sent as the backtest's strategy_id.
            newInfo.custom_strategy_id = info.custom_strategy_id;
            newInfo.custom_strategy_name = info.custom_strategy_name;
            
            //策略
            newInfo.strategy.circulation = info.strategy.circulation;
            // Fields are copied one by one. A field added to the strategy, risk or entrust classes
            // is not cloned unless it is also added here.
            newInfo.strategy.circulation_low = info.strategy.circulation_low;
            newInfo.strategy.dividend_ratio = info.strategy.dividend_ratio;
            newInfo.strategy.float_value = info.strategy.float_value;
            newInfo.strategy.growing_forecast = info.strategy.growing_forecast;
            newInfo.strategy.naps = info.strategy.naps;
            newInfo.strategy.pb_times_high = info.strategy.pb_times_high;
            newInfo.strategy.pb_times_low = info.strategy.pb_times_low;
            newInfo.strategy.pe_times_high = info.strategy.pe_times_high;
            newInfo.strategy.pe_times_low = info.strategy.pe_times_low;
            newInfo.strategy.roe = info.strategy.roe;
            newInfo.strategy.total_value_high = info.strategy.total_value_high;
            newInfo.strategy.total_value_low = info.strategy.total_value_low;
            newInfo.strategy.transfer_ratio = info.strategy.transfer_ratio;

            //风控
            newInfo.risk.indus_ma10_up = info.risk.indus_ma10_up;
            newInfo.risk.indus_ma120_up = info.risk.indus_ma120_up;
            newInfo.risk.indus_ma20_up = info.risk.indus_ma20_up;
            newInfo.risk.indus_ma30_up = info.risk.indus_ma30_up;
            newInfo.risk.indus_ma5_up = info.risk.indus_ma5_up;
            newInfo.risk.indus_ma60_up = info.risk.indus_ma60_up;

            //委托
            newInfo.entrust.buy_refer_ratio = info.entrust.buy_refer_ratio;
            newInfo.entrust.capital_of_per_share = info.entrust.capital_of_per_share;
            newInfo.entrust.capital_of_transaction = info.entrust.capital_of_transaction;
            newInfo.entrust.capital_use_ratio = info.entrust.capital_use_ratio;
            newInfo.entrust.loss_refer_ratio = info.entrust.loss_refer_ratio;
            newInfo.entrust.max_position = info.entrust.max_position;
            newInfo.entrust.hold_days = info.entrust.hold_days;//持股周期
            newInfo.entrust.profit_refer_ratio = info.entrust.profit_refer_ratio;
            newInfo.entrust.sell_refer_ratio = info.entrust.sell_refer_ratio;

            //factor_id
            if (info.model_id_list.Count > 0)
            {
                // Only the first model id is kept. When the source list is empty, the clone keeps
                // the list its constructor created.
                newInfo.model_id_list.Clear();
                newInfo.model_id_list.Add(info.model_id_list[0]);
            }

            return newInfo;
        }
        /// <summary>
        /// Returns true only when the Guid constructor accepts the text. A null or badly formatted
        /// value throws inside the constructor and becomes false. InitBacktestingDetail uses the
        /// result on factor_name to pick the save label.
        /// </summary>
        private bool isGuid(string value)
        {
            try
            {
                Guid guid = new Guid(value);
                return true;
            }
            catch
            {
                return false;
            }
        }

        #region 查询策略因子明细
        /// <summary>
        /// 查询策略因子明细并加入内容明细中。
        /// </summary>
        private void InitContentDetail(List<ContentNameType> contentDetail, string guid, bool bQueryEntrust)
        {
            // Empty ids are skipped. Splitting a list with a trailing semicolon yields an empty
            // entry; for example, "a;" gives "a" and "".
            if (string.IsNullOrEmpty(guid))
                return;

            // This API call blocks. LoadContentDetail calls this method from its worker thread, so
            // nothing here may touch UI elements.
            AIRobotApiResult<StrategyFactorDetailInfo> apiResult = AIRobotStatic.Api.QueryStrategyFactor(guid);
            if (apiResult == null)
                return;
            StrategyFactorDetailInfo info = null;
            try
            {
                // A nonzero ErrorNo or a null Result leaves the list unchanged. Any exception
                // while rows are built is swallowed, so a failing factor only contributes the rows
                // added before the failure.
                if (apiResult.ErrorNo != 0 || apiResult.Result == null)
                    return;
                info = apiResult.Result;
                // The queried id is written back so that the model rows built next carry it as
                // contentFactorId.
                info.factor_id = guid;

                // Overwrites the shared detailInfo from the worker thread. When several ids are
                // loaded, the last successful query wins.
                this.detailInfo = info;
                InitContentDetailEx(contentDetail, info, bQueryEntrust);
            }
            catch
            {
            }
        }
        #endregion
        /// <summary>
        /// Appends one display row per active criterion and returns the same list;
        /// LoadContentDetail ignores the return value. Strategy and entrust values count only above
        /// AIRobotStatic.default_value_decimal, and risk flags only when exactly 1.
        /// </summary>
        private List<ContentNameType> InitContentDetailEx(List<ContentNameType> list, StrategyFactorDetailInfo info, bool bQueryEntrust)//【策略选择明细】
        {
            ContentNameType contentModel = null;
            // Model-id rows are the only rows that record contentFactorId, so the content grid can
            // tie them back to their factor.
            if (info.model_id_list != null)
            {
                int count = info.model_id_list.Count;
                for (int i = 0; i < count; i++)
                {
                    contentModel = new ContentNameType();
                    contentModel.contentFactorId = info.factor_id;
                    contentModel.contentName = info.model_id_list[i];
                    contentModel.contentType = Res.Instance.不更新平仓线;
                    list.Add(contentModel);
                }
            }

            // A threshold produces a row only when it exceeds the sentinel default value. A value
            // equal to or below the sentinel is treated as unset. Each row formats the value into
            // its resource text.
            if (info.strategy.pb_times_low > AIRobotStatic.default_value_decimal)
            {
                contentModel = new ContentNameType();
                contentModel.contentName = string.Format(Res.Instance.PB郑莹毫XX郯莹吨莹吨吨毫, info.strategy.pb_times_low);
                contentModel.contentType = Res.Instance.策略;
                list.Add(contentModel);
            }

            if (info.strategy.pb_times_high > AIRobotStatic.default_value_decimal)
            {
                contentModel = new ContentNameType();
                contentModel.contentName = string.Format(Res.Instance.PB郑莹毫XX郯莹吨莹吨吨8, info.strategy.pb_times_high);
                contentModel.contentType = Res.Instance.策略;
                list.Add(contentModel);
            }
            if (info.strategy.pe_times_low > AIRobotStatic.default_value_decimal)
            {
                contentModel = new ContentNameType();
                contentModel.contentName = string.Format(Res.Instance.PE郑莹毫XX郯莹吨莹吨吨毫, info.strategy.pe_times_low);
                contentModel.contentType = Res.Instance.策略;
                list.Add(contentModel);
            }

            if (info.strategy.pe_times_high > AIRobotStatic.default_value_decimal)
            {
                contentModel = new ContentNameType();
                contentModel.contentName = string.Format(Res.Instance.PE郑莹毫XX郯莹吨莹吨吨8, info.strategy.pe_times_high);
                contentModel.contentType = Res.Instance.策略;
                list.Add(contentModel);
            }

            if (info.strategy.total_value_low > AIRobotStatic.default_value_decimal)
            {
                contentModel = new ContentNameType();
                contentModel.contentName = string.Format(Res.Instance.市值毫XX郯莹吨莹吨吨毫, info.strategy.total_value_low);
                contentModel.contentType = Res.Instance.策略;
                list.Add(contentModel);
            }

            if (info.strategy.total_value_high > AIRobotStatic.default_value_decimal)
            {
                contentModel = new ContentNameType();
                contentModel.contentName = string.Format(Res.Instance.市值毫XX郯莹吨莹吨吨8, info.strategy.total_value_high);
                contentModel.contentType = Res.Instance.策略;
                list.Add(contentModel);
            }

            if (info.strategy.dividend_ratio > AIRobotStatic.default_value_decimal)
            {
                contentModel = new ContentNameType();
                contentModel.contentName = string.Format(Res.Instance.股息率大于X毫X, info.strategy.dividend_ratio);
                contentModel.contentType = Res.Instance.策略;
                list.Add(contentModel);
            }

            if (info.strategy.transfer_ratio > AIRobotStatic.default_value_decimal)
            {
                contentModel = new ContentNameType();
                contentModel.contentName = string.Format(Res.Instance.转增比率大于X, info.strategy.transfer_ratio);
                contentModel.contentType = Res.Instance.策略;
                list.Add(contentModel);
            }

            if (info.strategy.growing_forecast > AIRobotStatic.default_value_decimal)
            {
                contentModel = new ContentNameType();
                contentModel.contentName = string.Format(Res.Instance.预估增长率大于X, info.strategy.growing_forecast);
                contentModel.contentType = Res.Instance.策略;
                list.Add(contentModel);
            }

            if (info.strategy.float_value > AIRobotStatic.default_value_decimal)
            {
                contentModel = new ContentNameType();
                contentModel.contentName = string.Format(Res.Instance.流通市值大于XX, info.strategy.float_value);
                contentModel.contentType = Res.Instance.策略;
                list.Add(contentModel);
            }

            if (info.strategy.naps > AIRobotStatic.default_value_decimal)
            {
                contentModel = new ContentNameType();
                contentModel.contentName = string.Format(Res.Instance.每股净资产大于X, info.strategy.naps);
                contentModel.contentType = Res.Instance.策略;
                list.Add(contentModel);
            }

            if (info.strategy.roe > AIRobotStatic.default_value_decimal)
            {
                contentModel = new ContentNameType();
                contentModel.contentName = string.Format(Res.Instance.最新年度净资产收益率大于5, info.strategy.roe);
                contentModel.contentType = Res.Instance.策略;
                list.Add(contentModel);
            }
            if (info.strategy.circulation > AIRobotStatic.default_value_decimal)
            {
                contentModel = new ContentNameType();
                contentModel.contentName = string.Format(Res.Instance.流通比率小于5, info.strategy.circulation);
                contentModel.contentType = Res.Instance.策略;
                list.Add(contentModel);
            }

            if (info.strategy.circulation_low > AIRobotStatic.default_value_decimal)
            {
                contentModel = new ContentNameType();
                contentModel.contentName = string.Format(Res.Instance.流通比率大于5, info.strategy.circulation_low);
                contentModel.contentType = Res.Instance.策略;
                list.Add(contentModel);
            }

            // Risk flags are compared with 1, not with the sentinel, so any other value, including
            // 0, yields no row.
            if (info.risk.indus_ma5_up == 1)
            {
                contentModel = new ContentNameType();
                contentModel.contentName = Res.Instance.行业5日均线向上;
                contentModel.contentType = Res.Instance.策略;
                list.Add(contentModel);
            }

            if (info.risk.indus_ma10_up == 1)
            {
                contentModel = new ContentNameType();
                contentModel.contentName = Res.Instance.行业10日均线向上;
                contentModel.contentType = Res.Instance.策略;
                list.Add(contentModel);
            }
            if (info.risk.indus_ma20_up == 1)
            {
                contentModel = new ContentNameType();
                contentModel.contentName = Res.Instance.行业20日均线向上;
                contentModel.contentType = Res.Instance.策略;
                list.Add(contentModel);
            }
            if (info.risk.indus_ma30_up == 1)
            {
                contentModel = new ContentNameType();
                contentModel.contentName = Res.Instance.行业30日均线向上;
                contentModel.contentType = Res.Instance.策略;
                list.Add(contentModel);
            }
            if (info.risk.indus_ma60_up == 1)
            {
                contentModel = new ContentNameType();
                contentModel.contentName = Res.Instance.行业60日均线向上;
                contentModel.contentType = Res.Instance.策略;
                list.Add(contentModel);
            }
            if (info.risk.indus_ma120_up == 1)
            {
                contentModel = new ContentNameType();
                contentModel.contentName = Res.Instance.行业120日均线向上;
                contentModel.contentType = Res.Instance.策略;
                list.Add(contentModel);
            }
            // For stock-choose runs, this returns before the entrust rows unless the caller passes
            // true. LoadContentDetail passes true only when its backtest entrust query failed.
            if (currentType == BackTestType.FactorStockChoose && !bQueryEntrust)
                return list;
            // Entrust rows follow the same sentinel rule and match the rows LoadContentDetail
            // builds from the backtest's own entrust query.
            if (info.entrust.buy_refer_ratio > AIRobotStatic.default_value_decimal)
            {
                contentModel = new ContentNameType();
                contentModel.contentName = string.Format(Res.Instance.建议买入下探比率X, info.entrust.buy_refer_ratio);
                contentModel.contentType = Res.Instance.策略;
                list.Add(contentModel);
            }

            if (info.entrust.profit_refer_ratio > AIRobotStatic.default_value_decimal)
            {
                contentModel = new ContentNameType();
                contentModel.contentName = string.Format(Res.Instance.建议止盈上冲比率X, info.entrust.profit_refer_ratio);
                contentModel.contentType = Res.Instance.策略;
                list.Add(contentModel);
            }

            if (info.entrust.loss_refer_ratio > AIRobotStatic.default_value_decimal)
            {
                contentModel = new ContentNameType();
                contentModel.contentName = string.Format(Res.Instance.建议止损下杀比率X, info.entrust.loss_refer_ratio);
                contentModel.contentType = Res.Instance.策略;
                list.Add(contentModel);
            }

            if (info.entrust.capital_use_ratio > AIRobotStatic.default_value_decimal)
            {
                contentModel = new ContentNameType();
                contentModel.contentName = string.Format(Res.Instance.资金使用比例X, info.entrust.capital_use_ratio);
                contentModel.contentType = Res.Instance.策略;
                list.Add(contentModel);
            }

            if (info.entrust.capital_of_per_share > AIRobotStatic.default_value_decimal)
            {
                contentModel = new ContentNameType();
                contentModel.contentName = string.Format(Res.Instance.每股打算投入资金X, info.entrust.capital_of_per_share);
                contentModel.contentType = Res.Instance.策略;
                list.Add(contentModel);
            }

            if (info.entrust.max_position > AIRobotStatic.default_value_decimal)
            {
                contentModel = new ContentNameType();
                contentModel.contentName = string.Format(Res.Instance.最大持仓X, info.entrust.max_position);
                contentModel.contentType = Res.Instance.策略;
                list.Add(contentModel);
            }

            if (info.entrust.capital_of_transaction > AIRobotStatic.default_value_decimal)
            {
                contentModel = new ContentNameType();
                contentModel.contentName = string.Format(Res.Instance.打算停止交易时的总资金X, info.entrust.capital_of_transaction);
                contentModel.contentType = Res.Instance.策略;
                list.Add(contentModel);
            }

            if (info.entrust.hold_days > AIRobotStatic.default_value_decimal)
            {
                contentModel = new ContentNameType();
                contentModel.contentName = string.Format(Res.Instance.持股周期天数X, info.entrust.hold_days);
                contentModel.contentType = Res.Instance.策略;
                list.Add(contentModel);
            }

            return list;
        }

        /// <summary>
        /// 按分号拆分因子列表，后台查询明细后加入策略选择明细。
        /// </summary>
        private void LoadContentDetail(List<ContentNameType> contentDetail, string factorIdList, bool bQueryEntrust = false)
        {
            if (factorIdList != null)
            {
                string[] sArray = factorIdList.Split(new char[] { ';' });
                // Split never returns an empty array for a non-null string. Any non-null list
                // therefore takes this path, even an empty one, whose single empty id
                // InitContentDetail skips.
                if (sArray.Length != 0)
                {
                    // The API calls block, so they run on a new thread, which is a foreground
                    // thread by default. Rows are gathered in a local list and added to the bound
                    // collection in a single dispatcher call.
                    Thread thread = new Thread(delegate ()
                    {
                        AIRobotApiResult<StrategyEntrustDetailInfo> entrustResult = null;
                        string errorInfo = null;
                        bool bEntrustFailed = false;
                        if (bQueryEntrust)
                        {
                            // Queries the entrust parameters of the backtest in currentBacktestId,
                            // so the caller must set that id first, as InitHisBacktestingDetail
                            // does.
                            entrustResult = AIRobotStatic.Api.QueryBacktestEntrust(this.currentBacktestId);
                            if (entrustResult == null || entrustResult.ErrorNo != 0)
                            {
                                // On failure the flag is cleared so the backtest entrust rows are
                                // skipped. bEntrustFailed then makes each factor query add its own
                                // entrust rows, and the error text is shown as a row.
                                bQueryEntrust = false;
                                bEntrustFailed = true;
                                errorInfo = string.Concat("查询回测委托参数失败：", entrustResult == null ? null : entrustResult.ErrorInfo);
                            }
                        }

                        List<ContentNameType> tempContent = new List<ContentNameType>();
                        foreach (string factorId in sArray)
                        {
                            InitContentDetail(tempContent, factorId, bEntrustFailed);
                        }

                        // Still true here only when the entrust query succeeded. Each entrust row
                        // uses the same sentinel rule as InitContentDetailEx.
                        if (bQueryEntrust)
                        {
                            ContentNameType contentModel = null;
                            if (entrustResult != null && entrustResult.ErrorNo == 0)
                            {
                                StrategyEntrustDetailInfo entrust = entrustResult.Result;
                                if (entrust.buy_refer_ratio > AIRobotStatic.default_value_decimal)
                                {
                                    contentModel = new ContentNameType();
                                    contentModel.contentName = string.Format(Res.Instance.建议买入下探比率X, entrust.buy_refer_ratio);
                                    contentModel.contentType = Res.Instance.策略;
                                    tempContent.Add(contentModel);
                                }

                                if (entrust.profit_refer_ratio > AIRobotStatic.default_value_decimal)
                                {
                                    contentModel = new ContentNameType();
                                    contentModel.contentName = string.Format(Res.Instance.建议止盈上冲比率X, entrust.profit_refer_ratio);
                                    contentModel.contentType = Res.Instance.策略;
                                    tempContent.Add(contentModel);
                                }

                                if (entrust.loss_refer_ratio > AIRobotStatic.default_value_decimal)
                                {
                                    contentModel = new ContentNameType();
                                    contentModel.contentName = string.Format(Res.Instance.建议止损下杀比率X, entrust.loss_refer_ratio);
                                    contentModel.contentType = Res.Instance.策略;
                                    tempContent.Add(contentModel);
                                }

                                if (entrust.capital_use_ratio > AIRobotStatic.default_value_decimal)
                                {
                                    contentModel = new ContentNameType();
                                    contentModel.contentName = string.Format(Res.Instance.资金使用比例X, entrust.capital_use_ratio);
                                    contentModel.contentType = Res.Instance.策略;
                                    tempContent.Add(contentModel);
                                }

                                if (entrust.capital_of_per_share > AIRobotStatic.default_value_decimal)
                                {
                                    contentModel = new ContentNameType();
                                    contentModel.contentName = string.Format(Res.Instance.每股打算投入资金X, entrust.capital_of_per_share);
                                    contentModel.contentType = Res.Instance.策略;
                                    tempContent.Add(contentModel);
                                }

                                if (entrust.max_position > AIRobotStatic.default_value_decimal)
                                {
                                    contentModel = new ContentNameType();
                                    contentModel.contentName = string.Format(Res.Instance.最大持仓X, entrust.max_position);
                                    contentModel.contentType = Res.Instance.策略;
                                    tempContent.Add(contentModel);
                                }

                                if (entrust.capital_of_transaction > AIRobotStatic.default_value_decimal)
                                {
                                    contentModel = new ContentNameType();
                                    contentModel.contentName = string.Format(Res.Instance.打算停止交易时的总资金X, entrust.capital_of_transaction);
                                    contentModel.contentType = Res.Instance.策略;
                                    tempContent.Add(contentModel);
                                }

                                if (entrust.hold_days > AIRobotStatic.default_value_decimal)
                                {
                                    contentModel = new ContentNameType();
                                    contentModel.contentName = string.Format(Res.Instance.持股周期天数X, entrust.hold_days);
                                    contentModel.contentType = Res.Instance.策略;
                                    tempContent.Add(contentModel);
                                }
                            }
                        }
                        else if (errorInfo != null)
                        {
                            // Reached only after a failed entrust query, the only path that sets
                            // errorInfo. The message is listed as an ordinary strategy row.
                            ContentNameType errorModel = new ContentNameType();
                            errorModel.contentName = errorInfo;
                            errorModel.contentType = Res.Instance.策略;
                            tempContent.Add(errorModel);
                        }

                        // Fetched rows go in before the caller-supplied rows, and both are
                        // appended to whatever the collection already holds; nothing here clears
                        // it.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (tempContent.Count > 0)
                            {
                                foreach (ContentNameType t in tempContent)
                                {
                                    this.contentDetailCollection.Add(new ContentDetailVm() { ContentDetail = t.contentName, ContentType = t.contentType, FactorId = t.contentFactorId });
                                }
                            }
                            if (contentDetail.Count > 0)
                            {
                                foreach (ContentNameType t in contentDetail)
                                {
                                    this.contentDetailCollection.Add(new ContentDetailVm() { ContentDetail = t.contentName, ContentType = t.contentType, FactorId = t.contentFactorId });
                                }
                            }
                        }), new object[] { });
                    });
                    // Returns at once, so rows appear only after the worker finishes. Callers
                    // cannot rely on the collection being filled when this method returns.
                    thread.Start();
                    return;
                }
            }
            else if (contentDetail.Count > 0)
            {
                foreach (ContentNameType t in contentDetail)
                {
                    // With a null factor list, the caller's rows are added synchronously on the
                    // calling thread.
                    this.contentDetailCollection.Add(new ContentDetailVm() { ContentDetail = t.contentName, ContentType = t.contentType, FactorId = t.contentFactorId });
                }
            }
        }

        #region 访问控件属性
        /// <summary>
        /// WPF calls this after the constructor when the template is applied. It replaces
        /// ResultCollection, looks up the parts, binds the grids to the constructor-made
        /// collections, resets the display and creates the commands.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A new empty collection makes the InitUI call below add the twelve placeholder rows.
            ResultCollection = new ObservableCollection<ResultModel>();

            this.gridtrade = this.GetTemplateChild("Part_TradeDetail") as BackTestTradeDetailGridEx;
            this.gridholding = this.GetTemplateChild("Part_HoldingDetail") as BackTestHoldingDetailGridEx;
            this.gridcontent = this.GetTemplateChild("Part_ContentDetail") as BackTestConentDetail;

            this.cboSet = this.GetTemplateChild("PART_cboFrequencySet") as ComboBox;
            this.dataWebBrowser = this.GetTemplateChild("Part_ResultBrowser") as HsWebBrowser;
            this.btnBackTest = this.GetTemplateChild("PART_btnBackTest") as HsButton;
            this.txtErrorView = this.GetTemplateChild("PART_outErrorPutView") as TextEditor;
            this.txtNormalView = this.GetTemplateChild("PART_outNormalPutView") as TextEditor;
            // progressRing is null when the template has no PART_progring.
            this.progressRing = this.GetTemplateChild("PART_progring") as HsProgressRing;
            datePickerStart = this.GetTemplateChild("PART_datePickerStart") as HsDatePicker;
            datePickerEnd = this.GetTemplateChild("PART_datePickerEnd") as HsDatePicker;

            if (datePickerStart != null && datePickerEnd != null)
            {
                // Both pickers are limited to a fixed earliest date through yesterday. Yesterday
                // is computed once here from the clock, so a control kept open past midnight keeps
                // the older upper limit.
                datePickerStart.DisplayDateStart = new DateTime(2005,1,5);
                datePickerStart.DisplayDateEnd = DateTime.Now.AddDays(-1);

                datePickerStart.MinValue = new DateTime(2005, 1, 5);
                datePickerStart.MaxValue = DateTime.Now.AddDays(-1);

                datePickerEnd.DisplayDateStart = new DateTime(2005, 1, 5);
                datePickerEnd.DisplayDateEnd = DateTime.Now.AddDays(-1);

                datePickerEnd.MinValue = new DateTime(2005, 1, 5);
                datePickerEnd.MaxValue = DateTime.Now.AddDays(-1);
            }


            // The grids get the same collection instances that UpdateResult fills later, so added
            // rows show up without reassigning DataSource.
            if (this.gridtrade != null)
                this.gridtrade.DataSource = tradeDetailCollection;

            if (this.gridholding != null)
                this.gridholding.DataSource = holdingDetailCollection;

            if (this.gridcontent != null)
                this.gridcontent.DataSource = contentDetailCollection;

            if (this.dataWebBrowser != null)
            {
                // The placeholder page is set only after the browser reports that it has been
                // created.
                this.dataWebBrowser.AfterBrowserCreated += this.OnAfterBrowserCreated;
            }

            // Clears the logs and tables and fills placeholder results. A browser that is not yet
            // initialized is handled by OnAfterBrowserCreated instead.
            InitUI();//界面初始化


            // Commands exist only from this point. Bindings pick them up through their dependency
            // properties.
            MoreLogCommand = new RelayCommand(ExecuteMoreLogCommand);
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
            BackTestCommand = new RelayCommand<object>(ExecuteBackTestCommand);
        }
        #endregion

        /// <summary>
        /// Points the new browser at the local empty-chart template under the application base
        /// directory, the same page InitUI reloads.
        /// </summary>
        private void OnAfterBrowserCreated(object sender, EventArgs e)
        {
            if (this.dataWebBrowser != null && this.dataWebBrowser.Browser != null)
                this.dataWebBrowser.StartUrl = (Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EchartTemplates\\loadNull.html"));
        }

        /// <summary>
        /// Engine events can arrive on any thread, so the append goes through the dispatcher. Null
        /// or empty content is ignored, and exceptions are swallowed so one failed append does not
        /// stop later messages.
        /// </summary>
        private void engine_ErrorLogEvent(object sender, AIRobotMessage e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (e.Content != null && e.Content != "")
                    {
                        if (this.txtErrorView != null)
                            this.txtErrorView.AppendText(e.Content);
                    }

                }
                catch
                {
                }
            }), new object[] { });
        }

        /// <summary>
        /// Also scrolls to the end. A message with IsOver set reveals the more-log button, and
        /// ExecuteMoreLogCommand then fetches further log text.
        /// </summary>
        private void engine_NormalLogEvent(object sender, AIRobotMessage e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (e.Content != null && e.Content != "")
                    {
                        if (this.txtNormalView != null)
                        {
                            this.txtNormalView.AppendText(e.Content);
                            this.txtNormalView.ScrollToEnd();
                        }
                    }
                    if (e.IsOver)
                    {
                        this.VisibilityMoreLog = VisibilityVisible;
                    }
                }
                catch
                {
                }
            }), new object[] { });
        }

        /// <summary>
        /// Shows the engine's latest status text in BackTestPrompt. It is subscribed when a run
        /// starts or a history run is reattached, and unsubscribed when a stop succeeds.
        /// </summary>
        void flow_MessageEvent(object sender, AIRobotMessage e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                this.BackTestPrompt = e.Content;
            }), new object[] { });
        }

        void engine_ResultEvent(object sender, AIRobotResultMessage e)
        {
            //全策略选股返回会为null,用这个做判断。
            if (e == null)
                return;

            // UpdateResult dispatches to the UI thread itself, so this handler can run on the
            // engine's thread.
            UpdateResult(e);


        }
        #region 更新回测数据源
        /// <summary>
        /// Applies one result message on the UI thread in three independent try blocks: the final
        /// summary (only when IsEnd is set), chart data from Details, and table rows from
        /// AddDetails. An exception in one block is swallowed and the next block still runs.
        /// </summary>
        private void UpdateResult(AIRobotResultMessage result)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (result.IsEnd)
                {
                    // For history runs the start button stays disabled after completion.
                    if (!this.IsControlEnable)
                    {
                        this.btnBackTest.IsEnabled = (false);
                    }

                    // Summary figures come from the last detail only, read as the run's final
                    // cumulative values.
                    BackTestDetailInfo last = result.Details.LastOrDefault();
                    // With no details, the run is marked finished and the whole dispatched action
                    // ends here, skipping the chart and table updates below.
                    if (last == null)
                    {
                        try
                        {
                            this.IsRunning = (false);
                            if (this.progressRing != null)
                            {
                                this.progressRing.IsActive = (false);
                            }
                        }
                        catch
                        {
                        }
                        return;
                    }
                    try
                    {
                        int winNum = 0;
                        int loseNum = 0;
                        string svalue = "--";
                        // Win and loss counts are rebuilt from every trade row shown so far, which
                        // InitUI clears between runs. Day header rows are created without setting
                        // StockCode.
                        if (this.tradeDetailCollection != null)
                        {
                            // Rows are visited per stock in collection order. UpdateResult builds
                            // that order day by day, with a day's sells before its buys.
                            List<string> stocks = tradeDetailCollection.Select(t => t.StockCode).Distinct().ToList();
                            decimal buyTotal = 0m;
                            decimal saleTotal = 0m;
                            foreach (var stock in stocks)
                            {
                                if (stock.IsEmpty())
                                    continue;
                                //stock: 000001 
                                foreach (TradeDetailModel m in tradeDetailCollection.Where(o => o.StockCode == stock))
                                {
                                    // A buy that follows accumulated sales closes the previous
                                    // round: a positive sum of buy and sell TotalPrice values
                                    // counts as a loss, otherwise as a win. For example, buy 1000,
                                    // sell -1100, then buy 500 counts one win (sum -100) and opens
                                    // a new round at 500.
                                    if (m.Direction == EntrustDirection.Buy)
                                    {
                                        //尚未计算的盈亏
                                        if (saleTotal != 0m)
                                        {
                                            if (buyTotal + saleTotal > 0m)
                                                loseNum++;//亏损+1
                                            else
                                                winNum++;//盈利+1
                                            buyTotal = 0m;
                                            saleTotal = 0m;
                                        }

                                        //累计当前买入金额
                                        buyTotal += decimal.Parse(m.TotalPrice);
                                    }
                                    else
                                    {
                                        // TotalPrice was written with ToString("f2") under the
                                        // current culture, and decimal.Parse reads it back under
                                        // the same culture.
                                        saleTotal += decimal.Parse(m.TotalPrice);
                                    }
                                }

                                //该股票数据全部遍历完，计算最后一次的仓位
                                if (saleTotal != 0m)
                                {
                                    // The last round of each stock is settled the same way, but
                                    // only if it has sales. Continuing the example, a final sell
                                    // of -400 against the open 500 sums to 100, which is a loss.
                                    if (buyTotal + saleTotal > 0m)
                                        loseNum++;//亏损+1
                                    else
                                        winNum++;//盈利+1
                                }
                                buyTotal = 0m;
                                saleTotal = 0m;
                            }
                        }
                        // The win rate is a fraction, not a percentage: 3 wins and 1 loss give
                        // 0.75, shown as "0.75". With no settled rounds it stays "--".
                        if (winNum > 0 || loseNum > 0)
                        {
                            Double percent = ((double)winNum / (winNum + loseNum));
                            svalue = percent.ToString("f2");
                        }

                        //回测结果
                        this.ResultCollection.Clear();
                        // The twelve rows are rebuilt in the same order as InitUI's placeholders.
                        // The three returns use two decimals, and the other measured figures use
                        // four.
                        this.ResultCollection.Add(new ResultModel(Res.Instance.算法区间累计收益, (last.algorithm_period_return).ToString("f2"), true));
                        this.ResultCollection.Add(new ResultModel(Res.Instance.算法累计年化收益率, (last.annualized_return).ToString("f2"), true));
                        this.ResultCollection.Add(new ResultModel(Res.Instance.基准区间收益, (last.benchmark_period_return).ToString("f2"), true));
                        this.ResultCollection.Add(new ResultModel(Res.Instance.Alpha, (last.alpha).ToString("f4"), false));
                        this.ResultCollection.Add(new ResultModel(Res.Instance.Beta, (last.beta).ToString("f4"), false));
                        this.ResultCollection.Add(new ResultModel(Res.Instance.夏普比率, (last.sharpe).ToString("f4"), false));
                        this.ResultCollection.Add(new ResultModel(Res.Instance.索提诺比率, (last.sortino).ToString("f4"), false));
                        this.ResultCollection.Add(new ResultModel(Res.Instance.交易次数, (last.number_of_transactions).ToString(), false));
                        this.ResultCollection.Add(new ResultModel(Res.Instance.盈利次数, winNum.ToString(), false));
                        this.ResultCollection.Add(new ResultModel(Res.Instance.亏损次数, loseNum.ToString(), false));
                        this.ResultCollection.Add(new ResultModel(Res.Instance.胜率, (svalue).ToString(), false));
                        this.ResultCollection.Add(new ResultModel(Res.Instance.最大回撤, (last.max_drawdown).ToString("f4"), false));


                        // Only a final message clears the running state and stops the progress
                        // ring.
                        this.IsRunning = (false);
                        if (this.progressRing != null)
                        {
                            this.progressRing.IsActive = (false);
                        }
                    }
                    catch
                    { }
                }

                //刷新收益率和偏离值
                try
                {
                    // Splits each day's pnl into up and down series for the chart, changing the
                    // details in place. For example, 12.5 gives up 12.5 and down 0; -3 gives up 0
                    // and down -3; 0 counts as up.
                    foreach (var x in result.Details)
                    {
                        if (x.pnl >= 0m)
                        {
                            x.pnl_up = x.pnl;
                            x.pnl_down = 0m;
                        }
                        else
                        {
                            x.pnl_down = x.pnl;
                            x.pnl_up = 0m;
                        }
                    }
                    //获取当日收益率
                    JObject pnlJObject = new JObject();
                    // The date axis prefers the trading dates from the start response or from
                    // InitHisBacktestingDetail. Otherwise it falls back to each detail's publish
                    // date.
                    if (bktestDate != null && bktestDate.Length > 0)
                        pnlJObject.Add("date.data", new JArray(bktestDate));
                    else
                        pnlJObject.Add("date.data", new JArray(result.Details.Select(a => a.publish_time.ToString("yyyy-MM-dd")).ToArray()));
                    // Period returns are multiplied by 100 for the chart, so 0.0523 becomes
                    // "5.2300". Deviation is algorithm minus benchmark return; for example, 0.05
                    // and 0.03 give "2.0000".
                    pnlJObject.Add("algorithm_period_return.data", new JArray(result.Details.Select(a => (a.algorithm_period_return * 100).ToString("f4")).ToArray()));
                    pnlJObject.Add("benchmark_period_return.data", new JArray(result.Details.Select(a => (a.benchmark_period_return * 100).ToString("f4")).ToArray()));
                    pnlJObject.Add("deviation.data", new JArray(result.Details.Select(a => ((a.algorithm_period_return - a.benchmark_period_return) * 100).ToString("f4")).ToArray()));
                    pnlJObject.Add("pnl.data", new JArray(result.Details.Select(a => a.pnl.ToString("f4")).ToArray()));
                    pnlJObject.Add("pnl_up.data", new JArray(result.Details.Select(a => a.pnl_up.ToString("f4")).ToArray()));
                    pnlJObject.Add("pnl_down.data", new JArray(result.Details.Select(a => a.pnl_down.ToString("f4")).ToArray()));
                    // Daily bought and sold share counts are summed as long. A day without a
                    // transaction list counts as no trades.
                    pnlJObject.Add("buy_amount.data", new JArray(result.Details.Select(a => (a.transactions ?? Enumerable.Empty<BackTestTransactionInfo>()).Where(o => o.business_direction == "buy").Sum(o => (long)o.business_amount)).ToArray()));
                    pnlJObject.Add("sell_amount.data", new JArray(result.Details.Select(a => (a.transactions ?? Enumerable.Empty<BackTestTransactionInfo>()).Where(o => o.business_direction == "sell").Sum(o => (long)o.business_amount)).ToArray()));

                    #region 输出到DataWebBrowser
                    // The chart is updated only once the embedded browser is initialized.
                    // Otherwise this message's chart data is dropped.
                    if (this.dataWebBrowser != null && this.dataWebBrowser.Browser != null && this.dataWebBrowser.Browser.IsBrowserInitialized)
                    {
                        // The JSON object text is spliced into a call to the page's loadChartData
                        // function, with the dotted keys passed as written.
                        this.dataWebBrowser.Browser.ExecuteJavaScriptAsync(string.Format("loadChartData({0})", pnlJObject.ToString()));
                    }
                    #endregion
                }
                catch
                {
                }


                //交易详情、持仓详情
                try
                {
                    // Table rows come from AddDetails, not Details. A null list ends the action
                    // here, and since this is the last block nothing else is skipped.
                    if (result.AddDetails == null)
                        return;

                    foreach (BackTestDetailInfo item in result.AddDetails)
                    {
                        // Each day with transactions gets a header row with Direction Both that
                        // shows the date and the transaction count.
                        if (item.transactions != null && item.transactions.Count() > 0)
                        {
                            TradeDetailModel vm = new TradeDetailModel();
                            vm.DateTitle = item.publish_time.ToString("yyyyMMdd") + "   交易(" + item.transactions.Count() + ")条";
                            vm.Direction = EntrustDirection.Both;
                            tradeDetailCollection.Add(vm);
                        }

                        // Non-buy transactions are listed in a first pass and buys in a second, so
                        // a day's sells come before its buys. The win/loss count above relies on
                        // this order. Within each pass, the Direction expression always yields
                        // that pass's direction.
                        foreach (var t in item.transactions ?? Enumerable.Empty<BackTestTransactionInfo>())
                        {
                            if (t.business_direction != "buy")
                            {
                                // A create_time at exactly midnight is treated as having no time
                                // and shown as "--".
                                string time = t.create_time.TimeOfDay == TimeSpan.FromHours(0) ? "--" : t.create_time.ToString("HH:mm:ss");
                                // TotalPrice is price times amount; for example, 10.5 x 200 gives
                                // "2100.00".
                                this.tradeDetailCollection.Add(new TradeDetailModel()
                                {
                                    Date = t.create_time.ToString("yyyy-MM-dd"),
                                    Time = time,
                                    StockCode = t.stock_code,
                                    Direction = t.business_direction == "buy" ? EntrustDirection.Buy : EntrustDirection.Sell,
                                    Amount = t.business_amount.ToString(),
                                    Price = t.business_price.ToString("f2"),
                                    TotalPrice = (t.business_price * t.business_amount).ToString("f2"),
                                    Fee = (t.commission).ToString("f2")
                                });
                            }
                        }

                        foreach (var t in item.transactions ?? Enumerable.Empty<BackTestTransactionInfo>())
                        {
                            if (t.business_direction == "buy")
                            {
                                string time = t.create_time.TimeOfDay == TimeSpan.FromHours(0) ? "--" : t.create_time.ToString("HH:mm:ss");
                                this.tradeDetailCollection.Add(new TradeDetailModel()
                                {
                                    Date = t.create_time.ToString("yyyy-MM-dd"),
                                    Time = time,
                                    StockCode = t.stock_code,
                                    Direction = t.business_direction == "buy" ? EntrustDirection.Buy : EntrustDirection.Sell,
                                    Amount = t.business_amount.ToString(),
                                    Price = t.business_price.ToString("f2"),
                                    TotalPrice = (t.business_price * t.business_amount).ToString("f2"),
                                    Fee = (t.commission).ToString("f2")
                                });
                            }
                        }

                        // For each day, the holdings table gets a header with the position count,
                        // one row per position, a cash row and a totals row.
                        decimal position = 0m;
                        decimal profit = 0m;
                        this.holdingDetailCollection.Add(new HoldingDetailModel()
                        {
                            Date = item.publish_time.ToString("yyyyMMdd") + "   持仓(" + item.positions.Count() + ")只"
                        });

                        foreach (var p in item.positions)
                        {
                            HoldingDetailModel vm = new HoldingDetailModel();
                            // Every position row of a day shows the day's publish time, or "--"
                            // when that time is midnight.
                            vm.Time = item.publish_time.TimeOfDay == TimeSpan.FromHours(0) ? "--" : item.publish_time.ToString("HH:mm:ss");
                            vm.StockCode = p.stock_code;
                            vm.LastPrice = p.last_price.ToString();
                            vm.Holding = p.hold_amount.ToString();
                            vm.OpenAvgPrice = p.cost_basis.ToString();
                            vm.MarketValue = (p.last_price * p.hold_amount).ToString("f2");
                            // Earnings are (last price - cost basis) x amount; for example, 10
                            // against 9 on 100 shares gives "100.00".
                            vm.AccumulatedEarning = ((p.last_price - p.cost_basis) * p.hold_amount).ToString("f2");
                            this.holdingDetailCollection.Add(vm);

                            // position sums market values and then adds ending cash. For example,
                            // positions worth 1000 and 1000 with 500 cash give "2500.00".
                            position = position + p.last_price * p.hold_amount;
                            profit = profit + (p.last_price - p.cost_basis) * p.hold_amount;
                        }

                        this.holdingDetailCollection.Add(new HoldingDetailModel() { Time = "现金", MarketValue = item.ending_cash.ToString("f2") });
                        position = position + item.ending_cash;
                        this.holdingDetailCollection.Add(new HoldingDetailModel()
                        {
                            MarketValue = "总市值：" + position.ToString("f2"),
                            AccumulatedEarning = "总市值：" + profit.ToString("f2")
                        });
                    }
                }
                catch
                {
                }
            }), new object[] { });
        }
        #endregion


        #region 初始化日志和回测结果显示
        /// <summary>
        /// Resets the display before a run. It clears both logs, reloads the empty chart page when
        /// the browser is ready, clears the trade and holding rows, and sets every result value to
        /// "--". The criteria list is left unchanged.
        /// </summary>
        private void InitUI()
        {
            if (this.txtErrorView != null)
            {
                this.txtErrorView.Clear();
            }
            if (this.txtNormalView != null)
            {
                this.txtNormalView.Clear();
            }
            if (dataWebBrowser != null && this.dataWebBrowser.Browser != null && this.dataWebBrowser.Browser.IsBrowserInitialized)
            {
                dataWebBrowser.Browser.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"EchartTemplates\loadNull.html"));
            }
            // These collections are created in the constructor, so they are never null here.
            tradeDetailCollection.Clear();
            holdingDetailCollection.Clear();
            string str0 = "--";
            //回测结果
            if (ResultCollection == null)
                ResultCollection = new ObservableCollection<ResultModel>();
            // An empty collection gets twelve placeholder rows in the order UpdateResult uses.
            // Otherwise only the values are reset, keeping the labels and row count.
            if (ResultCollection.Count == 0)
            {
                ResultCollection.Add(new ResultModel(Res.Instance.算法区间累计收益, str0, false));
                ResultCollection.Add(new ResultModel(Res.Instance.算法累计年化收益率, str0, false));
                ResultCollection.Add(new ResultModel(Res.Instance.基准区间收益, str0, false));
                ResultCollection.Add(new ResultModel(Res.Instance.Alpha, str0, false));
                ResultCollection.Add(new ResultModel(Res.Instance.Beta, str0, false));
                ResultCollection.Add(new ResultModel(Res.Instance.夏普比率, str0, false));
                ResultCollection.Add(new ResultModel(Res.Instance.索提诺比率, str0, false));
                ResultCollection.Add(new ResultModel(Res.Instance.交易次数, str0, false));
                ResultCollection.Add(new ResultModel(Res.Instance.盈利次数, str0, false));
                ResultCollection.Add(new ResultModel(Res.Instance.亏损次数, str0, false));
                ResultCollection.Add(new ResultModel(Res.Instance.胜率, str0, false));
                ResultCollection.Add(new ResultModel(Res.Instance.最大回撤, str0, false));
            }
            else
            {
                foreach (var x in ResultCollection)
                {
                    x.Value = str0;
                }
            }
        }
        #endregion

        /// <summary>
        /// Asks the engine for further log text, which arrives through NormalLogEvent. If no init
        /// method has created the engine yet, or the log view is absent, the resulting exception is
        /// swallowed.
        /// </summary>
        private void ExecuteMoreLogCommand()//【运行日志中的查看更多】
        {
            try
            {
                this.engine.QueryBackTestLog();

                //日志文本框滚动到底部
                this.txtNormalView.ScrollToEnd();
            }
            catch
            {
            }
        }


        /// <summary>
        /// Chooses between save-as-new and replace by the current button label; any other label
        /// does nothing. The dialog receives detailInfo, and a confirmed save switches the label to
        /// replace mode.
        /// </summary>
        private void ExecuteSaveCommand()//【保存策略】
        {
            if (this.StrategyButtonName == "保存为新策略")
            {
                NewFactorNameWindow window = new NewFactorNameWindow(detailInfo);
                window.Owner = IuvContext.MainWidow;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                bool? dialogResult = window.ShowDialog();
                if (dialogResult == true)
                {
                    HsMessageBox.Show("成功保存策略组合为【" + this.detailInfo.factor_name + "】！", "提示");
                    this.StrategyButtonName = "替换保存该策略";
                }

            }
            else if (this.StrategyButtonName == "替换保存该策略")
            {
                // The name is captured before the dialog so the message can show both the old and
                // the new name.
                string nameTemp = detailInfo.factor_name;

                NewFactorNameWindow window = new NewFactorNameWindow(detailInfo);
                window.Owner = IuvContext.MainWidow;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                bool? dialogResult = window.ShowDialog();
                if (dialogResult == true)
                {
                    HsMessageBox.Show("替换策略组合【" + nameTemp + "】为【" + this.detailInfo.factor_name + "】成功！", "提示");
                    this.StrategyButtonName = "替换保存该策略";
                }
            }
        }

        /// <summary>
        /// The command parameter's text selects the action: the start text validates inputs and
        /// starts a run on a worker thread, and the stop text ends the current run. The button is
        /// disabled first. A text matching neither action leaves it disabled.
        /// </summary>
        private void ExecuteBackTestCommand(object arg)//【重新测试或终止测试】
        {
            this.btnBackTest.IsEnabled = false;

            // A null parameter throws here, before any action is chosen.
            string action = arg.ToString();

            if (action == "重新回测")//【点击开始回测】
            {
                // Only the date parts are compared, so a start and end on the same day is allowed.
                if (StartDate.Date > EndDate.Date)
                {
                    HsMessageBox.Show("开始时间不能大于结束时间，请重新设置！");
                    this.btnBackTest.IsEnabled = true;
                    return;
                }
                // History runs, marked by IsControlEnable being false, cannot be restarted; the
                // button stays disabled.
                if (!this.IsControlEnable)
                {
                    HsMessageBox.Show("回测日期和投入资金暂不支持修改");
                    return;
                }
                try
                {
                    if (StartBalance <= 0)
                    {
                        HsMessageBox.Show("投入资金不能小于0");
                        this.btnBackTest.IsEnabled = true;
                        return;
                    }
                }
                catch
                {
                    HsMessageBox.Show("投入资金输入不合法");
                    this.btnBackTest.IsEnabled = true;
                    return;
                }

                //清空日志，结果
                InitUI();

                //构建参数信息
                BackTestInfo info = new BackTestInfo();
                // Dates go to the engine as yyyyMMdd text, and the balance as decimal text.
                info.start_date = StartDate.ToString("yyyyMMdd");
                info.end_date = EndDate.ToString("yyyyMMdd");
                info.start_balance = StartBalance.ToString();

                info.testType = this.lastDateString;

                // The frequency follows the combo selection. If the selection matches neither
                // label, frequency is left unset.
                if ((string)cboSet.SelectedValue == Res.Instance.每日)
                {
                    info.frequency = "1d";
                }
                if ((string)cboSet.SelectedValue == Res.Instance.每分钟)
                {
                    info.frequency = "1m";
                }
                if (this.detailInfo != null)
                {
                    // Only factor backtests send factor_id. strategy_id is sent for every run type
                    // that has a detailInfo, and is null when no custom strategy is set.
                    if (this.currentType == BackTestType.FactorBackTest)
                    {
                        info.factor_id = this.detailInfo.factor_id;
                    }
                    
                    info.strategy_id = this.detailInfo.custom_strategy_id;
                }

                // Removing the handler before adding it keeps a single subscription across
                // repeated starts, because delegates with the same target and method compare
                // equal.
                engine.MessageEvent -= new EventHandler<AIRobotMessage>(flow_MessageEvent);
                engine.MessageEvent += new EventHandler<AIRobotMessage>(flow_MessageEvent);

                this.progressRing.IsActive = (true);
                this.BackTestPrompt = ("正在连接，请稍后......");

                //异步开始回测
                Thread thread = new Thread(delegate ()
                {
                    // This start call blocks; its result is applied back on the UI thread.
                    AIRobotApiResult<BackTestIdInfo> response = engine.StartBacktest(info, this.currentType, this.tradeFactorKeys);//【启动回测：后台返回回测ID】

                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // On success, the backtest id is kept for the stop and entrust queries,
                        // and the returned dates feed the chart axis. On failure only the ring is
                        // turned off, and IsRunning is left unchanged.
                        if (response != null && response.ErrorNo == 0)
                        {
                            this.currentBacktestId = response.Result.backtest_id;
                            this.bktestDate = response.Result.date;
                            this.IsRunning = (true);
                            if (this.progressRing != null)
                            {
                                this.progressRing.IsActive = (true);
                            }
                        }
                        else
                        {
                            if (this.progressRing != null)
                            {
                                this.progressRing.IsActive = (false);
                            }
                        }
                        // Re-enabled in both outcomes once the start call returns.
                        this.btnBackTest.IsEnabled = true;
                    }), new object[] { });
                });
                thread.Start();
            }
            else if (action == "终止回测")//【点击终止回测】
            {
                // State is cleared only if the engine confirms the stop. Otherwise the run keeps
                // its id, its running state and its prompt subscription.
                if (this.engine.EndBacktest(currentBacktestId, currentType))
                {
                    this.engine.MessageEvent -= new EventHandler<AIRobotMessage>(flow_MessageEvent);
                    this.currentBacktestId = (null);
                    this.IsRunning = (false);

                    if (this.progressRing != null)
                    {
                        this.progressRing.IsActive = (false);
                    }
                }

                //不能编辑则退出页面就可设为可点击
                if (!this.IsControlEnable)
                {
                    this.btnBackTest.IsEnabled = (false);
                }

                this.btnBackTest.IsEnabled = (true);
            }
        }

        /// <summary>
        /// Creates the three collections before OnApplyTemplate binds them to the grids, and sets
        /// the default marker that is sent as testType.
        /// </summary>
        public BacktestingDetail()
        {
            this.tradeDetailCollection = new ObservableCollection<TradeDetailModel>();//交易详情
            this.holdingDetailCollection = new ObservableCollection<HoldingDetailModel>();//持有详情
            this.contentDetailCollection = new ObservableCollection<ContentDetailVm>();//策略选择详情
            this.lastDateString = "--至--";
        }

        /// <summary>
        /// Releases resources through ReleaseResources. The fields keep their references, and an
        /// init method creates a new engine before any further run.
        /// </summary>
        public void UnInitBacktestingDetail()
        {
            ReleaseResources();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each step checks its field first, so this works when template parts or the engine were
        /// never created.
        /// </summary>
        private void ReleaseResources()
        {
            if (this.txtErrorView != null)
            {
                this.txtErrorView.Clear();
            }
            if (this.txtNormalView != null)
            {
                this.txtNormalView.Clear();
            }
            if (dataWebBrowser != null)
            {
                this.dataWebBrowser?.Dispose();
            }
            if (tradeDetailCollection != null)
            {
                this.tradeDetailCollection.Clear();
            }
            if (holdingDetailCollection != null)
            {
                this.holdingDetailCollection.Clear();
            }
            if (engine != null)
            {
                this.engine?.Dispose();
            }
        }

        /// <summary>
        /// 初始化历史回测明细界面
        /// </summary>
        public void InitHisBacktestingDetail(HisBackTestInfo backTestInfo, BackTestType type, List<ContentNameType> contentDetail, string[] date, string factor_id_list)
        {
            // Reattaches to an existing backtest. It creates a new engine, subscribes all four
            // events (a new run subscribes MessageEvent only when started), fills and locks the
            // inputs from the stored run, loads the criteria, and then asks the engine to
            // continue.
            engine = new AIRobotBackTestEngine();
            // Removing each handler before adding it leaves exactly one subscription per event.
            engine.MessageEvent -= new EventHandler<AIRobotMessage>(flow_MessageEvent);
            engine.MessageEvent += new EventHandler<AIRobotMessage>(flow_MessageEvent);
            engine.ErrorLogEvent -= new EventHandler<AIRobotMessage>(engine_ErrorLogEvent);
            engine.ErrorLogEvent += new EventHandler<AIRobotMessage>(engine_ErrorLogEvent);
            engine.NormalLogEvent -= new EventHandler<AIRobotMessage>(engine_NormalLogEvent);
            engine.NormalLogEvent += new EventHandler<AIRobotMessage>(engine_NormalLogEvent);
            engine.ResultEvent -= new EventHandler<AIRobotResultMessage>(engine_ResultEvent);
            engine.ResultEvent += new EventHandler<AIRobotResultMessage>(engine_ResultEvent);

            #region 赋初值
            currentBacktestId = backTestInfo.backtest_id;
            string rate = backTestInfo.frequency;

            bktestDate = date;

            // The run is marked as running at once, before the engine reports anything.
            IsRunning = true;
            // Convert parses the stored values under the current culture and throws on text it
            // cannot read.
            StartDate = Convert.ToDateTime(backTestInfo.startTime);
            EndDate = Convert.ToDateTime(backTestInfo.endTime);
            StartBalance =Convert.ToDecimal(backTestInfo.baseCapital);
            // Locks the inputs: the start action then refuses to run, and the end of the run keeps
            // the button disabled.
            IsControlEnable = false;
            if (cboSet != null)
            {
                this.cboSet.ItemsSource = new List<string>()
            {
                Bribebex.Component.AIRobot.Res.Instance.每日,
                Bribebex.Component.AIRobot.Res.Instance.每分钟
            };
                // "1m" selects the per-minute entry at index 1; any other value selects daily.
                this.cboSet.SelectedIndex = (rate == "1m" ? 1 : 0);
            }

            if (this.progressRing != null)
            {
                this.progressRing.IsActive = (true);
            }
            #endregion
            currentType = type;

            tradeFactorKeys = null;
            bool bQueryEntrust = false;
            if (currentType == BackTestType.FactorBackTest)
            {
                ContentDetail = "策略组合";
                VisibilityStatus = VisibilityVisible;
                VisibilityTime = VisibilityVisible;
                lastDateString = "--至--";

                // This method does not set detailInfo, so it holds whatever an earlier call left.
                // When it is null, the save button is hidden.
                if (this.detailInfo == null)
                {
                    this.VisibilityStatus = VisibilityHidden;
                }
                else
                {
                    // An empty model list hides saving and switches the marker that is sent as
                    // testType.
                    if (detailInfo.model_id_list.Count == 0)
                    {
                        this.VisibilityStatus = VisibilityHidden;
                        this.lastDateString = "--";
                    }
                    else
                    {
                        bool bNewName = false;
                        // If the factor id matches a strategy already in
                        // AIRobotContext.StrategyViewModelCollection, the save button offers to
                        // replace it; otherwise it offers to save as new.
                        foreach (StrategyViewModel item in AIRobotContext.StrategyViewModelCollection)
                        {
                            if (item.StrategyID == detailInfo.factor_id)
                            {
                                this.StrategyButtonName = Bribebex.Component.AIRobot.Res.Instance.替换保存该策略;
                                bNewName = true;
                                break;
                            }
                        }
                        if (!bNewName)
                            this.StrategyButtonName = Bribebex.Component.AIRobot.Res.Instance.保存为新策略;
                    }
                }
            }
            else if (currentType == BackTestType.FactorStockChoose)
            {
                ContentDetail = "全策略";
                VisibilityStatus = VisibilityHidden;
                VisibilityTime = VisibilityVisible;
                lastDateString = "--->--";
                // Stock-choose history runs query the backtest's own entrust parameters in
                // LoadContentDetail.
                bQueryEntrust = true;
            }

            // Criteria load asynchronously and may finish after ContinueBacktest below has
            // started. The entrust query uses currentBacktestId, which is already set above.
            LoadContentDetail(contentDetail, factor_id_list, bQueryEntrust);

            engine.ContinueBacktest(this.currentBacktestId, currentType);
        }

        /// <summary>
        /// 初始化回测明细界面为可点击开始回测
        /// </summary>
        public void InitBacktestingDetail(StrategyFactorDetailInfo detailInfo, BackTestType type, List<ContentNameType> contentDetail, string factor_id_list, List<TradeFactorKeyValue> tradeParam)
        {
            // Prepares a new run without starting it. MessageEvent is subscribed later by the
            // start action, and the frequency defaults to the per-minute entry.
            engine = new AIRobotBackTestEngine();
            engine.ErrorLogEvent -= new EventHandler<AIRobotMessage>(engine_ErrorLogEvent);
            engine.ErrorLogEvent += new EventHandler<AIRobotMessage>(engine_ErrorLogEvent);
            engine.NormalLogEvent -= new EventHandler<AIRobotMessage>(engine_NormalLogEvent);
            engine.NormalLogEvent += new EventHandler<AIRobotMessage>(engine_NormalLogEvent);
            engine.ResultEvent -= new EventHandler<AIRobotResultMessage>(engine_ResultEvent);
            engine.ResultEvent += new EventHandler<AIRobotResultMessage>(engine_ResultEvent);



            #region 赋初值
            currentType = type;
            tradeFactorKeys = tradeParam;

            // End is yesterday and start is three years before it. For example, if yesterday is
            // the 10th of a month, the range starts on the 10th of the same month three years
            // earlier.
            this.EndDate = System.DateTime.Now.AddDays(-1);
            this.StartDate = this.EndDate.AddYears(-3);

            if (cboSet != null)
            {
                this.cboSet.ItemsSource = new List<string>()
            {
                Bribebex.Component.AIRobot.Res.Instance.每日,
                Bribebex.Component.AIRobot.Res.Instance.每分钟
            };
                this.cboSet.SelectedIndex = 1;
            }

            if (this.progressRing != null)
                this.progressRing.IsActive = (false);
            #endregion

            if (currentType == BackTestType.FactorBackTest)
            {
                ContentDetail = "策略组合";
                // From here on, the start action and the save dialog use the clone rather than the
                // caller's instance.
                this.detailInfo = CloneStrategyFactor(detailInfo);
                VisibilityStatus = VisibilityVisible;
                VisibilityTime = VisibilityVisible;
                lastDateString = "--至--";
                // A custom strategy hides saving and switches the testType marker. Otherwise the
                // save label depends on whether factor_name parses as a GUID.
                if (this.detailInfo.custom_strategy_id != null)
                {
                    this.VisibilityStatus = VisibilityHidden;
                    this.lastDateString = "--";
                }
                else if (isGuid(this.detailInfo.factor_name))
                {
                    this.StrategyButtonName = Bribebex.Component.AIRobot.Res.Instance.保存为新策略;
                }
                else
                {
                    this.StrategyButtonName = Bribebex.Component.AIRobot.Res.Instance.替换保存该策略;
                }
            }
            else if (currentType == BackTestType.FactorStockChoose)
            {
                // detailInfo is not cloned here, but the factor queries started by
                // LoadContentDetail below can still set it.
                ContentDetail = "全策略";
                this.VisibilityStatus = VisibilityHidden;
                VisibilityTime = VisibilityVisible;
                lastDateString = "--->--";
            }

            //初始化策略选择明细
            LoadContentDetail(contentDetail, factor_id_list, false);
        }
    }
}
