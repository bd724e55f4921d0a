/*
 * Drives a WPF panel that starts and stops a strategy trade through a remote API and keeps its
 * frequency box, buttons, progress ring and prompt in step with the trade status the server
 * reports. OnApplyTemplate looks up the template parts, registers the panel as a publisher,
 * subscribes to strategy and fund-allocation changes, and starts a one-shot timer whose callback
 * polls the status and re-arms itself after each UI update. Start and stop make their blocking API
 * calls on new threads and apply the results through the Dispatcher. The trade id in strStockId is
 * shared by polling, start and stop, and each change to it is published to the other panels.
 */
using HSUCF.WPF.Controls;
using HSUCF.WPF.Core;
using Bribebex.Engine.AIRobot;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Bribebex.Component.AIRobot
{
    [TemplatePart(Name = "PART_btnStartTrade", Type = typeof(HsButton))]
    [TemplatePart(Name = "PART_cboFrequencySet", Type = typeof(ComboBox))]
    [TemplatePart(Name = "PART_btnStopTrade", Type = typeof(HsButton))]
    [TemplatePart(Name = "PART_PromptProgressRing", Type = typeof(HsProgressRing))]
    public class AIRobotTrade : IUV.Core.ComponentBase
    {
        #region  DependencyProperty
        /// <summary>
        /// 开始交易
        /// </summary>
        public static readonly DependencyProperty StartTradeCommandProperty =
          DependencyProperty.Register("StartTradeCommand", typeof(ICommand), typeof(AIRobotTrade));
        [System.ComponentModel.Description("开始交易按钮")]
        [System.ComponentModel.Browsable(true)]
        public ICommand StartTradeCommand
        {
            get
            {
                return (ICommand)GetValue(StartTradeCommandProperty);
            }
            set
            {
                SetValue(StartTradeCommandProperty, value);
            }
        }

        /// <summary>
        /// 停止交易
        /// </summary>
        public static readonly DependencyProperty StopTradeCommandProperty =
          DependencyProperty.Register("StopTradeCommand", typeof(ICommand), typeof(AIRobotTrade));
        [System.ComponentModel.Description("停止交易按钮")]
        [System.ComponentModel.Browsable(true)]
        public ICommand StopTradeCommand
        {
            get
            {
                return (ICommand)GetValue(StopTradeCommandProperty);
            }
            set
            {
                SetValue(StopTradeCommandProperty, value);
            }
        }

        /// <summary>
        /// 提示
        /// </summary>
        public static readonly DependencyProperty TradePromptProperty =
           DependencyProperty.Register("TradePrompt", typeof(string), typeof(AIRobotTrade), new PropertyMetadata(""));
        /// <summary>
        /// 提示
        /// </summary>
        [System.ComponentModel.Description("提示信息")]
        [System.ComponentModel.Browsable(true)]
        public string TradePrompt
        {
            get
            {
                return (string)GetValue(TradePromptProperty);
            }
            set
            {
                SetValue(TradePromptProperty, value);
            }
        }
        #endregion
        /// <summary>
        /// 交易编号
        /// </summary>
        private String strStockId = null;


        #region 控件

        ComboBox cboFrequencySet;
        HsButton btnStartTrade;
        HsButton btnStopTrade;
        HsProgressRing PromptProgressRing;
        #endregion

        /// <summary>
        /// This is a one-shot timer. Each Change call schedules a single callback with no period,
        /// so another poll happens only when RestartTradeInfoTimer re-arms it.
        /// </summary>
        Timer timerGetStrategyTradeInfo;
        /// <summary>
        /// 策略数据
        /// </summary>
        private CustomStrategyVm CustomStrategy = null;

        /// <summary>
        /// 策略资金分配是否开启
        /// </summary>
        private bool? StrategyGridEnable = true;

        static AIRobotTrade()
        {
            // Points the default style key at this type so the control uses the theme style that
            // supplies the PART_ template elements.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AIRobotTrade), new FrameworkPropertyMetadata(typeof(AIRobotTrade)));
        }

        private void LoadCachedStrategy()
        {
            // Reads the strategy saved under the TradeStrategy key. When a value exists it becomes
            // a checked custom strategy, so it takes precedence over fund allocation in
            // StartTradeCommandCore.
            var item = AIRobotContext.GetUserConfig("TradeStrategy", true);
            if (item.Value != null)
            {
                CustomStrategy = new CustomStrategyVm() { Id = item.Value, CustomStrategyName = item.Name, IsChecked = true };
            }
        }
        void OnCustomStrategyChanged(AIRobotOperation operation, object data)
        {
            // Only Change operations are handled. A payload that is not a CustomStrategyVm sets
            // the field to null, and starting then falls back to fund allocation.
            if (AIRobotOperation.Change == operation)
            {
                CustomStrategy = data as CustomStrategyVm;
            }
        }
        void OnStrategyGridChanged(AIRobotOperation operation, object data)
        {
            if (AIRobotOperation.Change == operation)
            {
                StrategyGridEnable = data as Boolean?;
            }
        }
        //定时获取策略交易状态信息
        private void RestartTradeInfoTimer(int iTime = 60000)
        {
            // The value is a delay in milliseconds before the next single poll: 60000 waits one
            // minute, 0 polls at once, and -1 (Timeout.Infinite) pauses polling. The null check
            // makes calls after Dispose do nothing.
            timerGetStrategyTradeInfo?.Change(iTime, Timeout.Infinite);
        }
        void GetStrategyTradeInfo(object obj)
        {
            // Runs on a thread-pool thread from the timer, so the blocking API call stays off the
            // UI thread and only the control updates go to the Dispatcher.
            var ret = AIRobotStatic.Api.GetStrategyTradeInfo();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ret.ErrorNo == 0)
                {
                    StrategyTradeInfo info = ret.Result;
                    // A running trade locks the frequency box and the start button and leaves only
                    // stop enabled. The server frequency maps back to the items set in
                    // OnApplyTemplate: "high" selects index 0 and any other value selects index 1.
                    if (info.trade_status == StrategyTradeStatus.Runing)
                    {
                        cboFrequencySet.IsEnabled = false;
                        btnStartTrade.IsEnabled = false;
                        btnStopTrade.IsEnabled = true;
                        if (info.frequency == "high")
                            cboFrequencySet.SelectedIndex = 0;
                        else
                            cboFrequencySet.SelectedIndex = 1;
                        PromptProgressRing.IsActive = true;
                        TradePrompt = "Strategy trading is running...";
                        // Publishing only when the id differs keeps a trade that stays running
                        // from being announced on every poll.
                        if (strStockId != info.trade_id)
                        {
                            strStockId = info.trade_id;
                            AIRobotContext.Publish(AIRobotPanel.AIRobotTrade, AIRobotOperation.Trade, strStockId);
                        }
                    }
                    else
                    {
                        cboFrequencySet.IsEnabled = true;
                        btnStartTrade.IsEnabled = true;
                        btnStopTrade.IsEnabled = false;
                        TradePrompt = "";
                        PromptProgressRing.IsActive = false;
                        // The trade this panel knew of is no longer running. The graph window is
                        // closed and null is published once. strStockId then stays null, so later
                        // polls publish nothing.
                        if (strStockId != null)
                        {
                            strStockId = null;
                            AIRobotContext.CloseGraphWindow(true);
                            AIRobotContext.Publish(AIRobotPanel.AIRobotTrade, AIRobotOperation.Trade, strStockId);
                        }
                    }
                }
                else
                {
                    // On an API error every control is locked and the error text is shown. Stop is
                    // re-enabled while a trade id is known, so a known trade can still be stopped.
                    cboFrequencySet.IsEnabled = false;
                    btnStartTrade.IsEnabled = false;
                    btnStopTrade.IsEnabled = false;
                    TradePrompt = ret.ErrorInfo;
                    PromptProgressRing.IsActive = false;
                    if (strStockId != null)
                    {
                        btnStopTrade.IsEnabled = true;
                    }
                }
                // Re-arming only after the UI update keeps polls from overlapping. The next poll
                // starts 60 s after this result has been applied.
                RestartTradeInfoTimer();
            }));
        }
        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
            // Disposing the timer stops further polls. Setting the field to null turns later
            // RestartTradeInfoTimer calls into no-ops.
            timerGetStrategyTradeInfo?.Dispose();
            timerGetStrategyTradeInfo = null;
            // The observers added in OnApplyTemplate are removed, so the context no longer calls
            // this panel.
            AIRobotContext.RemoveObserver(OnCustomStrategyChanged);
            AIRobotContext.RemoveObserver(OnStrategyGridChanged);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            LoadCachedStrategy();//获取缓存策略

            // Registers the AIRobotTrade publisher before the timer is created, so it is in place
            // before polling can publish anything.
            AIRobotContext.RegisterPublish(AIRobotPanel.AIRobotTrade);

            cboFrequencySet = GetTemplateChild("PART_cboFrequencySet") as ComboBox;
            if (cboFrequencySet != null)
            {
                // StartTradeCommandCore compares these exact strings to choose "high" or "low".
                // Low frequency stays selected until a poll reports a running trade.
                cboFrequencySet.ItemsSource = new List<string>() { "High frequency", "Low frequency" };
                cboFrequencySet.SelectedIndex = 1;
            }

            btnStartTrade = GetTemplateChild("PART_btnStartTrade") as HsButton;
            btnStopTrade = GetTemplateChild("PART_btnStopTrade") as HsButton;
            PromptProgressRing = GetTemplateChild("PART_PromptProgressRing") as HsProgressRing;

            AIRobotContext.AddObserver(AIRobotPanel.CustomStrategy, OnCustomStrategyChanged);
            AIRobotContext.AddObserver(AIRobotPanel.StrategyGrid, OnStrategyGridChanged);

            // Any timer from an earlier template application is disposed first, so only one poll
            // loop runs. The new timer is created dormant and first fires after one second.
            timerGetStrategyTradeInfo?.Dispose();
            timerGetStrategyTradeInfo = new Timer(GetStrategyTradeInfo, null, Timeout.Infinite, Timeout.Infinite);
            timerGetStrategyTradeInfo.Change(1000, Timeout.Infinite);
            // The commands are created here, so both stay null until the template is applied.
            StartTradeCommand = new RelayCommand<object>(StartTradeCommandCore);
            StopTradeCommand = new RelayCommand(StopTradeCommandCore);
        }
        private void StartTradeCommandCore(object arg)
        {
            // strItems stays null until a checked risk element is appended. That is how the
            // risk-control line is left out when no element is checked.
            string strItems = null, strCondition = null, strId = null, title = null;
            List<Bribebex.Engine.AIRobot.TradeFactorKeyValue> listParam = new List<TradeFactorKeyValue>();
            // A checked custom strategy takes precedence; otherwise the fund allocation conditions
            // are used, unless fund allocation is switched off, and strId stays null.
            if (CustomStrategy != null && CustomStrategy.IsChecked)
            {
                title = "Start strategy";
                strId = CustomStrategy.Id;
                strCondition = $"确定启动策略：【{CustomStrategy.CustomStrategyName}】({cboFrequencySet.SelectedValue}模式)\r\n";
                // Every risk element is sent, unchecked ones as "0", so the server receives the
                // full set of keys, under the risk field names (risk_maN_up is sent as indus_maN_up).
                foreach (var element in AIRobotContext.RemoveRiskElementCollection)
                {
                    TradeFactorKeyValue trade = new TradeFactorKeyValue();
                    trade.Key = element.ElementKey.Replace("risk_", "indus_");
                    if (element.IsChecked)
                    {
                        strItems += (element.ElementValue + "；");
                        trade.Value = "1";
                    }
                    else
                    {
                        trade.Value = "0";
                    }
                    listParam.Add(trade);
                }
                if (strItems != null)
                {
                    strCondition += $"本策略开启以下风控项；{strItems}\r\n";
                }
            }
            //设置了策略资金分配
            else
            {
                // With fund allocation switched off there is nothing to start.
                if (StrategyGridEnable == false)
                {
                    title = "Start fund allocation (disabled)";
                    HsMessageBox.Show("Fund allocation is switched off.", title);
                    return;
                }
                else
                    title = "Start fund allocation";
                var collection = AIRobotContext.StrategyFundAllotCollection;
                strCondition = $"确定启动【策略资金分配】({cboFrequencySet.SelectedValue}模式，以下条件将同时生效[满足1个即可被使用或者停用]：\r\n";
                int count = collection.Count;
                for (int i = 0; i < count; i++)
                {
                    var item = collection[i];
                    // Items numbered 2 to 5 must be checked. If any of them is not, the user can
                    // publish FundAllotAllCheck to have them checked, but either way nothing
                    // starts and start must be pressed again.
                    if (item.AllotNo == ("2") || item.AllotNo == ("3") || item.AllotNo == ("4") || item.AllotNo == ("5"))//行情、交易、资产剔除，字段必须勾选
                    {
                        if (!item.IsChecked)
                        {
                            MessageBoxResult result = HsMessageBox.Show("Required conditions are not checked. Check them all?", title, MessageBoxButton.OKCancel);
                            if (result == MessageBoxResult.OK)
                            {
                                AIRobotContext.Publish(AIRobotPanel.AIRobotTrade, AIRobotOperation.FundAllotAllCheck, null);
                            }
                            return;
                        }
                    }
                    var param = new TradeFactorKeyValue();
                    param.Key = item.AllotKey;
                    if (item.IsChecked)
                    {
                        // The number is the item's position plus one, so unchecked items leave
                        // gaps. For example, with only items 1 and 3 checked, the text lists "1."
                        // and "3.".
                        strCondition += (i + 1) + ". 如果" + item.AllotCondition + item.AllotValue + item.AllotUnit + "；\r\n";
                        param.Value = item.AllotValue.ToString();
                    }
                    else
                    {
                        // An unchecked item still sends its key, with the default decimal value,
                        // so every allocation key reaches the server.
                        param.Value = AIRobotStatic.default_value_decimal.ToString();
                    }
                    listParam.Add(param);
                }
            }

            strCondition = strCondition + "红利再投" + "。";
            // Nothing is sent unless the user confirms the assembled summary with OK.
            MessageBoxResult result1 = HsMessageBox.Show(strCondition, title, MessageBoxButton.OKCancel);
            if (result1 != MessageBoxResult.OK)
            {
                return;
            }
            string cboFrequency = null;
            // Maps the display text back to the API value. Any other selection leaves cboFrequency
            // null.
            if ((string)cboFrequencySet.SelectedValue == "High frequency")
            {
                cboFrequency = "high";
            }
            if ((string)cboFrequencySet.SelectedValue == "Low frequency")
            {
                cboFrequency = "low";
            }
            PromptProgressRing.IsActive = true;
            cboFrequencySet.IsEnabled = false;
            btnStartTrade.IsEnabled = false;
            TradePrompt = "Starting strategy trading...";
            // Polling is paused while the start request runs, so a poll cannot re-enable the start
            // controls midway. The result handler restarts polling with 0 for an immediate status
            // check.
            RestartTradeInfoTimer(-1);
            Thread thread = new Thread(() =>
            {
                var ret = AIRobotStatic.Api.StrategyTradeStart(cboFrequency, strId, listParam);
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (ret.ErrorNo == 0)
                    {
                        // The new trade id is stored before the next poll, so that poll sees the
                        // same id and does not publish it a second time.
                        strStockId = ret.Result.trade_id;
                        cboFrequencySet.IsEnabled = false;
                        btnStartTrade.IsEnabled = false;
                        btnStopTrade.IsEnabled = true;
                        PromptProgressRing.IsActive = true;
                        TradePrompt = "Strategy trading is running...";
                        AIRobotContext.Publish(AIRobotPanel.AIRobotTrade, AIRobotOperation.Trade, strStockId);
                    }
                    else
                    {
                        TradePrompt = "";
                        PromptProgressRing.IsActive = false;
                        HsMessageBox.Show("Failed to start strategy trading: " + ret.ErrorInfo, "Prompt");
                        cboFrequencySet.IsEnabled = true;
                        btnStartTrade.IsEnabled = true;
                    }
                    RestartTradeInfoTimer(0);
                }));
            });
            thread.Start();
        }
        private void StopTradeCommandCore()
        {
            TradePrompt = "Stopping strategy trading...";
            // Stop is disabled at once to block repeat clicks. Start stays disabled until the stop
            // result arrives.
            btnStopTrade.IsEnabled = false;
            Thread thread = new Thread(StopTrade);
            thread.Start();
        }
        void StopTrade()
        {
            // Sends the id held when this thread runs. If no trade is known, that id is null.
            var ret = AIRobotStatic.Api.StrategyTradeStop(strStockId);
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ret.ErrorNo == 0)
                {
                    // Success matches the poll's not-running branch: controls are unlocked, the
                    // graph window is closed and null is published, while polling continues on its
                    // existing schedule.
                    cboFrequencySet.IsEnabled = true;
                    btnStartTrade.IsEnabled = true;
                    btnStopTrade.IsEnabled = false;
                    TradePrompt = "";
                    PromptProgressRing.IsActive = false;
                    if (strStockId != null)
                    {
                        strStockId = null;
                        AIRobotContext.CloseGraphWindow(true);
                        AIRobotContext.Publish(AIRobotPanel.AIRobotTrade, AIRobotOperation.Trade, strStockId);
                    }
                }
                else
                {
                    // On failure the trade is treated as still running, and an immediate poll
                    // brings the controls in line with the status the server reports.
                    TradePrompt = "Strategy trading is running...";
                    HsMessageBox.Show("Failed to stop strategy trading: " + ret.ErrorInfo, "Prompt");
                    btnStopTrade.IsEnabled = true;
                    RestartTradeInfoTimer(0);
                }
            }));
        }
    }
}
