using HSUCF.WPF.Core;
namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// 策略对象
    /// </summary>
    public class StrategyViewModel : ViewModelBase
    {
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked { get { return GetValue(() => IsChecked); } set { SetValue(() => IsChecked, value); } }
        /// <summary>
        /// ID
        /// </summary>
        public string ID { get { return GetValue(() => ID); } set { SetValue(() => ID, value); } }
        /// <summary>
        /// 编号
        /// </summary>
        public string StrategyID { get { return GetValue(() => StrategyID); } set { SetValue(() => StrategyID, value); } }
        /// <summary>
        /// 名称
        /// </summary>
        public string StrategyName { get { return GetValue(() => StrategyName); } set { SetValue(() => StrategyName, value); } }
    }
}
