/*
 * Holds process-wide static state for the engine. This covers the config helper, the server API
 * object, the server domain, login and account values set by the host, one cookie container shared
 * by requests, a few flags, and the relative resource paths that are appended to the domain.
 * Static field initializers run in the order they appear in the file. Config is therefore created
 * before DoMain and IsQueryServer read from it through GetConfigValue. Moving either of those
 * fields above Config would make the type initializer fail on a null Config.
 */
using System.Net;

namespace Bribebex.Engine.AIRobot
{
    /// <summary>
    /// AIRobot 全局静态数据：接口、配置、登录信息和策略服务器的资源地址
    /// </summary>
    public static class AIRobotStatic
    {
        /// <summary>
        /// 账户类型
        /// </summary>
        public enum AccountType
        {
            /// <summary>
            /// Paired PT and UFX resource paths exist below for the sell-all, IPO stock, IPO result
            /// and IPO entrust calls; they differ only by the /pt/ or /ufx/ segment.
            /// </summary>
            AccountType_PT,
            AccountType_UFX
        }

        /// <summary>
        /// 配置（系统配置和用户配置）
        /// </summary>
        public static AIRobotConfigHelper Config = new AIRobotConfigHelper();

        /// <summary>
        /// 策略服务器接口
        /// </summary>
        public static AIRobotLocalApi Api = new AIRobotLocalApi();

        /// <summary>
        /// 策略服务器地址，取自系统配置的 DoMain 项
        /// </summary>
        public static string DoMain = GetConfigValue("DoMain");

        /// <summary>
        /// 当前登录用户，由宿主设置
        /// </summary>
        public static string USER_ID;

        /// <summary>
        /// 所有请求共享的 Cookie
        /// </summary>
        public static CookieContainer svrContainer = new CookieContainer();

        /// <summary>
        /// 当前账户类型，由宿主设置
        /// </summary>
        public static AccountType accountType = AccountType.AccountType_PT;

        /// <summary>
        /// 未设置的数值（新建的策略各项均为0，即未设置）
        /// </summary>
        public static decimal default_value_decimal = 0m;

        /// <summary>
        /// 查询类接口是否使用 POST（否则 GET）
        /// </summary>
        public static bool IsQueryServer = GetConfigValue("IsQueryServer") == "1";

        /// <summary>
        /// 是否有回测权限，由宿主设置
        /// </summary>
        public static bool IsCanBackTest;

        /// <summary>
        /// 没有回测权限时的提示
        /// </summary>
        public static string PopMessage = "没有回测权限";

        /// <summary>
        /// 资金分配配置项的键
        /// </summary>
        public static string FundAllot_Key = "type3";

        #region 资源地址

        /// <summary>
        /// Every path starts with '/' and Request appends it directly to DoMain without adding a
        /// separator. For example, a DoMain ending in '/' plus "/model/collect" gives a double
        /// slash.
        /// </summary>
        public static string ModelInfoCollectResource = "/model/collect";
        public static string ModelInfoAddResource = "/model/add";
        public static string ModelInfoModResource = "/model/mod";
        public static string ModelInfoQryResource = "/model/qry";
        public static string AllModelInfoExportResource = "/model/export";
        public static string AllModelInfoImportResource = "/model/import";
        public static string BackTestModelInfoQryResource = "/model/backtest_qry";
        public static string ModelInfoDelResource = "/model/del";
        public static string FactorInfoListQryResource = "/factor/list";
        public static string FactorInfoSaveResource = "/factor/save";
        public static string FactorInfoModResource = "/factor/mod";
        public static string FactorInfoDelResource = "/factor/del";
        public static string FactorInfoQryResource = "/factor/qry";
        public static string FactorBackTestCheckResource = "/factor_backtest/check";
        public static string FactorBackTestStartResource = "/factor_backtest/start";
        public static string FactorBackTestEndResource = "/factor_backtest/end";
        public static string FactorBackTestQryResource = "/factor_backtest/qry";
        public static string StrategyBackTestCheckResource = "/strategy_backtest/check";
        public static string StrategyBackTestStartResource = "/strategy_backtest/start";
        public static string StrategyBackTestEndResource = "/strategy_backtest/end";
        public static string StrategyBackTestQryResource = "/strategy_backtest/qry";
        public static string StrategyHisBackTestNormalLogResource = "/strategy_backtest/his_normal_log";
        public static string StrategyBackTestNormalLogResource = "/strategy_backtest/normal_log";
        public static string StrategyHisBackTestErrorLogResource = "/strategy_backtest/his_error_log";
        public static string StrategyBackTestErrorLogResource = "/strategy_backtest/error_log";
        public static string BacktestEntrustQryResource = "/strategy_backtest/entrust";
        public static string GetBackTestListResource = "/his_backtest/list";
        public static string GetBackTestFactorInfoResource = "/his_backtest/factor_info";
        public static string ModStrategyName = "/his_backtest/mod_name";
        public static string DelStrategyId = "/his_backtest/del";
        public static string StrategyTradeStartResource = "/trade/start";
        public static string StrategyTradeStopResource = "/trade/stop";
        public static string GetStrategyTradeInfoResource = "/trade/info";
        public static string StrategyTradeLogResource = "/trade/log";
        public static string StrategyTradeEntrustInfoQryResource = "/trade/entrust";
        public static string StrategyTradeBusinessInfoQryResource = "/trade/business";
        public static string StrategyTradePositionInfoQryResource = "/trade/position";
        public static string StrategyTradeFundInfoQryResource = "/trade/fund";
        public static string EntrustStockWithDrawResource = "/trade/withdraw";
        /// <summary>
        /// The sell-all path is split by account type. The matching IPO paths below follow the same
        /// PT/UFX pattern.
        /// </summary>
        public static string SellAllPTResource = "/trade/pt/sell_all";
        public static string SellAllUFXResource = "/trade/ufx/sell_all";
        public static string StrategyTradeResultResource = "/trade/result";
        public static string StrategyTradeStatResource = "/trade/stat";
        public static string TradeFactorInfoQueryResource = "/trade/factor_info";
        public static string AIDateSettingResource = "/trade/ai_date";
        public static string GetIPOStockPTResource = "/ipo/pt/stock";
        public static string GetIPOStockUFXResource = "/ipo/ufx/stock";
        public static string GetIPOResultPTResource = "/ipo/pt/result";
        public static string GetIPOResultUFXResource = "/ipo/ufx/result";
        public static string EntrustIPOStockPTResource = "/ipo/pt/entrust";
        public static string EntrustIPOStockUFXResource = "/ipo/ufx/entrust";
        public static string FilterResultQryResource = "/filter_result/qry";
        public static string FilterResultAddResource = "/filter_result/add";
        public static string FilterResultDelResource = "/filter_result/del";
        public static string CustomStrategyInfoQryResource = "/custom_strategy/qry";
        public static string CustomStrategyInfoDelResource = "/custom_strategy/del";

        #endregion

        /// <summary>
        /// 读取系统配置项的值，没有该项时为null
        /// </summary>
        private static string GetConfigValue(string key)
        {
            // A missing item yields null instead of an exception. This runs during static
            // initialization, so it relies on Config already being assigned.
            ConfigItem item = Config.AIRobotConfig.GetItem(key);
            return item == null ? null : item.Value;
        }
    }
}
