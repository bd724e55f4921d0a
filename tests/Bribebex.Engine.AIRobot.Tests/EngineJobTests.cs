using System.Collections.Generic;
using System.Linq;
using Bribebex.Engine.AIRobot;
using Newtonsoft.Json;
using Xunit;

namespace Bribebex.Engine.AIRobot.Tests
{
    /// <summary>
    /// 引擎接口的各项工作，经 AIRobotLocalApi 对进程内的策略服务器替身
    /// </summary>
    [Collection(StrategyServerCollection.Name)]
    public class EngineJobTests : StrategyServerTestBase
    {
        private readonly AIRobotLocalApi api = AIRobotStatic.Api;

        public EngineJobTests(StrategyServerFixture server) : base(server)
        {
        }

        [Fact]
        public void ModelsAreAddedModifiedExportedImportedAndDeleted()
        {
            int first = this.api.AddStrategyModel(new StrategyModelDetailInfo { change_ratio = 1.5m, indiv_ma5_up = 1 }).Result.model_id;
            int second = this.api.AddStrategyModel(new StrategyModelDetailInfo { turnover_days = 5 }).Result.model_id;
            // The modification resends indiv_ma5_up = 1 along with the new change_ratio, and the
            // query below checks that both values are stored.
            Assert.Equal(0, this.api.ModStrategyModel(new StrategyModelDetailInfo { model_id = first, change_ratio = 2.5m, indiv_ma5_up = 1 }).ErrorNo);

            StrategyModelDetailInfo model = this.api.QueryStrategyModel(first.ToString()).Result;
            Assert.Equal(2.5m, model.change_ratio);
            Assert.Equal(1, model.indiv_ma5_up);
            // The collection is expected to list models in creation order, first then second.
            Assert.Equal(new[] { first, second }, this.api.QueryStrategyCollect().Result.model_list.Select(m => m.model_id));

            AIRobotApiResult<StrategyAllModelInfo> export = this.api.ExportStrategyAllModel();
            // Importing the serialized export adds copies instead of replacing the models: 2
            // existing + 2 imported = 4 in the collection.
            Assert.Equal(0, this.api.ImportStrategyAllModel(JsonConvert.SerializeObject(export.Result), null).ErrorNo);
            Assert.Equal(4, this.api.QueryStrategyCollect().Result.model_list.Count);

            // The factor is bound to the first model, so asking for the back-test model by factor
            // id returns that model with its modified change_ratio of 2.5.
            string factorId = SaveFactor("有模型的因子", 1, 0, first.ToString());
            Assert.Equal(2.5m, this.api.QueryBackTestStrategyModel(factorId).Result.change_ratio);

            // Deleting returns the deleted model's id; a later query for it fails with a negative
            // code and the "model does not exist" text.
            Assert.Equal(second, this.api.DelStrategyModel(second.ToString()).Result.model_id);
            AIRobotApiResult<StrategyModelDetailInfo> gone = this.api.QueryStrategyModel(second.ToString());
            Assert.True(gone.ErrorNo < 0);
            Assert.Contains("模型不存在", gone.ErrorInfo);

            // A user id with no data makes the collection query return -1. This does not carry
            // into other tests, because the next base constructor assigns a fresh USER_ID.
            AIRobotStatic.USER_ID = "another-user-" + first;
            Assert.Equal(-1, this.api.QueryStrategyCollect().ErrorNo);
        }

        [Fact]
        public void FactorsAreSavedQueriedModifiedListedAndDeleted()
        {
            // The factor gets a capital use ratio of 0.5, 3 hold days and model ids 7 and 9, and
            // the assertions read these back together with the fixed fields that SaveFactor sets.
            string factorId = SaveFactor("低估值", 0.5m, 3, "7", "9");

            StrategyFactorDetailInfo factor = this.api.QueryStrategyFactor(factorId).Result;
            Assert.Equal("低估值", factor.factor_name);
            Assert.Equal(new[] { "7", "9" }, factor.model_id_list);
            Assert.Equal(30m, factor.strategy.pe_times_high);
            Assert.Equal(1, factor.risk.indus_ma5_up);
            Assert.Equal(PriceRefer.close, factor.entrust.buy_price_refer);
            Assert.Equal(0.5m, factor.entrust.capital_use_ratio);

            // The name change and the cleared model list are both sent in one ModFactorInfo call,
            // and the listing below must reflect both.
            factor.factor_name = "低估值二";
            factor.model_id_list.Clear();
            Assert.Equal(0, this.api.ModFactorInfo(factor).ErrorNo);
            // Single holds because this test's fresh user owns only the one factor.
            StrategyFactorDetailInfo listed = this.api.QueryFactorInfoList().Result.factor_list.Single();
            Assert.Equal("低估值二", listed.factor_name);
            Assert.Empty(listed.model_id_list);

            // Deleting returns the factor id; querying the factor afterwards gives a negative
            // error code.
            Assert.Equal(factorId, this.api.DelStrategyFactor(factorId).Result.factor_id);
            Assert.True(this.api.QueryStrategyFactor(factorId).ErrorNo < 0);
        }

        [Fact]
        public void FilterStockResultsAreAddedListedAndDeletedByCodeAndCreateTime()
        {
            Assert.Equal(0, this.api.FilterStockResultAdd("600000", "浦发银行").ErrorNo);
            // The same stock added twice is accepted, and each add becomes its own row.
            Assert.Equal(0, this.api.FilterStockResultAdd("600000", "浦发银行").ErrorNo);
            Assert.Equal(0, this.api.FilterStockResultAdd("000001", "平安银行").ErrorNo);
            List<FilterStockResultInfo> saved = this.api.FilterStockResultQry().Result.result_list;
            Assert.Equal(new[] { "600000", "600000", "000001" }, saved.Select(r => r.stock_code));

            // Rows are deleted by stock code plus create_time. The two 600000 rows carry different
            // create_times, so removing saved[0] leaves saved[1], and a second delete with the
            // same key fails.
            Assert.Equal(0, this.api.FilterStockResultDel("600000", saved[0].create_time).ErrorNo);
            Assert.True(this.api.FilterStockResultDel("600000", saved[0].create_time).ErrorNo < 0);
            Assert.Equal(new[] { saved[1].create_time, saved[2].create_time }, this.api.FilterStockResultQry().Result.result_list.Select(r => r.create_time));
        }

        [Fact]
        public void CustomStrategiesAreListedByGetAndDeletedOnlyOnce()
        {
            string factorId = SaveFactor("自定义策略", 1, 0);
            // With IsQueryServer false, the custom-strategy list is expected to show the saved
            // factor, using the factor id as id and the factor name as name.
            AIRobotStatic.IsQueryServer = false;
            CustomStrategyInfo listed = this.api.CustomStrategyInfoQry().Result.AttackReferStockList.Single();
            Assert.Equal(factorId, listed.id);
            Assert.Equal("自定义策略", listed.name);

            // With IsQueryServer true the delete is expected to succeed once. The repeat returns
            // -1 with the text "该策略不存在", and the list is then empty.
            AIRobotStatic.IsQueryServer = true;
            Assert.Equal(0, this.api.DelCustomStrategyInfo(factorId).ErrorNo);
            AIRobotApiResult<CustomStrategyInfoList> again = this.api.DelCustomStrategyInfo(factorId);
            Assert.Equal(-1, again.ErrorNo);
            Assert.Equal("该策略不存在", again.ErrorInfo);
            Assert.Empty(this.api.CustomStrategyInfoQry().Result.AttackReferStockList);
        }

        [Fact]
        public void HistoryBacktestsAreListedQueriedRenamedAndDeleted()
        {
            string factorId = SaveFactor("历史因子", 1, 0);
            BackTestInfo factorInfo = Info("20240102", "20240103", "100000", factorId);
            // FactorBackTestCheck hands out the backtest id that FactorBackTestStart must then be
            // given.
            string factorRun = this.api.FactorBackTestCheck(factorInfo).Result.backtest_id;
            this.api.FactorBackTestStart(factorInfo, factorRun);
            // The strategy run passes capital_use_ratio 0.5 as a trade parameter, which
            // QueryBacktestEntrust is expected to return for that run.
            string strategyRun = StartHistoryRun(Info("20240102", "20240103", "80000"), new List<TradeFactorKeyValue> { new TradeFactorKeyValue { Key = "capital_use_ratio", Value = "0.5" } });

            HisBackTestListInfo list = this.api.GetBackTestListInfo(1).Result;
            Assert.Equal(2, list.total_bars);
            // Page 1 is expected newest first: the strategy run was started after the factor run,
            // so it comes first. Its base capital is the 80000 it was given, and its progress is
            // 1.
            Assert.Equal(new[] { strategyRun, factorRun }, list.backtest_list.Select(h => h.backtest_id));
            Assert.Equal("80000", list.backtest_list[0].baseCapital);
            Assert.Equal(1m, list.backtest_list[0].speed_of_progress);

            BackTestFactorInfo factorOfRun = this.api.GetBackTestFactorInfo(factorRun, "20240102", "20240103").Result;
            // For a factor run, factor_id_list holds the single factor id as a string, and the
            // type is backtest_type_a1.
            Assert.Equal(factorId, factorOfRun.factor_id_list);
            Assert.Equal("backtest_type_a1", factorOfRun.backtest_type);
            Assert.Equal(0.5m, this.api.QueryBacktestEntrust(strategyRun).Result.capital_use_ratio);

            Assert.Equal(0, this.api.ModStrategyName(strategyRun, "我的回测").ErrorNo);
            // After the strategy run is renamed and the factor run is deleted, only the renamed
            // run remains, and deleting the factor run a second time fails.
            Assert.Equal(0, this.api.DelStrategyId(factorRun).ErrorNo);
            list = this.api.GetBackTestListInfo(1).Result;
            Assert.Equal("我的回测", list.backtest_list.Single().name);
            Assert.True(this.api.DelStrategyId(factorRun).ErrorNo < 0);
        }

        [Fact]
        public void LiveTradeStartsAndStopsWithItsEntrustsBusinessesPositionsAndFund()
        {
            // 20240105 is set as the trade date; the queries below use this date, and a query for
            // another date (20240108) returns -1.
            Assert.Equal(0, this.api.AIDateSetting("20240105").ErrorNo);
            List<TradeFactorKeyValue> param = new List<TradeFactorKeyValue> { new TradeFactorKeyValue { Key = "capital_of_per_share", Value = "50000" } };
            // A live trade in "high" mode for strategy s1, with 50000 of capital per share, which
            // bounds each order's amount times its price.
            string tradeId = this.api.StrategyTradeStart("high", "s1", param).Result.trade_id;

            StrategyTradeInfo info = this.api.GetStrategyTradeInfo().Result;
            Assert.Equal(tradeId, info.trade_id);
            Assert.Equal(StrategyTradeStatus.Runing, info.trade_status);
            TradeFactorInfoQuery factorInfo = this.api.QueryTradeFactorInfo(tradeId).Result;
            Assert.Equal("s1", factorInfo.strategy_id);
            Assert.Equal("50000", factorInfo.factor_list.Single(p => p.Key == "capital_of_per_share").Value);

            List<StrategyTradeEntrustInfo> orders = this.api.StrategyTradeEntrustInfoQry(tradeId, "20240105").Result.orders;
            // Two entrusts with statuses 8 then 2 are expected. Amounts are whole lots of 100. The
            // filled first entrust is the only one with a business record and gives the single
            // position.
            Assert.Equal(new[] { "8", "2" }, orders.Select(o => o.order_status));
            Assert.All(orders, o => Assert.Equal(0, o.order_amount % 100));
            Assert.All(orders, o => Assert.True(o.order_amount * o.order_price <= 50000m));
            StrategyTradeBusinessInfo business = this.api.StrategyTradeBusinessInfoQry(tradeId, "20240105").Result.transactions.Single();
            Assert.Equal(orders[0].entrust_no, business.entrust_no);
            StrategyTradePositionListInfo positions = this.api.StrategyTradePositionInfoQry(tradeId, "20240105").Result;
            Assert.Equal(1, positions.total_business);
            Assert.Equal(business.business_amount, positions.positions.Single().hold_amount);
            Assert.Equal(-1, this.api.StrategyTradeEntrustInfoQry(tradeId, "20240108").ErrorNo);

            StrategyTradeFund fund = this.api.StrategyTradeFundInfoQry(tradeId, "20240105").Result;
            // Cash is the 1,000,000 start minus the filled business balance. For example, a 49,800
            // fill leaves 950,200, while total_value is expected to stay at 1,000,000.
            Assert.Equal(1000000m - business.business_balance, fund.cash);
            Assert.Equal(1000000m, fund.total_value);
            Assert.Equal(1, this.api.QueryStrategyTradeResult(tradeId, 0).Result.factor_info_list.Single().number_of_transactions);
            Assert.Equal(1, this.api.QueryStrategyTradeStat(tradeId, 0).Result.number_of_transactions);
            // The trade log is expected to contain the start line, "实盘 <trade id> 启动".
            Assert.Contains("实盘 " + tradeId + " 启动", this.api.GetStrategyTradeLog(tradeId, "0").Result.log_content);

            Assert.Equal(0, this.api.StrategyTradeStop(tradeId).ErrorNo);
            Assert.Equal(StrategyTradeStatus.Stop, this.api.GetStrategyTradeInfo().Result.trade_status);
        }

        [Fact]
        public void WithdrawTakesAnOpenEntrustOutAndSellAllTurnsPositionsIntoSellEntrusts()
        {
            // "low" mode with no strategy id and no parameters; date "0" is used for every query
            // in this test.
            string tradeId = this.api.StrategyTradeStart("low", null, new List<TradeFactorKeyValue>()).Result.trade_id;
            StrategyTradeEntrustInfo open = this.api.StrategyTradeEntrustInfoQry(tradeId, "0").Result.orders.Single(o => o.order_status == "2");

            // Withdrawing removes the open (status 2) entrust from the list; withdrawing it again,
            // with date "0", fails.
            Assert.Equal(0, this.api.WithDrawEntrustStock(tradeId, open.entrust_no).ErrorNo);
            Assert.DoesNotContain(this.api.StrategyTradeEntrustInfoQry(tradeId, "0").Result.orders, o => o.order_status == "2");
            Assert.True(this.api.WithDrawEntrustStock(tradeId, open.entrust_no, "0").ErrorNo < 0);

            StrategyTradePositionInfo held = this.api.StrategyTradePositionInfoQry(tradeId, "0").Result.positions.Single();
            // Sell-all turns the one holding into a sell entrust for its full hold amount and
            // brings enable_amount to 0.
            Assert.Equal(0, this.api.PositionSellAll(tradeId).ErrorNo);
            StrategyTradeEntrustInfo sell = this.api.StrategyTradeEntrustInfoQry(tradeId, "0").Result.orders.Single(o => o.order_direction == "sell");
            Assert.Equal(held.stock_code, sell.stock_code);
            Assert.Equal(held.hold_amount, sell.order_amount);
            Assert.Equal(0, this.api.StrategyTradePositionInfoQry(tradeId, "0").Result.positions.Single().enable_amount);

            // With the account type switched to UFX, a second sell-all is expected to fail with
            // "没有可卖的持仓". The base Dispose resets the account type to PT.
            AIRobotStatic.accountType = AIRobotStatic.AccountType.AccountType_UFX;
            AIRobotApiResult nothingLeft = this.api.PositionSellAll(tradeId);
            Assert.True(nothingLeft.ErrorNo < 0);
            Assert.Equal("没有可卖的持仓", nothingLeft.ErrorInfo);
        }

        [Fact]
        public void NewSharesAreListedEntrustedAndDrawnPerAccount()
        {
            NewStockInfo stock = this.api.GetNewStockInfo().Result.stock_list.Single();
            // The order is for 1000 shares at the listed issue price, and the luck query is
            // expected to report 500 of them drawn for that stock.
            NewStockEntrustInfo order = new NewStockEntrustInfo { exchange_type = stock.exchange_type, stock_code = stock.stock_code, order_amount = "1000", order_price = stock.issue_price.ToString() };
            Assert.False(string.IsNullOrEmpty(this.api.EntrustNewStock(order).Result.entrust_no));
            NewStockLuckInfo luck = this.api.GetNewStockLuckInfo().Result.luck_list.Single();
            Assert.Equal(stock.stock_code, luck.stock_code);
            Assert.Equal(500, luck.luck_amount);

            // Under a UFX account the luck query returns -1, and entrusting code 600000, which is
            // not the listed new stock, fails.
            AIRobotStatic.accountType = AIRobotStatic.AccountType.AccountType_UFX;
            Assert.Equal(-1, this.api.GetNewStockLuckInfo().ErrorNo);
            order.stock_code = "600000";
            Assert.True(this.api.EntrustNewStock(order).ErrorNo < 0);
        }
    }
}
