using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using IUV.Core;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// 回测交易明细表
    /// </summary>
    public class BackTestTradeDetailGridEx : ComponentBase
    {
        /// <summary>
        /// 数据源依赖属性
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(ObservableCollection<TradeDetailModel>), typeof(BackTestTradeDetailGridEx));

        static BackTestTradeDetailGridEx()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BackTestTradeDetailGridEx),
                new FrameworkPropertyMetadata(typeof(BackTestTradeDetailGridEx)));
        }

        /// <summary>
        /// 数据源（由 BacktestingDetail 设置）
        /// </summary>
        [Description("DataSource")]
        [Browsable(true)]
        public ObservableCollection<TradeDetailModel> DataSource
        {
            get { return (ObservableCollection<TradeDetailModel>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }
    }
}
