/*
 * Shows a table of risk options as tickable rows and keeps the ticks in step with a shared
 * strategy object and a per-user config. Applying the template subscribes to three panels and
 * rebuilds the rows from the application config, taking their ticks from the user config. It also
 * builds the check command, which writes a tick as 1 or 0 into the matching risk field and
 * publishes the risk object. A strategy query from the strategy grid reloads the ticks from that
 * object, a reduce from the combined view clears one tick, and a close from the main panel saves
 * every tick to the user config.
 */
namespace Bribebex.Component.AIRobot
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using HSUCF.WPF.Core;
    using IUV.Core;
    using Bribebex.Engine.AIRobot;

    public class RemoveRiskElementTable : ComponentBase
    {
        static RemoveRiskElementTable()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(RemoveRiskElementTable),
                new FrameworkPropertyMetadata(typeof(RemoveRiskElementTable)));
        }

        public RemoveRiskElementTable()
        {
            DataSource = new ObservableCollection<RemoveRiskElementVm>();
        }

        /// <summary>
        /// Each table gets its own collection in the constructor; its contents are cleared and
        /// refilled on each template apply.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(ObservableCollection<RemoveRiskElementVm>),
                typeof(RemoveRiskElementTable), new PropertyMetadata(new ObservableCollection<RemoveRiskElementVm>()));

        public static readonly DependencyProperty CheckCommandProperty =
            DependencyProperty.Register("CheckCommand", typeof(ICommand), typeof(RemoveRiskElementTable));

        /// <summary>
        /// Saving is tied to the main panel's Close operation; every other operation from that
        /// panel is ignored.
        /// </summary>
        void OnAIRobotMainOperating(AIRobotOperation operation, object e)
        {
            if (operation == AIRobotOperation.Close)
            {
                SaveRemoveRiskElement();
            }
        }

        /// <summary>
        /// Reads the risk fields back into the ticks: a field above zero ticks its row, and zero or
        /// below clears it. Rows whose key is not one of the six are left unchanged. The ticks are
        /// set on the rows directly, so the check command does not run and nothing is published.
        /// </summary>
        void OnStrategyPanelOperating(AIRobotOperation operation, object e)
        {
            if (operation != AIRobotOperation.StrategyQuery)
            {
                return;
            }

            foreach (var element in DataSource)
            {
                switch (element.ElementKey)
                {
                    // For example, an indus_ma5_up of 1 ticks the risk_ma5_up row and 0 clears it,
                    // matching the 1 or 0 that the check command writes.
                    case "risk_ma5_up":
                        if (AIRobotContext.StrategyDetailInfo.risk.indus_ma5_up > 0)
                        {
                            element.IsChecked = true;
                        }
                        else
                        {
                            element.IsChecked = false;
                        }

                        break;
                    case "risk_ma10_up":
                        if (AIRobotContext.StrategyDetailInfo.risk.indus_ma10_up > 0)
                        {
                            element.IsChecked = true;
                        }
                        else
                        {
                            element.IsChecked = false;
                        }

                        break;
                    case "risk_ma20_up":
                        if (AIRobotContext.StrategyDetailInfo.risk.indus_ma20_up > 0)
                        {
                            element.IsChecked = true;
                        }
                        else
                        {
                            element.IsChecked = false;
                        }

                        break;
                    case "risk_ma30_up":
                        if (AIRobotContext.StrategyDetailInfo.risk.indus_ma30_up > 0)
                        {
                            element.IsChecked = true;
                        }
                        else
                        {
                            element.IsChecked = false;
                        }

                        break;
                    case "risk_ma60_up":
                        if (AIRobotContext.StrategyDetailInfo.risk.indus_ma60_up > 0)
                        {
                            element.IsChecked = true;
                        }
                        else
                        {
                            element.IsChecked = false;
                        }

                        break;
                    case "risk_ma120_up":
                        if (AIRobotContext.StrategyDetailInfo.risk.indus_ma120_up > 0)
                        {
                            element.IsChecked = true;
                        }
                        else
                        {
                            element.IsChecked = false;
                        }

                        break;
                }
            }
        }

        // 从看涨中移除选项值同步改变界面选项值；
        void OnCombinOperating(AIRobotOperation operation, object e)
        {
            // When an option is removed from the combined view, the matching tick is cleared here
            // too. The view sends the risk field name (indus_maN_up), which is this table's
            // risk_maN_up key; a payload that is not a string yields a null key and matches nothing.
            if (operation == AIRobotOperation.RiskReduce)
            {
                string key = (e as string)?.Replace("indus_", "risk_");
                foreach (var element in DataSource)
                {
                    if (element.ElementKey == key)
                    {
                        element.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Turns a config value into the row's display text: interest_ma5 through interest_ma120
        /// map to a label with the period appended, so interest_ma20 gives 均线突破-20. Any other
        /// value, null included, is returned unchanged.
        /// </summary>
        private string GetName(string value)
        {
            switch (value)
            {
                case "interest_ma5":
                    return "均线突破-5";

                case "interest_ma10":
                    return "均线突破-10";

                case "interest_ma20":
                    return "均线突破-20";

                case "interest_ma30":
                    return "均线突破-30";

                case "interest_ma60":
                    return "均线突破-60";

                case "interest_ma120":
                    return "均线突破-120";

                default:
                    return value;
            }
        }

        /// <summary>
        /// Writes each row's tick into the user config under the row's key, as the text True or
        /// False. OnApplyTemplate reads the same attribute back with Convert.ToBoolean, so the two
        /// must keep that format.
        /// </summary>
        public void SaveRemoveRiskElement()
        {
            int count = DataSource.Count;
            ConfigItem item = AIRobotContext.GetUserConfig(AIRobotString.Config.RemoveRiskConfig, false);

            for (int i = 0; i < count; i++)
            {
                RemoveRiskElementVm vm = DataSource[i];
                // The row key is also the config entry key, the same key used to look up the saved
                // tick when the rows are rebuilt.
                item[vm.ElementKey].SetAttribute(AIRobotString.Config.Value, vm.IsChecked.ToString());
            }
        }

        [Description("DataSource")]
        [Browsable(true)]
        public ObservableCollection<RemoveRiskElementVm> DataSource
        {
            get { return (ObservableCollection<RemoveRiskElementVm>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        [Browsable(true)]
        [Description("CheckCommand")]
        public ICommand CheckCommand
        {
            get { return (ICommand)GetValue(CheckCommandProperty); }
            set { SetValue(CheckCommandProperty, value); }
        }

        /// <summary>
        /// Runs the whole setup on each template apply. The rows must be rebuilt before the command
        /// is created and run, because the final loop executes the command for every ticked row.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            AIRobotContext.RegisterPublish(AIRobotPanel.RiskElement);
            // These three observers route combined-view reduces, strategy-grid queries and
            // main-panel closes to the handlers above.
            AIRobotContext.AddObserver(AIRobotPanel.Combin, OnCombinOperating);
            AIRobotContext.AddObserver(AIRobotPanel.StrategyGrid, OnStrategyPanelOperating);
            AIRobotContext.AddObserver(AIRobotPanel.AIRobotMain, OnAIRobotMainOperating);

            // Clearing first keeps a repeated template apply from adding a second copy of each
            // row.
            DataSource.Clear();
            // The context gets this same collection instance, so it sees the rows added below and
            // any later tick changes.
            AIRobotContext.RemoveRiskElementCollection = DataSource;
            ConfigItem config = AIRobotStatic.Config.AIRobotConfig.GetItem(AIRobotString.Config.RemoveRiskConfig);
            ConfigItem userConfig = AIRobotContext.GetUserConfig(AIRobotString.Config.RemoveRiskConfig, true);
            // One row is made for each item of the application config, in its order; the user
            // config only supplies the ticks.
            foreach (ConfigItem item in config.Items)
            {
                var element = new RemoveRiskElementVm();
                element.ElementNo = item.GetAttribute("no");
                element.ElementKey = item.Key;
                element.ElementValue = GetName(item.Value);
                element.ElementRemark = item.GetAttribute("remark");

                // A missing user config, or a key it lacks, leaves the row unticked.
                // Convert.ToBoolean accepts True or False in any letter case and gives false for a
                // null attribute; any other text throws.
                if (userConfig != null && userConfig.HasItem(item.Key))
                {
                    element.IsChecked = Convert.ToBoolean(userConfig[item.Key].GetAttribute(AIRobotString.Config.Value));
                }
                else
                {
                    element.IsChecked = false;
                }

                DataSource.Add(element);
            }

            // Expects the row whose tick has just changed, with IsChecked already holding the new
            // state. A key outside the six changes no field, but the risk object is still
            // published.
            CheckCommand = new RelayCommand<RemoveRiskElementVm>(
                (vm) =>
                {
                    switch (vm.ElementKey)
                    {
                        case "risk_ma5_up":
                            // Ticked becomes 1 and unticked 0; for example, ticking risk_ma5_up
                            // sets indus_ma5_up to 1.
                            AIRobotContext.StrategyDetailInfo.risk.indus_ma5_up = vm.IsChecked ? 1 : 0;
                            break;

                        case "risk_ma10_up":
                            AIRobotContext.StrategyDetailInfo.risk.indus_ma10_up = vm.IsChecked ? 1 : 0;
                            break;

                        case "risk_ma20_up":
                            AIRobotContext.StrategyDetailInfo.risk.indus_ma20_up = vm.IsChecked ? 1 : 0;
                            break;

                        case "risk_ma30_up":
                            AIRobotContext.StrategyDetailInfo.risk.indus_ma30_up = vm.IsChecked ? 1 : 0;
                            break;

                        case "risk_ma60_up":
                            AIRobotContext.StrategyDetailInfo.risk.indus_ma60_up = vm.IsChecked ? 1 : 0;
                            break;

                        case "risk_ma120_up":
                            AIRobotContext.StrategyDetailInfo.risk.indus_ma120_up = vm.IsChecked ? 1 : 0;
                            break;
                    }

                    // Every execution sends the whole risk object, not just the changed field, and
                    // that includes each execution run for the saved ticks at the end of setup.
                    AIRobotContext.Publish(AIRobotPanel.RiskElement, AIRobotOperation.Change,
                        AIRobotContext.StrategyDetailInfo.risk);
                });

            // Options ticked from the user config are applied as a tick applies them, so the
            // shared strategy and the other panels start with them.
            foreach (var element in DataSource)
            {
                if (element.IsChecked)
                {
                    CheckCommand.Execute(element);
                }
            }
        }
    }

    /// <summary>
    /// Row model for one option. ElementKey links it to its config entry, to the risk field whose
    /// name has indus_ where the key has risk_, and to the saved tick.
    /// </summary>
    public class RemoveRiskElementVm : ViewModelBase
    {
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        public string ElementNo
        {
            get { return GetValue(() => ElementNo); }
            set { SetValue(() => ElementNo, value); }
        }

        public string ElementKey
        {
            get { return GetValue(() => ElementKey); }
            set { SetValue(() => ElementKey, value); }
        }

        public string ElementValue
        {
            get { return GetValue(() => ElementValue); }
            set { SetValue(() => ElementValue, value); }
        }

        public string ElementRemark
        {
            get { return GetValue(() => ElementRemark); }
            set { SetValue(() => ElementRemark, value); }
        }
    }
}
