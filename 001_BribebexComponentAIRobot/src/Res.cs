/*
 * Fixed interface text held in a single shared object. The private constructor leaves Instance as
 * the only way to reach the values. Every property is get-only with an initializer, so the text
 * cannot change at run time. Entries containing {0} are templates with a slot for one value, such
 * as a threshold or a parameter. Entries without {0} are complete labels.
 */
namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// 界面文字资源（取值与 CombinStrategyTable 中相同行的文字一致）
    /// </summary>
    public sealed class Res
    {
        /// <summary>
        /// 唯一实例
        /// </summary>
        public static Res Instance { get; } = new Res();

        /// <summary>
        /// Private, so no other instance can be created, and Instance is built once when the type
        /// is initialized.
        /// </summary>
        private Res()
        {
        }

        #region 策略选择明细类型
        /// <summary>
        /// 策略组合中的各个对象
        /// </summary>
        public string 策略 { get; } = "exChang";

        /// <summary>
        /// 模型
        /// </summary>
        public string 不更新平仓线 { get; } = "News";
        #endregion

        #region 选股条件
        /// <summary>
        /// {0} takes the threshold. For example, filling it with 1.5 gives "市净率1.5倍以上".
        /// </summary>
        public string PB郑莹毫XX郯莹吨莹吨吨毫 { get; } = "市净率{0}倍以上";
        public string PB郑莹毫XX郯莹吨莹吨吨8 { get; } = "市净率{0}倍以下";
        public string PE郑莹毫XX郯莹吨莹吨吨毫 { get; } = "市盈率{0}倍以上";
        public string PE郑莹毫XX郯莹吨莹吨吨8 { get; } = "市盈率{0}倍以下";
        /// <summary>
        /// These values are in units of 亿, so filling {0} with 50 gives "总市值50亿以上".
        /// </summary>
        public string 市值毫XX郯莹吨莹吨吨毫 { get; } = "总市值{0}亿以上";
        public string 市值毫XX郯莹吨莹吨吨8 { get; } = "总市值{0}亿以下";
        public string 股息率大于X毫X { get; } = "分红比例{0}%以上";
        public string 转增比率大于X { get; } = "转增比例{0}%以上";
        public string 预估增长率大于X { get; } = "同比增长率预测{0}%以上";
        public string 流通市值大于XX { get; } = "流通市值{0}亿以上";
        public string 每股净资产大于X { get; } = "每股净资产{0}元以上";
        public string 最新年度净资产收益率大于5 { get; } = "净资产收益率{0}%以上";
        /// <summary>
        /// The slot here takes a count of years, not a ratio. For example, 3 gives "3年上市以上".
        /// </summary>
        public string 流通比率小于5 { get; } = "{0}年上市以上";
        public string 流通比率大于5 { get; } = "{0}年上市以下";
        #endregion

        #region 风控条件
        /// <summary>
        /// These have no slot; each label already names its moving-average period.
        /// </summary>
        public string 行业5日均线向上 { get; } = "行业5日均线向上";
        public string 行业10日均线向上 { get; } = "行业10日均线向上";
        public string 行业20日均线向上 { get; } = "行业20日均线向上";
        public string 行业30日均线向上 { get; } = "行业30日均线向上";
        public string 行业60日均线向上 { get; } = "行业60日均线向上";
        public string 行业120日均线向上 { get; } = "行业120日均线向上";
        #endregion

        #region 委托参数
        /// <summary>
        /// The percent sign is part of the template, so {0} takes the bare number. For example, 3
        /// gives "买卖点参考比例3%".
        /// </summary>
        public string 建议买入下探比率X { get; } = "买卖点参考比例{0}%";
        public string 建议止盈上冲比率X { get; } = "盈利参考比例{0}%";
        public string 建议止损下杀比率X { get; } = "亏损参考比例{0}%";
        public string 资金使用比例X { get; } = "资金利用比例{0}%";
        public string 每股打算投入资金X { get; } = "每一股份资金{0}元";
        public string 最大持仓X { get; } = "股份上限{0}股";
        public string 打算停止交易时的总资金X { get; } = "每一交易动作资金{0}元";
        public string 持股周期天数X { get; } = "持有天数{0}天";
        #endregion

        #region 回测结果
        /// <summary>
        /// Plain result labels with no slot, one for each backtest statistic.
        /// </summary>
        public string 算法区间累计收益 { get; } = "算法区间累计收益";
        public string 算法累计年化收益率 { get; } = "算法累计年化收益率";
        public string 基准区间收益 { get; } = "基准区间收益";
        public string Alpha { get; } = "Alpha";
        public string Beta { get; } = "Beta";
        public string 夏普比率 { get; } = "夏普比率";
        public string 索提诺比率 { get; } = "索提诺比率";
        public string 交易次数 { get; } = "交易次数";
        public string 盈利次数 { get; } = "盈利次数";
        public string 亏损次数 { get; } = "亏损次数";
        public string 胜率 { get; } = "胜率";
        public string 最大回撤 { get; } = "最大回撤";
        #endregion

        #region 回测频率
        public string 每日 { get; } = "每日";
        public string 每分钟 { get; } = "每分钟";
        #endregion

        #region 保存按钮（ExecuteSaveCommand 按这两段文字判断保存方式）
        /// <summary>
        /// Because the save path is chosen from these texts, the two must stay distinct from each
        /// other.
        /// </summary>
        public string 保存为新策略 { get; } = "保存为新策略";
        public string 替换保存该策略 { get; } = "替换保存该策略";
        #endregion
    }
}
