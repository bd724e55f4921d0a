/*
 * Drives one backtest or stock-choose run through AIRobotStatic.Api and turns its polled progress
 * into events. StartBacktest, or ContinueBacktest for an existing id, sets the run type, id and
 * _isImporting. StartBackTestTimer then arms two one-shot timers: the result timer re-arms itself
 * 2 s after each poll until a stop, and the log timer re-arms until the log offset passes 6000.
 * Results build up in the shared Details list, and StopBacktest or EndBacktest ends the run with a
 * final IsEnd result. The run type picks the events: backtest types raise message, result and log
 * events; stock-choose types raise only StockChooseEvent.
 */
using Bribebex.Engine.AIRobot;
using System;
using System.Threading;
using System.Collections.Generic;
using Newtonsoft.Json;


namespace Bribebex.Engine.AIRobot
{
    public class AIRobotBackTestEngine:IDisposable
    {
         
        /// <summary>
        /// Set by a successful start or continue and cleared by StopBacktest; StartBacktest refuses
        /// a second run while it is set, and a result poll that returns after it is cleared is
        /// dropped.
        /// </summary>
        private bool _isImporting;
        private string BackTestId;
        private Timer BackTestTimer;
        private Timer LogTimer;
        /// <summary>
        /// Paging cursors returned by the result and log queries and sent back on the next query;
        /// both reset to "0" per run, and logOffset is parsed as an int to compare with 6000.
        /// </summary>
        private string offset;
        private string logOffset;
        /// <summary>
        /// Every batch received this run; each result message carries this same list instance, so
        /// listeners see it grow, while AddDetails holds only the newest batch.
        /// </summary>
        private List<BackTestDetailInfo> Details;
        private BackTestType _backTestType;
        /// <summary>
        /// Milliseconds; the first result poll waits twice this, so 20000 ms for a new run and 2000
        /// ms once ContinueBacktest sets 1000.
        /// </summary>
        private int Interval;
        /// <summary>
        /// Sent with every log query; ContinueBacktest sets it true and StartBacktest sets it
        /// false.
        /// </summary>
        private bool is_back_test_continue;

        public event EventHandler<AIRobotMessage> MessageEvent;
        public event EventHandler<AIRobotResultMessage> ResultEvent;
        public event EventHandler<AIRobotMessage> NormalLogEvent;
        public event EventHandler<AIRobotMessage> ErrorLogEvent;
        public event EventHandler<StockChooseMessage> StockChooseEvent;
 
        /// <summary>
        /// logOffset has already been advanced by QueryBackTestLog, so an offset of "6001" marks
        /// this batch IsOver, the same limit that stops the log timer. Any exception, from parsing
        /// or from a handler, is swallowed.
        /// </summary>
        protected virtual void OnNormalLogEvent(string messages)
        {
            try
            {
                if (_backTestType == BackTestType.FactorBackTest || _backTestType == BackTestType.StrategyBackTest)
                {
                    var data = new AIRobotMessage();
                    data.Time = System.DateTime.Now.ToString();
                    data.Content = messages;
                    data.IsOver = int.Parse(logOffset) > 6000 ;
                    NormalLogEvent?.Invoke(this, data);
                }
            }
            catch { }
        }
        protected virtual void OnErrorLogEvent(string messages)
        {
            if (_backTestType == BackTestType.FactorBackTest || _backTestType == BackTestType.StrategyBackTest)
            {
                var data = new AIRobotMessage();
                data.Time = System.DateTime.Now.ToString();
                data.Content = messages;
                ErrorLogEvent?.Invoke(this, data);
            }
           
        }
        protected virtual void OnMessageEvent(string messages)
        {
            if (_backTestType == BackTestType.FactorBackTest || _backTestType == BackTestType.StrategyBackTest)
            {
                var data = new AIRobotMessage();
                data.Time = System.DateTime.Now.ToString();
                data.Content = messages;
                MessageEvent?.Invoke(this, data);
            }
           
        }
        protected virtual void OnResultEvent(AIRobotResultMessage result)
        {
            if (_backTestType == BackTestType.FactorBackTest || _backTestType == BackTestType.StrategyBackTest)
            {
                ResultEvent?.Invoke(this, result);
            }
           
        }
        /// <summary>
        /// Fires only for the two stock-choose types; callers pass -1 for a refused or failed
        /// start, 1 for a backend error and 2 for a failed or ended task.
        /// </summary>
        protected virtual void OnStockChooseEvent(BackTestType type, int no, string info)
        {
            if (_backTestType == BackTestType.FactorStockChoose || _backTestType == BackTestType.StrategyStockChoose)
            {
                var data = new StockChooseMessage();
                data.ResultType = type;
                data.ResultNo = no;
                data.ResultInfo = info;
                StockChooseEvent?.Invoke(this, data);
            }
        }

        public AIRobotBackTestEngine()
        {
            offset = "0";
            logOffset = "0";
            Interval = 10000;
            Details = new List<BackTestDetailInfo>();
        }

        /// <summary>
        /// 开启回测计时器
        /// </summary>
        public void StartBackTestTimer()
        {
            // Resetting the cursors and Details keeps a new run from re-reading or re-appending an
            // earlier run's data.
            offset = "0";
            logOffset = "0";
            Details.Clear();
            // The old timer is disposed before replacement so its callbacks stop; each new timer
            // starts idle and gets one due time with no period, because the callbacks re-arm it
            // themselves.
            BackTestTimer?.Dispose();
            BackTestTimer = new Timer(BackTestResultCallBack, null, Timeout.Infinite, Timeout.Infinite);
            BackTestTimer.Change(Interval * 2, Timeout.Infinite);
            LogTimer?.Dispose();
            LogTimer = new Timer(BackTestLogCallBack, null, Timeout.Infinite, Timeout.Infinite);
            LogTimer.Change(0, Timeout.Infinite);
        }

        /// <summary>
        /// 再次启动结果查询计时器
        /// </summary>
        private void StartQueryTimer()
        {
            // The null check matters because StopImportTimer may already have disposed and cleared
            // the timer; EndBacktest can also dispose it between the check and the call.
            try
            {
                BackTestTimer?.Change(2000, Timeout.Infinite);
            }
            catch (ObjectDisposedException) { }
        }

        /// <summary>
        /// 再次启动日志查询计时器
        /// </summary>
        private void StartLogTimer()
        {
            // With no period, the next log poll starts 2 s after the previous one finished.
            LogTimer?.Change(2000, Timeout.Infinite);
        }
      
        /// <summary>
        /// 定时查询日志
        /// </summary>
        /// <param name="o"></param>
        private void BackTestLogCallBack(object o)
        {
            // StopBacktest leaves this timer alone, so the log is polled until its offset passes
            // 6000; an offset that does not parse ends polling through the empty catch.
            QueryBackTestLog();
            try
            {
                if (int.Parse(logOffset) <= 6000)
                {
                    StartLogTimer();
                }
            }
            catch { }

        }
        /// <summary>
        /// 定时展示结果
        /// </summary>
        /// <param name="o"></param>
        private void BackTestResultCallBack(object o)
        {
            // Each poll queries from the saved offset, then either stops the run (isStop) or
            // re-arms the timer for another poll.
            bool isStop = false;
            AIRobotApiResult<BackTestListInfo> rs = null;
            if (_backTestType == BackTestType.FactorBackTest || _backTestType == BackTestType.FactorStockChoose)
            {
                rs = AIRobotStatic.Api.FactorBackTestQry(BackTestId, offset);
            }
            else
            {
                rs = AIRobotStatic.Api.StrategyBackTestQry(BackTestId, offset);
            }
            // EndBacktest may have stopped the run while this query was out; its final result has
            // already been raised.
            if (!_isImporting)
            {
                return;
            }
            string info = null;
            int no = 0;

            // Code 0 advances the offset, appends the batch and reports progress; polling
            // continues, since only codes 1 and 2 set isStop.
            if (rs.ErrorNo == 0)
            {
                var data = rs.Result;
                offset = data.offset;
                Details.AddRange(data.factor_info_list);
                var message = new AIRobotResultMessage();
                message.IsEnd = false;
                message.Details = Details;
                message.AddDetails = data.factor_info_list;
                OnMessageEvent("策略进度");
                OnResultEvent(message);
            }
            else if (rs.ErrorNo == 2)
            {
                OnMessageEvent("任务失败：" + rs.ErrorInfo);
                if (!this.IsErrorLogNull())
                {
                    isStop = true;
                    info = "任务失败";
                    no = 2;
                    OnMessageEvent("停止查询轮询！");
                }
            }
            else if (rs.ErrorNo == 3)
            {
                // Code 3 is only relayed as a message; polling continues.
                OnMessageEvent(rs.ErrorInfo);
            }
            else if (rs.ErrorNo == 1)
            {
                isStop = true;
                info = "后台报错";
                no = 1;
                OnMessageEvent("检测到后台报错：" + rs.ErrorInfo);
            }

            if (isStop)
            {
                //获取最终日志信息
                if (_backTestType == BackTestType.FactorBackTest || _backTestType == BackTestType.StrategyBackTest)
                {
                    // The error log is fetched once more so listeners get it before the final
                    // result; stock-choose runs skip this.
                    var resultErr = AIRobotStatic.Api.GetStrategyBacktestErrorLog(is_back_test_continue, BackTestId, "0");
                    if (resultErr.ErrorNo == 0)
                    {
                        OnErrorLogEvent(resultErr.Result.log_content);
                    }
                }
                StopBacktest(no, info);
            }
            else
            {
                StartQueryTimer();
            }
        }

        /// <summary>
        /// 继续处理回测
        /// </summary>
        /// <param name="backtestId"></param>
        /// <param name="type"></param>
        public bool ContinueBacktest(string backtestId, BackTestType type)
        {
            // Unlike StartBacktest, this does not check _isImporting and makes no check or start
            // call; Interval 1000 brings the first result poll after 2 s.
            _backTestType = type;
            Interval = 1000;
            OnMessageEvent("开始进行回测任务继续处理！");
            BackTestId = backtestId;
            this._isImporting = true;
            this.is_back_test_continue = true;
            StartBackTestTimer();
            return true;
        }
        /// <summary>
        /// 开始回测
        /// </summary>
        /// <param name="info"></param>
        /// <param name="type"></param>
        public AIRobotApiResult<BackTestIdInfo> StartBacktest(BackTestInfo info,
            BackTestType type,
            List<TradeFactorKeyValue> tradeParam = null)
        {
            // _backTestType still holds the running run's type here, so that type, not the new
            // one, decides which of the two refusal events fires.
            if (_isImporting)
            {
                OnStockChooseEvent(type, -1, "已经有一个回测正在处理！");
                OnMessageEvent("已经有一个回测正在处理！");
                return null;
            }
            _backTestType = type;
            // A new run polls at the new-run pace and reads the live logs, whatever an earlier
            // ContinueBacktest set.
            Interval = 10000;
            is_back_test_continue = false;
            AIRobotApiResult<BackTestIdInfo> rs = null;
            // The check call yields the backtest id; the start call runs only when the check
            // succeeds, and its result is not examined, so success below rests on the check alone.
            if(_backTestType == BackTestType.FactorBackTest || _backTestType == BackTestType.FactorStockChoose)
            {
                rs = AIRobotStatic.Api.FactorBackTestCheck(info);
                if (rs.ErrorNo == 0)
                {
                    AIRobotStatic.Api.FactorBackTestStart(info, rs.Result.backtest_id);
                }
            }
            else
            {
                rs = AIRobotStatic.Api.StrategyBackTestCheck(info);
                if (rs.ErrorNo == 0)
                {
                    AIRobotStatic.Api.StrategyBackTestStart(info, rs.Result.backtest_id, tradeParam);
                }
            }
           

            // On failure nothing is armed and null is returned, the same as a refused start.
            if (rs.ErrorNo == 0)
            {
                BackTestId = rs.Result.backtest_id;
                _isImporting = true;
                StartBackTestTimer();
                return rs;
            }
            else
            {
                OnStockChooseEvent(type, -1, "回测失败：" + rs.ErrorInfo); 
                OnMessageEvent("回测失败：" + rs.ErrorInfo);
            }
            return null;
        }
        /// <summary>
        /// 停止回测
        /// </summary>
        public void StopBacktest(int no, string info)
        {
            // Only the result timer is disposed; the final IsEnd message carries every gathered
            // detail, and the stock-choose event carries the caller's code and text.
            StopImportTimer();
            _isImporting = false;

            var rs=new AIRobotResultMessage();
            rs.IsEnd = true;
            rs.Details = Details;
            OnResultEvent(rs);
            OnStockChooseEvent(_backTestType, no, info);
        }
        /// <summary>
        /// 停止倒计时
        /// </summary>
        private void StopImportTimer()
        {
            if (BackTestTimer != null)
            {
                BackTestTimer.Dispose();
                BackTestTimer = null;
            }
        }
        /// <summary>
        /// 查询所属错误日志
        /// </summary>
        /// <returns></returns>
        private bool IsErrorLogNull()
        {
            // True when the log query fails or returns no content.
            var resultErr = AIRobotStatic.Api.GetStrategyBacktestErrorLog(is_back_test_continue, BackTestId, "0");
            if (resultErr.ErrorNo == 0 &&
                resultErr.Result.log_content != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Disposes and clears both timers; a callback still running then finds null and its
        /// null-conditional re-arm does nothing.
        /// </summary>
        public void Dispose()
        {
            if (BackTestTimer != null)
            {
                BackTestTimer.Dispose();
                BackTestTimer = null;
            }
            if(LogTimer != null)
            {
                LogTimer.Dispose();
                LogTimer = null;
            }
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// 查询日志
        /// </summary>
        public void QueryBackTestLog()
        {
            if (_backTestType == BackTestType.FactorBackTest || _backTestType == BackTestType.StrategyBackTest)
            {
                // On failure logOffset stays, so the next poll asks again from the same point.
                var resultLog = AIRobotStatic.Api.GetStrategyBacktestNormalLog(is_back_test_continue, BackTestId, logOffset);
                if (resultLog.ErrorNo == 0)
                {
                    logOffset = resultLog.Result.offset;
                    OnNormalLogEvent(resultLog.Result.log_content);

                }
            }
        }

        public bool EndBacktest(string backtestId, BackTestType type)
        {
            // The end call runs on a new thread and is not awaited; the run is stopped locally at
            // once with code 2, whatever that call returns. The id and type come from the caller,
            // while StopBacktest acts on the engine's current run; unknown types return false
            // without stopping.
            if(type == BackTestType.FactorBackTest || type == BackTestType.FactorStockChoose)
            {
                System.Threading.Thread th = new System.Threading.Thread(()=> {
                    AIRobotStatic.Api.FactorBackTestEnd(backtestId);
                });
                th.Start();
            }
            else if(type == BackTestType.StrategyBackTest || type == BackTestType.StrategyStockChoose)
            {
                System.Threading.Thread th = new System.Threading.Thread(() => {
                    AIRobotStatic.Api.StrategyBackTestEnd(backtestId);
                });
                th.Start();
            }
            else
            {
                return false;
            }

            StopBacktest(2, "任务已结束");
            OnMessageEvent("回测结果已结束！");
            return true;
        }
    }
}
