// Stand-in of the remote strategy server: in-memory, loopback only, not the real server.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Bribebex.Engine.AIRobot;
using Newtonsoft.Json;

namespace Bribebex.StrategyServer
{
    /// <summary>
    /// 一个用户在替身服务器上的全部数据
    /// </summary>
    public class UserData
    {
        public readonly List<StrategyModelDetailInfo> Models = new List<StrategyModelDetailInfo>();
        public readonly List<StrategyFactorDetailInfo> Factors = new List<StrategyFactorDetailInfo>();
        public readonly List<FilterStockResultInfo> FilterResults = new List<FilterStockResultInfo>();
        public readonly List<BackTestRun> Runs = new List<BackTestRun>();
        public readonly List<TradeRun> Trades = new List<TradeRun>();

        /// <summary>
        /// 新股申购（中签结果），按账户类型 pt / ufx 分开
        /// </summary>
        public readonly Dictionary<string, List<NewStockLuckInfo>> NewStockLucks = new Dictionary<string, List<NewStockLuckInfo>>();

        /// <summary>
        /// AI 日期设置：实盘和新股按这一天交易，未设置时为今天
        /// </summary>
        public DateTime? AiDate;

        public DateTime Day
        {
            get
            {
                return this.AiDate ?? DateTime.Today;
            }
        }
    }

    /// <summary>
    /// 替身服务器：按 userid 保存收到的数据，并由这些数据作答
    /// </summary>
    public partial class StrategyService
    {
        private static int lastId = 1000;

        private readonly ConcurrentDictionary<string, UserData> users = new ConcurrentDictionary<string, UserData>();

        public static int NextId()
        {
            return Interlocked.Increment(ref lastId);
        }

        /// <summary>
        /// 资源地址 → 处理方法（地址取自引擎的 AIRobotStatic）
        /// </summary>
        public Dictionary<string, Func<Call, string>> Routes()
        {
            Dictionary<string, Func<Call, string>> routes = new Dictionary<string, Func<Call, string>>();
            routes[AIRobotStatic.ModelInfoCollectResource] = this.ModelList;
            routes[AIRobotStatic.ModelInfoAddResource] = this.ModelAdd;
            routes[AIRobotStatic.ModelInfoModResource] = this.ModelMod;
            routes[AIRobotStatic.ModelInfoQryResource] = this.ModelQry;
            routes[AIRobotStatic.AllModelInfoExportResource] = this.ModelList;
            routes[AIRobotStatic.AllModelInfoImportResource] = this.ModelImport;
            routes[AIRobotStatic.BackTestModelInfoQryResource] = this.ModelOfFactor;
            routes[AIRobotStatic.ModelInfoDelResource] = this.ModelDel;
            routes[AIRobotStatic.FactorInfoListQryResource] = this.FactorList;
            routes[AIRobotStatic.FactorInfoSaveResource] = this.FactorSave;
            routes[AIRobotStatic.FactorInfoModResource] = this.FactorMod;
            routes[AIRobotStatic.FactorInfoDelResource] = this.FactorDel;
            routes[AIRobotStatic.FactorInfoQryResource] = this.FactorQry;
            routes[AIRobotStatic.FactorBackTestCheckResource] = c => this.BackTestCheck(c, true);
            routes[AIRobotStatic.FactorBackTestStartResource] = c => this.BackTestStart(c, true);
            routes[AIRobotStatic.FactorBackTestEndResource] = this.BackTestEnd;
            routes[AIRobotStatic.FactorBackTestQryResource] = this.BackTestQry;
            routes[AIRobotStatic.StrategyBackTestCheckResource] = c => this.BackTestCheck(c, false);
            routes[AIRobotStatic.StrategyBackTestStartResource] = c => this.BackTestStart(c, false);
            routes[AIRobotStatic.StrategyBackTestEndResource] = this.BackTestEnd;
            routes[AIRobotStatic.StrategyBackTestQryResource] = this.BackTestQry;
            routes[AIRobotStatic.StrategyHisBackTestNormalLogResource] = c => this.BackTestLog(c, false);
            routes[AIRobotStatic.StrategyBackTestNormalLogResource] = c => this.BackTestLog(c, false);
            routes[AIRobotStatic.StrategyHisBackTestErrorLogResource] = c => this.BackTestLog(c, true);
            routes[AIRobotStatic.StrategyBackTestErrorLogResource] = c => this.BackTestLog(c, true);
            routes[AIRobotStatic.BacktestEntrustQryResource] = this.BackTestEntrust;
            routes[AIRobotStatic.GetBackTestListResource] = this.HisList;
            routes[AIRobotStatic.GetBackTestFactorInfoResource] = this.HisFactorInfo;
            routes[AIRobotStatic.ModStrategyName] = this.HisRename;
            routes[AIRobotStatic.DelStrategyId] = this.HisDelete;
            routes[AIRobotStatic.StrategyTradeStartResource] = this.TradeStart;
            routes[AIRobotStatic.StrategyTradeStopResource] = this.TradeStop;
            routes[AIRobotStatic.GetStrategyTradeInfoResource] = this.TradeInfo;
            routes[AIRobotStatic.StrategyTradeLogResource] = this.TradeLog;
            routes[AIRobotStatic.StrategyTradeEntrustInfoQryResource] = c => this.TradePage(c, t => t.Entrusts, e => e.entrust_time, (p, n) => new StrategyTradeEntrustListInfo { orders = p });
            routes[AIRobotStatic.StrategyTradeBusinessInfoQryResource] = c => this.TradePage(c, t => t.Businesses, b => b.business_time, (p, n) => new StrategyTradeBusinessListInfo { transactions = p });
            routes[AIRobotStatic.StrategyTradePositionInfoQryResource] = c => this.TradePage(c, t => t.Positions, p => p.position_time, (p, n) => new StrategyTradePositionListInfo { positions = p, total_business = n });
            routes[AIRobotStatic.StrategyTradeFundInfoQryResource] = this.TradeFund;
            routes[AIRobotStatic.EntrustStockWithDrawResource] = this.TradeWithdraw;
            routes[AIRobotStatic.SellAllPTResource] = this.TradeSellAll;
            routes[AIRobotStatic.SellAllUFXResource] = this.TradeSellAll;
            routes[AIRobotStatic.StrategyTradeResultResource] = this.TradeResult;
            routes[AIRobotStatic.StrategyTradeStatResource] = this.TradeStat;
            routes[AIRobotStatic.TradeFactorInfoQueryResource] = this.TradeFactorInfo;
            routes[AIRobotStatic.AIDateSettingResource] = this.AiDateSetting;
            routes[AIRobotStatic.GetIPOStockPTResource] = this.NewStocks;
            routes[AIRobotStatic.GetIPOStockUFXResource] = this.NewStocks;
            routes[AIRobotStatic.GetIPOResultPTResource] = c => this.NewStockLucks(c, "pt");
            routes[AIRobotStatic.GetIPOResultUFXResource] = c => this.NewStockLucks(c, "ufx");
            routes[AIRobotStatic.EntrustIPOStockPTResource] = c => this.NewStockEntrust(c, "pt");
            routes[AIRobotStatic.EntrustIPOStockUFXResource] = c => this.NewStockEntrust(c, "ufx");
            routes[AIRobotStatic.FilterResultQryResource] = this.FilterList;
            routes[AIRobotStatic.FilterResultAddResource] = this.FilterAdd;
            routes[AIRobotStatic.FilterResultDelResource] = this.FilterDel;
            routes[AIRobotStatic.CustomStrategyInfoQryResource] = this.CustomList;
            routes[AIRobotStatic.CustomStrategyInfoDelResource] = this.CustomDel;
            return routes;
        }

        /// <summary>
        /// 找到请求的用户（没有 userid 时拒绝），在该用户的锁内处理
        /// </summary>
        public string Handle(Call call, Func<Call, string> handler)
        {
            string userId = call["userid"];
            if (string.IsNullOrEmpty(userId))
            {
                return Reply.Fail("缺少 userid");
            }
            call.User = this.users.GetOrAdd(userId, key => new UserData());
            lock (call.User)
            {
                return handler(call);
            }
        }

        #region 模型

        private string ModelAdd(Call c)
        {
            StrategyModelDetailInfo model = c.Bind(new StrategyModelDetailInfo());
            model.model_id = NextId();
            c.User.Models.Add(model);
            return Reply.Ok(new StrategyModelIdInfo { model_id = model.model_id });
        }

        private string ModelMod(Call c)
        {
            StrategyModelDetailInfo model = c.Bind(new StrategyModelDetailInfo());
            int index = c.User.Models.FindIndex(m => m.model_id == model.model_id);
            if (index < 0)
            {
                return Reply.Fail("模型不存在：" + model.model_id);
            }
            c.User.Models[index] = model;
            return Reply.Ok(new StrategyModelIdInfo { model_id = model.model_id });
        }

        private StrategyModelDetailInfo FindModel(Call c, string modelId)
        {
            return c.User.Models.FirstOrDefault(m => m.model_id.ToString() == modelId);
        }

        private string ModelQry(Call c)
        {
            StrategyModelDetailInfo model = this.FindModel(c, c["model_id"]);
            return model == null ? Reply.Fail("模型不存在：" + c["model_id"]) : Reply.Ok(model);
        }

        private string ModelDel(Call c)
        {
            StrategyModelDetailInfo model = this.FindModel(c, c["model_id"]);
            if (model == null)
            {
                return Reply.Fail("模型不存在：" + c["model_id"]);
            }
            c.User.Models.Remove(model);
            return Reply.Ok(new StrategyModelIdInfo { model_id = model.model_id });
        }

        /// <summary>
        /// 收藏列表和全部导出：用户的全部模型
        /// </summary>
        private string ModelList(Call c)
        {
            return Reply.List(c.User.Models, new StrategyAllModelInfo { model_list = c.User.Models });
        }

        /// <summary>
        /// 导入：jsonstr 和其余每个参数都是一份导出内容 {"model_list":[...]}，导入的模型取新编号
        /// </summary>
        private string ModelImport(Call c)
        {
            List<StrategyModelDetailInfo> imported = new List<StrategyModelDetailInfo>();
            foreach (KeyValuePair<string, string> pair in c.Pairs.Where(p => p.Key != "userid"))
            {
                StrategyAllModelInfo all = null;
                try
                {
                    all = JsonConvert.DeserializeObject<StrategyAllModelInfo>(pair.Value);
                }
                catch (JsonException)
                {
                }
                if (all == null || all.model_list == null)
                {
                    return Reply.Fail("导入内容不是模型列表：" + pair.Key);
                }
                imported.AddRange(all.model_list);
            }
            foreach (StrategyModelDetailInfo model in imported)
            {
                model.model_id = NextId();
                c.User.Models.Add(model);
            }
            return Reply.Done("导入模型 " + imported.Count + " 个");
        }

        /// <summary>
        /// 回测的模型：因子的第一个模型
        /// </summary>
        private string ModelOfFactor(Call c)
        {
            StrategyFactorDetailInfo factor = this.FindFactor(c, c["factor_id"]);
            StrategyModelDetailInfo model = factor == null ? null : factor.model_id_list.Select(id => this.FindModel(c, id)).FirstOrDefault(m => m != null);
            return model == null ? Reply.Fail("因子没有模型：" + c["factor_id"]) : Reply.Ok(model);
        }

        #endregion

        #region 因子（也是用户的自定义策略）

        private StrategyFactorDetailInfo FindFactor(Call c, string factorId)
        {
            return c.User.Factors.FirstOrDefault(f => f.factor_id == factorId);
        }

        private StrategyFactorDetailInfo BindFactor(Call c, string factorId)
        {
            StrategyFactorDetailInfo factor = new StrategyFactorDetailInfo();
            factor.user_id = c["userid"];
            factor.factor_id = factorId;
            factor.factor_name = c["factor_name"];
            if (!string.IsNullOrEmpty(c["model_id_list"]))
            {
                factor.model_id_list.AddRange(c["model_id_list"].Split(','));
            }
            c.Bind(factor.strategy);
            c.Bind(factor.risk);
            c.Bind(factor.entrust);
            return factor;
        }

        private string FactorSave(Call c)
        {
            if (string.IsNullOrEmpty(c["factor_name"]))
            {
                return Reply.Fail("因子名称不能为空");
            }
            StrategyFactorDetailInfo factor = this.BindFactor(c, NextId().ToString());
            c.User.Factors.Add(factor);
            return Reply.Ok(new StrategyFactorIdInfo { factor_id = factor.factor_id });
        }

        private string FactorMod(Call c)
        {
            int index = c.User.Factors.FindIndex(f => f.factor_id == c["factor_id"]);
            if (index < 0)
            {
                return Reply.Fail("因子不存在：" + c["factor_id"]);
            }
            c.User.Factors[index] = this.BindFactor(c, c["factor_id"]);
            return Reply.Done();
        }

        private string FactorDel(Call c)
        {
            StrategyFactorDetailInfo factor = this.FindFactor(c, c["factor_id"]);
            if (factor == null)
            {
                return Reply.Fail("因子不存在：" + c["factor_id"]);
            }
            c.User.Factors.Remove(factor);
            return Reply.Ok(new StrategyFactorIdInfo { factor_id = factor.factor_id });
        }

        private string FactorQry(Call c)
        {
            StrategyFactorDetailInfo factor = this.FindFactor(c, c["factor_id"]);
            return factor == null ? Reply.Fail("因子不存在：" + c["factor_id"]) : Reply.Ok(factor);
        }

        private string FactorList(Call c)
        {
            return Reply.List(c.User.Factors, new StrategyFactorInfoList { factor_list = c.User.Factors });
        }

        /// <summary>
        /// 自定义策略即用户保存的因子；data 是数组（客户端自己包成 AttackReferStockList）
        /// </summary>
        private string CustomList(Call c)
        {
            return Reply.Code(0, "成功", c.User.Factors.Select(f => new CustomStrategyInfo { id = f.factor_id, name = f.factor_name, attack_type = "all" }).ToList());
        }

        /// <summary>
        /// 删除自定义策略：data 为 1 表示已删除，0 表示没有该策略
        /// </summary>
        private string CustomDel(Call c)
        {
            StrategyFactorDetailInfo factor = this.FindFactor(c, c["id"]);
            if (factor == null)
            {
                return Reply.Code(0, "该策略不存在", 0);
            }
            c.User.Factors.Remove(factor);
            return Reply.Code(0, "删除成功", 1);
        }

        #endregion

        #region 选股结果

        private string FilterList(Call c)
        {
            return Reply.List(c.User.FilterResults, new FilterStockResultListInfo { result_list = c.User.FilterResults });
        }

        /// <summary>
        /// 保存选股结果，创建时间（到毫秒）与代码一起标识一条结果
        /// </summary>
        private string FilterAdd(Call c)
        {
            if (string.IsNullOrEmpty(c["stock_code"]))
            {
                return Reply.Fail("缺少股票代码");
            }
            DateTime time = DateTime.Now;
            while (c.User.FilterResults.Any(r => r.stock_code == c["stock_code"] && r.create_time == time.ToString("yyyy-MM-dd HH:mm:ss.fff")))
            {
                time = time.AddMilliseconds(1);
            }
            c.User.FilterResults.Add(new FilterStockResultInfo { stock_code = c["stock_code"], stock_name = c["stock_name"], create_time = time.ToString("yyyy-MM-dd HH:mm:ss.fff") });
            return Reply.Done();
        }

        private string FilterDel(Call c)
        {
            int removed = c.User.FilterResults.RemoveAll(r => r.stock_code == c["stock_code"] && r.create_time == c["create_time"]);
            return removed == 0 ? Reply.Fail("选股结果不存在") : Reply.Done();
        }

        #endregion
    }
}
