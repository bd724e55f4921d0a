/*
 * Holds static state for the AI robot component: a shared strategy detail object, single-instance
 * WPF windows, and a message hub keyed by symbol. The strategy detail object is filled either from
 * view-model collections by ReadVMData or from user config by ReadUserConfig. Observers are stored
 * per symbol and attached to the matching OperationAggregate only when Publish next runs. Any
 * registration, new aggregate or new observer marks that replay as pending. Each Open method
 * builds its window on the first call and afterwards restores and activates it, and Close or Clear
 * methods drop the references so the next Open builds a new window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Bribebex.Component.AIRobot.View;

using Bribebex.Engine.AIRobot;

using IUV.Core;
using Bribebex.Component.AIRobot.ViewModel;

namespace Bribebex.Component.AIRobot
{
    public class AIRobotContext
    {
        /// <summary>
        /// Carries three string values: Menu, Path and Param. No member of this class reads them.
        /// </summary>
        public class AIRobotRouteMessage
        {
            public string Menu { get; set; }
            public string Path { get; set; }
            public string Param { get; set; }
            public AIRobotRouteMessage()
            {

            }
        }
        /// <summary>
        /// Maps each published symbol to its aggregate. Entries are added under the _object lock by
        /// RegisterPublish or GetOrCreateAggregate and are never removed here.
        /// </summary>
        private static Dictionary<object, OperationAggregate<object>> m_ViewModelMessageCenterDictionary = new Dictionary<object, OperationAggregate<object>>();
        /// <summary>
        /// Stored observers per symbol. It stays null until the first AddObserver, and
        /// ReNotifyObservers returns at once while it is null. Entries survive until
        /// RemoveObserver, so observers added before their symbol has an aggregate are attached
        /// later.
        /// </summary>
        private static Dictionary<object, List<NotifyEventHandler>> m_EventObserver;
        /// <summary>
        /// True means a replay of m_EventObserver onto the aggregates is pending. ReNotifyObservers
        /// clears it, and RegisterPublish, AddObserver and the creation of a new aggregate set it
        /// again.
        /// </summary>
        private static bool m_forbidReNotify = true;
        /// <summary>
        /// Lock object guarding the check-then-add on m_ViewModelMessageCenterDictionary, so two
        /// callers adding the same new symbol end up sharing one aggregate.
        /// </summary>
        private static object _object = new object();
        private static OperationAggregate<object> CreateOperationAggregate(object a) => new OperationAggregate<object>(a);
        /// <summary>
        /// Open detail windows, counted against m_StrategyKeyInt by IsCanAddPopWindow and kept in
        /// step by AddPopWindow and DelPopWindow.
        /// </summary>
        private static List<PopStrategyBackTestDetail> m_PopStrategyBackTestDetailWindow = new List<PopStrategyBackTestDetail>();
        private static StrategyBackTestListWindow m_StrategyBackTestListWindow = null;
        private static PopStrategyTradeGraph m_TradeGraphWindow = null;
        private static UserManualWindow m_UserManualWindow = null;
        private static StockQuoteKChart m_StockQuoteKChart = null;
        /// <summary>
        /// Cap on open detail windows, read from config. Zero, which is also the value when the
        /// item is missing, means no cap.
        /// </summary>
        private static int m_StrategyKeyInt = 0;
        /// <summary>
        /// When true, GetUserConfig looks in the current user's section first instead of the root
        /// section. It is set only when the config value is exactly "1".
        /// </summary>
        private static bool m_bInnerServerGraph = false;
        public static int IsVisibleStrategyModel = 0;
        /// <summary>
        /// Shared target that ReadVMData and ReadUserConfig write into. Neither method resets it,
        /// so fields not touched by a call keep their earlier values.
        /// </summary>
        public static StrategyFactorDetailInfo StrategyDetailInfo = new StrategyFactorDetailInfo();
        public static ObservableCollection<StrategyFundAllotVm> StrategyFundAllotCollection { get; set; }
        public static ObservableCollection<RemoveRiskElementVm> RemoveRiskElementCollection { get; set; }
        public static ObservableCollection<StrategyViewModel> StrategyViewModelCollection { get; set; }
        public static ObservableCollection<StrategyElementVm> StrategyElementCollection { get; set; }
        /// <summary>
        /// Runs before any static member is used, so the window cap and both flags come from
        /// AIRobotConfig. A missing item leaves the field default, while a present but non-numeric
        /// value makes the conversion throw inside the type initializer.
        /// </summary>
        static AIRobotContext()
        {
            m_ViewModelMessageCenterDictionary = new Dictionary<object, OperationAggregate<object>>();
            ConfigItem oConfigItem1 = AIRobotStatic.Config.AIRobotConfig.GetItem("m_StrategyKeyInt");
            if (oConfigItem1 != null)
            {
                m_StrategyKeyInt = Convert.ToInt32(oConfigItem1.Value);
            }
            ConfigItem oConfigItem2 = AIRobotStatic.Config.AIRobotConfig.GetItem("IsVisibleStrategyModel");
            if (oConfigItem2 != null)
            {
                IsVisibleStrategyModel = int.Parse(oConfigItem2.Value);
            }
            ConfigItem oConfigItem3 = AIRobotStatic.Config.AIRobotConfig.GetItem("m_InnerServerGraph");
            if (oConfigItem3 != null && oConfigItem3.Value == "1")
            {
                m_bInnerServerGraph = true;
            }
        }

        /// <summary>
        /// Resolves a user setting against two levels, the root of AIRobotUserConfig and the
        /// section under AIRobotStatic.USER_ID, and bRead decides whether a fallback to the other
        /// level is allowed. The value of m_bInnerServerGraph picks which level is tried first.
        /// </summary>
        public static ConfigItem GetUserConfig(string strItem, bool bRead = true)
        {
            // User section first: the root entry is used only when reading, the user section lacks
            // the item and the root has it. Example: bRead true, user section has no "type1" and
            // the root has one, so the root's "type1" is returned.
            if (m_bInnerServerGraph)
            {
                ConfigItem result;
                
                    ConfigItem item = AIRobotStatic.Config.AIRobotUserConfig[AIRobotStatic.USER_ID];
                    if ((bRead && !item.HasItem(strItem)) && AIRobotStatic.Config.AIRobotUserConfig.HasItem(strItem))
                    {
                        return AIRobotStatic.Config.AIRobotUserConfig[strItem];
                    }
                    result = item[strItem];
               
                return result;
            }
            // Root first: the user section is used only when reading, the root lacks the item and
            // a section for USER_ID exists. With bRead false the root indexer is always used.
            if (bRead && !AIRobotStatic.Config.AIRobotUserConfig.HasItem(strItem) && AIRobotStatic.Config.AIRobotUserConfig.HasItem(AIRobotStatic.USER_ID))
            {
                return AIRobotStatic.Config.AIRobotUserConfig[AIRobotStatic.USER_ID][strItem];
            }
            return AIRobotStatic.Config.AIRobotUserConfig[strItem];
        }

        /// <summary>
        /// Copies the current view-model collections into StrategyDetailInfo, one switch case per
        /// known key. Unknown keys are skipped, and a null or empty collection leaves its part of
        /// StrategyDetailInfo as it was.
        /// </summary>
        public static void ReadVMData()
        {
            // Unchecked elements are written too, as AIRobotStatic.default_value_decimal rather
            // than left alone. Example: pe_times_low unchecked with value "12" stores
            // default_value_decimal, not 12. Checked values go through Convert.ToDecimal, which
            // throws on text that is not a number.
            if (StrategyElementCollection != null && StrategyElementCollection.Count > 0)
            {
                foreach (var oStrategyElement in StrategyElementCollection)
                {
                    string ElementKey = oStrategyElement.ElementKey;
                    switch (ElementKey)
                    {
                        case "pb_times_low":
                            StrategyDetailInfo.strategy.pb_times_low = oStrategyElement.IsChecked ? Convert.ToDecimal(oStrategyElement.ElementValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case "pb_times_high":
                            StrategyDetailInfo.strategy.pb_times_high = oStrategyElement.IsChecked ? Convert.ToDecimal(oStrategyElement.ElementValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case "pe_times_low":
                            StrategyDetailInfo.strategy.pe_times_low = oStrategyElement.IsChecked ? Convert.ToDecimal(oStrategyElement.ElementValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case "pe_times_high":
                            StrategyDetailInfo.strategy.pe_times_high = oStrategyElement.IsChecked ? Convert.ToDecimal(oStrategyElement.ElementValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case "total_value_low"://总市值
                            StrategyDetailInfo.strategy.total_value_low = oStrategyElement.IsChecked ? Convert.ToDecimal(oStrategyElement.ElementValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case "total_value_high":
                            StrategyDetailInfo.strategy.total_value_high = oStrategyElement.IsChecked ? Convert.ToDecimal(oStrategyElement.ElementValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case "dividend_ratio"://分红比例
                            StrategyDetailInfo.strategy.dividend_ratio = oStrategyElement.IsChecked ? Convert.ToDecimal(oStrategyElement.ElementValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case "transfer_ratio"://转送比例
                            StrategyDetailInfo.strategy.transfer_ratio = oStrategyElement.IsChecked ? Convert.ToDecimal(oStrategyElement.ElementValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case "growing_forecast"://盈利增长
                            StrategyDetailInfo.strategy.growing_forecast = oStrategyElement.IsChecked ? Convert.ToDecimal(oStrategyElement.ElementValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case "float_value"://浮动市值
                            StrategyDetailInfo.strategy.float_value = oStrategyElement.IsChecked ? Convert.ToDecimal(oStrategyElement.ElementValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case "naps"://每股净资产
                            StrategyDetailInfo.strategy.naps = oStrategyElement.IsChecked ? Convert.ToDecimal(oStrategyElement.ElementValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case "roe":
                            StrategyDetailInfo.strategy.roe = oStrategyElement.IsChecked ? Convert.ToDecimal(oStrategyElement.ElementValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case "circulation":
                            StrategyDetailInfo.strategy.circulation = oStrategyElement.IsChecked ? Convert.ToDecimal(oStrategyElement.ElementValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case "circulation_low":
                            StrategyDetailInfo.strategy.circulation_low = oStrategyElement.IsChecked ? Convert.ToDecimal(oStrategyElement.ElementValue) : AIRobotStatic.default_value_decimal;
                            break;
                    }
                }
            }
            // Risk flags become 1 or 0 from IsChecked, and anything other than true gives 0, so
            // each listed flag is rewritten on every call.
            if (RemoveRiskElementCollection != null)
            {
                if (RemoveRiskElementCollection.Count > 0)
                {
                    foreach (var oRemoveRiskElement in RemoveRiskElementCollection)
                    {
                        var strElementKey = oRemoveRiskElement.ElementKey;
                        switch (strElementKey)
                        {
                            case "indus_ma5_up":
                                StrategyDetailInfo.risk.indus_ma5_up = oRemoveRiskElement.IsChecked == true ? 1 : 0;
                                break;
                            case "indus_ma10_up":
                                StrategyDetailInfo.risk.indus_ma10_up = oRemoveRiskElement.IsChecked == true ? 1 : 0;
                                break;
                            case "indus_ma20_up":
                                StrategyDetailInfo.risk.indus_ma20_up = oRemoveRiskElement.IsChecked == true ? 1 : 0;
                                break;
                            case "indus_ma30_up":
                                StrategyDetailInfo.risk.indus_ma30_up = oRemoveRiskElement.IsChecked == true ? 1 : 0;
                                break;
                            case "indus_ma60_up":
                                StrategyDetailInfo.risk.indus_ma60_up = oRemoveRiskElement.IsChecked == true ? 1 : 0;
                                break;
                            case "indus_ma120_up":
                                StrategyDetailInfo.risk.indus_ma120_up = oRemoveRiskElement.IsChecked == true ? 1 : 0;
                                break;
                        }
                    }
                }
            }
            // Each allot key writes the one entrust field its case names, with the same
            // checked-or-default rule as the strategy elements. A new key needs its own case or it
            // is ignored.
            if (StrategyFundAllotCollection != null && StrategyFundAllotCollection.Count > 0)
            {
                foreach (var oStrategyFundAllot in StrategyFundAllotCollection)
                {
                    var AllotKey = oStrategyFundAllot.AllotKey;
                    switch (AllotKey)
                    {
                        case "capital_use_ratio":
                            StrategyDetailInfo.entrust.buy_refer_ratio = oStrategyFundAllot.IsChecked == true ? Convert.ToDecimal(oStrategyFundAllot.AllotValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case "max_position":
                            StrategyDetailInfo.entrust.capital_use_ratio = oStrategyFundAllot.IsChecked == true ? Convert.ToDecimal(oStrategyFundAllot.AllotValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case "commission":
                            StrategyDetailInfo.entrust.profit_refer_ratio = oStrategyFundAllot.IsChecked == true ? Convert.ToDecimal(oStrategyFundAllot.AllotValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case "backtest_end_date":
                            StrategyDetailInfo.entrust.loss_refer_ratio = oStrategyFundAllot.IsChecked == true ? Convert.ToDecimal(oStrategyFundAllot.AllotValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case "trade_fee_stamp_tax":
                            StrategyDetailInfo.entrust.capital_of_per_share = oStrategyFundAllot.IsChecked == true ? Convert.ToDecimal(oStrategyFundAllot.AllotValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case "trade_fee_transfer":
                            StrategyDetailInfo.entrust.max_position = oStrategyFundAllot.IsChecked == true ? Convert.ToDecimal(oStrategyFundAllot.AllotValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case "trade_fee_commission":
                            StrategyDetailInfo.entrust.capital_of_transaction = oStrategyFundAllot.IsChecked == true ? Convert.ToDecimal(oStrategyFundAllot.AllotValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case "buy_price_deviation":
                            StrategyDetailInfo.entrust.hold_days = oStrategyFundAllot.IsChecked == true ? Convert.ToDecimal(oStrategyFundAllot.AllotValue) : AIRobotStatic.default_value_decimal;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Fills StrategyDetailInfo from saved user config through GetUserConfig with reading
        /// fallback. Unlike ReadVMData, unchecked items are skipped rather than reset, so a value
        /// set earlier stays in place.
        /// </summary>
        public static void ReadUserConfig()
        {
            ConfigItem oConfigItem_Model = GetUserConfig("model_id", true);
            // A model_id is appended to model_id_list, so calling this twice with the same config
            // adds it twice. The custom strategy is read only when model_id has no value.
            if (oConfigItem_Model.Value != null)
            {
                StrategyDetailInfo.model_id_list.Add(oConfigItem_Model.Value);
            }
            else
            {
                oConfigItem_Model = GetUserConfig("custom_strategy", true);
                if (oConfigItem_Model.Value != null)
                {
                    StrategyDetailInfo.custom_strategy_id = oConfigItem_Model.Value;
                    StrategyDetailInfo.custom_strategy_name = oConfigItem_Model.Name;
                }
            }
            // The "type1" group holds the strategy filters. An item counts only when its "check"
            // attribute converts to true, and Convert.ToBoolean throws on text other than true or
            // false.
            var type_strategy = GetUserConfig("type1", true);
            if (type_strategy.Items.Count > 0)
            {
                foreach (var oConfigItem_Strategy in type_strategy.Items)
                {
                    if (Convert.ToBoolean(oConfigItem_Strategy.GetAttribute("check")) == true)
                    {
                        switch (oConfigItem_Strategy.Key)
                        {
                            case "pb_times_low":
                                StrategyDetailInfo.strategy.pb_times_low = Convert.ToDecimal(oConfigItem_Strategy.Value);
                                break;
                            case "pb_times_high":
                                StrategyDetailInfo.strategy.pb_times_high = Convert.ToDecimal(oConfigItem_Strategy.Value);
                                break;
                            case "pe_times_low":
                                StrategyDetailInfo.strategy.pe_times_low = Convert.ToDecimal(oConfigItem_Strategy.Value);
                                break;
                            case "pe_times_high":
                                StrategyDetailInfo.strategy.pe_times_high = Convert.ToDecimal(oConfigItem_Strategy.Value);
                                break;
                            case "total_value_low"://总市值
                                StrategyDetailInfo.strategy.total_value_low = Convert.ToDecimal(oConfigItem_Strategy.Value);
                                break;
                            case "total_value_high":
                                StrategyDetailInfo.strategy.total_value_high = Convert.ToDecimal(oConfigItem_Strategy.Value);
                                break;
                            case "dividend_ratio"://分红比例
                                StrategyDetailInfo.strategy.dividend_ratio = Convert.ToDecimal(oConfigItem_Strategy.Value);
                                break;
                            case "transfer_ratio"://转送比例
                                StrategyDetailInfo.strategy.transfer_ratio = Convert.ToDecimal(oConfigItem_Strategy.Value);
                                break;
                            case "growing_forecast"://盈利增长
                                StrategyDetailInfo.strategy.growing_forecast = Convert.ToDecimal(oConfigItem_Strategy.Value);
                                break;
                            case "float_value"://浮动市值
                                StrategyDetailInfo.strategy.float_value = Convert.ToDecimal(oConfigItem_Strategy.Value);
                                break;
                            case "naps"://每股净资产
                                StrategyDetailInfo.strategy.naps = Convert.ToDecimal(oConfigItem_Strategy.Value);
                                break;
                            case "roe":
                                StrategyDetailInfo.strategy.roe = Convert.ToDecimal(oConfigItem_Strategy.Value);
                                break;
                            case "circulation":
                                StrategyDetailInfo.strategy.circulation = Convert.ToDecimal(oConfigItem_Strategy.Value);
                                break;
                            case "circulation_low":
                                StrategyDetailInfo.strategy.circulation_low = Convert.ToDecimal(oConfigItem_Strategy.Value);
                                break;
                        }
                    }
                }
            }
            // The "type2" group can only set risk flags to 1, and an unchecked item never clears a
            // flag that is already set.
            var Type_risk = GetUserConfig("type2", true);
            if (Type_risk.Items.Count > 0)
            {
                foreach (var oType_risk in Type_risk.Items)
                {
                    if (Convert.ToBoolean(oType_risk.GetAttribute("check")) == true)
                    {
                        switch (oType_risk.Key)
                        {
                            case "indus_ma5_up":
                                StrategyDetailInfo.risk.indus_ma5_up = 1;
                                break;
                            case "indus_ma10_up":
                                StrategyDetailInfo.risk.indus_ma10_up = 1;
                                break;
                            case "indus_ma20_up":
                                StrategyDetailInfo.risk.indus_ma20_up = 1;
                                break;
                            case "indus_ma30_up":
                                StrategyDetailInfo.risk.indus_ma30_up = 1;
                                break;
                            case "indus_ma60_up":
                                StrategyDetailInfo.risk.indus_ma60_up = 1;
                                break;
                            case "indus_ma120_up":
                                StrategyDetailInfo.risk.indus_ma120_up = 1;
                                break;
                        }
                    }
                }
            }
            // The "type3" group fills the entrust fields with the same key-to-field pairs as the
            // allot switch in ReadVMData, so both sources land in the same fields.
            var Type_money = GetUserConfig("type3", true);
            if (Type_money.Items.Count > 0)
            {
                foreach (var oType_money in Type_money.Items)
                {
                    if (Convert.ToBoolean(oType_money.GetAttribute("check")) == true)
                    {
                        switch (oType_money.Key)
                        {
                            case "capital_use_ratio":
                                StrategyDetailInfo.entrust.buy_refer_ratio = Convert.ToDecimal(oType_money.Value);
                                break;
                            case "max_position":
                                StrategyDetailInfo.entrust.capital_use_ratio = Convert.ToDecimal(oType_money.Value);
                                break;
                            case "commission":
                                StrategyDetailInfo.entrust.profit_refer_ratio = Convert.ToDecimal(oType_money.Value);
                                break;
                            case "backtest_end_date":
                                StrategyDetailInfo.entrust.loss_refer_ratio = Convert.ToDecimal(oType_money.Value);
                                break;
                            case "trade_fee_stamp_tax":
                                StrategyDetailInfo.entrust.capital_of_per_share = Convert.ToDecimal(oType_money.Value);
                                break;
                            case "trade_fee_transfer":
                                StrategyDetailInfo.entrust.max_position = Convert.ToDecimal(oType_money.Value);
                                break;
                            case "trade_fee_commission":
                                StrategyDetailInfo.entrust.capital_of_transaction = Convert.ToDecimal(oType_money.Value);
                                break;
                            case "buy_price_deviation":
                                StrategyDetailInfo.entrust.hold_days = Convert.ToDecimal(oType_money.Value);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lazily creates the aggregate for a symbol under the same lock as RegisterPublish, so two
        /// publishers of a new symbol share one aggregate. Like RegisterPublish, a new aggregate
        /// marks a replay as pending, so observers stored for its symbol get attached.
        /// </summary>
        private static OperationAggregate<object> GetOrCreateAggregate<T>(T symbol)
        {
            lock (_object)
            {
                if (!m_ViewModelMessageCenterDictionary.ContainsKey(symbol))
                {
                    m_forbidReNotify = true;
                    m_ViewModelMessageCenterDictionary.Add(symbol, CreateOperationAggregate(symbol));
                }
                return m_ViewModelMessageCenterDictionary[symbol];
            }
        }

        /// <summary>
        /// Attaches every stored observer to the aggregate whose symbol key is equal by Equals. It
        /// runs at most once per pending flag, and returns early while there are no observers or no
        /// aggregates.
        /// </summary>
        private static void ReNotifyObservers()
        {
            if (m_EventObserver == null)
            {
                return;
            }
            if (m_forbidReNotify == false)
            {
                return;
            }
            if (m_ViewModelMessageCenterDictionary != null && m_ViewModelMessageCenterDictionary.Count > 0)
            {
                // The flag is cleared before the loops, so an observer added during the replay
                // sets it again and is picked up by the next Publish.
                m_forbidReNotify = false;
                foreach (var oItem in m_EventObserver.Keys)
                {
                    foreach (var item in m_ViewModelMessageCenterDictionary.Keys)
                    {
                        if (item.Equals(oItem))
                        {
                            // Each handler is removed and then added, so a replay re-attaches it
                            // rather than stacking a second copy, as long as RemoveObserver
                            // detaches an earlier registration.
                            m_EventObserver[oItem].ForEach(a =>
                            {
                                m_ViewModelMessageCenterDictionary[item].RemoveObserver(a);
                                m_ViewModelMessageCenterDictionary[item].AddObserver(a);
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// With bForce the window is closed and forgotten. Without it only the reference is dropped
        /// and the window is not closed here, so the next OpenGraphWindow builds a new one.
        /// </summary>
        public static void CloseGraphWindow(bool bForce = false)
        {
            if (bForce)
            {
                if (m_TradeGraphWindow != null)
                {
                    m_TradeGraphWindow.Close();
                    m_TradeGraphWindow = null;
                }
            }
            else
            {
                m_TradeGraphWindow = null;
            }
        }
        /// <summary>
        /// Only one trade graph window exists at a time. If it is already open, tradeId is not
        /// applied to it; the window is only restored from minimized and brought to the front.
        /// </summary>
        public static void OpenGraphWindow(string tradeId)
        {
            if (m_TradeGraphWindow == null)
            {
                m_TradeGraphWindow = new PopStrategyTradeGraph(tradeId)
                {
                    Owner = IuvContext.MainWidow
                };
                m_TradeGraphWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                m_TradeGraphWindow.Show();
            }
            else
            {
                if (m_TradeGraphWindow.WindowState == WindowState.Minimized)
                {
                    m_TradeGraphWindow.WindowState = WindowState.Normal;
                }
                m_TradeGraphWindow.Show();
                m_TradeGraphWindow.Activate();
            }
        }

        //StockQuoteKChart
        /// <summary>
        ///  打开StockQuoteKChart
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="dict"></param>
        public static void OpenStockQuoteKChart(string stockCode, Dictionary<string, EntrustDirection> dict,string centerDate)
        {
            // Unlike the trade graph, an existing chart is reloaded through InitStockQuoteKChart
            // with the new stock, directions and date before it is shown. This also covers a chart
            // that ClearPopWindow only hid.
            if (m_StockQuoteKChart == null)
            {
                m_StockQuoteKChart = new StockQuoteKChart(stockCode, dict,centerDate)
                {
                    Owner = IuvContext.MainWidow
                };
                m_StockQuoteKChart.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                m_StockQuoteKChart.Show();

            }
            else
            {
                m_StockQuoteKChart.InitStockQuoteKChart(stockCode, dict, centerDate);
                if (m_StockQuoteKChart.WindowState == WindowState.Minimized)
                {
                    m_StockQuoteKChart.WindowState = WindowState.Normal;
                }
                m_StockQuoteKChart.Show();
                m_StockQuoteKChart.Activate();
            }

        }

        /// <summary>
        /// Only drops the reference, and the window is not closed here, so the next
        /// OpenUserManualWindow creates a new window.
        /// </summary>
        public static void CloseUserManualWindow()
        {
            m_UserManualWindow = null;
        }
        public static void OpenUserManualWindow()
        {
            if (m_UserManualWindow == null)
            {
                m_UserManualWindow = new UserManualWindow()
                {
                    Owner = IuvContext.MainWidow
                };
                m_UserManualWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                m_UserManualWindow.Show();
            }
            else
            {
                if (m_UserManualWindow.WindowState == WindowState.Minimized)
                {
                    m_UserManualWindow.WindowState = WindowState.Normal;
                }
                m_UserManualWindow.Show();
                m_UserManualWindow.Activate();
            }
        }
        /// <summary>
        /// Only drops the reference to the back-test list window, so the next OpenHisWindow creates
        /// a new one.
        /// </summary>
        public static void CloseHisWindow()
        {
            m_StrategyBackTestListWindow = null;
        }
        public static void OpenHisWindow()
        {
            if (m_StrategyBackTestListWindow == null)
            {
                m_StrategyBackTestListWindow = new StrategyBackTestListWindow()
                {
                    Owner = IuvContext.MainWidow
                };
                m_StrategyBackTestListWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                m_StrategyBackTestListWindow.Show();
            }
            else
            {
                if (m_StrategyBackTestListWindow.WindowState == WindowState.Minimized)
                {
                    m_StrategyBackTestListWindow.WindowState = WindowState.Normal;
                }
                m_StrategyBackTestListWindow.Show();
                m_StrategyBackTestListWindow.Activate();
            }
        }
        /// <summary>
        /// Closes all detail windows and the list, graph and manual windows, and resets their
        /// references to null. The stock chart is closed only when flag is true; otherwise it is
        /// hidden and kept for reuse by OpenStockQuoteKChart.
        /// </summary>
        public static void ClearPopWindow(bool flag = false)
        {
            // Walking the list from the end keeps the index valid if closing a window removes it
            // from this list. Clear then empties the list whatever the close handlers did.
            for (int i = m_PopStrategyBackTestDetailWindow.Count - 1; i >= 0; i--)
            {
                m_PopStrategyBackTestDetailWindow[i].Close();
            }
            m_PopStrategyBackTestDetailWindow.Clear();

            if (m_StrategyBackTestListWindow != null)
            {
                m_StrategyBackTestListWindow.Close();
                m_StrategyBackTestListWindow = null;
            }
            if (m_TradeGraphWindow != null)
            {
                m_TradeGraphWindow.Close();
                m_TradeGraphWindow = null;
            }
            if (m_UserManualWindow != null)
            {
                m_UserManualWindow.Close();
                m_UserManualWindow = null;
            }
            if (m_StockQuoteKChart != null)
            {
                if (flag)
                {
                    // bClose is set before Close is called, so the chart's closing code can tell
                    // this close apart from other closes.
                    m_StockQuoteKChart.bClose = true;
                    m_StockQuoteKChart.Close();
                    m_StockQuoteKChart = null;
                }
                else
                {
                    m_StockQuoteKChart.Hide();
                }

            }
        }
        /// <summary>
        /// Adds without checking the cap or duplicates, so callers use IsCanAddPopWindow first.
        /// </summary>
        public static void AddPopWindow(PopStrategyBackTestDetail pop)
        {
            m_PopStrategyBackTestDetailWindow.Add(pop);
        }
        /// <summary>
        /// Example: with a cap of 3, two open windows returns true and three returns false. A cap
        /// of 0 always returns true.
        /// </summary>
        public static bool IsCanAddPopWindow()
        {
            if (m_StrategyKeyInt == 0)
            {
                return true;
            }
            else if (m_PopStrategyBackTestDetailWindow.Count >= m_StrategyKeyInt)
            {
                return false;
            }
            return true;
        }
        public static void DelPopWindow(PopStrategyBackTestDetail pop)
        {
            // Returning right after Remove matters: going on with the foreach after changing the
            // list would make the enumerator throw. Only the first matching entry is removed.
            foreach (var item in m_PopStrategyBackTestDetailWindow)
            {
                if (item == pop)
                {
                    m_PopStrategyBackTestDetailWindow.Remove(pop);
                    return;
                }
            }
        }



        /// <summary>
        /// 注册消息
        /// </summary>
        /// <param name="symbol"></param>
        public static void RegisterPublish(object symbol)
        {
            // The pending flag is set even when the symbol is already registered, so each call
            // forces a replay on the next Publish.
            lock (_object)
            {
                m_forbidReNotify = true;
                if (!m_ViewModelMessageCenterDictionary.ContainsKey(symbol))
                {
                    m_ViewModelMessageCenterDictionary.Add(symbol, CreateOperationAggregate(symbol));
                }
            }
        }
        /// <summary>
        /// 发布消息
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="operation"></param>
        /// <param name="message"></param>
        public static void Publish(object symbol, AIRobotOperation operation, object message)
        {
            // A null symbol is silently ignored. A symbol that was never registered gets an
            // aggregate created on demand, before the replay, so its stored observers hear this
            // message.
            if (symbol == null)
            {
                return;
            }
            // The aggregate is looked up or created before the replay, and the message is sent
            // only after it, so observers stored for this symbol are attached by the time Publish
            // runs.
            OperationAggregate<object> aggregate = GetOrCreateAggregate(symbol);
            ReNotifyObservers();
            aggregate.Publish(operation, message);
        }
        /// <summary>
        /// 发布消息
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="message"></param>
        public static void Publish(object symbol, object message)
        {
            // Same path as the other overload, but the message is always sent with
            // AIRobotOperation.None.
            if (symbol == null)
            {
                return;
            }
            OperationAggregate<object> aggregate = GetOrCreateAggregate(symbol);
            ReNotifyObservers();
            aggregate.Publish(AIRobotOperation.None, message);
        }
        /// <summary>
        /// 订阅消息
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="ob"></param>
        public static void AddObserver(object symbol, NotifyEventHandler ob)
        {
            // The handler is only stored here and is not attached to any aggregate; it starts
            // receiving after the next Publish replays m_EventObserver. Adding the same handler
            // twice stores it twice.
            m_forbidReNotify = true;
            if (m_EventObserver == null)
            {
                m_EventObserver = new Dictionary<object, List<NotifyEventHandler>>();
            }
            if (!m_EventObserver.ContainsKey(symbol))
            {
                m_EventObserver.Add(symbol, new List<NotifyEventHandler>());
            }
            m_EventObserver[symbol].Add(ob);
        }
        /// <summary>
        /// 撤销订阅消息
        /// </summary>
        /// <param name="ob"></param>
        public static void RemoveObserver(NotifyEventHandler ob)
        {
            // Detaches the handler from every aggregate, whatever symbol it was added for, and drops
            // it from the stored observers so a later replay does not attach it again.
            if (m_EventObserver != null)
            {
                foreach (var oItem in m_EventObserver.Values)
                {
                    oItem.RemoveAll(a => a == ob);
                }
            }
            // Stored observers are already pruned above, so with no aggregates there is nothing
            // more to detach.
            if (m_ViewModelMessageCenterDictionary == null || m_ViewModelMessageCenterDictionary.Count <= 0)
            {
                return;
            }
            foreach (var item in m_ViewModelMessageCenterDictionary.Keys)
            {
                m_ViewModelMessageCenterDictionary[item].RemoveObserver(ob);
            }
        }
    }
}
