/*
 * Shows a table of filter conditions, each a row with a tick and a number, and keeps it in step
 * with a strategy object shared through AIRobotContext. When the template is applied, rows are
 * built from the static strategy-element config and overlaid with saved user values, and saved
 * ticks are pushed into the shared strategy. A tick goes through CheckCommand to UpdateConditions,
 * which writes the row's value, or AIRobotStatic.default_value_decimal when unticked, into the
 * matching strategy field and publishes a Change. Notices from other panels untick rows, mirror a
 * queried strategy back into the rows, block ticks while a custom strategy is chosen, or save on
 * close. SaveStrategyElement writes each row's value and tick back to the user config, in the
 * string form the loader parses.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using HSUCF.WPF.Controls;
using HSUCF.WPF.Core;
using IUV.Core;
using Bribebex.Engine.AIRobot;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// Rows are only built once the template is applied, so DataSource stays empty and both
    /// commands stay null until OnApplyTemplate runs.
    /// </summary>
    public class StrategyElementTable : ComponentBase
    {
        /// <summary>
        /// A metadata default is one collection shared by every instance that never sets its own,
        /// which is why the constructor assigns a fresh one.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(ObservableCollection<StrategyElementVm>), typeof(StrategyElementTable), new PropertyMetadata(new ObservableCollection<StrategyElementVm>()));

        [Description("DataSource"), Browsable(true)]
        public ObservableCollection<StrategyElementVm> DataSource
        {
            get => GetValue(DataSourceProperty) as ObservableCollection<StrategyElementVm>;
            set => SetValue(DataSourceProperty, value);
        }

        /// <summary>
        /// Registered without a default value; RelayCommand&lt;StrategyElementVm&gt; set in
        /// OnApplyTemplate expects the row itself as the command parameter.
        /// </summary>
        public static readonly DependencyProperty CheckCommandProperty = DependencyProperty.Register("CheckCommand", typeof(ICommand), typeof(StrategyElementTable));
        /// <summary>
        /// Mirrors the custom-strategy panel's tick: while true, StrategyCheckCommand refuses
        /// ticks, and switching it on clears every ticked row.
        /// </summary>
        private bool _isCustomStrategy;

        [Description("CheckCommand"), Browsable(true)]
        public ICommand CheckCommand
        {
            get => GetValue(CheckCommandProperty) as ICommand;
            set => SetValue(CheckCommandProperty, value);
        }

        public static readonly DependencyProperty SaveCommandProperty = DependencyProperty.Register("SaveCommand", typeof(ICommand), typeof(StrategyElementTable));

        [Description("保存命令"), Browsable(true)]
        public ICommand SaveCommand
        {
            get => GetValue(SaveCommandProperty) as ICommand;
            set => SetValue(SaveCommandProperty, value);
        }

        static StrategyElementTable()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StrategyElementTable),
                new FrameworkPropertyMetadata(typeof(StrategyElementTable)));
        }

        public StrategyElementTable()
        {
            DataSource = new ObservableCollection<StrategyElementVm>();
        }

        /// <summary>
        /// Order matters here: the panel registers and subscribes, rebuilds the rows, creates the
        /// commands, then replays saved ticks, because the replay publishes through
        /// UpdateConditions.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Registered as publisher before any row is applied, since the replay at the end of
            // this method publishes under this panel.
            AIRobotContext.RegisterPublish(AIRobotPanel.StrategyElement);
            // Combin unticks a row on StrategyReduce, StrategyGrid mirrors a queried strategy,
            // AIRobotMain saves on Close, and CustomStrategy locks the rows on Change.
            AIRobotContext.AddObserver(AIRobotPanel.Combin, Notify_Combin);
            AIRobotContext.AddObserver(AIRobotPanel.StrategyGrid, Notify_StrategyGridQuery);
            AIRobotContext.AddObserver(AIRobotPanel.AIRobotMain, Notify_AIRobotClose);
            AIRobotContext.AddObserver(AIRobotPanel.CustomStrategy, Notify_UserStrategyCheck);
            // Each table has its own collection (see the constructor), so clearing it here only
            // drops this table's rows before they are rebuilt.
            DataSource.Clear();
            // The context gets this same instance, so anything reading it sees the rows as they
            // are added below.
            AIRobotContext.StrategyElementCollection = DataSource;
            ConfigItem configItem =
                 AIRobotStatic.Config.AIRobotConfig.GetItem(AIRobotConfigConst.StrategyElementConfig);
            //用户设置
            ConfigItem userConfig = AIRobotContext.GetUserConfig(AIRobotConfigConst.StrategyElementConfig,true);
            // Rows appear in the order of the static config items, and each static item yields
            // exactly one row; user entries with no static counterpart are ignored.
            foreach (ConfigItem sub in configItem.Items)
            {
                StrategyElementVm vm = new StrategyElementVm();
                vm.ElementNo = sub.GetAttribute("no");
                vm.ElementKey = sub.Key;
                // A user entry overrides both the tick and the value; a stored tick that is not
                // "True" or "False" in any case makes Convert.ToBoolean throw, as does a value
                // Convert.ToDecimal cannot parse.
                if (userConfig!=null && userConfig.HasItem(sub.Key))
                {
                    vm.IsChecked = Convert.ToBoolean(userConfig[sub.Key].GetAttribute(AIRobotConfigConst.ItemAttribute_Check));
                    vm.ElementValue = Convert.ToDecimal(userConfig[sub.Key].Value);
                }
                else
                {
                    vm.IsChecked = false;
                    vm.ElementValue = Convert.ToDecimal(sub.Value);
                }
                // Only the label and unit depend on the key; a key outside this list still gets a
                // row, labelled with the raw key and no unit.
                switch (sub.Key)
                {
                    case AIRobotFilterConst.pb_times_low:
                        vm.ElementCondition = "市净率大于等于";
                        vm.ElementUnit = "倍";
                        break;
                    case AIRobotFilterConst.pb_times_high:
                        vm.ElementCondition = "市净率小于等于";
                        vm.ElementUnit = "倍";
                        break;
                    case AIRobotFilterConst.pe_times_low:
                        vm.ElementCondition = "市盈率大于等于";
                        vm.ElementUnit = "倍";
                        break;
                    case AIRobotFilterConst.pe_times_high:
                        vm.ElementCondition = "市盈率小于等于";
                        vm.ElementUnit = "倍";
                        break;
                    case AIRobotFilterConst.total_value_low:
                        vm.ElementCondition = "总市值大于等于";
                        vm.ElementUnit = "亿";
                        break;
                    case AIRobotFilterConst.total_value_high:
                        vm.ElementCondition = "总市值小于等于";
                        vm.ElementUnit = "亿";
                        break;
                    case AIRobotFilterConst.dividend_ratio:
                        vm.ElementCondition = "股息率（近一年）大于等于";
                        vm.ElementUnit = "%";
                        break;
                    case AIRobotFilterConst.transfer_ratio:
                        vm.ElementCondition = "转增率（近一年）大于等于";
                        vm.ElementUnit = "";
                        break;
                    case AIRobotFilterConst.growing_forecast:
                        vm.ElementCondition = "增长预测大于等于";
                        vm.ElementUnit = "%";
                        break;
                    case AIRobotFilterConst.float_value:
                        vm.ElementCondition = "业绩预告(超预期)";
                        vm.ElementUnit = "亿";
                        break;
                    case AIRobotFilterConst.naps:
                        vm.ElementCondition = "每股净资产大于等于";
                        vm.ElementUnit = "";
                        break;
                    case AIRobotFilterConst.roe:
                        vm.ElementCondition = "净资产收益率(ROE)>";
                        vm.ElementUnit = "%";
                        break;
                    case AIRobotFilterConst.circulation:
                        vm.ElementCondition = "流通A股(近一年)高于";
                        vm.ElementUnit = "倍";
                        break;
                    case AIRobotFilterConst.circulation_low:
                        vm.ElementCondition = "流通A股(近一年)低于";
                        vm.ElementUnit = "倍";
                        break;
                    default:
                        vm.ElementCondition = sub.Key;
                        vm.ElementUnit = ""; 
                        break;
                }
                DataSource.Add(vm);
            }
            // Created after the rows exist, so the replay below can call CheckCommand.Execute
            // directly.
            SaveCommand = new RelayCommand(SaveStrategyElement);
            CheckCommand = new RelayCommand<StrategyElementVm>(StrategyCheckCommand);
            // Rows ticked from the user config are applied as a tick applies them, so the shared
            // strategy and the other panels start with them.
            foreach (StrategyElementVm vm in DataSource)
            {
                if (vm.IsChecked)
                {
                    CheckCommand.Execute(vm);
                }
            }
        }

        /// <summary>
        /// Saving on the main panel's Close keeps ticks and values for the next load in
        /// OnApplyTemplate.
        /// </summary>
        private void Notify_AIRobotClose(AIRobotOperation op, object param)
        {
            if (AIRobotOperation.Close == op)
            {
                SaveStrategyElement();
            }
        }

        /// <summary>
        /// Writes every row, ticked or not, so an unticked row still keeps its last value for the
        /// next load.
        /// </summary>
        public void SaveStrategyElement()
        {
            int n = DataSource.Count;
            ConfigItem configItem =
                AIRobotContext.GetUserConfig(AIRobotConfigConst.StrategyElementConfig, false);
            for (int i = 0; i < n; i++)
            {
                StrategyElementVm item = DataSource[i];
                // bool.ToString yields "True" or "False", which Convert.ToBoolean reads back on
                // load; the decimal string is parsed back with Convert.ToDecimal under the same
                // culture rules.
                configItem[item.ElementKey].Value = item.ElementValue.ToString();
                configItem[item.ElementKey].SetAttribute(AIRobotConfigConst.ItemAttribute_Check,
                    item.IsChecked.ToString());
            }
        }

        /// <summary>
        /// UpdateConditions reads the row's current IsChecked, so whatever tick state the row holds
        /// when the command runs is what gets applied.
        /// </summary>
        private void StrategyCheckCommand(StrategyElementVm vm)
        {
            // Forcing the tick off and returning before UpdateConditions leaves the shared
            // strategy as it was, so the custom strategy is not altered.
            if(_isCustomStrategy)
            {
                vm.IsChecked = false;
                HsMessageBox.Show("自定义策略不支持策略个性化配置，如需修改相关配置，可新建自定义策略", "友情提示");
                return;
            }
            UpdateConditions(vm);
        }
        /// <summary>
        /// Only Change is handled; other operations from the custom-strategy panel leave the flag
        /// alone.
        /// </summary>
        private void Notify_UserStrategyCheck(AIRobotOperation op, object param)
        {
            if (AIRobotOperation.Change==op)
            {
                // A null or non-CustomStrategyVm param resets the flag to false, which re-enables
                // ticks.
                CustomStrategyVm vm = param as CustomStrategyVm;
                _isCustomStrategy = false;
                if (vm!=null)
                {
                    _isCustomStrategy = vm.IsChecked;
                }
                // Switching off the custom strategy does not restore earlier ticks; rows stay
                // cleared until ticked again.
                if (_isCustomStrategy)
                {
                    ResetStrategys();
                }
            }
        }
        /// <summary>
        /// Copies the queried strategy into the rows without calling UpdateConditions, so nothing
        /// is published back.
        /// </summary>
        private void Notify_StrategyGridQuery(AIRobotOperation op,object param)
        {
            if (op==AIRobotOperation.StrategyQuery)
            {
                foreach (StrategyElementVm item in DataSource)
                {
                    // Rows whose key is not listed keep their current tick and value.
                    switch (item.ElementKey)
                    {
                        case AIRobotFilterConst.pb_times_low:
                            ApplyQueryValue(item, AIRobotContext.StrategyDetailInfo.strategy.pb_times_low);
                            break;
                        case AIRobotFilterConst.pb_times_high:
                            ApplyQueryValue(item, AIRobotContext.StrategyDetailInfo.strategy.pb_times_high);
                            break;
                        case AIRobotFilterConst.pe_times_low:
                            ApplyQueryValue(item, AIRobotContext.StrategyDetailInfo.strategy.pe_times_low);
                            break;
                        case AIRobotFilterConst.pe_times_high:
                            ApplyQueryValue(item, AIRobotContext.StrategyDetailInfo.strategy.pe_times_high);
                            break;
                        case AIRobotFilterConst.total_value_low:
                            ApplyQueryValue(item, AIRobotContext.StrategyDetailInfo.strategy.total_value_low);
                            break;
                        case AIRobotFilterConst.total_value_high:
                            ApplyQueryValue(item, AIRobotContext.StrategyDetailInfo.strategy.total_value_high);
                            break;
                        case AIRobotFilterConst.dividend_ratio:
                            ApplyQueryValue(item, AIRobotContext.StrategyDetailInfo.strategy.dividend_ratio);
                            break;
                        case AIRobotFilterConst.transfer_ratio:
                            ApplyQueryValue(item, AIRobotContext.StrategyDetailInfo.strategy.transfer_ratio);
                            break;
                        case AIRobotFilterConst.growing_forecast:
                            ApplyQueryValue(item, AIRobotContext.StrategyDetailInfo.strategy.growing_forecast);
                            break;
                        case AIRobotFilterConst.float_value:
                            ApplyQueryValue(item, AIRobotContext.StrategyDetailInfo.strategy.float_value);
                            break;
                        case AIRobotFilterConst.naps:
                            ApplyQueryValue(item, AIRobotContext.StrategyDetailInfo.strategy.naps);
                            break;
                        case AIRobotFilterConst.roe:
                            ApplyQueryValue(item, AIRobotContext.StrategyDetailInfo.strategy.roe);
                            break;
                        case AIRobotFilterConst.circulation:
                            ApplyQueryValue(item, AIRobotContext.StrategyDetailInfo.strategy.circulation);
                            break;
                        case AIRobotFilterConst.circulation_low:
                            ApplyQueryValue(item, AIRobotContext.StrategyDetailInfo.strategy.circulation_low);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Any value not above AIRobotStatic.default_value_decimal counts as unset, matching what
        /// UpdateConditions writes for an unticked row.
        /// </summary>
        private static void ApplyQueryValue(StrategyElementVm item, decimal value)
        {
            // For example, a field that UpdateConditions set to the default on untick comes back
            // not greater, so the row is unticked here.
            if (value > AIRobotStatic.default_value_decimal)
            {
                item.IsChecked = true;
                item.ElementValue = value;
            }
            else
            {
                // The row's old ElementValue is left in place, so re-ticking it later reuses that
                // number.
                item.IsChecked = false;
            }
        }

        /// <summary>
        /// Only the tick changes here; no UpdateConditions call or publish follows for the matching
        /// row.
        /// </summary>
        private void Notify_Combin(AIRobotOperation op, object param)
        {
            if (op==AIRobotOperation.StrategyReduce)
            {
                // A param that is not a string gives a null key, which matches only rows whose
                // ElementKey is null.
                string key = param as string;
                foreach (StrategyElementVm vm in DataSource)
                {
                    if (vm.ElementKey==key)
                    {
                        vm.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Each ticked row publishes separately, so listeners see one Change per cleared row.
        /// </summary>
        private void ResetStrategys()
        {
            foreach (StrategyElementVm vm in DataSource)
            {
                if (vm.IsChecked)
                {
                    // The tick must be cleared before UpdateConditions, whose ternary then writes
                    // the default value into the field.
                    vm.IsChecked = false;
                    UpdateConditions(vm);
                }
            }
        }

        /// <summary>
        /// Ticked rows write their ElementValue into the strategy field with the same key; unticked
        /// rows write AIRobotStatic.default_value_decimal, which ApplyQueryValue later reads as
        /// unset.
        /// </summary>
        private void UpdateConditions(StrategyElementVm vm)
        {
            switch(vm.ElementKey)
            {
                case AIRobotFilterConst.pb_times_low:
                    AIRobotContext.StrategyDetailInfo.strategy.pb_times_low = vm.IsChecked ? vm.ElementValue:AIRobotStatic.default_value_decimal;
                    break;
                case AIRobotFilterConst.pb_times_high:
                    AIRobotContext.StrategyDetailInfo.strategy.pb_times_high = vm.IsChecked ? vm.ElementValue : AIRobotStatic.default_value_decimal;
                    break;
                case AIRobotFilterConst.pe_times_low:
                    AIRobotContext.StrategyDetailInfo.strategy.pe_times_low = vm.IsChecked ? vm.ElementValue : AIRobotStatic.default_value_decimal;
                    break;
                case AIRobotFilterConst.pe_times_high:
                    AIRobotContext.StrategyDetailInfo.strategy.pe_times_high = vm.IsChecked ? vm.ElementValue : AIRobotStatic.default_value_decimal;
                    break;
                case AIRobotFilterConst.total_value_low:
                    AIRobotContext.StrategyDetailInfo.strategy.total_value_low = vm.IsChecked ? vm.ElementValue : AIRobotStatic.default_value_decimal;
                    break;
                case AIRobotFilterConst.total_value_high:
                    AIRobotContext.StrategyDetailInfo.strategy.total_value_high = vm.IsChecked ? vm.ElementValue : AIRobotStatic.default_value_decimal;
                    break;
                case AIRobotFilterConst.dividend_ratio:
                    AIRobotContext.StrategyDetailInfo.strategy.dividend_ratio = vm.IsChecked ? vm.ElementValue : AIRobotStatic.default_value_decimal;
                    break;
                case AIRobotFilterConst.transfer_ratio:
                    AIRobotContext.StrategyDetailInfo.strategy.transfer_ratio = vm.IsChecked ? vm.ElementValue : AIRobotStatic.default_value_decimal;
                    break;
                case AIRobotFilterConst.growing_forecast:
                    AIRobotContext.StrategyDetailInfo.strategy.growing_forecast = vm.IsChecked ? vm.ElementValue : AIRobotStatic.default_value_decimal;
                    break;
                case AIRobotFilterConst.float_value:
                    AIRobotContext.StrategyDetailInfo.strategy.float_value = vm.IsChecked ? vm.ElementValue : AIRobotStatic.default_value_decimal;
                    break;
                case AIRobotFilterConst.naps:
                    AIRobotContext.StrategyDetailInfo.strategy.naps = vm.IsChecked ? vm.ElementValue : AIRobotStatic.default_value_decimal;
                    break;
                case AIRobotFilterConst.roe:
                    AIRobotContext.StrategyDetailInfo.strategy.roe = vm.IsChecked ? vm.ElementValue : AIRobotStatic.default_value_decimal;
                    break;
                case AIRobotFilterConst.circulation:
                    AIRobotContext.StrategyDetailInfo.strategy.circulation = vm.IsChecked ? vm.ElementValue : AIRobotStatic.default_value_decimal;
                    break;
                case AIRobotFilterConst.circulation_low:
                    AIRobotContext.StrategyDetailInfo.strategy.circulation_low = vm.IsChecked ? vm.ElementValue : AIRobotStatic.default_value_decimal;
                    break;
            }
            // Publishes even when the key matched no case, sending the strategy object unchanged.
            AIRobotContext.Publish(AIRobotPanel.StrategyElement, AIRobotOperation.Change, AIRobotContext.StrategyDetailInfo.strategy);
        }
    }

}
