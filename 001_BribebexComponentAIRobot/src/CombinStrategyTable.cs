/*
 * Shows the factor combination held in AIRobotContext.StrategyDetailInfo as table rows, and starts
 * stock choice and back tests from it. Other panels publish changes through AIRobotContext. The
 * handlers registered in OnApplyTemplate update the shared StrategyDetailInfo or the local flags,
 * then call NotifyChange, which rebuilds DataSource from that shared object. The commands read the
 * same object: DeleteItemCommand resets one setting and publishes a reduce operation,
 * BackTestCommand validates, saves when _IsChanged is set and opens a result window, and
 * StockChooseCommand starts the engine, whose event returns through HandlerEngineNotify.
 * OnApplyTemplate must run before any command or handler is used, because it finds the buttons,
 * creates the engine and assigns every command; Dispose removes the observers again.
 */
namespace Bribebex.Component.AIRobot {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Input;
    using HSUCF.WPF.Controls;
    using HSUCF.WPF.Core;
    using IUV.Core;
    using Bribebex.Engine.AIRobot;

    /// <summary>
    /// 特征List控件
    /// </summary>
    [TemplatePart(Name= "PART_btnStockChoose", Type=typeof(HsButton))]
    [TemplatePart(Name= "PART_btnBackTest", Type=typeof(HsButton))]
    public class CombinStrategyTable:ComponentBase,IDisposable
    {
        /// <summary>
        /// 股票筛选引擎
        /// </summary>
        AIRobotBackTestEngine _Engine;

        /// <summary>
        /// 筛选按钮
        /// </summary>
        HsButton _btnStockChoose;

        /// <summary>
        /// 回测按钮
        /// </summary>
        HsButton _btnBackTest;

        /// <summary>
        /// Holds the id returned by StartBacktest in StockChooseCommand. Dispose passes it to
        /// EndBacktest and then clears it.
        /// </summary>
        string _BackTestID;

        /// <summary>
        /// 右面板表格数据
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(ObservableCollection<CombinStrategyViewModel>), typeof(CombinStrategyTable), new PropertyMetadata(new ObservableCollection<CombinStrategyViewModel>()));

        /// <summary>
        /// 删除命令
        /// </summary>
        public static readonly DependencyProperty DeleteItemCommandProperty = DependencyProperty.Register("DeleteItemCommand", typeof(ICommand), typeof(CombinStrategyTable));

        /// <summary>
        /// 筛选命令
        /// </summary>
        public static readonly DependencyProperty StockChooseCommandProperty = DependencyProperty.Register("StockChooseCommand", typeof(ICommand), typeof(CombinStrategyTable));

        /// <summary>
        /// 回测命令
        /// </summary>
        public static readonly DependencyProperty BackTestCommandProperty = DependencyProperty.Register("BackTestCommand", typeof(ICommand), typeof(CombinStrategyTable));

        /// <summary>
        /// 是否正在筛选
        /// </summary>
        public static readonly DependencyProperty IsRunningProperty = DependencyProperty.Register("IsRunning", typeof(bool), typeof(CombinStrategyTable), new PropertyMetadata(false));

        /// <summary>
        /// 打开参数设置命令
        /// </summary>
        public static readonly DependencyProperty OpenCommandProperty = DependencyProperty.Register("OpenCommand", typeof(ICommand), typeof(CombinStrategyTable));

        /// <summary>
        /// 右面板表格数据
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("DataSource")]
        public ObservableCollection<CombinStrategyViewModel> DataSource {
            get {
                // NotifyChange clears and refills this collection, and DeleteItemCommand removes
                // rows from it. Assigning a new collection through the setter sends later rebuilds
                // into that new collection.
                return (ObservableCollection<CombinStrategyViewModel>)GetValue(DataSourceProperty);
            }
            set {
                SetValue(DataSourceProperty, value);
            }
        }

        /// <summary>
        /// 删除命令
        /// </summary>
        [System.ComponentModel.Description("删除命令")]
        [System.ComponentModel.Browsable(true)]
        public ICommand DeleteItemCommand {
            get {
                // Stays null until OnApplyTemplate assigns a RelayCommand, so bindings to it do
                // nothing before the template is applied.
                return (ICommand)GetValue(DeleteItemCommandProperty);
            }
            set {
                SetValue(DeleteItemCommandProperty, value);
            }
        }

        /// <summary>
        /// 筛选命令
        /// </summary>
        [System.ComponentModel.Description("筛选命令")]
        [System.ComponentModel.Browsable(true)]
        public ICommand StockChooseCommand {
            get {
                return (ICommand)GetValue(StockChooseCommandProperty);
            }
            set {
                SetValue(StockChooseCommandProperty, value);
            }
        }

        /// <summary>
        /// 回测命令
        /// </summary>
        [System.ComponentModel.Description("回测命令")]
        [System.ComponentModel.Browsable(true)]
        public ICommand BackTestCommand {
            get {
                return (ICommand)GetValue(BackTestCommandProperty);
            }
            set {
                SetValue(BackTestCommandProperty, value);
            }
        }

        /// <summary>
        /// 是否正在筛选
        /// </summary>
        [System.ComponentModel.Description("是否正在筛选")]
        [System.ComponentModel.Browsable(true)]
        public bool IsRunning {
            get {
                // Set true by StockChooseCommand once a run starts. Set false by
                // HandlerEngineNotify on result 1 or 2, and by Dispose. Dispose reads it to decide
                // whether a run must be ended.
                return (bool)GetValue(IsRunningProperty);
            }
            set {
                SetValue(IsRunningProperty, value);
            }
        }

        /// <summary>
        /// 打开参数设置命令
        /// </summary>
        [System.ComponentModel.Description("OpenCommand")]
        [System.ComponentModel.Browsable(true)]
        public ICommand OpenCommand {
            get {
                return (ICommand)GetValue(OpenCommandProperty);
            }
            set {
                SetValue(OpenCommandProperty, value);
            }
        }

        #region check val change
        /// <summary>
        /// True means StrategyDetailInfo may differ from the last saved factor, so BackTestCommand
        /// saves it under a new GUID name before running. The constructor starts it as true, and
        /// the StrategyQuery branch below is the only place that sets it to false.
        /// </summary>
        bool _IsChanged;
        /// <summary>
        /// Factor id of the strategy loaded by StrategyQuery. The change handlers reset it to null.
        /// OpenCommand opens the parameter popup in Edit mode when it is null and in Query mode
        /// otherwise.
        /// </summary>
        string _LastFactorID;

        /// <summary>
        /// Handles messages from the StrategyGrid panel. StrategyQuery means a saved factor was
        /// loaded into StrategyDetailInfo, so its id is kept and the combination is marked
        /// unchanged. BackTestCommand then reuses that factor_id instead of saving again.
        /// </summary>
        void HandlerStrategyGridChange(AIRobotOperation operation,object obj)
        {
            if (operation == AIRobotOperation.StrategyQuery)
            {
                _IsChanged = false;
                _LastFactorID = AIRobotContext.StrategyDetailInfo.factor_id;

                NotifyChange();
            }
            else if (operation == AIRobotOperation.StockChoose)
            {
                // For StockChoose, obj carries the engine result. ResultNo 0 disables both
                // buttons, 1 or 2 enables both, and any other value leaves them as they were.
                StockChooseMessage sChoose = obj as StockChooseMessage;

                if (sChoose.ResultNo == 0)
                {
                    _btnStockChoose.IsEnabled = false;
                    _btnBackTest.IsEnabled = false;
                }
                else if (sChoose.ResultNo == 1 || sChoose.ResultNo == 2)
                {
                    _btnStockChoose.IsEnabled = true;
                    _btnBackTest.IsEnabled = true;
                }
            }
            else if (operation == AIRobotOperation.Delete)
            {
                //删除
                _IsChanged = true;
                // Delete forgets the loaded factor and marks the combination unsaved, but does not
                // rebuild the table, unlike ContentDetail below.
                _LastFactorID = null;
            }
            else if (operation == AIRobotOperation.ContentDetail)
            {
                //打开上次应用的FactorInfo（清空策略组合并打开上次内容）
                _IsChanged = true;
                _LastFactorID = null;
                // Rebuilds the rows from whatever StrategyDetailInfo now holds, with the
                // combination marked as unsaved.
                NotifyChange();
            }
        }

        //重新更新策略组合界面
        void NotifyChange()
        {            
            // Rebuilds every row from scratch in a fixed order: custom strategy, models, strategy
            // limits, risk flags, then entrust settings. Each row's FactorValue is the key that
            // DeleteItemCommand switches on, so a new row type also needs a matching case there.
            // The method reads strategy, risk and entrust directly, so StrategyDetailInfo and
            // these three parts must be present whenever it runs.
            DataSource.Clear();
            // A custom strategy row appears when an id is set. Its name is shown and its id is
            // kept as FactorValue. HandlerCustomStrategyChange always writes id and name together.
            if (AIRobotContext.StrategyDetailInfo.custom_strategy_id != null)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeCustom,
                    FactorElement = AIRobotContext.StrategyDetailInfo.custom_strategy_name,
                    FactorValue = AIRobotContext.StrategyDetailInfo.custom_strategy_id
                };
                DataSource.Add(vm);
            }

            // One row per model id, using the id both as text and as key.
            // HandlerModelElementChange leaves at most one id in this list.
            if (AIRobotContext.StrategyDetailInfo.model_id_list != null)
            {
                int count = AIRobotContext.StrategyDetailInfo.model_id_list.Count;
                for (var i = 0; i < count; i++)
                {
                    var vm = new CombinStrategyViewModel
                    {
                        ElementType = FactorElementType.TypeModel,
                        FactorElement = AIRobotContext.StrategyDetailInfo.model_id_list[i],
                        FactorValue = AIRobotContext.StrategyDetailInfo.model_id_list[i]
                    };
                    DataSource.Add(vm);
                }
            }

            // A strategy limit becomes a row only when it is greater than default_value_decimal,
            // so the default value hides it. DeleteItemCommand writes that default back. For
            // example, pb_times_low = 1.5 gives the text "市净率1.5倍以上" with key "pb_times_low";
            // string.Format renders the decimal with the current culture.
            if (AIRobotContext.StrategyDetailInfo.strategy.pb_times_low > AIRobotStatic.default_value_decimal)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeStrategy,
                    FactorElement = string.Format("市净率{0}倍以上", AIRobotContext.StrategyDetailInfo.strategy.pb_times_low),
                    FactorValue = "pb_times_low"
                };
                DataSource.Add(vm);
            }

            // Upper bound paired with pb_times_low. BackTestCommand asks before running when both
            // are set and this one is not above the low one.
            if (AIRobotContext.StrategyDetailInfo.strategy.pb_times_high > AIRobotStatic.default_value_decimal)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeStrategy,
                    FactorElement = string.Format("市净率{0}倍以下", AIRobotContext.StrategyDetailInfo.strategy.pb_times_high),
                    FactorValue = "pb_times_high"
                };
                DataSource.Add(vm);
            }

            // Lower bound for the P/E ratio. Like the P/B pair, it is checked against
            // pe_times_high before a back test.
            if (AIRobotContext.StrategyDetailInfo.strategy.pe_times_low > AIRobotStatic.default_value_decimal)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeStrategy,
                    FactorElement = string.Format("市盈率{0}倍以上", AIRobotContext.StrategyDetailInfo.strategy.pe_times_low),
                    FactorValue = "pe_times_low"
                };
                DataSource.Add(vm);
            }

            if (AIRobotContext.StrategyDetailInfo.strategy.pe_times_high > AIRobotStatic.default_value_decimal)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeStrategy,
                    FactorElement = string.Format("市盈率{0}倍以下", AIRobotContext.StrategyDetailInfo.strategy.pe_times_high),
                    FactorValue = "pe_times_high"
                };
                DataSource.Add(vm);
            }

            // Market value bounds, in the unit the text shows. The same high-versus-low check in
            // BackTestCommand applies to them.
            if (AIRobotContext.StrategyDetailInfo.strategy.total_value_low > AIRobotStatic.default_value_decimal)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeStrategy,
                    FactorElement = string.Format("总市值{0}亿以上", AIRobotContext.StrategyDetailInfo.strategy.total_value_low),
                    FactorValue = "total_value_low"
                };
                DataSource.Add(vm);
            }

            if (AIRobotContext.StrategyDetailInfo.strategy.total_value_high > AIRobotStatic.default_value_decimal)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeStrategy,
                    FactorElement = string.Format("总市值{0}亿以下", AIRobotContext.StrategyDetailInfo.strategy.total_value_high),
                    FactorValue = "total_value_high"
                };
                DataSource.Add(vm);
            }

            // The single-sided limits from here to roe have no paired bound, and BackTestCommand
            // applies no range check to them.
            if (AIRobotContext.StrategyDetailInfo.strategy.dividend_ratio > AIRobotStatic.default_value_decimal)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeStrategy,
                    FactorElement = string.Format("分红比例{0}%以上", AIRobotContext.StrategyDetailInfo.strategy.dividend_ratio),
                    FactorValue = "dividend_ratio"
                };
                DataSource.Add(vm);
            }

            if (AIRobotContext.StrategyDetailInfo.strategy.transfer_ratio > AIRobotStatic.default_value_decimal)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeStrategy,
                    FactorElement = string.Format("转增比例{0}%以上", AIRobotContext.StrategyDetailInfo.strategy.transfer_ratio),
                    FactorValue = "transfer_ratio"
                };
                DataSource.Add(vm);
            }

            if (AIRobotContext.StrategyDetailInfo.strategy.growing_forecast > AIRobotStatic.default_value_decimal)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeStrategy,
                    FactorElement = string.Format("同比增长率预测{0}%以上", AIRobotContext.StrategyDetailInfo.strategy.growing_forecast),
                    FactorValue = "growing_forecast"
                };
                DataSource.Add(vm);
            }

            if (AIRobotContext.StrategyDetailInfo.strategy.float_value > AIRobotStatic.default_value_decimal)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeStrategy,
                    FactorElement = string.Format("流通市值{0}亿以上", AIRobotContext.StrategyDetailInfo.strategy.float_value),
                    FactorValue = "float_value"
                };
                DataSource.Add(vm);
            }

            if (AIRobotContext.StrategyDetailInfo.strategy.naps > AIRobotStatic.default_value_decimal)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeStrategy,
                    FactorElement = string.Format("每股净资产{0}元以上", AIRobotContext.StrategyDetailInfo.strategy.naps),
                    FactorValue = "naps"
                };
                DataSource.Add(vm);
            }

            if (AIRobotContext.StrategyDetailInfo.strategy.roe > AIRobotStatic.default_value_decimal)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeStrategy,
                    FactorElement = string.Format("净资产收益率{0}%以上", AIRobotContext.StrategyDetailInfo.strategy.roe),
                    FactorValue = "roe"
                };
                DataSource.Add(vm);
            }

            // circulation is shown as "listed at least N years" and circulation_low as "listed at
            // most N years". That is why BackTestCommand warns when circulation >=
            // circulation_low. For example, 5 and 3 trigger the prompt, while 3 and 5 do not.
            if (AIRobotContext.StrategyDetailInfo.strategy.circulation > AIRobotStatic.default_value_decimal)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeStrategy,
                    FactorElement = string.Format("{0}年上市以上", AIRobotContext.StrategyDetailInfo.strategy.circulation),
                    FactorValue = "circulation"
                };
                DataSource.Add(vm);
            }

            if (AIRobotContext.StrategyDetailInfo.strategy.circulation_low > AIRobotStatic.default_value_decimal)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeStrategy,
                    FactorElement = string.Format("{0}年上市以下", AIRobotContext.StrategyDetailInfo.strategy.circulation_low),
                    FactorValue = "circulation_low"
                };
                DataSource.Add(vm);
            }

            // A risk flag becomes a row only when it equals exactly 1; any other value hides it.
            // DeleteItemCommand sets the flag to 0 to remove it.
            if (AIRobotContext.StrategyDetailInfo.risk.indus_ma5_up == 1)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeRisk,
                    FactorElement = "行业5日均线向上",
                    FactorValue = "indus_ma5_up"
                };
                DataSource.Add(vm);
            }

            if (AIRobotContext.StrategyDetailInfo.risk.indus_ma10_up == 1)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeRisk,
                    FactorElement = "行业10日均线向上",
                    FactorValue = "indus_ma10_up"
                };
                DataSource.Add(vm);
            }

            if (AIRobotContext.StrategyDetailInfo.risk.indus_ma20_up == 1)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeRisk,
                    FactorElement = "行业20日均线向上",
                    FactorValue = "indus_ma20_up"
                };
                DataSource.Add(vm);
            }

            if (AIRobotContext.StrategyDetailInfo.risk.indus_ma30_up == 1)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeRisk,
                    FactorElement = "行业30日均线向上",
                    FactorValue = "indus_ma30_up"
                };
                DataSource.Add(vm);
            }

            if (AIRobotContext.StrategyDetailInfo.risk.indus_ma60_up == 1)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeRisk,
                    FactorElement = "行业60日均线向上",
                    FactorValue = "indus_ma60_up"
                };
                DataSource.Add(vm);
            }

            if (AIRobotContext.StrategyDetailInfo.risk.indus_ma120_up == 1)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeRisk,
                    FactorElement = "行业120日均线向上",
                    FactorValue = "indus_ma120_up"
                };
                DataSource.Add(vm);
            }


            // Entrust settings use the same threshold as the strategy limits. Buy, profit, loss
            // and hold_days are the four that IsFundAllotExist requires.
            if (AIRobotContext.StrategyDetailInfo.entrust.buy_refer_ratio > AIRobotStatic.default_value_decimal)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeEntrust,
                    FactorElement = string.Format("买卖点参考比例{0}%", AIRobotContext.StrategyDetailInfo.entrust.buy_refer_ratio),
                    FactorValue = "buy_refer_ratio"
                };
                DataSource.Add(vm);
            }

            if (AIRobotContext.StrategyDetailInfo.entrust.profit_refer_ratio > AIRobotStatic.default_value_decimal)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeEntrust,
                    FactorElement = string.Format("盈利参考比例{0}%", AIRobotContext.StrategyDetailInfo.entrust.profit_refer_ratio),
                    FactorValue = "profit_refer_ratio"
                };
                DataSource.Add(vm);
            }

            if (AIRobotContext.StrategyDetailInfo.entrust.loss_refer_ratio > AIRobotStatic.default_value_decimal)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeEntrust,
                    FactorElement = string.Format("亏损参考比例{0}%", AIRobotContext.StrategyDetailInfo.entrust.loss_refer_ratio),
                    FactorValue = "loss_refer_ratio"
                };
                DataSource.Add(vm);
            }

            // capital_use_ratio and capital_of_transaction can both be listed here.
            // DeleteItemCommand removes the two of them together.
            if (AIRobotContext.StrategyDetailInfo.entrust.capital_use_ratio > AIRobotStatic.default_value_decimal)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeEntrust,
                    FactorElement = string.Format("资金利用比例{0}%", AIRobotContext.StrategyDetailInfo.entrust.capital_use_ratio),
                    FactorValue = "capital_use_ratio"
                };
                DataSource.Add(vm);
            }

            if (AIRobotContext.StrategyDetailInfo.entrust.capital_of_per_share > AIRobotStatic.default_value_decimal)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeEntrust,
                    FactorElement = string.Format("每一股份资金{0}元", AIRobotContext.StrategyDetailInfo.entrust.capital_of_per_share),
                    FactorValue = "capital_of_per_share"
                };
                DataSource.Add(vm);
            }

            if (AIRobotContext.StrategyDetailInfo.entrust.max_position > AIRobotStatic.default_value_decimal)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeEntrust,
                    FactorElement = string.Format("股份上限{0}股", AIRobotContext.StrategyDetailInfo.entrust.max_position),
                    FactorValue = "max_position"
                };
                DataSource.Add(vm);
            }

            if (AIRobotContext.StrategyDetailInfo.entrust.capital_of_transaction > AIRobotStatic.default_value_decimal)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeEntrust,
                    FactorElement = string.Format("每一交易动作资金{0}元", AIRobotContext.StrategyDetailInfo.entrust.capital_of_transaction),
                    FactorValue = "capital_of_transaction"
                };
                DataSource.Add(vm);
            }

            // hold_days is the last row added, so entrust rows always end the table.
            if (AIRobotContext.StrategyDetailInfo.entrust.hold_days > AIRobotStatic.default_value_decimal)
            {
                var vm = new CombinStrategyViewModel
                {
                    ElementType = FactorElementType.TypeEntrust,
                    FactorElement = string.Format("持有天数{0}天", AIRobotContext.StrategyDetailInfo.entrust.hold_days),
                    FactorValue = "hold_days"
                };
                DataSource.Add(vm);
            }
        }
        #endregion

        #region Clean
        /// <summary>
        /// 停止筛选
        /// </summary>
        public void Dispose()
        {
            // The observers added in OnApplyTemplate are removed, so the context no longer calls
            // this panel.
            AIRobotContext.RemoveObserver(HandlerModelElementChange);
            AIRobotContext.RemoveObserver(HandlerStrategyElementChange);
            AIRobotContext.RemoveObserver(HandlerRiskElementChange);
            AIRobotContext.RemoveObserver(HandlerEntrustElementChange);
            AIRobotContext.RemoveObserver(HandlerStrategyGridChange);
            AIRobotContext.RemoveObserver(HandlerCustomStrategyChange);
            // Ends the run only while one is active. When nothing is running there is no
            // _BackTestID.
            if (IsRunning)
            {
                // Uses the same BackTestType that StockChooseCommand started with. Clearing the id
                // and the flag means a second Dispose makes no engine call.
                _Engine.EndBacktest(_BackTestID, BackTestType.FactorStockChoose);
                _BackTestID = null;
                IsRunning = false;
            }
        }
        #endregion

        #region Method
        /// <summary>
        /// 检查资金分配
        /// </summary>
        /// <returns></returns>
        bool IsFundAllotExist()
        {
            // Returns true only when buy, profit and loss ratios and hold_days all exceed
            // default_value_decimal. The other entrust values are not checked. BackTestCommand
            // calls this only when no custom strategy is chosen.
            if (AIRobotContext.StrategyDetailInfo.entrust.buy_refer_ratio <= AIRobotStatic.default_value_decimal)
                return false;
            
            if (AIRobotContext.StrategyDetailInfo.entrust.profit_refer_ratio <= AIRobotStatic.default_value_decimal)
                return false;

            if (AIRobotContext.StrategyDetailInfo.entrust.loss_refer_ratio <= AIRobotStatic.default_value_decimal)
                return false;

            if (AIRobotContext.StrategyDetailInfo.entrust.hold_days <= AIRobotStatic.default_value_decimal)
                return false;

            return true;
        }

        /// <summary>
        /// Reacts to Change from the CustomStrategy panel. Every branch writes the id and the name
        /// together, so the custom row and the null check in BackTestCommand stay in step. Every
        /// branch also marks the combination unsaved and rebuilds the table.
        /// </summary>
        void HandlerCustomStrategyChange(AIRobotOperation operation, object obj)
        {
            if (AIRobotOperation.Change == operation)
            {
                var vm = obj as CustomStrategyVm;

                //只选了策略元素
                if (vm == null)
                {
                    //防止显示之前选的
                    AIRobotContext.StrategyDetailInfo.custom_strategy_id = null;
                    AIRobotContext.StrategyDetailInfo.custom_strategy_name = null;

                    _IsChanged = true;
                    _LastFactorID = null;
                    this.NotifyChange();

                    return;
                }

                // Checking a custom strategy changes the settings too, so the back test saves them
                // as a new factor.
                if (vm.IsChecked)
                {
                    // Takes the checked item's id and name. The next NotifyChange then lists it as
                    // the first row.
                    AIRobotContext.StrategyDetailInfo.custom_strategy_id = vm.Id;
                    AIRobotContext.StrategyDetailInfo.custom_strategy_name = vm.CustomStrategyName;

                    _IsChanged = true;
                    _LastFactorID = null;
                    this.NotifyChange();
                }
                else
                {
                    // An unchecked item leaves the same state as a null message: no custom
                    // strategy.
                    AIRobotContext.StrategyDetailInfo.custom_strategy_id = null;
                    AIRobotContext.StrategyDetailInfo.custom_strategy_name = null;

                    _IsChanged = true;
                    _LastFactorID = null;
                    this.NotifyChange();
                }

            }

        }

        /// <summary>
        /// This handler and the risk and entrust handlers below write nothing into
        /// StrategyDetailInfo. They mark the combination unsaved and rebuild the table from what
        /// the shared object now holds.
        /// </summary>
        void HandlerStrategyElementChange(AIRobotOperation operation, object obj)
        {
            if (operation == AIRobotOperation.Change)
            {
                //表格内容更新
                _IsChanged = true;
                _LastFactorID = null;

                NotifyChange();
            }
        }

        /// <summary>
        /// Same pattern as HandlerStrategyElementChange, for messages from the RiskElement panel.
        /// </summary>
        void HandlerRiskElementChange(AIRobotOperation operation, object obj)
        {
            if (operation == AIRobotOperation.Change)
            {
                //表格内容更新
                _IsChanged = true;
                _LastFactorID = null;

                NotifyChange();
            }
        }

        /// <summary>
        /// obj is the selected model id. The list is cleared first, so it holds at most one id.
        /// Anything that is not a string, including null, leaves it empty, and BackTestCommand then
        /// refuses to run unless a custom strategy is set.
        /// </summary>
        void HandlerModelElementChange(AIRobotOperation operation, object obj)
        {
            if (operation == AIRobotOperation.Change)
            {
                string model = obj as string;

                //防止显示之前选的
                AIRobotContext.StrategyDetailInfo.model_id_list.Clear();

                if(model != null)
                    AIRobotContext.StrategyDetailInfo.model_id_list.Add(model);

                _IsChanged = true;
                _LastFactorID = null;
                this.NotifyChange();
            }
        }

        /// <summary>
        /// Same pattern as HandlerStrategyElementChange, for messages from the EntrustElement
        /// panel.
        /// </summary>
        void HandlerEntrustElementChange(AIRobotOperation operation, object obj)
        {
            if (operation == AIRobotOperation.Change)
            {
                //表格内容更新
                _IsChanged = true;
                _LastFactorID = null;

                NotifyChange();
            }
        }

        /// <summary>
        /// The engine event is queued onto this control's dispatcher, because the handler sets
        /// IsRunning, a dependency property, and button state, which WPF allows only on the owning
        /// thread. Only FactorStockChoose results are handled. A result of -1 shows the message and
        /// leaves IsRunning and the buttons unchanged. A result of 1 or 2 ends the running state
        /// and republishes the message under Combin for the observers of that panel.
        /// </summary>
        void HandlerEngineNotify(object sender, StockChooseMessage e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (e.ResultType == BackTestType.FactorStockChoose)
                {
                    if (e.ResultNo == -1)
                    {
                        HsMessageBox.Show(e.ResultInfo, "温馨提示");
                    }
                    else if (e.ResultNo == 1 || e.ResultNo == 2)
                    {
                        _btnBackTest.IsEnabled = true;

                        IsRunning = false;

                        AIRobotContext.Publish(AIRobotPanel.Combin, AIRobotOperation.StockChoose, e);

                    }
                }
            }));
        }
        #endregion

        #region override method

        /// <summary>
        /// 生成GUID字符串
        /// </summary>
        /// <returns></returns>
        string CreateGuidString()
        {
            // A fresh GUID string, used as factor_name when saving, so each save gets a distinct
            // name.
            Guid id = Guid.NewGuid();
            return id.ToString();
        }

        /// <summary>
        /// 模板加载完成回调
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The base call comes first, so the template parts exist before GetTemplateChild looks
            // them up.
            base.OnApplyTemplate();

            // Both parts are looked up by the names declared in the TemplatePart attributes, and
            // the as-cast gives null when the template lacks one. The handlers and commands set
            // IsEnabled on these fields.
            _btnStockChoose = this.GetTemplateChild("PART_btnStockChoose") as HsButton;
            _btnBackTest = this.GetTemplateChild("PART_btnBackTest") as HsButton;

            // When back testing is not allowed, the button label becomes a notice. BackTestCommand
            // has a matching branch for the same flag.
            if (!AIRobotStatic.IsCanBackTest && _btnBackTest != null)
            {
                _btnBackTest.Content = "当前用户“一一稳健型”收益为负，请切换账户查看详情";
            }

            // Fills the table from the current StrategyDetailInfo before the observers attach, so
            // the first view matches the shared state.
            NotifyChange();
            
            // A new engine is created each time the template applies. Removing the handler before
            // adding it keeps a single subscription on that engine.
            _Engine = new AIRobotBackTestEngine();
            _Engine.StockChooseEvent -= HandlerEngineNotify;
            _Engine.StockChooseEvent += HandlerEngineNotify;

            // The observers are added again on each template application (the context attaches
            // each handler once), and Dispose removes them.
            AIRobotContext.AddObserver(AIRobotPanel.Model, HandlerModelElementChange);
            AIRobotContext.AddObserver(AIRobotPanel.StrategyElement, HandlerStrategyElementChange);
            AIRobotContext.AddObserver(AIRobotPanel.RiskElement, HandlerRiskElementChange);
            AIRobotContext.AddObserver(AIRobotPanel.EntrustElement, HandlerEntrustElementChange);
            AIRobotContext.AddObserver(AIRobotPanel.StrategyGrid, HandlerStrategyGridChange);
            AIRobotContext.AddObserver(AIRobotPanel.CustomStrategy, HandlerCustomStrategyChange);

            // Registers Combin as a publisher. DeleteItemCommand, BackTestCommand and
            // HandlerEngineNotify all publish under that panel.
            AIRobotContext.RegisterPublish(AIRobotPanel.Combin);

            #region command
            // The checks run in order. Each hard stop returns before anything is saved, and each
            // range prompt continues only on OK.
            BackTestCommand = new RelayCommand(() =>
            {
                if (!AIRobotContext.IsCanAddPopWindow())
                {
                    HsMessageBox.Show(AIRobotStatic.PopMessage, "温馨提示");
                    return;
                }

                // A back test needs either a model or a custom strategy.
                if (AIRobotContext.StrategyDetailInfo.model_id_list.Count <= 0 && AIRobotContext.StrategyDetailInfo.custom_strategy_id == null)
                {
                    HsMessageBox.Show("请选择模型！ 或 设置自定义模型后需要点击各个参数使选中状态全部关闭后再点击单选", "温馨提示");
                    return;
                }

                // Fund allocation is checked only when no custom strategy is chosen. OK publishes
                // FundAllotAllCheck to the Combin observers. The command returns either way
                // without running.
                if (AIRobotContext.StrategyDetailInfo.custom_strategy_id == null && !IsFundAllotExist())
                {
                    if (HsMessageBox.Show("资金分配不完善，是否由系统推荐？", "温馨提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        AIRobotContext.Publish(AIRobotPanel.Combin, AIRobotOperation.FundAllotAllCheck, null);
                    }
                    return;
                }

                // Warns only when both P/B bounds are set and the high one is not above the low
                // one. For example, low 3 and high 2 prompt, while low 3 and high 4 pass silently.
                // Cancel stops the command.
                if (AIRobotContext.StrategyDetailInfo.strategy.pb_times_high != AIRobotStatic.default_value_decimal && AIRobotContext.StrategyDetailInfo.strategy.pb_times_low != AIRobotStatic.default_value_decimal && AIRobotContext.StrategyDetailInfo.strategy.pb_times_high <= AIRobotContext.StrategyDetailInfo.strategy.pb_times_low)
                {
                    if (HsMessageBox.Show("市净率上限不能小于下限,是否继续?", "温馨提示", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                        return;
                }

                if (AIRobotContext.StrategyDetailInfo.strategy.pe_times_high != AIRobotStatic.default_value_decimal && AIRobotContext.StrategyDetailInfo.strategy.pe_times_low != AIRobotStatic.default_value_decimal && AIRobotContext.StrategyDetailInfo.strategy.pe_times_high <= AIRobotContext.StrategyDetailInfo.strategy.pe_times_low)
                {
                    if (HsMessageBox.Show("市盈率上限不能小于下限,是否继续?", "温馨提示", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                        return;
                }

                if (AIRobotContext.StrategyDetailInfo.strategy.total_value_high != AIRobotStatic.default_value_decimal && AIRobotContext.StrategyDetailInfo.strategy.total_value_low != AIRobotStatic.default_value_decimal && AIRobotContext.StrategyDetailInfo.strategy.total_value_high <= AIRobotContext.StrategyDetailInfo.strategy.total_value_low)
                {
                    if (HsMessageBox.Show("总市值上限不能小于下限,是否继续?", "温馨提示", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                        return;
                }

                // The comparison is reversed from the checks above because circulation is the
                // lower year bound and circulation_low the upper one.
                if (AIRobotContext.StrategyDetailInfo.strategy.circulation != AIRobotStatic.default_value_decimal && AIRobotContext.StrategyDetailInfo.strategy.circulation_low != AIRobotStatic.default_value_decimal && AIRobotContext.StrategyDetailInfo.strategy.circulation >= AIRobotContext.StrategyDetailInfo.strategy.circulation_low)
                {
                    if (HsMessageBox.Show("上市年限下限必须小于上限,是否继续?", "温馨提示", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                        return;
                }

                // Saves only when the combination changed since the last query. If ErrorNo is not
                // zero, the error is shown and nothing runs. On success, the returned factor_id
                // becomes the current factor, so the content items built below carry it.
                if (_IsChanged)
                {
                    AIRobotContext.StrategyDetailInfo.factor_name = CreateGuidString();

                    //保存factorInfo
                    var saveRes = AIRobotStatic.Api.SaveFactorInfo(AIRobotContext.StrategyDetailInfo);
                    if (saveRes.ErrorNo != 0)
                    {
                        HsMessageBox.Show("策略组合保存失败 : " + saveRes.ErrorInfo, "温馨提示");
                        return;
                    }

                    AIRobotContext.StrategyDetailInfo.factor_id = saveRes.Result.factor_id;
                }

                // Accounts without back test access get the naming window instead. No back test
                // starts here whichever way the dialog closes.
                if (!AIRobotStatic.IsCanBackTest)
                {
                    var winName = new NewFactorNameWindow(AIRobotContext.StrategyDetailInfo);
                    winName.Owner = IuvContext.MainWidow;
                    winName.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    if (winName.ShowDialog() == true)
                    {
                        HsMessageBox.Show("输赢为负的用户无回测功能，请切换账户", "温馨提示");
                    }
                    return;
                }

                // An empty table has nothing to test, so the command stops silently.
                if (DataSource.Count <= 0) return;

                // One content item is built per row except the custom strategy row. Each item
                // carries the current factor_id. Model rows are typed "News" and every other row
                // "exChang".
                var items = new List<ContentNameType>();                
                foreach (var vm in DataSource)
                {
                    if(vm.ElementType !=  FactorElementType.TypeCustom)
                    {
                        ContentNameType item = new ContentNameType();
                        item.contentFactorId = AIRobotContext.StrategyDetailInfo.factor_id;
                        item.contentName = vm.FactorElement;
                        if (vm.ElementType == FactorElementType.TypeModel)
                        {
                            item.contentType = "News";
                        }
                        else//exChang即策略组合中的各个对象。
                        {
                            item.contentType = "exChang";
                        }

                        items.Add(item);
                    }                   
                }

                // The window title name is the custom strategy name when one is set, otherwise a
                // fixed label.
                string strategyName = AIRobotContext.StrategyDetailInfo.custom_strategy_name == null ? "锁定因子" : AIRobotContext.StrategyDetailInfo.custom_strategy_name;
                var detail = new PopStrategyBackTestDetail(null,
                    AIRobotContext.StrategyDetailInfo,
                    BackTestType.FactorBackTest,
                    items, null, strategyName, null, null)
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };

                // The window is handed to AddPopWindow before it is shown. The command starts by
                // asking IsCanAddPopWindow whether another window may open.
                AIRobotContext.AddPopWindow(detail);
                detail.Show();

                return;
                
            });
            
            // Starts one stock choice for the saved factor over the week up to yesterday, with the
            // backtest's default start balance. HandlerEngineNotify handles the result.
            StockChooseCommand = new RelayCommand(() =>
            {
                // The period starts seven days before now and ends one day before now, both
                // formatted as yyyyMMdd. factor_id is whatever StrategyDetailInfo holds at the
                // moment; this command does not save first.
                BackTestInfo info = new BackTestInfo() { factor_id = AIRobotContext.StrategyDetailInfo.factor_id, testType = "--->--", start_date = DateTime.Now.AddDays(-7).ToString("yyyyMMdd"), end_date = DateTime.Now.AddDays(-1).ToString("yyyyMMdd"), frequency = "1d", start_balance = "100000" };
                var rs = _Engine.StartBacktest(info, BackTestType.FactorStockChoose);
                // Only a non-null response counts as started. The run id is kept for Dispose, and
                // the back test button stays disabled until HandlerEngineNotify re-enables it on
                // result 1 or 2.
                if (rs != null)
                {
                    _BackTestID = rs.Result.backtest_id;
                    IsRunning = true;
                    _btnBackTest.IsEnabled = false;
                }
            });

            // Marks the combination unsaved so the next back test saves it. Removes the row,
            // resets the matching setting in StrategyDetailInfo, and publishes a reduce operation
            // with the row key. The table is not rebuilt here.
            DeleteItemCommand = new RelayCommand<CombinStrategyTable.CombinStrategyViewModel>(item =>
            {
                _IsChanged = true;

                this.DataSource.Remove(item);

                if (item.ElementType == FactorElementType.TypeModel)
                {
                    // Clearing the whole list matches the removed row, because
                    // HandlerModelElementChange keeps at most one model id.
                    AIRobotContext.StrategyDetailInfo.model_id_list.Clear();
                    AIRobotContext.Publish(AIRobotPanel.Combin, AIRobotOperation.ModelReduce, item.FactorValue);
                }
                else if (item.ElementType == FactorElementType.TypeCustom)
                {
                    AIRobotContext.StrategyDetailInfo.custom_strategy_id = null;
                    AIRobotContext.StrategyDetailInfo.custom_strategy_name = null;
                    AIRobotContext.Publish(AIRobotPanel.Combin, AIRobotOperation.CustomReduce, null);
                }
                else if (item.ElementType == FactorElementType.TypeStrategy)
                {
                    // Keys match the FactorValue strings set in NotifyChange. An unknown key
                    // resets nothing but is still published.
                    switch (item.FactorValue)
                    {
                        case "pb_times_low": AIRobotContext.StrategyDetailInfo.strategy.pb_times_low = AIRobotStatic.default_value_decimal; break;
                        case "pb_times_high": AIRobotContext.StrategyDetailInfo.strategy.pb_times_high = AIRobotStatic.default_value_decimal; break;
                        case "pe_times_low": AIRobotContext.StrategyDetailInfo.strategy.pe_times_low = AIRobotStatic.default_value_decimal; break;
                        case "pe_times_high": AIRobotContext.StrategyDetailInfo.strategy.pe_times_high = AIRobotStatic.default_value_decimal; break;
                        case "total_value_low": AIRobotContext.StrategyDetailInfo.strategy.total_value_low = AIRobotStatic.default_value_decimal; break;
                        case "total_value_high": AIRobotContext.StrategyDetailInfo.strategy.total_value_high = AIRobotStatic.default_value_decimal; break;
                        case "dividend_ratio": AIRobotContext.StrategyDetailInfo.strategy.dividend_ratio = AIRobotStatic.default_value_decimal; break;
                        case "transfer_ratio": AIRobotContext.StrategyDetailInfo.strategy.transfer_ratio = AIRobotStatic.default_value_decimal; break;
                        case "growing_forecast": AIRobotContext.StrategyDetailInfo.strategy.growing_forecast = AIRobotStatic.default_value_decimal; break;
                        case "float_value": AIRobotContext.StrategyDetailInfo.strategy.float_value = AIRobotStatic.default_value_decimal; break;
                        case "naps": AIRobotContext.StrategyDetailInfo.strategy.naps = AIRobotStatic.default_value_decimal; break;
                        case "roe": AIRobotContext.StrategyDetailInfo.strategy.roe = AIRobotStatic.default_value_decimal; break;
                        case "circulation": AIRobotContext.StrategyDetailInfo.strategy.circulation = AIRobotStatic.default_value_decimal; break;
                        case "circulation_low": AIRobotContext.StrategyDetailInfo.strategy.circulation_low = AIRobotStatic.default_value_decimal; break;
                        default: break;
                    }
                    AIRobotContext.Publish(AIRobotPanel.Combin, AIRobotOperation.StrategyReduce, item.FactorValue);                    
                }
                else if (item.ElementType == FactorElementType.TypeRisk)
                {
                    // Setting a risk flag to 0 keeps its row out of the next rebuild, which adds
                    // the row only for exactly 1.
                    switch (item.FactorValue)
                    {
                        case "indus_ma5_up": AIRobotContext.StrategyDetailInfo.risk.indus_ma5_up = 0; break;
                        case "indus_ma10_up": AIRobotContext.StrategyDetailInfo.risk.indus_ma10_up = 0; break;
                        case "indus_ma20_up": AIRobotContext.StrategyDetailInfo.risk.indus_ma20_up = 0; break;
                        case "indus_ma30_up": AIRobotContext.StrategyDetailInfo.risk.indus_ma30_up = 0; break;
                        case "indus_ma60_up": AIRobotContext.StrategyDetailInfo.risk.indus_ma60_up = 0; break;
                        case "indus_ma120_up": AIRobotContext.StrategyDetailInfo.risk.indus_ma120_up = 0; break;
                        default: break;
                    }
                    AIRobotContext.Publish(AIRobotPanel.Combin, AIRobotOperation.RiskReduce, item.FactorValue);
                 }                 
                else if (item.ElementType == FactorElementType.TypeEntrust)
                {
                    switch (item.FactorValue)
                    {
                        case "buy_refer_ratio": AIRobotContext.StrategyDetailInfo.entrust.buy_refer_ratio = AIRobotStatic.default_value_decimal; break;
                        case "profit_refer_ratio": AIRobotContext.StrategyDetailInfo.entrust.profit_refer_ratio = AIRobotStatic.default_value_decimal; break;
                        case "loss_refer_ratio": AIRobotContext.StrategyDetailInfo.entrust.loss_refer_ratio = AIRobotStatic.default_value_decimal; break;
                        // The two fund settings exclude each other, so removing one also removes
                        // the other's row, resets it, and publishes FundAllotReduce for it. The
                        // break right after Remove is needed: an ObservableCollection enumerator
                        // throws on the next step once the collection has changed.
                        case "capital_use_ratio":
                            AIRobotContext.StrategyDetailInfo.entrust.capital_use_ratio = AIRobotStatic.default_value_decimal;
                            //每笔资金分配动作资金和资金利用比例是互斥的。
                            foreach(CombinStrategyViewModel vm in this.DataSource)
                            {
                                if (vm.FactorValue == "capital_of_transaction")
                                {
                                    this.DataSource.Remove(vm);
                                    AIRobotContext.StrategyDetailInfo.entrust.capital_of_transaction = AIRobotStatic.default_value_decimal;
                                    AIRobotContext.Publish(AIRobotPanel.Combin, AIRobotOperation.FundAllotReduce, vm.FactorValue);
                                    break;
                                }
                            }
                            break;
                        case "capital_of_per_share": AIRobotContext.StrategyDetailInfo.entrust.capital_of_per_share = AIRobotStatic.default_value_decimal; break;
                        case "max_position": AIRobotContext.StrategyDetailInfo.entrust.max_position = AIRobotStatic.default_value_decimal; break;
                        // Mirror of the capital_use_ratio case: it removes the capital_use_ratio
                        // row and resets that value.
                        case "capital_of_transaction":
                            AIRobotContext.StrategyDetailInfo.entrust.capital_of_transaction = AIRobotStatic.default_value_decimal;
                            //每笔资金分配动作资金和资金利用比例是互斥的。
                            foreach (CombinStrategyViewModel vm in this.DataSource)
                            {
                                if (vm.FactorValue == "capital_use_ratio")
                                {
                                    this.DataSource.Remove(vm);
                                    AIRobotContext.StrategyDetailInfo.entrust.capital_use_ratio = AIRobotStatic.default_value_decimal;
                                    AIRobotContext.Publish(AIRobotPanel.Combin, AIRobotOperation.FundAllotReduce, vm.FactorValue);
                                    break;
                                }
                            }
                            break;
                        case "hold_days": AIRobotContext.StrategyDetailInfo.entrust.hold_days = AIRobotStatic.default_value_decimal; break;
                        default: break;
                    }

                    // Publishes FundAllotReduce for the deleted item itself. In the paired cases
                    // above, two such messages go out, one per key.
                    AIRobotContext.Publish(AIRobotPanel.Combin, AIRobotOperation.FundAllotReduce, item.FactorValue);
                }
            });

            // The parameter is the model id from the row. The command does nothing while
            // IsVisibleStrategyModel is 0.
            OpenCommand = new RelayCommand<string>(modelId =>
            {
                if (AIRobotContext.IsVisibleStrategyModel == 0) return;
                //是否是第一次进行参数定制
                //多因子和多数据模型都是只有query 和 Edit 两种
                AIRobotOperation operation = AIRobotOperation.None;
                // Opens in Edit mode when no saved factor is loaded, and in Query mode when one
                // was loaded by StrategyQuery and has not changed since.
                if (_LastFactorID == null)
                {
                    operation = AIRobotOperation.Edit;
                }
                else
                {
                    operation = AIRobotOperation.Query;
                }

                bool isSuccess;

                // The popup constructor reports through isSuccess. It is shown modally, centred,
                // only when that is true; otherwise it is never shown.
                var settingPop = new PopStrategyModelParamSetting(modelId, _LastFactorID, operation, out isSuccess)
                {
                    Owner = IuvContext.MainWidow,
                };
                if (isSuccess)
                {
                    settingPop.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    settingPop.ShowDialog();
                }

            });
            #endregion
        }
        #endregion

        #region Constructor
        /// <summary>
        /// 构造函数
        /// </summary>
        public CombinStrategyTable()
        {
            // Starts as true so the first back test saves the combination. Each instance gets its
            // own collection, because the metadata default is one collection shared by every
            // instance of the control.
            this._IsChanged = true;
            this.DataSource = new ObservableCollection<CombinStrategyViewModel>();
        }

        /// <summary>
        /// Overriding DefaultStyleKey makes WPF look up the theme style keyed by this type. That
        /// style supplies the template holding the PART_ buttons.
        /// </summary>
        static CombinStrategyTable()
        {
            //重载ControlStyle
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CombinStrategyTable), new FrameworkPropertyMetadata(typeof(CombinStrategyTable)));

        }
        #endregion

        #region Nested Type
        
        /// <summary>
        /// 融合策略表格对象
        /// </summary>
        public class CombinStrategyViewModel : ViewModelBase
        {

            /// <summary>
            /// 因子元素类型
            /// </summary>
            public FactorElementType ElementType
            {
                // Selects the row's group. It decides which branch of DeleteItemCommand resets the
                // row, and TypeCustom rows are left out of the back test content items.
                get { return GetValue(() => ElementType); }
                set { SetValue(() => ElementType, value); }
            }

            /// <summary>
            /// 因子元素值
            /// </summary>
            public string FactorElement
            {
                // Text shown for the row. It also becomes contentName in the back test items.
                get { return GetValue(() => FactorElement); }
                set { SetValue(() => FactorElement, value); }
            }

            /// <summary>
            /// 因子元素Value
            /// </summary>
            public string FactorValue
            {
                // Key for the row. For strategy, risk and entrust rows it is the field name string
                // matched in DeleteItemCommand; for model and custom rows it is the id.
                get { return GetValue(() => FactorValue); }
                set { SetValue(() => FactorValue, value); }
            }
        }
        #endregion
    }
}
