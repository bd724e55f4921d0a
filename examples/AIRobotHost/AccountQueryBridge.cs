/*
 * Answers the account queries that panels publish on AITradeQuery. OnQuery reads the query text
 * and the date, picks one of four engine queries, and hands it to Answer. Answer runs the query on
 * a worker thread and publishes either the data or an error text on PTradeAI. Start must run
 * before any query arrives: Answer uses the stored prompt component both to show errors and to
 * reach the UI thread.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Bribebex.Component.AIRobot;
using Bribebex.Engine.AIRobot;
using HSUCF.WPF.Core;

namespace AIRobotHost
{
    /// <summary>
    /// 宿主的账户查询桥：应答各面板在 AITradeQuery 上发布的 Query/QueryHis，
    /// 向引擎查询运行中的交易，把结果按各表格读取的操作和类型发布到 PTradeAI
    /// </summary>
    public static class AccountQueryBridge
    {
        /// <summary>
        /// 显示查询错误的提示组件
        /// </summary>
        private static ErrorPromptGrid m_ErrorPrompt;

        /// <summary>
        /// 开始应答账户查询
        /// </summary>
        public static void Start(ErrorPromptGrid errorPrompt)
        {
            // Every answer dereferences this component, so it must be set before the observer
            // below can fire.
            m_ErrorPrompt = errorPrompt;
            // 应答发布在 PTradeAI 上：先注册为发布者，订阅它的表格才会收到第一条应答
            AIRobotContext.RegisterPublish(AIRobotPanel.PTradeAI);
            AIRobotContext.AddObserver(AIRobotPanel.AITradeQuery, OnQuery);
        }

        /// <summary>
        /// 按查询文字分到委托、成交、持仓、资金；"日志"由日志页自己轮询，不应答
        /// </summary>
        private static void OnQuery(AIRobotOperation operation, object message)
        {
            // For a plain Query the message itself is the query text. If the message is not a
            // string, kind is null, no branch matches and nothing is published.
            string kind = message as string;
            string date = DateTime.Today.ToString(AppConfig.DateFormat);
            bool his = operation == AIRobotOperation.QueryHis;
            if (his)
            {
                // 历史查询带 MsgModel：strType 为查询文字，nDate 为 yyyyMMdd 日期
                MsgModel msg = message as MsgModel;
                DateTime day;
                // A missing MsgModel or an nDate that does not print as eight digits in yyyyMMdd
                // order drops the query silently. No answer and no error text are published.
                if (msg == null || !DateTime.TryParseExact(msg.nDate.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out day))
                {
                    return;
                }
                kind = msg.strType;
                date = day.ToString(AppConfig.DateFormat);
            }
            else if (operation != AIRobotOperation.Query)
            {
                return;
            }

            // Each kind accepts two texts, the panel's request text or a short name. Only entrust
            // and deal switch to a separate history operation. Position and fund publish the same
            // operation for both and differ only in the date passed.
            if (kind == "策略下单查询请求" || kind == "委托")
            {
                Answer(id => AIRobotStatic.Api.StrategyTradeEntrustInfoQry(id, date), r => r.orders,
                    his ? AIRobotOperation.PTradeAIEntrustHis : AIRobotOperation.PTradeAIEntrust, AIRobotOperation.PTradeAIEntrustError);
            }
            else if (kind == "all_index" || kind == "成交")
            {
                Answer(id => AIRobotStatic.Api.StrategyTradeBusinessInfoQry(id, date), r => r.transactions,
                    his ? AIRobotOperation.PTradeAIDealHis : AIRobotOperation.PTradeAIDeal, AIRobotOperation.PTradeAIDealError);
            }
            else if (kind == AppConfig.RichTextResourceTag.GetUIMessage("pTradeAIWinIncomeFlag31") || kind == "持仓")
            {
                Answer(id => AIRobotStatic.Api.StrategyTradePositionInfoQry(id, date), r => r.positions,
                    AIRobotOperation.PTradeAIPosition, AIRobotOperation.PTradeAIPositionError);
            }
            else if (kind == "查询账户资金明细" || kind == "资金")
            {
                // The fund answer is a two-element string array: cash first, then total value.
                Answer(id => AIRobotStatic.Api.StrategyTradeFundInfoQry(id, date), r => new string[] { r.cash.ToString(), r.total_value.ToString() },
                    AIRobotOperation.PTradeAIFund, AIRobotOperation.PTradeAIFundError);
            }
        }

        /// <summary>
        /// 在后台线程取运行中的交易并查询，再回到界面线程发布结果；
        /// 没有运行中的交易、查询失败或没有数据时发布错误文字，前两种也显示在错误提示组件中
        /// </summary>
        private static void Answer<T>(Func<string, AIRobotApiResult<T>> query, Func<T, object> payload,
            AIRobotOperation operation, AIRobotOperation errorOperation)
        {
            // The running trade is looked up again for every query, off the UI thread, so each
            // answer uses whichever trade is running at that moment.
            Task.Run(() =>
            {
                string error = null;
                // Because prompt starts empty, an answer with data, or the no-data case, clears
                // any earlier error shown in the prompt component.
                string prompt = "";
                object result = null;
                AIRobotApiResult<StrategyTradeInfo> trade = AIRobotStatic.Api.GetStrategyTradeInfo();
                if (trade.ErrorNo != 0)
                {
                    error = prompt = trade.ErrorInfo;
                }
                else if (trade.Result == null || trade.Result.trade_status != StrategyTradeStatus.Runing || trade.Result.trade_id == null)
                {
                    // A trade counts as running only if the lookup succeeded, returned a record
                    // with status Runing, and that record has a trade id.
                    error = prompt = "当前没有运行中的策略交易";
                }
                else
                {
                    AIRobotApiResult<T> ret = query(trade.Result.trade_id);
                    if (ret.ErrorNo != 0)
                    {
                        error = prompt = ret.ErrorInfo;
                    }
                    else if (ret.Result == null)
                    {
                        // No data goes to the table as an error but is not shown in the prompt.
                        error = "暂无数据";
                    }
                    else
                    {
                        result = payload(ret.Result);
                    }
                }

                // The prompt and both publishes go back to the UI thread through the component's
                // dispatcher. BeginInvoke queues this without waiting, and exactly one of the two
                // operations is published per query.
                m_ErrorPrompt.Dispatcher.BeginInvoke(new Action(() =>
                {
                    m_ErrorPrompt.ErrorPrompt = prompt;
                    if (error == null)
                    {
                        AIRobotContext.Publish(AIRobotPanel.PTradeAI, operation, result);
                    }
                    else
                    {
                        AIRobotContext.Publish(AIRobotPanel.PTradeAI, errorOperation, error);
                    }
                }));
            });
        }
    }
}
