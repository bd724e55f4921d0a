/*
 * Represents one key/value line of a result list and chooses its text colour. When UseUpDownColor
 * is set, Foreground parses Value as a number and returns red for positive, green for negative and
 * black otherwise. Foreground has no backing field and is computed on every read. Setting Value or
 * UseUpDownColor raises PropertyChanged with a null name, which makes WPF re-read Foreground as
 * well.
 */
using System;
using System.Windows.Media;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// 明细数据结果模型
    /// </summary>
    public class ResultModel : ModelBase
    {
        /// <summary>
        /// Created once and shared by every instance, so rows reuse the same three brush objects.
        /// </summary>
        private static readonly Brush redBrush = new SolidColorBrush(Colors.Red);
        private static readonly Brush greenBrush = new SolidColorBrush(Colors.Green);
        private static readonly Brush blackBrush = new SolidColorBrush(Colors.Black);

        private string key;
        private string value;
        private bool useUpDownColor;

        /// <summary>
        /// 构造结果模型
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <param name="useUpDownColor">是否使用上涨下跌配色</param>
        public ResultModel(string key, string value, bool useUpDownColor)
        {
            Key = key;
            Value = value;
            UseUpDownColor = useUpDownColor;
        }

        /// <summary>
        /// 获取或设置键
        /// </summary>
        public string Key
        {
            get { return key; }
            set { SetProperty(ref key, value); }
        }
        /// <summary>
        /// 获取或设置值
        /// </summary>
        public string Value
        {
            get { return value; }
            set { SetProperty(ref this.value, value); }
        }
        /// <summary>
        /// 获取或设置是否使用上涨下跌配色
        /// </summary>
        public bool UseUpDownColor
        {
            get { return useUpDownColor; }
            set { SetProperty(ref this.useUpDownColor, value); }
        }
        /// <summary>
        /// 获取前景色
        /// </summary>
        public Brush Foreground
        {
            get
            {
                if (UseUpDownColor)
                {
                    decimal val;
                    // TrimEnd removes every trailing percent sign, and TryParse then uses the
                    // current culture. For example, "-3.5%" parses to -3.5 and gives green. Text
                    // that does not parse, such as "N/A", falls through to black.
                    if (decimal.TryParse(Value.TrimEnd('%'), out val))
                    {
                        if (val > 0)
                        {
                            return redBrush;
                        }
                        if (val < 0)
                        {
                            return greenBrush;
                        }
                        // Zero, including "0.00%", is shown in black.
                        return blackBrush;
                    }
                }
                return blackBrush;
            }
        }
    }
}
