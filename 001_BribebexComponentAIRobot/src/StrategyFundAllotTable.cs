/*
 * Shows a table of fund-allotment rows, each pairing a condition label, a value and a unit with a
 * tick box. It keeps the ticked values in step with the entrust section of the shared strategy in
 * AIRobotContext. When its template is applied it subscribes to several panels, builds the rows
 * from the global config overlaid with the user config, and replays each ticked row through the
 * check command. Ticks go through CheckCommandAction into ChangeUserDefinedStrategyEntrustModel,
 * which writes the entrust fields, enforces the pairing rules between the capital rows and
 * publishes the entrust. Notifications from other panels set rows or fields directly, and the rows
 * are written back to the user config when the main panel reports Close.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using IUV.Core;
using HSUCF.WPF.Core;
using HSUCF.WPF.Controls;
using System.ComponentModel;
using Bribebex.Engine.AIRobot;
using Bribebex.Component.AIRobot.Common;
using System.Windows.Media.Animation;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// AIRobot主界面之资金分配
    /// </summary>
    public class StrategyFundAllotTable : ComponentBase
    {
        /// <summary>
        /// Registers both dependency properties and points the default style key at this type, so
        /// the control's template comes from a style keyed on StrategyFundAllotTable.
        /// </summary>
        static StrategyFundAllotTable()
        {
            // The collection given as metadata default would be one instance shared by every
            // table, which is why the instance constructor assigns its own collection.
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(ObservableCollection<StrategyFundAllotVm>), typeof(StrategyFundAllotTable), new PropertyMetadata(new ObservableCollection<StrategyFundAllotVm>()));
            CheckCommandProperty = DependencyProperty.Register("CheckCommand", typeof(ICommand), typeof(StrategyFundAllotTable));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StrategyFundAllotTable), new FrameworkPropertyMetadata(typeof(StrategyFundAllotTable)));
        }

        public StrategyFundAllotTable()
        {
            // Gives each table its own collection; OnApplyTemplate later clears it and fills it
            // from config.
            DataSource = new ObservableCollection<StrategyFundAllotVm>();
        }
        #region 属性

        /// <summary>
        /// DataSource
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;
        /// <summary>
        /// DataSource
        /// </summary>
        [Description("DataSource"), Browsable(true)]
        public ObservableCollection<StrategyFundAllotVm> DataSource
        {
            get { return (ObservableCollection<StrategyFundAllotVm>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// CheckCommand
        /// </summary>
        public static readonly DependencyProperty CheckCommandProperty;
        /// <summary>
        /// CheckCommand
        /// </summary>
        [Description("CheckCommand"), Browsable(true)]
        public ICommand CheckCommand
        {
            // OnApplyTemplate replaces any value here with a RelayCommand that hands the row to
            // CheckCommandAction.
            get { return (ICommand)GetValue(CheckCommandProperty); }
            set { SetValue(CheckCommandProperty, value); }
        }
        #endregion

        /// <summary>
        /// Wires this table into the panel message bus and rebuilds its rows; it runs whenever WPF
        /// applies the control template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Registers this table as the publisher of EntrustElement messages, which
            // ChangeUserDefinedStrategyEntrustModel and the FundAllotAllCheck branch send.
            AIRobotContext.RegisterPublish(AIRobotPanel.EntrustElement);
            // Combin and AIRobotTrade share one handler, which reacts only to FundAllotReduce and
            // FundAllotAllCheck.
            AIRobotContext.AddObserver(AIRobotPanel.Combin, AIRobotStrategyBaseInfo_Notify);
            AIRobotContext.AddObserver(AIRobotPanel.AIRobotTrade, AIRobotStrategyBaseInfo_Notify);
            AIRobotContext.AddObserver(AIRobotPanel.StrategyGrid, StrategyGrid_Notify);
            AIRobotContext.AddObserver(AIRobotPanel.AIRobotMain, AIRobotMain_Notify);
            AIRobotContext.AddObserver(AIRobotPanel.CustomStrategy, CustomStrategy_Notify);
            // Clearing first keeps rows from doubling up if the template is applied again; the
            // same collection object is then shared through the context, so rows added below are
            // visible there too.
            DataSource.Clear();
            AIRobotContext.StrategyFundAllotCollection = DataSource;
            
            ///添加  资金分配项
            ConfigItem parentItem = AIRobotStatic.Config.AIRobotConfig.GetItem(AIRobotStatic.FundAllot_Key);
            // User values, when present, win over the config defaults; with no user section or no
            // entry for a key, the row takes the default value with the tick off.
            ConfigItem userItem = AIRobotContext.GetUserConfig(AIRobotStatic.FundAllot_Key, true);
            // One row is built per child item under the fund-allot config key, in the same order.
            foreach (ConfigItem allotItem in parentItem.Items)
            {
                StrategyFundAllotVm dataSourceModel = new StrategyFundAllotVm();
                dataSourceModel.AllotNo = allotItem.GetAttribute("No");
                dataSourceModel.AllotKey = allotItem.Key;
                if (userItem != null && userItem.HasItem(allotItem.Key))
                {
                    // Reads back what SaveStrategyFundAllot writes: the tick as an IsChecked
                    // attribute and the value as the item value, both in ToString form such as
                    // "True" and "30".
                    dataSourceModel.IsChecked = Convert.ToBoolean(userItem[allotItem.Key].GetAttribute("IsChecked"));
                    dataSourceModel.AllotValue = Convert.ToDecimal(userItem[allotItem.Key].Value);
                }
                else
                {
                    dataSourceModel.IsChecked = false;
                    dataSourceModel.AllotValue = Convert.ToDecimal(allotItem.Value);
                }
                // The key picks only the label text and unit shown beside the value; this file
                // does not scale the value for any unit.
                switch (allotItem.Key)
                {
                    case "buy_refer_ratio":
                        dataSourceModel.AllotCondition = "当单只股票的买入参照比例<=";
                        dataSourceModel.AllotUnit = "%";
                        break;
                    case "profit_refer_ratio":
                        dataSourceModel.AllotCondition = "当单只股票的止盈参考百分比<=";
                        dataSourceModel.AllotUnit = "/10";
                        break;
                    case "loss_refer_ratio":
                        dataSourceModel.AllotCondition = "当单只股票的止损参考百分比<=";
                        dataSourceModel.AllotUnit = "/10";
                        break;
                    case "capital_use_ratio":
                        dataSourceModel.AllotCondition = "当单只股票的仓位参考比例<=";
                        dataSourceModel.AllotUnit = "%";
                        break;
                    case "capital_of_per_share":
                        dataSourceModel.AllotCondition = "当单只股票的委托资金<=";
                        dataSourceModel.AllotUnit = "¥";
                        break;
                    case "max_position":
                        dataSourceModel.AllotCondition = "当持仓股票的总市值<=";
                        dataSourceModel.AllotUnit = "¥";
                        break;
                    case "capital_of_transaction":
                        dataSourceModel.AllotCondition = "当单只股票的持仓总市值<=";
                        dataSourceModel.AllotUnit = "¥";
                        break;
                    case "hold_days":
                        dataSourceModel.AllotCondition = "当单只股票的持仓时间<=";
                        dataSourceModel.AllotUnit = "天";
                        break;
                    // Unknown keys still get a row, labelled with the raw key and no unit.
                    default:
                        dataSourceModel.AllotCondition = allotItem.Key;
                        dataSourceModel.AllotUnit = "";
                        break;
                }
                DataSource.Add(dataSourceModel);
            }
            // Created only after the rows exist, so the replay loop below can run each ticked row
            // through it.
            CheckCommand = new RelayCommand<StrategyFundAllotVm>(CheckCommandAction);
            // Rows ticked from the user config are applied as a tick applies them, so the shared
            // strategy and the other panels start with them.
            foreach (StrategyFundAllotVm dataSourceModel in DataSource)
            {
                if (dataSourceModel.IsChecked)
                {
                    // Each replayed row also publishes the entrust, so three ticked rows give
                    // three EntrustElement messages.
                    CheckCommand.Execute(dataSourceModel);
                }
            }
        }

        /// <summary>
        /// 手动保存资金分配参数
        /// </summary>
        public void SaveStrategyFundAllot()
        {
            // Writes every row's value and tick into the user config under its AllotKey, the
            // reverse of the load in OnApplyTemplate; a ticked row with value 12.5 is stored as
            // value "12.5" and IsChecked "True". Each entry is read by key, so the user config
            // must already hold an entry for every row.
            int dataSourceCount = DataSource.Count;
            ConfigItem userItem = AIRobotContext.GetUserConfig(AIRobotStatic.FundAllot_Key, false);
            for (int i = 0; i < dataSourceCount; i++)
            {
                StrategyFundAllotVm dataSourceModel = DataSource[i];
                userItem[dataSourceModel.AllotKey].Value = dataSourceModel.AllotValue.ToString();
                userItem[dataSourceModel.AllotKey].SetAttribute("IsChecked", dataSourceModel.IsChecked.ToString());
            }
        }

        /// <summary>
        /// True while the custom strategy last reported by CustomStrategy_Notify is ticked; while
        /// set, CheckCommandAction refuses new ticks.
        /// </summary>
        bool isCustomStrategyModel;
        /// <summary>
        /// 自定义策略状态变化
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="customStrategyVm"></param>
        private void CustomStrategy_Notify(AIRobotOperation operation, object customStrategyVm)
        {
            // Only Change messages matter; any other operation leaves the mode flag as it was.
            if (AIRobotOperation.Change != operation)
            {
                return;
            }
            CustomStrategyVm sourceVm = customStrategyVm as CustomStrategyVm;

            // A payload that is not a CustomStrategyVm, including null, leaves custom mode.
            if (null == sourceVm)
            {
                isCustomStrategyModel = false;
            }
            else
            {
                isCustomStrategyModel = sourceVm.IsChecked;
            }
            // Entering custom mode unticks every ticked row and routes each through
            // ChangeUserDefinedStrategyEntrustModel, so its entrust field is reset to the default
            // and the pairing rules run, with one publish per row. Leaving custom mode changes
            // only the flag and restores no rows.
            if (isCustomStrategyModel)
            {
                foreach (StrategyFundAllotVm dataItem in DataSource)
                {
                    if (dataItem.IsChecked)
                    {
                        dataItem.IsChecked = false;
                        ChangeUserDefinedStrategyEntrustModel(dataItem);
                    }
                }
            }
        }
        /// <summary>
        /// 关闭AIRobot窗口时保存数据
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="eventSource"></param>
        private void AIRobotMain_Notify(AIRobotOperation operation, object eventSource)
        {
            // Close is the point where the rows are saved; other operations from the main panel
            // are ignored.
            if (operation == AIRobotOperation.Close)
            {
                SaveStrategyFundAllot();
            }
        }
        /// <summary>
        /// 1.取消指定资金分配项的勾选
        /// 2.应用到策略部件化
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="eventSource"></param>
        private void AIRobotStrategyBaseInfo_Notify(AIRobotOperation operation, object eventSource)
        {
            // FundAllotReduce carries an AllotKey string and only unticks the matching rows; it
            // neither touches the entrust fields nor publishes.
            if (operation == AIRobotOperation.FundAllotReduce)
            {
                string allotKey = eventSource as string;
                foreach (StrategyFundAllotVm dataItem in DataSource)
                {
                    if (dataItem.AllotKey == allotKey)
                    {
                        dataItem.IsChecked = false;
                    }
                }
            }
            else if (operation == AIRobotOperation.FundAllotAllCheck)
            {//应用到策略部件化
                // FundAllotAllCheck ticks just four rows and copies each value into its entrust
                // field; the capital and position rows keep their current tick and field. One
                // publish follows the loop rather than one per row.
                foreach (StrategyFundAllotVm dataItem in DataSource)
                {
                    switch (dataItem.AllotKey)
                    {
                        case "buy_refer_ratio":
                            AIRobotContext.StrategyDetailInfo.entrust.buy_refer_ratio = dataItem.AllotValue;
                            dataItem.IsChecked = true;
                            break;
                        case "profit_refer_ratio":
                            AIRobotContext.StrategyDetailInfo.entrust.profit_refer_ratio = dataItem.AllotValue;
                            dataItem.IsChecked = true;
                            break;
                        case "loss_refer_ratio":
                            AIRobotContext.StrategyDetailInfo.entrust.loss_refer_ratio = dataItem.AllotValue;
                            dataItem.IsChecked = true;
                            break;
                        case "hold_days":
                            AIRobotContext.StrategyDetailInfo.entrust.hold_days = dataItem.AllotValue;
                            dataItem.IsChecked = true;
                            break;
                    }
                }
                AIRobotContext.Publish(AIRobotPanel.EntrustElement, AIRobotOperation.Change, AIRobotContext.StrategyDetailInfo.entrust);
            }
        }
        /// <summary>
        /// 按上次历史策略数据加载资金分配数据
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="eventSource"></param>
        private void StrategyGrid_Notify(AIRobotOperation operation, object eventSource)
        {
            // StrategyQuery mirrors the entrust of the loaded strategy into the rows: a field
            // above default_value_decimal ticks its row and copies the value, and anything else
            // unticks it while keeping the row's old value. For example, a stored hold_days of 5,
            // above the default, ticks the hold_days row with value 5. Nothing is published, since
            // here the rows follow the entrust instead of changing it.
            if (operation == AIRobotOperation.StrategyQuery)
            {//加载上次历史策略数据
                foreach (StrategyFundAllotVm dataItem in DataSource)
                {
                    switch (dataItem.AllotKey)
                    {
                        case "buy_refer_ratio":
                            if (AIRobotContext.StrategyDetailInfo.entrust.buy_refer_ratio > AIRobotStatic.default_value_decimal)
                            {
                                dataItem.IsChecked = true;
                                dataItem.AllotValue = AIRobotContext.StrategyDetailInfo.entrust.buy_refer_ratio;
                            }
                            else
                            {
                                dataItem.IsChecked = false;
                            }
                            break;
                        case "capital_use_ratio":
                            if (AIRobotContext.StrategyDetailInfo.entrust.capital_use_ratio > AIRobotStatic.default_value_decimal)
                            {
                                dataItem.IsChecked = true;
                                dataItem.AllotValue = AIRobotContext.StrategyDetailInfo.entrust.capital_use_ratio;
                            }
                            else
                            {
                                dataItem.IsChecked = false;
                            }
                            break;
                        case "profit_refer_ratio":
                            if (AIRobotContext.StrategyDetailInfo.entrust.profit_refer_ratio > AIRobotStatic.default_value_decimal)
                            {
                                dataItem.IsChecked = true;
                                dataItem.AllotValue = AIRobotContext.StrategyDetailInfo.entrust.profit_refer_ratio;
                            }
                            else
                            {
                                dataItem.IsChecked = false;
                            }
                            break;
                        case "loss_refer_ratio":
                            if (AIRobotContext.StrategyDetailInfo.entrust.loss_refer_ratio > AIRobotStatic.default_value_decimal)
                            {
                                dataItem.IsChecked = true;
                                dataItem.AllotValue = AIRobotContext.StrategyDetailInfo.entrust.loss_refer_ratio;
                            }
                            else
                            {
                                dataItem.IsChecked = false;
                            }
                            break;
                        case "capital_of_per_share":
                            if (AIRobotContext.StrategyDetailInfo.entrust.capital_of_per_share > AIRobotStatic.default_value_decimal)
                            {
                                dataItem.IsChecked = true;
                                dataItem.AllotValue = AIRobotContext.StrategyDetailInfo.entrust.capital_of_per_share;
                            }
                            else
                            {
                                dataItem.IsChecked = false;
                            }
                            break;
                        case "max_position":
                            if (AIRobotContext.StrategyDetailInfo.entrust.max_position > AIRobotStatic.default_value_decimal)
                            {
                                dataItem.IsChecked = true;
                                dataItem.AllotValue = AIRobotContext.StrategyDetailInfo.entrust.max_position;
                            }
                            else
                            {
                                dataItem.IsChecked = false;
                            }
                            break;
                        case "capital_of_transaction":
                            if (AIRobotContext.StrategyDetailInfo.entrust.capital_of_transaction > AIRobotStatic.default_value_decimal)
                            {
                                dataItem.IsChecked = true;
                                dataItem.AllotValue = AIRobotContext.StrategyDetailInfo.entrust.capital_of_transaction;
                            }
                            else
                            {
                                dataItem.IsChecked = false;
                            }
                            break;
                        case "hold_days":
                            if (AIRobotContext.StrategyDetailInfo.entrust.hold_days > AIRobotStatic.default_value_decimal)
                            {
                                dataItem.IsChecked = true;
                                dataItem.AllotValue = AIRobotContext.StrategyDetailInfo.entrust.hold_days;
                            }
                            else
                            {
                                dataItem.IsChecked = false;
                            }
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// 注销勾选项  根据isCustomStrategyModel判断是否也要 注销委托板块响应参数
        /// </summary>
        /// <param name="dataVm"></param>
        private void CheckCommandAction(StrategyFundAllotVm dataVm)
        {
            // In custom mode the tick is undone on the row and the entrust is left alone, and a
            // message tells the user to choose automatic entry or manual ordering in the strategy
            // tree.
            if (isCustomStrategyModel)
            {
                dataVm.IsChecked = false;
                HsMessageBox.Show("您已进入自定义模式,请展开策略树，选择自动入市或者手动下单");
                return;
            }
            // Otherwise the row's current IsChecked decides what its entrust field receives.
            ChangeUserDefinedStrategyEntrustModel(dataVm);
        }
        /// <summary>
        /// Copies one row into its entrust field, using the row value when ticked and
        /// default_value_decimal when not, then applies the capital pairing rules and publishes the
        /// whole entrust. Rows changed by those rules are set directly rather than through this
        /// method, so their entrust fields are written here as well.
        /// </summary>
        private void ChangeUserDefinedStrategyEntrustModel(StrategyFundAllotVm dataVm)
        {
            string bindingValue = dataVm.AllotKey;
            switch (bindingValue)
            {
                case "buy_refer_ratio":
                    AIRobotContext.StrategyDetailInfo.entrust.buy_refer_ratio = dataVm.IsChecked ? dataVm.AllotValue : AIRobotStatic.default_value_decimal;
                    break;
                case "profit_refer_ratio":
                    AIRobotContext.StrategyDetailInfo.entrust.profit_refer_ratio = dataVm.IsChecked ? dataVm.AllotValue : AIRobotStatic.default_value_decimal;
                    break;
                case "loss_refer_ratio":
                    AIRobotContext.StrategyDetailInfo.entrust.loss_refer_ratio = dataVm.IsChecked ? dataVm.AllotValue : AIRobotStatic.default_value_decimal;
                    break;
                case "capital_use_ratio":
                    AIRobotContext.StrategyDetailInfo.entrust.capital_use_ratio = dataVm.IsChecked ? dataVm.AllotValue : AIRobotStatic.default_value_decimal;
                    // capital_use_ratio and capital_of_transaction are ticked together, and both
                    // exclude capital_of_per_share. For example, ticking capital_use_ratio with 30
                    // sets that field to 30, unticks capital_of_per_share and resets its field,
                    // and ticks capital_of_transaction with its own stored value.
                    if (dataVm.IsChecked)
                    {
                        foreach (StrategyFundAllotVm subVm in DataSource)
                        {
                            if (subVm.AllotKey == "capital_of_per_share")
                            {
                                subVm.IsChecked = false;
                                AIRobotContext.StrategyDetailInfo.entrust.capital_of_per_share = AIRobotStatic.default_value_decimal;
                            }
                            else if (subVm.AllotKey == "capital_of_transaction")
                            {
                                subVm.IsChecked = true;
                                AIRobotContext.StrategyDetailInfo.entrust.capital_of_transaction = subVm.AllotValue;
                            }
                        }
                    }
                    else
                    {
                        // Unticking capital_use_ratio also unticks capital_of_transaction and
                        // resets its field; the loop stops at the first match.
                        foreach (StrategyFundAllotVm subVm in DataSource)
                        {
                            if (subVm.AllotKey == "capital_of_transaction")
                            {
                                subVm.IsChecked = false;
                                AIRobotContext.StrategyDetailInfo.entrust.capital_of_transaction = AIRobotStatic.default_value_decimal;
                                break;
                            }
                        }
                    }
                    break;
                case "capital_of_per_share":
                    AIRobotContext.StrategyDetailInfo.entrust.capital_of_per_share = dataVm.IsChecked ? dataVm.AllotValue : AIRobotStatic.default_value_decimal;
                    // Ticking capital_of_per_share clears both of the other capital rows and their
                    // fields; unticking it changes only its own field.
                    if (dataVm.IsChecked)
                    {
                        foreach (StrategyFundAllotVm subVm in DataSource)
                        {
                            if (subVm.AllotKey == "capital_use_ratio")
                            {
                                subVm.IsChecked = false;
                                AIRobotContext.StrategyDetailInfo.entrust.capital_use_ratio = AIRobotStatic.default_value_decimal;
                            }
                            else if (subVm.AllotKey == "capital_of_transaction")
                            {
                                subVm.IsChecked = false;
                                AIRobotContext.StrategyDetailInfo.entrust.capital_of_transaction = AIRobotStatic.default_value_decimal;
                            }
                        }
                    }
                    break;
                // max_position and hold_days stand alone and change no other row.
                case "max_position":
                    AIRobotContext.StrategyDetailInfo.entrust.max_position = dataVm.IsChecked ? dataVm.AllotValue : AIRobotStatic.default_value_decimal;

                    break;
                case "capital_of_transaction":
                    AIRobotContext.StrategyDetailInfo.entrust.capital_of_transaction = dataVm.IsChecked ? dataVm.AllotValue : AIRobotStatic.default_value_decimal;
                    // Mirror image of the capital_use_ratio case: ticking this row brings
                    // capital_use_ratio in with its stored value and pushes capital_of_per_share
                    // out, and unticking it drops capital_use_ratio too.
                    if (dataVm.IsChecked)
                    {
                        foreach (StrategyFundAllotVm subVm in DataSource)
                        {
                            if (subVm.AllotKey == "capital_of_per_share")
                            {
                                subVm.IsChecked = false;
                                AIRobotContext.StrategyDetailInfo.entrust.capital_of_per_share = AIRobotStatic.default_value_decimal;
                            }
                            else if (subVm.AllotKey == "capital_use_ratio")
                            {
                                subVm.IsChecked = true;
                                AIRobotContext.StrategyDetailInfo.entrust.capital_use_ratio = subVm.AllotValue;
                            }
                        }
                    }
                    else
                    {
                        foreach (StrategyFundAllotVm subVm in DataSource)
                        {
                            if (subVm.AllotKey == "capital_use_ratio")
                            {
                                subVm.IsChecked = false;
                                AIRobotContext.StrategyDetailInfo.entrust.capital_use_ratio = AIRobotStatic.default_value_decimal;
                                break;
                            }
                        }
                    }

                    break;
                case "hold_days":
                    AIRobotContext.StrategyDetailInfo.entrust.hold_days = dataVm.IsChecked ? dataVm.AllotValue : AIRobotStatic.default_value_decimal;

                    break;
            }
            // Runs on every call, including keys matched by no case, which leave the entrust
            // unchanged but still notify the EntrustElement observers.
            AIRobotContext.Publish(AIRobotPanel.EntrustElement, AIRobotOperation.Change, AIRobotContext.StrategyDetailInfo.entrust);
        }
    }
}
