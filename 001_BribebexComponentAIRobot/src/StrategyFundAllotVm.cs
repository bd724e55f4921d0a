/*
 * The view model for one row of the fund-allotment table. Each property stores its value through
 * the base class's GetValue and SetValue, keyed by a lambda naming that same property. The getter
 * and setter therefore share one value.
 */
using HSUCF.WPF.Core;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// 资金分配表（StrategyFundAllotTable）的一行：一个可勾选的委托参数
    /// </summary>
    public class StrategyFundAllotVm : ViewModelBase
    {
        /// <summary>
        /// 是否勾选
        /// </summary>
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        /// <summary>
        /// 配置中的序号（属性 No）
        /// </summary>
        public string AllotNo
        {
            // Kept as text, exactly as the configuration gives it.
            get { return GetValue(() => AllotNo); }
            set { SetValue(() => AllotNo, value); }
        }

        /// <summary>
        /// 参数键（如 buy_refer_ratio）
        /// </summary>
        public string AllotKey
        {
            get { return GetValue(() => AllotKey); }
            set { SetValue(() => AllotKey, value); }
        }

        /// <summary>
        /// 参数值
        /// </summary>
        public decimal AllotValue
        {
            // A decimal, so a value such as 2.5 keeps its exact digits. Its unit is held
            // separately in AllotUnit.
            get { return GetValue(() => AllotValue); }
            set { SetValue(() => AllotValue, value); }
        }

        /// <summary>
        /// 参数显示名称
        /// </summary>
        public string AllotCondition
        {
            get { return GetValue(() => AllotCondition); }
            set { SetValue(() => AllotCondition, value); }
        }

        /// <summary>
        /// 参数单位
        /// </summary>
        public string AllotUnit
        {
            get { return GetValue(() => AllotUnit); }
            set { SetValue(() => AllotUnit, value); }
        }
    }
}
