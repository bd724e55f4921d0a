using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using IUV.Core;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// 回测持仓明细表
    /// </summary>
    public class BackTestHoldingDetailGridEx : ComponentBase
    {
        /// <summary>
        /// 数据源依赖属性
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(ObservableCollection<HoldingDetailModel>), typeof(BackTestHoldingDetailGridEx));

        static BackTestHoldingDetailGridEx()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BackTestHoldingDetailGridEx),
                new FrameworkPropertyMetadata(typeof(BackTestHoldingDetailGridEx)));
        }

        /// <summary>
        /// 数据源（由 BacktestingDetail 设置）
        /// </summary>
        [Description("DataSource")]
        [Browsable(true)]
        public ObservableCollection<HoldingDetailModel> DataSource
        {
            get { return (ObservableCollection<HoldingDetailModel>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }
    }
}
