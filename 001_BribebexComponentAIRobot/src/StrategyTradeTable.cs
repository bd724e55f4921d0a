/*
 * A templated WPF control that hosts a tab control of trade detail grids and exchanges messages
 * with the AI robot context. Applying the template finds the parts, shows or hides the new-share
 * tab from configuration, registers the query channel and adds a trade observer. Each real tab
 * change publishes a query keyword picked by the tab index. Trade notifications keep the current
 * code, which the graph command opens in a chart window. Dispose removes the observer.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;using System.Windows.Controls.Primitives;using System.Windows.Input;using HSUCF.WPF.Controls;using HSUCF.WPF.Core;
using IUV.Core;
using Bribebex.Engine.AIRobot;
namespace Bribebex.Component.AIRobot
{
    
    [TemplatePart(Name = "Part_FundDetail", Type = typeof(FundDetailGrid))]
    [TemplatePart(Name = "Part_EntrustDetail", Type = typeof(EntrustDetailPaginationGrid))]
    [TemplatePart(Name = "PART_TabControl", Type = typeof(HsTabControl))]
    [TemplatePart(Name = "Part_BusinessDetail", Type = typeof(BusinessDetailPaginationGrid))]
    [TemplatePart(Name = "Part_PositionDetail", Type = typeof(PositionDetailPaginationGrid))]
    [TemplatePart(Name = "Part_StrategyTradeLog", Type = typeof(StrategyTradeLogGrid))]
    public class StrategyTradeTable:ComponentBase
    {
        private HsTabControl Part_TabControl;
        private StrategyTradeLogGrid logGrid;
        /// <summary>
        /// Found under the name Part_NewStockDetail, and disposed by Dispose when present.
        /// </summary>
        private NewStockDetailGrid NewStockDetail;
        //新股统购
        private TabItem NewStockBuy;
        /// <summary>
        /// Index of the last tab that triggered a query; the constructor sets it to -1.
        /// </summary>
        private int SelectIndex;
        /// <summary>
        /// Last code received with a Trade notification; null until one arrives, or when the
        /// notification object is not a string.
        /// </summary>
        private string CurrentCode;

        [Browsable(true)]
        [Description("曲线按钮")]
        public ICommand GraphCommand
        {
            get { return (ICommand)GetValue(GraphCommandProperty); }
            set { SetValue(GraphCommandProperty, value); }
        }

        /// <summary>
        /// A dependency property, so the template can bind a button to the command; OnApplyTemplate
        /// assigns it.
        /// </summary>
        public static readonly DependencyProperty GraphCommandProperty =
            DependencyProperty.Register("GraphCommand", typeof(ICommand), typeof(StrategyTradeTable));
        static StrategyTradeTable()
        {
            // Makes the control take its default template from the style keyed to this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StrategyTradeTable), new FrameworkPropertyMetadata(typeof(StrategyTradeTable)));
        }

        /// <summary>
        /// Only the log grid and the new-share grid are disposed here; either may be null when the
        /// template did not supply it. The trade observer is removed from the context.
        /// </summary>
        public void Dispose()
        {
            
                AIRobotContext.RemoveObserver(NotifyEvent);
                logGrid?.Dispose();
                NewStockDetail?.Dispose();
           
        }

        public override void OnApplyTemplate()
        {
            
            base.OnApplyTemplate();

            #region 子控件赋值

            Part_TabControl =  GetTemplateChild("PART_TabControl") as HsTabControl;
            logGrid= GetTemplateChild("Part_StrategyTradeLog") as StrategyTradeLogGrid;
            NewStockDetail = GetTemplateChild("Part_NewStockDetail") as NewStockDetailGrid;
            
            #endregion
            #region 隐藏新股统购
            NewStockBuy = GetTemplateChild("Part_NewStockBuy") as TabItem;
            if (NewStockBuy!=null)
            {
                // The tab is collapsed when the configuration item is missing or its value is "N";
                // any other value makes it visible.
                var f = AIRobotStatic.Config.AIRobotConfig.GetItem("允许新股统购");
                if (f==null)
                {
                    NewStockBuy.Visibility = Visibility.Collapsed;
                }
                else if(f.Value== "N")
                {
                    NewStockBuy.Visibility = Visibility.Collapsed;
                }
                else
                {
                    NewStockBuy.Visibility = Visibility.Visible;
                }
            }
           

            #endregion
            ((Selector)Part_TabControl).SelectionChanged += new SelectionChangedEventHandler(OnSelectionChanged);

            // The query channel is registered here, before a tab change can call Publish on it in
            // ProcessViewChange.
            AIRobotContext.RegisterPublish(AIRobotPanel.AITradeQuery);
            // This observer is removed again in Dispose.
            AIRobotContext.AddObserver(AIRobotPanel.AIRobotTrade, NotifyEvent);
            GraphCommand = new RelayCommand(OnGraph);
        }

        private void NotifyEvent(AIRobotOperation operation, object obj)
        {
            // Other operations are ignored, so CurrentCode changes only on trade notifications.
            if (operation == AIRobotOperation.Trade)
            {
                string code = obj as string;
                if (CurrentCode != code)
                {
                    CurrentCode = code;
                }
            }
        }

        /// <summary>
        /// The case index follows the tab order, so reordering the tabs needs the cases reordered
        /// too. For example, index 2 publishes "成交", and index 4 or any index not listed falls to
        /// "资金".
        /// </summary>
        private void ProcessViewChange(int selectIndex)
        {
            //注意顺序
            switch (selectIndex)
            {
                case 0:
                    AIRobotContext.Publish(AIRobotPanel.AITradeQuery, AIRobotOperation.Query, "持仓");
                    break;

                case 1:
                    AIRobotContext.Publish(AIRobotPanel.AITradeQuery, AIRobotOperation.Query, "委托");
                    break;

                case 2:
                    AIRobotContext.Publish(AIRobotPanel.AITradeQuery, AIRobotOperation.Query, "成交");
                    break;
                case 3:
                    AIRobotContext.Publish(AIRobotPanel.AITradeQuery, AIRobotOperation.Query, "日志");
                    break;
                default:
                    AIRobotContext.Publish(AIRobotPanel.AITradeQuery, AIRobotOperation.Query, "资金");
                    break;
            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            HsTabControl tgTabCtrl = sender as HsTabControl;

            // Marking the event handled stops it from bubbling further.
            e.Handled = true;
            // Selection events that bubble up from child selectors inside a tab also reach this
            // handler, with the tab control as sender and its index unchanged. This check drops
            // them, so only a real tab switch sends a query.
            if (SelectIndex == tgTabCtrl.SelectedIndex)
                return;
            
            SelectIndex = tgTabCtrl.SelectedIndex;
            ProcessViewChange(tgTabCtrl.SelectedIndex);
        }
        public StrategyTradeTable()
        {
            
            // Starting at -1 means a first selection of index 0 does not look like "no change" and
            // still sends its query.
            SelectIndex = -1;
            
        }

        private void OnGraph()
        {
            // Without a code there is nothing to chart, so the user gets a warning instead.
            if (CurrentCode != null)
            {
                AIRobotContext.OpenGraphWindow(CurrentCode);
            }
            else
            {
                HsMessageBox.Show("交易代码不能为空", "警告");
            }
        }
    }
}
