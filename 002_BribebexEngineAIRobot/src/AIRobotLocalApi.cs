/*
 * Wraps each remote strategy, back-test, trading, stock-filter and new-stock operation in one
 * method that builds a POST or GET Request against AIRobotStatic.DoMain, adds the caller's
 * parameters, and turns the Response into an AIRobotApiResult. Every request starts with the
 * "userid" parameter from AIRobotStatic.USER_ID and sends the shared cookie container
 * AIRobotStatic.svrContainer. Most replies go through one of two private parsers:
 * GetCommonBaseResult reads only the error number and message, while GetCommonResult<T> also
 * deserializes the "data" field into T. A few methods parse by hand because their replies carry no
 * usable "errorno", or because "data" needs reshaping first. The back-test Start and End calls
 * discard the reply entirely.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using System.Web;
using System.Net;


namespace Bribebex.Engine.AIRobot
{
    /// <summary>
    /// Holds no instance state; the server address, resource paths, user id, account type,
    /// query-server flag and cookie container all come from AIRobotStatic. Each call therefore
    /// depends on those static values having been set, and calls made from different instances
    /// share one session.
    /// </summary>
    public class AIRobotLocalApi
    {
        /// <summary>
        /// Nothing to set up, because every setting is read from AIRobotStatic at call time.
        /// </summary>
        public AIRobotLocalApi() { }

        #region 策略接口-接口相关定义

        /// <summary>
        /// Used for every failure that happens on the client side, not only bad JSON: a null
        /// Response, an HTTP status of 400 or more, empty content and any exception while parsing
        /// all return this value. Server-reported error numbers are passed through unchanged, so
        /// callers can tell local failures from remote ones only by this value.
        /// </summary>
        public const int ERROR_PARSE_EXCEPTION = -1024;   //自定义错误号：交易服务器解析失败

        /// <summary>
        /// Used by the calls whose reply carries only a status. It checks, in order, for a null
        /// Response, an HTTP status of 400 or above, and empty content, then reads "errorno" and
        /// "info" from the JSON object; any "data" field is ignored. Result has no payload, so a
        /// caller learns success only from ErrorNo.
        /// </summary>
        private AIRobotApiResult GetCommonBaseResult(Response o)
        {
            //判断Response结果
            if (null == o)
            {
                return new AIRobotApiResult(ERROR_PARSE_EXCEPTION, "返回结果为空");
            }

            // The status enum is cast to its numeric value so that every 4xx and 5xx code is
            // caught by one comparison; for example 404 gives 404 >= 400 and the message ends in
            // ":404", while 200 or a 3xx code goes on to parsing.
            int iStatus = (int)o.Status;
            if (iStatus >= 400)
            {
                return new AIRobotApiResult(ERROR_PARSE_EXCEPTION, "解析json异常,返回码:" + iStatus.ToString());
            }
            // Content is only checked after the status test, so an error status with an empty body
            // reports the status code rather than the empty-result message.
            if (o.Content.IsEmpty())
            {
                return new AIRobotApiResult(ERROR_PARSE_EXCEPTION, "返回结果为空");
            }

            //解析数据
            try
            {
                AIRobotApiResult result = new AIRobotApiResult();
                // Parse fails for anything that is not a JSON object, such as an array or plain
                // text; that exception lands in the catch below.
                JObject jsonResult = JObject.Parse(o.Content);
                // "errorno" must exist and convert to an int; if it is missing or holds something
                // else, the failure is caught and reported as a parse error rather than a server
                // error.
                result.ErrorNo = jsonResult.GetValue("errorno").Value<int>();
                result.ErrorInfo = jsonResult.GetValue("info").Value<string>();

                return result;
            }
            catch
            {
                // The bare catch swallows every exception, so the original exception text is lost
                // and only the fixed message is returned.
                return new AIRobotApiResult(ERROR_PARSE_EXCEPTION, "解析json异常");
            }
        }

        /// <summary>
        /// Shared by most typed calls. It applies the same null, status and empty-content checks as
        /// GetCommonBaseResult, copies "errorno" and "info", and then fills Result from "data". For
        /// example {"errorno":0,"info":"ok","data":{...}} yields ErrorNo 0 and a deserialized T,
        /// while a negative errorno stops before "data" is read.
        /// </summary>
        private AIRobotApiResult<T> GetCommonResult<T>(Response o)
        {
            //判断Response结果
            if (null == o)
            {
                return new AIRobotApiResult<T>(ERROR_PARSE_EXCEPTION, "返回结果为空");
            }
            int iStatus = (int)o.Status;
            if (iStatus >= 400)
            {
                return new AIRobotApiResult<T>(ERROR_PARSE_EXCEPTION, "解析json异常,返回码:" + iStatus.ToString());
            }
            if (o.Content.IsEmpty())
            {
                return new AIRobotApiResult<T>(ERROR_PARSE_EXCEPTION, "返回结果为空");
            }

            //解析数据
            try
            {
                AIRobotApiResult<T> apiResult = new AIRobotApiResult<T>();
                JObject jsonResult = JObject.Parse(o.Content);
                apiResult.ErrorNo = jsonResult.GetValue("errorno").Value<int>();
                apiResult.ErrorInfo = jsonResult.GetValue("info").Value<string>();
                // A negative server error number returns at once with Result left at its default,
                // so "data" may be missing or malformed in error replies without causing a parse
                // error.
                if(apiResult.ErrorNo < 0)
                {
                    return apiResult;
                }
                // For a JSON string value ToString gives its plain text without quotes, which is
                // why the comparison below can match a string sentinel. For an object or array it
                // gives the JSON text that is then deserialized. If "data" is absent, GetValue
                // returns null and calling ToString throws, which ends in the parse-error catch.
                string strData = jsonResult.GetValue("data").ToString();
                // The server marks an empty result with this fixed text instead of an empty
                // object. It is mapped to ErrorNo -1 with no Result, while "info" keeps the
                // server's message.
                if(strData == "暂无数据")
                {
                    apiResult.ErrorNo = -1;
                }
                else
                {
                    // Zero and positive error numbers both reach this line, so a positive errorno
                    // still comes back with a filled Result.
                    apiResult.Result = JsonConvert.DeserializeObject<T>(strData);
                }
                return apiResult;
            }
            catch
            {
                // Any exception in the steps above, including a failed deserialization of "data"
                // into T, produces a new result with ERROR_PARSE_EXCEPTION and drops whatever had
                // already been copied from the reply.
                return new AIRobotApiResult<T>(ERROR_PARSE_EXCEPTION, "解析json异常");
            }
        }

        /// <summary>
        /// NoInlining makes the JIT keep this method as its own call frame, as it does for every
        /// public call in this class. This call asks for the strategy model collection using only
        /// the user id.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyModelInfo> QueryStrategyCollect()
        {

            // Only some calls set TimeOut, here 60 * 1000 = 60000; calls without it run with
            // whatever default Request uses.
            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.ModelInfoCollectResource, Method = Method.POST, TimeOut = 60 * 1000 };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            // Assigning the shared container on each request lets cookies set by earlier replies
            // travel with this one, and cookies from this reply become visible to later calls. It
            // must be set before GetResponse is called.
            request.CookieContainer = AIRobotStatic.svrContainer;


            // A null Response here is handled by GetCommonResult rather than checked locally.
            Response o = request.GetResponse();
            return GetCommonResult<StrategyModelInfo>(o);
        }

        /// <summary>
        /// Sends every field of the model as a separate form parameter under a key equal to the
        /// field name, and returns the model id info from the reply's "data".
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyModelIdInfo> AddStrategyModel(StrategyModelDetailInfo DetailInfo)
        {

            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.ModelInfoAddResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);

            // Every value is converted with ToString, so the text sent depends on each field's
            // type and its default formatting.
            request.AddParameters("model_id", DetailInfo.model_id.ToString());
            request.AddParameters("change_ratio", DetailInfo.change_ratio.ToString());
            request.AddParameters("change_ratio_high", DetailInfo.change_ratio_high.ToString());
            request.AddParameters("change_ratio_low", DetailInfo.change_ratio_low.ToString());
            request.AddParameters("turnover_days", DetailInfo.turnover_days.ToString());
            request.AddParameters("turnover_avg", DetailInfo.turnover_avg.ToString());
            request.AddParameters("pe_times", DetailInfo.pe_times.ToString());
            request.AddParameters("pb_times", DetailInfo.pb_times.ToString());
            request.AddParameters("close", DetailInfo.close.ToString());
            request.AddParameters("close_ma5", DetailInfo.close_ma5.ToString());
            request.AddParameters("close_ma5_high", DetailInfo.close_ma5_high.ToString());
            request.AddParameters("close_ma5_low", DetailInfo.close_ma5_low.ToString());
            request.AddParameters("close_ma10", DetailInfo.close_ma10.ToString());
            request.AddParameters("close_ma10_high", DetailInfo.close_ma10_high.ToString());
            request.AddParameters("close_ma10_low", DetailInfo.close_ma10_low.ToString());
            request.AddParameters("close_ma20", DetailInfo.close_ma20.ToString());
            request.AddParameters("close_ma20_high", DetailInfo.close_ma20_high.ToString());
            request.AddParameters("close_ma20_low", DetailInfo.close_ma20_low.ToString());
            request.AddParameters("close_ma30", DetailInfo.close_ma30.ToString());
            request.AddParameters("close_ma30_high", DetailInfo.close_ma30_high.ToString());
            request.AddParameters("close_ma30_low", DetailInfo.close_ma30_low.ToString());
            request.AddParameters("close_ma60", DetailInfo.close_ma60.ToString());
            request.AddParameters("close_ma60_high", DetailInfo.close_ma60_high.ToString());
            request.AddParameters("close_ma60_low", DetailInfo.close_ma60_low.ToString());
            request.AddParameters("close_ma120", DetailInfo.close_ma120.ToString());
            request.AddParameters("close_ma120_high", DetailInfo.close_ma120_high.ToString());
            request.AddParameters("close_ma120_low", DetailInfo.close_ma120_low.ToString());
            // The indiv_* keys carry per-stock moving-average settings and the indus_* keys carry
            // the matching industry settings, six periods each from 5 to 120.
            request.AddParameters("indiv_ma5_up", DetailInfo.indiv_ma5_up.ToString());
            request.AddParameters("indiv_ma10_up", DetailInfo.indiv_ma10_up.ToString());
            request.AddParameters("indiv_ma20_up", DetailInfo.indiv_ma20_up.ToString());
            request.AddParameters("indiv_ma30_up", DetailInfo.indiv_ma30_up.ToString());
            request.AddParameters("indiv_ma60_up", DetailInfo.indiv_ma60_up.ToString());
            request.AddParameters("indiv_ma120_up", DetailInfo.indiv_ma120_up.ToString());
            request.AddParameters("indus_ma5_up", DetailInfo.indus_ma5_up.ToString());
            request.AddParameters("indus_ma10_up", DetailInfo.indus_ma10_up.ToString());
            request.AddParameters("indus_ma20_up", DetailInfo.indus_ma20_up.ToString());
            request.AddParameters("indus_ma30_up", DetailInfo.indus_ma30_up.ToString());
            request.AddParameters("indus_ma60_up", DetailInfo.indus_ma60_up.ToString());
            request.AddParameters("indus_ma120_up", DetailInfo.indus_ma120_up.ToString());

            request.CookieContainer = AIRobotStatic.svrContainer;


            Response o = request.GetResponse();
            return GetCommonResult<StrategyModelIdInfo>(o);
        }

        /// <summary>
        /// Sends exactly the same parameter set as AddStrategyModel but to ModelInfoModResource, so
        /// model_id in DetailInfo names the model to change. Any field added to one method's
        /// parameter list has to be added to the other as well to keep them matching.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyModelIdInfo> ModStrategyModel(StrategyModelDetailInfo DetailInfo)
        {

            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.ModelInfoModResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);

            request.AddParameters("model_id", DetailInfo.model_id.ToString());
            request.AddParameters("change_ratio", DetailInfo.change_ratio.ToString());
            request.AddParameters("change_ratio_high", DetailInfo.change_ratio_high.ToString());
            request.AddParameters("change_ratio_low", DetailInfo.change_ratio_low.ToString());
            request.AddParameters("turnover_days", DetailInfo.turnover_days.ToString());
            request.AddParameters("turnover_avg", DetailInfo.turnover_avg.ToString());
            request.AddParameters("pe_times", DetailInfo.pe_times.ToString());
            request.AddParameters("pb_times", DetailInfo.pb_times.ToString());
            request.AddParameters("close", DetailInfo.close.ToString());
            request.AddParameters("close_ma5", DetailInfo.close_ma5.ToString());
            request.AddParameters("close_ma5_high", DetailInfo.close_ma5_high.ToString());
            request.AddParameters("close_ma5_low", DetailInfo.close_ma5_low.ToString());
            request.AddParameters("close_ma10", DetailInfo.close_ma10.ToString());
            request.AddParameters("close_ma10_high", DetailInfo.close_ma10_high.ToString());
            request.AddParameters("close_ma10_low", DetailInfo.close_ma10_low.ToString());
            request.AddParameters("close_ma20", DetailInfo.close_ma20.ToString());
            request.AddParameters("close_ma20_high", DetailInfo.close_ma20_high.ToString());
            request.AddParameters("close_ma20_low", DetailInfo.close_ma20_low.ToString());
            request.AddParameters("close_ma30", DetailInfo.close_ma30.ToString());
            request.AddParameters("close_ma30_high", DetailInfo.close_ma30_high.ToString());
            request.AddParameters("close_ma30_low", DetailInfo.close_ma30_low.ToString());
            request.AddParameters("close_ma60", DetailInfo.close_ma60.ToString());
            request.AddParameters("close_ma60_high", DetailInfo.close_ma60_high.ToString());
            request.AddParameters("close_ma60_low", DetailInfo.close_ma60_low.ToString());
            request.AddParameters("close_ma120", DetailInfo.close_ma120.ToString());
            request.AddParameters("close_ma120_high", DetailInfo.close_ma120_high.ToString());
            request.AddParameters("close_ma120_low", DetailInfo.close_ma120_low.ToString());
            request.AddParameters("indiv_ma5_up", DetailInfo.indiv_ma5_up.ToString());
            request.AddParameters("indiv_ma10_up", DetailInfo.indiv_ma10_up.ToString());
            request.AddParameters("indiv_ma20_up", DetailInfo.indiv_ma20_up.ToString());
            request.AddParameters("indiv_ma30_up", DetailInfo.indiv_ma30_up.ToString());
            request.AddParameters("indiv_ma60_up", DetailInfo.indiv_ma60_up.ToString());
            request.AddParameters("indiv_ma120_up", DetailInfo.indiv_ma120_up.ToString());
            request.AddParameters("indus_ma5_up", DetailInfo.indus_ma5_up.ToString());
            request.AddParameters("indus_ma10_up", DetailInfo.indus_ma10_up.ToString());
            request.AddParameters("indus_ma20_up", DetailInfo.indus_ma20_up.ToString());
            request.AddParameters("indus_ma30_up", DetailInfo.indus_ma30_up.ToString());
            request.AddParameters("indus_ma60_up", DetailInfo.indus_ma60_up.ToString());
            request.AddParameters("indus_ma120_up", DetailInfo.indus_ma120_up.ToString());

            request.CookieContainer = AIRobotStatic.svrContainer;


            Response o = request.GetResponse();
            return GetCommonResult<StrategyModelIdInfo>(o);
        }


        /// <summary>
        /// Looks up a single model by its id and returns its full detail; an empty result from the
        /// server comes back as ErrorNo -1 with no Result.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyModelDetailInfo> QueryStrategyModel(string modelId)
        {

            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.ModelInfoQryResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            request.AddParameters("model_id", modelId);

            request.CookieContainer = AIRobotStatic.svrContainer;


            Response o = request.GetResponse();
            return GetCommonResult<StrategyModelDetailInfo>(o);
        }

        /// <summary>
        /// Returns all of the user's models in one StrategyAllModelInfo, taken from the reply's
        /// "data".
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyAllModelInfo> ExportStrategyAllModel()
        {

            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.AllModelInfoExportResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);

            request.CookieContainer = AIRobotStatic.svrContainer;


            Response o = request.GetResponse();
            return GetCommonResult<StrategyAllModelInfo>(o);
        }

        /// <summary>
        /// Uploads models in bulk: fileHead goes under the key "jsonstr" and each pair in fileList
        /// becomes one extra parameter with its own key. Only the status is parsed, so nothing
        /// about the imported models comes back.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult ImportStrategyAllModel(string fileHead,IList<KeyValuePair<string, string>> fileList )
        {

            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.AllModelInfoImportResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            // fileHead is passed as given, with no check for null or empty text.
            request.AddParameters("jsonstr", fileHead);

            // A null fileList is allowed and sends only the user id and "jsonstr"; an empty list
            // has the same effect.
            if(null != fileList)
            {
                // Pairs are added in list order, and keys are not checked against "userid" or
                // "jsonstr", so a pair can reuse one of those names.
                foreach (KeyValuePair<string, string> kv in fileList)
                {
                    request.AddParameters(kv.Key, kv.Value);
                }
            }

            request.CookieContainer = AIRobotStatic.svrContainer;


            Response o = request.GetResponse();
            return GetCommonBaseResult(o);
        }

        /// <summary>
        /// Looks up model detail for back-testing by factor id rather than model id, using its own
        /// resource but the same StrategyModelDetailInfo result type as QueryStrategyModel.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyModelDetailInfo> QueryBackTestStrategyModel(string factorId)
        {

            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.BackTestModelInfoQryResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            request.AddParameters("factor_id", factorId);

            request.CookieContainer = AIRobotStatic.svrContainer;


            Response o = request.GetResponse();
            return GetCommonResult<StrategyModelDetailInfo>(o);
        }

        /// <summary>
        /// Deletes a model by id; the reply's "data" is read as StrategyModelIdInfo, so a delete
        /// that returns no data parses as ErrorNo -1 through the empty-result rule.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyModelIdInfo> DelStrategyModel(string modelId)
        {

            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.ModelInfoDelResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            request.AddParameters("model_id", modelId);

            request.CookieContainer = AIRobotStatic.svrContainer;


            Response o = request.GetResponse();
            return GetCommonResult<StrategyModelIdInfo>(o);
        }




        /// <summary>
        /// Fetches the whole factor list with the longer 60000 timeout, like the other list-style
        /// queries in this class.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyFactorInfoList> QueryFactorInfoList()
        {

            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.FactorInfoListQryResource, Method = Method.POST, TimeOut = 60 * 1000 };

            request.AddParameters("userid", AIRobotStatic.USER_ID);

            request.CookieContainer = AIRobotStatic.svrContainer;


            Response o = request.GetResponse();
            return GetCommonResult<StrategyFactorInfoList>(o);
        }



        /// <summary>
        /// Creates a factor from three nested parts of DetailInfo, strategy, risk and entrust, plus
        /// a name and an optional model list, and returns the new factor id info. DetailInfo, its
        /// model_id_list and the three nested objects must all be non-null or the method throws
        /// before sending.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyFactorIdInfo> SaveFactorInfo(StrategyFactorDetailInfo DetailInfo)
        {

            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.FactorInfoSaveResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);

            request.AddParameters("factor_name", DetailInfo.factor_name);
            // model_id_list is sent only when it holds at least one id, joined with commas by
            // ListToStr; an empty list sends no "model_id_list" key at all.
            if(DetailInfo.model_id_list.Count > 0)
            {
                request.AddParameters("model_id_list", ListToStr(DetailInfo.model_id_list));
            }

            // The strategy part holds valuation and size bounds such as pe, pb and total value
            // high/low pairs, each sent under its own key.
            request.AddParameters("pe_times_high", DetailInfo.strategy.pe_times_high.ToString());
            request.AddParameters("pe_times_low", DetailInfo.strategy.pe_times_low.ToString());
            request.AddParameters("pb_times_high", DetailInfo.strategy.pb_times_high.ToString());
            request.AddParameters("pb_times_low", DetailInfo.strategy.pb_times_low.ToString());
            request.AddParameters("dividend_ratio", DetailInfo.strategy.dividend_ratio.ToString());
            request.AddParameters("transfer_ratio", DetailInfo.strategy.transfer_ratio.ToString());
            request.AddParameters("growing_forecast", DetailInfo.strategy.growing_forecast.ToString());
            request.AddParameters("total_value_low", DetailInfo.strategy.total_value_low.ToString());
            request.AddParameters("total_value_high", DetailInfo.strategy.total_value_high.ToString());
            request.AddParameters("float_value", DetailInfo.strategy.float_value.ToString());
            request.AddParameters("naps", DetailInfo.strategy.naps.ToString());
            request.AddParameters("roe", DetailInfo.strategy.roe.ToString());
            request.AddParameters("circulation", DetailInfo.strategy.circulation.ToString());
            request.AddParameters("circulation_low", DetailInfo.strategy.circulation_low.ToString());

            // Only the industry moving-average settings come from the risk part; no per-stock
            // indiv_* keys are sent for factors.
            request.AddParameters("indus_ma5_up", DetailInfo.risk.indus_ma5_up.ToString());
            request.AddParameters("indus_ma10_up", DetailInfo.risk.indus_ma10_up.ToString());
            request.AddParameters("indus_ma20_up", DetailInfo.risk.indus_ma20_up.ToString());
            request.AddParameters("indus_ma30_up", DetailInfo.risk.indus_ma30_up.ToString());
            request.AddParameters("indus_ma60_up", DetailInfo.risk.indus_ma60_up.ToString());
            request.AddParameters("indus_ma120_up", DetailInfo.risk.indus_ma120_up.ToString());

            // The refer fields are cast to int before ToString, so the server receives the numeric
            // code of each value rather than its name.
            request.AddParameters("buy_price_refer", ((int)DetailInfo.entrust.buy_price_refer).ToString());
            request.AddParameters("buy_refer_ratio", DetailInfo.entrust.buy_refer_ratio.ToString());
            // The _sta keys are filled from the same buy_price_refer and buy_refer_ratio values as
            // their base keys, so both always carry equal values here.
            request.AddParameters("buy_price_refer_sta", ((int)DetailInfo.entrust.buy_price_refer).ToString());
            request.AddParameters("buy_refer_ratio_sta", DetailInfo.entrust.buy_refer_ratio.ToString());
            request.AddParameters("capital_use_ratio", DetailInfo.entrust.capital_use_ratio.ToString());
            request.AddParameters("stop_profit_refer", ((int)DetailInfo.entrust.stop_profit_refer).ToString());
            request.AddParameters("profit_refer_ratio", DetailInfo.entrust.profit_refer_ratio.ToString());
            request.AddParameters("stop_loss_refer", ((int)DetailInfo.entrust.stop_loss_refer).ToString());
            request.AddParameters("loss_refer_ratio", DetailInfo.entrust.loss_refer_ratio.ToString());
            request.AddParameters("capital_of_per_share", DetailInfo.entrust.capital_of_per_share.ToString());
            request.AddParameters("max_position", DetailInfo.entrust.max_position.ToString());
            request.AddParameters("hold_days", DetailInfo.entrust.hold_days.ToString());
            request.AddParameters("capital_of_transaction", DetailInfo.entrust.capital_of_transaction.ToString());

            request.CookieContainer = AIRobotStatic.svrContainer;


            Response o = request.GetResponse();
            return GetCommonResult<StrategyFactorIdInfo>(o);
        }


        /// <summary>
        /// Updates an existing factor identified by DetailInfo.factor_id, with the same strategy,
        /// risk and entrust keys as SaveFactorInfo. Only the status is parsed, so no id comes back.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult ModFactorInfo(StrategyFactorDetailInfo DetailInfo)
        {

            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.FactorInfoModResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            request.AddParameters("factor_id", DetailInfo.factor_id);
            request.AddParameters("factor_name", DetailInfo.factor_name);
            // Unlike SaveFactorInfo this sends model_id_list unconditionally; for an empty list
            // ListToStr returns null and that null is what is passed.
            request.AddParameters("model_id_list", ListToStr(DetailInfo.model_id_list));

            request.AddParameters("pe_times_high", DetailInfo.strategy.pe_times_high.ToString());
            request.AddParameters("pe_times_low", DetailInfo.strategy.pe_times_low.ToString());
            request.AddParameters("pb_times_high", DetailInfo.strategy.pb_times_high.ToString());
            request.AddParameters("pb_times_low", DetailInfo.strategy.pb_times_low.ToString());
            request.AddParameters("dividend_ratio", DetailInfo.strategy.dividend_ratio.ToString());
            request.AddParameters("transfer_ratio", DetailInfo.strategy.transfer_ratio.ToString());
            request.AddParameters("growing_forecast", DetailInfo.strategy.growing_forecast.ToString());
            request.AddParameters("total_value_low", DetailInfo.strategy.total_value_low.ToString());
            request.AddParameters("total_value_high", DetailInfo.strategy.total_value_high.ToString());
            request.AddParameters("float_value", DetailInfo.strategy.float_value.ToString());
            request.AddParameters("naps", DetailInfo.strategy.naps.ToString());
            request.AddParameters("roe", DetailInfo.strategy.roe.ToString());
            request.AddParameters("circulation", DetailInfo.strategy.circulation.ToString());
            request.AddParameters("circulation_low", DetailInfo.strategy.circulation_low.ToString());

            request.AddParameters("indus_ma5_up", DetailInfo.risk.indus_ma5_up.ToString());
            request.AddParameters("indus_ma10_up", DetailInfo.risk.indus_ma10_up.ToString());
            request.AddParameters("indus_ma20_up", DetailInfo.risk.indus_ma20_up.ToString());
            request.AddParameters("indus_ma30_up", DetailInfo.risk.indus_ma30_up.ToString());
            request.AddParameters("indus_ma60_up", DetailInfo.risk.indus_ma60_up.ToString());
            request.AddParameters("indus_ma120_up", DetailInfo.risk.indus_ma120_up.ToString());

            request.AddParameters("buy_price_refer", ((int)DetailInfo.entrust.buy_price_refer).ToString());
            request.AddParameters("buy_refer_ratio", DetailInfo.entrust.buy_refer_ratio.ToString());
            request.AddParameters("buy_price_refer_sta", ((int)DetailInfo.entrust.buy_price_refer).ToString());
            request.AddParameters("buy_refer_ratio_sta", DetailInfo.entrust.buy_refer_ratio.ToString());
            request.AddParameters("capital_use_ratio", DetailInfo.entrust.capital_use_ratio.ToString());
            request.AddParameters("stop_profit_refer", ((int)DetailInfo.entrust.stop_profit_refer).ToString());
            request.AddParameters("profit_refer_ratio", DetailInfo.entrust.profit_refer_ratio.ToString());
            request.AddParameters("stop_loss_refer", ((int)DetailInfo.entrust.stop_loss_refer).ToString());
            request.AddParameters("loss_refer_ratio", DetailInfo.entrust.loss_refer_ratio.ToString());
            request.AddParameters("capital_of_per_share", DetailInfo.entrust.capital_of_per_share.ToString());
            request.AddParameters("max_position", DetailInfo.entrust.max_position.ToString());
            request.AddParameters("hold_days", DetailInfo.entrust.hold_days.ToString());
            request.AddParameters("capital_of_transaction", DetailInfo.entrust.capital_of_transaction.ToString());

            request.CookieContainer = AIRobotStatic.svrContainer;


            Response o = request.GetResponse();
            return GetCommonBaseResult(o);
        }



        /// <summary>
        /// Deletes one factor by id and reads the reply as StrategyFactorIdInfo through the common
        /// parser.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyFactorIdInfo> DelStrategyFactor(string factorId)
        {

            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.FactorInfoDelResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            request.AddParameters("factor_id", factorId);

            request.CookieContainer = AIRobotStatic.svrContainer;


            Response o = request.GetResponse();
            return GetCommonResult<StrategyFactorIdInfo>(o);
        }


        /// <summary>
        /// Returns the full saved detail for one factor, in the same StrategyFactorDetailInfo shape
        /// that SaveFactorInfo and ModFactorInfo send.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyFactorDetailInfo> QueryStrategyFactor(string factorId)
        {

            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.FactorInfoQryResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            request.AddParameters("factor_id", factorId);

            request.CookieContainer = AIRobotStatic.svrContainer;


            Response o = request.GetResponse();
            return GetCommonResult<StrategyFactorDetailInfo>(o);
        }

        /// <summary>
        /// Sends the factor back-test settings and returns a BackTestIdInfo from "data". The same
        /// BackTestInfo fields are sent again, with the back-test id, by FactorBackTestStart.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<BackTestIdInfo> FactorBackTestCheck(BackTestInfo info)
        {
            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.FactorBackTestCheckResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            // The BackTestInfo fields used here are passed straight through as strings, with no
            // date or number checks on the client side.
            request.AddParameters("factor_id", info.factor_id);
            request.AddParameters("testType", info.testType);
            request.AddParameters("start_date", info.start_date);
            request.AddParameters("end_date", info.end_date);
            request.AddParameters("frequency", info.frequency);
            request.AddParameters("start_balance", info.start_balance);

            request.CookieContainer = AIRobotStatic.svrContainer;

            Response o = request.GetResponse();
            return GetCommonResult<BackTestIdInfo>(o);
        }

        /// <summary>
        /// Starts a factor back-test. It sends the same settings as FactorBackTestCheck plus
        /// backTestId, but returns nothing, so the caller gets no sign of failure from this call.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void FactorBackTestStart(BackTestInfo info, string backtestId)
        {
            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.FactorBackTestStartResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            request.AddParameters("factor_id", info.factor_id);
            request.AddParameters("testType", info.testType);
            // The comparison is an exact, case-sensitive match; strategy_id is sent only for the
            // "OnlyFactor" test type and is left out for any other value.
            if(info.testType == "OnlyFactor")
            {
                request.AddParameters("strategy_id", info.strategy_id);
            }
            request.AddParameters("start_date", info.start_date);
            request.AddParameters("end_date", info.end_date);
            request.AddParameters("frequency", info.frequency);
            request.AddParameters("start_balance", info.start_balance);
            request.AddParameters("backTestId", backtestId);

            request.CookieContainer = AIRobotStatic.svrContainer;

            // The Response is neither checked nor parsed, so HTTP errors and server error numbers
            // are ignored here.
            request.GetResponse();
        }

        /// <summary>
        /// Ends a factor back-test by id; like the start call it returns nothing and ignores the
        /// reply.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void FactorBackTestEnd(string backtestId)
        {
            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.FactorBackTestEndResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            request.AddParameters("backTestId", backtestId);

            request.CookieContainer = AIRobotStatic.svrContainer;

            request.GetResponse();
        }

        /// <summary>
        /// Fetches back-test results for one id starting at positionStr, with the 60000 timeout. It
        /// adds its own null checks before handing off to GetCommonResult.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<BackTestListInfo> FactorBackTestQry(string backtestId, string positionStr)
        {
            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.FactorBackTestQryResource, Method = Method.POST, TimeOut = 60 * 1000 };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            request.AddParameters("backTestId", backtestId);
            request.AddParameters("position", positionStr);

            request.CookieContainer = AIRobotStatic.svrContainer;

            Response o = request.GetResponse();
            if (null == o)
            {
                // A null Response gets a message naming the factor back-test query resource,
                // unlike the generic empty-result text used in GetCommonResult.
                return new AIRobotApiResult<BackTestListInfo>(ERROR_PARSE_EXCEPTION, "服务请求失败:" + AIRobotStatic.FactorBackTestQryResource);
            }
            else if (null == o.Content)
            {
                // Null content returns error number 3 rather than ERROR_PARSE_EXCEPTION; content
                // that is non-null but empty still reaches GetCommonResult and its own empty
                // check.
                return new AIRobotApiResult<BackTestListInfo>(3, "解析json异常");
            }
            return GetCommonResult<BackTestListInfo>(o);
        }



        /// <summary>
        /// Same as FactorBackTestCheck but against the strategy resource, and without a factor_id
        /// parameter.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<BackTestIdInfo> StrategyBackTestCheck(BackTestInfo info)
        {
            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.StrategyBackTestCheckResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);

            request.AddParameters("testType", info.testType);
            request.AddParameters("start_date", info.start_date);
            request.AddParameters("end_date", info.end_date);
            request.AddParameters("frequency", info.frequency);
            request.AddParameters("start_balance", info.start_balance);

            request.CookieContainer = AIRobotStatic.svrContainer;

            Response o = request.GetResponse();
            return GetCommonResult<BackTestIdInfo>(o);
        }

        /// <summary>
        /// Starts a strategy back-test. The core settings are always sent, and trade settings are
        /// added only when tradeParam is given. Like the other start and end calls it returns
        /// nothing.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void StrategyBackTestStart(BackTestInfo info, string backtestId, List<TradeFactorKeyValue> tradeParam = null)
        {
            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.StrategyBackTestStartResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);

            request.AddParameters("testType", info.testType);
            request.AddParameters("start_date", info.start_date);
            request.AddParameters("end_date", info.end_date);
            request.AddParameters("frequency", info.frequency);
            request.AddParameters("start_balance", info.start_balance);
            request.AddParameters("backTestId", backtestId);

            // When tradeParam is null none of the refer keys are sent. When it is given, the four
            // refer keys get the fixed value "OnlyClose" before the caller's pairs are added.
            if(tradeParam != null)
            {
                request.AddParameters("buy_price_refer", "OnlyClose");
                request.AddParameters("buy_price_refer_sta", "OnlyClose");
                request.AddParameters("stop_profit_refer", "OnlyClose");
                request.AddParameters("stop_loss_refer", "OnlyClose");
                foreach (TradeFactorKeyValue fkv in tradeParam)
                {
                    request.AddParameters(fkv.Key, fkv.Value);
                    // Each buy_refer_ratio pair is also sent as buy_refer_ratio_sta; for example
                    // {buy_refer_ratio, "0.5"} sends buy_refer_ratio=0.5 and
                    // buy_refer_ratio_sta=0.5, while every other key is sent once.
                    if(fkv.Key == "buy_refer_ratio")
                    {
                        request.AddParameters("buy_refer_ratio_sta", fkv.Value);
                    }
                }
            }

            request.CookieContainer = AIRobotStatic.svrContainer;

            request.GetResponse();
        }

        /// <summary>
        /// Ends a strategy back-test by id and ignores the reply, in the same way as
        /// FactorBackTestEnd.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void StrategyBackTestEnd(string backtestId)
        {
            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.StrategyBackTestEndResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            request.AddParameters("backTestId", backtestId);

            request.CookieContainer = AIRobotStatic.svrContainer;

            request.GetResponse();
        }

        /// <summary>
        /// Same flow as FactorBackTestQry against the strategy resource: a null Response reports
        /// the resource name, null content gives error number 3, and anything else goes to
        /// GetCommonResult.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<BackTestListInfo> StrategyBackTestQry(string backtestId, string positionStr)
        {
            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.StrategyBackTestQryResource, Method = Method.POST, TimeOut = 60 * 1000 };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            request.AddParameters("backTestId", backtestId);
            request.AddParameters("position", positionStr);

            request.CookieContainer = AIRobotStatic.svrContainer;

            Response o = request.GetResponse();
            if (null == o)
            {
                return new AIRobotApiResult<BackTestListInfo>(ERROR_PARSE_EXCEPTION, "服务请求失败:" + AIRobotStatic.StrategyBackTestQryResource);
            }
            else if (null == o.Content)
            {
                return new AIRobotApiResult<BackTestListInfo>(3, "解析json异常");
            }
            return GetCommonResult<BackTestListInfo>(o);
        }



        /// <summary>
        /// Starts live strategy trading at the given frequency and returns the trade id info.
        /// Parameters are added in three stages: values that depend on whether a strategyId is
        /// given, fixed refer keys, and then each pair from listParam. listParam must not be null,
        /// because the foreach below would throw before the request is sent.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyTradeIdInfo> StrategyTradeStart(string frequency, string strategyId, List<TradeFactorKeyValue> listParam)
        {
            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.StrategyTradeStartResource, Method = Method.POST, TimeOut = 60 * 1000 };

            request.AddParameters("userid", AIRobotStatic.USER_ID);

            request.AddParameters("frequency", frequency);
            // With a strategyId, the ratio and capital keys get
            // AIRobotStatic.default_value_decimal and buy_price_refer_sta gets "50". Without one,
            // the six industry moving-average keys get "0" and buy_price_refer_sta gets "0".
            if(strategyId != null)
            {
                request.AddParameters("strategy_id", strategyId);
                request.AddParameters("buy_price_refer_sta", "50");
                request.AddParameters("buy_refer_ratio", AIRobotStatic.default_value_decimal.ToString());
                request.AddParameters("buy_refer_ratio_sta", AIRobotStatic.default_value_decimal.ToString());
                request.AddParameters("capital_use_ratio", AIRobotStatic.default_value_decimal.ToString());
                request.AddParameters("profit_refer_ratio", AIRobotStatic.default_value_decimal.ToString());
                request.AddParameters("loss_refer_ratio", AIRobotStatic.default_value_decimal.ToString());
                request.AddParameters("capital_of_per_share", AIRobotStatic.default_value_decimal.ToString());
                request.AddParameters("max_position", AIRobotStatic.default_value_decimal.ToString());
                request.AddParameters("hold_days", AIRobotStatic.default_value_decimal.ToString());
                request.AddParameters("capital_of_transaction", AIRobotStatic.default_value_decimal.ToString());
            }
            else
            {
                request.AddParameters("buy_price_refer_sta", "0");
                request.AddParameters("indus_ma5_up", "0");
                request.AddParameters("indus_ma10_up", "0");
                request.AddParameters("indus_ma20_up", "0");
                request.AddParameters("indus_ma30_up", "0");
                request.AddParameters("indus_ma60_up", "0");
                request.AddParameters("indus_ma120_up", "0");
            }
            // These four refer keys are added after either branch, so buy_price_refer_sta is
            // passed a second time, now as "OnlyClose".
            request.AddParameters("buy_price_refer", "OnlyClose");
            request.AddParameters("buy_price_refer_sta", "OnlyClose");
            request.AddParameters("stop_profit_refer", "OnlyClose");
            request.AddParameters("stop_loss_refer", "OnlyClose");
            // Caller pairs are added last and may repeat keys set above; each buy_refer_ratio pair
            // is also copied to buy_refer_ratio_sta, as in StrategyBackTestStart.
            foreach (TradeFactorKeyValue tfkv in listParam)
            {
                request.AddParameters(tfkv.Key, tfkv.Value);
                if(tfkv.Key == "buy_refer_ratio")
                {
                    request.AddParameters("buy_refer_ratio_sta", tfkv.Value);
                }
            }

            request.CookieContainer = AIRobotStatic.svrContainer;

            Response o = request.GetResponse();
            return GetCommonResult<StrategyTradeIdInfo>(o);
        }

        /// <summary>
        /// Stops live trading for one trade id; only the status is parsed.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult StrategyTradeStop(string tradeId)
        {
            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.StrategyTradeStopResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            request.AddParameters("trade_id", tradeId);

            request.CookieContainer = AIRobotStatic.svrContainer;

            Response o = request.GetResponse();
            return GetCommonBaseResult(o);
        }

        /// <summary>
        /// Pages through the orders of one trade on a given date; nCurIndex defaults to 1 and is
        /// sent as "position". The Business and Position queries below send the same parameters to
        /// their own resources.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyTradeEntrustListInfo> StrategyTradeEntrustInfoQry(string tradeId, string queryDate, int nCurIndex = 1)
        {
            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.StrategyTradeEntrustInfoQryResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);

            request.AddParameters("trade_id", tradeId);
            request.AddParameters("date", queryDate);

            request.AddParameters("position", nCurIndex.ToString());

            request.CookieContainer = AIRobotStatic.svrContainer;

            Response o = request.GetResponse();
            return GetCommonResult<StrategyTradeEntrustListInfo>(o);
        }

        /// <summary>
        /// Same parameters as the order query but returns filled-trade records for the trade id and
        /// date.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyTradeBusinessListInfo> StrategyTradeBusinessInfoQry(string tradeId, string queryDate, int nCurIndex = 1)
        {
            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.StrategyTradeBusinessInfoQryResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);

            request.AddParameters("trade_id", tradeId);
            request.AddParameters("date", queryDate);

            request.AddParameters("position", nCurIndex.ToString());

            request.CookieContainer = AIRobotStatic.svrContainer;

            Response o = request.GetResponse();
            return GetCommonResult<StrategyTradeBusinessListInfo>(o);
        }

        /// <summary>
        /// Same parameters again, returning position records for the trade id and date.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyTradePositionListInfo> StrategyTradePositionInfoQry(string tradeId, string queryDate, int nCurIndex = 1)
        {
            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.StrategyTradePositionInfoQryResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);

            request.AddParameters("trade_id", tradeId);
            request.AddParameters("date", queryDate);

            request.AddParameters("position", nCurIndex.ToString());

            request.CookieContainer = AIRobotStatic.svrContainer;

            Response o = request.GetResponse();
            return GetCommonResult<StrategyTradePositionListInfo>(o);
        }

        /// <summary>
        /// Fetches the user's stock filter results with the 60000 timeout; an empty result comes
        /// back as ErrorNo -1 with no Result.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<FilterStockResultListInfo> FilterStockResultQry()
        {

            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.FilterResultQryResource, Method = Method.POST, TimeOut = 60 * 1000 };

            request.AddParameters("userid", AIRobotStatic.USER_ID);

            request.CookieContainer = AIRobotStatic.svrContainer;


            Response o = request.GetResponse();
            return GetCommonResult<FilterStockResultListInfo>(o);
        }


        /// <summary>
        /// Adds one stock to the filter results by code and name; only the status is parsed.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult FilterStockResultAdd(string stockCode, string stockName)
        {

            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.FilterResultAddResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            request.AddParameters("stock_code", stockCode);
            request.AddParameters("stock_name", stockName);

            request.CookieContainer = AIRobotStatic.svrContainer;


            Response o = request.GetResponse();
            return GetCommonBaseResult(o);
        }



        /// <summary>
        /// Removes a filter entry by stock code and its creation time, so both must match what the
        /// server stored.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult FilterStockResultDel(string stockCode,  string createTime)
        {

            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.FilterResultDelResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            request.AddParameters("stock_code", stockCode);
            request.AddParameters("create_time", createTime);

            request.CookieContainer = AIRobotStatic.svrContainer;


            Response o = request.GetResponse();
            return GetCommonBaseResult(o);
        }


        /// <summary>
        /// Fetches the user's strategy trade info with only the user id.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyTradeInfo> GetStrategyTradeInfo()
        {

            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.GetStrategyTradeInfoResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            

            request.CookieContainer = AIRobotStatic.svrContainer;


            Response o = request.GetResponse();
            return GetCommonResult<StrategyTradeInfo>(o);
        }


        /// <summary>
        /// Chooses the history or current normal-log resource from isHistory and reads log lines
        /// from offSet. It sends tailcount "0", while the error-log call sends "50".
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<BackTestLogInfo> GetStrategyBacktestNormalLog(bool isHistory, string backtestId, string offSet)
        {
            string strResource = null;
            if (isHistory)
            {
                strResource = AIRobotStatic.StrategyHisBackTestNormalLogResource;
            }
            else
            {
                strResource = AIRobotStatic.StrategyBackTestNormalLogResource;
            }

            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = strResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            request.AddParameters("backTestId", backtestId);
            request.AddParameters("tailcount", "0");
            request.AddParameters("position", offSet);

            request.CookieContainer = AIRobotStatic.svrContainer;
            Response o = request.GetResponse();
            return GetCommonResult<BackTestLogInfo>(o);
        }


        /// <summary>
        /// Same shape as the normal-log call with the error-log resources, and tailcount fixed at
        /// "50".
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<BackTestLogInfo> GetStrategyBacktestErrorLog(bool isHistory, string backtestId, string offset)
        {
            string strResource = null;
            if (isHistory)
            {
                strResource = AIRobotStatic.StrategyHisBackTestErrorLogResource;
            }
            else
            {
                strResource = AIRobotStatic.StrategyBackTestErrorLogResource;
            }

            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = strResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            request.AddParameters("backTestId", backtestId);
            request.AddParameters("tailcount", "50");
            request.AddParameters("position", offset);

            request.CookieContainer = AIRobotStatic.svrContainer;
            Response o = request.GetResponse();
            return GetCommonResult<BackTestLogInfo>(o);
        }

        /// <summary>
        /// Reads a live trade's log from offSet, with "date" fixed to "0" and no history switch.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<BackTestLogInfo> GetStrategyTradeLog(string tradeId, string offSet)
        {
            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.StrategyTradeLogResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            request.AddParameters("trade_id", tradeId);
            request.AddParameters("date", "0");
            request.AddParameters("position", offSet);

            request.CookieContainer = AIRobotStatic.svrContainer;
            Response o = request.GetResponse();
            return GetCommonResult<BackTestLogInfo>(o);
        }

        /// <summary>
        /// Asks the server to sell every position of a trade. The resource depends on the account
        /// type, and only the status is parsed.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult PositionSellAll(string tradeId)
        {
            string strResource = null;
            // Only AccountType_PT selects the PT resource; every other account type falls to the
            // UFX one. The same two-way choice is made in the new-stock calls below.
            if (AIRobotStatic.accountType == AIRobotStatic.AccountType.AccountType_PT)
            {
                strResource = AIRobotStatic.SellAllPTResource;
            }
            else
            {
                strResource = AIRobotStatic.SellAllUFXResource;
            }

            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = strResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            request.AddParameters("trade_id", tradeId);

            request.CookieContainer = AIRobotStatic.svrContainer;

            Response o = request.GetResponse();
            return GetCommonBaseResult(o);
        }

        /// <summary>
        /// Lists new stock offerings from the PT or UFX resource chosen by account type.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<NewStockInfoList> GetNewStockInfo()
        {
            string strResource = null;
            if (AIRobotStatic.accountType == AIRobotStatic.AccountType.AccountType_PT)
            {
                strResource = AIRobotStatic.GetIPOStockPTResource;
            }
            else
            {
                strResource = AIRobotStatic.GetIPOStockUFXResource;
            }

            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = strResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);

            request.CookieContainer = AIRobotStatic.svrContainer;

            Response o = request.GetResponse();
            return GetCommonResult<NewStockInfoList>(o);
        }

        /// <summary>
        /// Lists new-stock allotment results from the resource for the current account type.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<NewStockLuckInfoList> GetNewStockLuckInfo()
        {
            string strResource = null;
            if (AIRobotStatic.accountType == AIRobotStatic.AccountType.AccountType_PT)
            {
                strResource = AIRobotStatic.GetIPOResultPTResource;
            }
            else
            {
                strResource = AIRobotStatic.GetIPOResultUFXResource;
            }

            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = strResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);

            request.CookieContainer = AIRobotStatic.svrContainer;

            Response o = request.GetResponse();
            return GetCommonResult<NewStockLuckInfoList>(o);
            
        }

        /// <summary>
        /// Places a new-stock order with exchange type, code, amount and price taken from info as
        /// strings, and returns the order result from "data".
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<NewStockEntrustResultInfo> EntrustNewStock(NewStockEntrustInfo info)
        {
            string strResource = null;
            if (AIRobotStatic.accountType == AIRobotStatic.AccountType.AccountType_PT)
            {
                strResource = AIRobotStatic.EntrustIPOStockPTResource;
            }
            else
            {
                strResource = AIRobotStatic.EntrustIPOStockUFXResource;
            }

            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = strResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);

            request.AddParameters("exchange_type", info.exchange_type);
            request.AddParameters("stock_code", info.stock_code);
            request.AddParameters("order_amount", info.order_amount);
            request.AddParameters("order_price", info.order_price);

            request.CookieContainer = AIRobotStatic.svrContainer;

            Response o = request.GetResponse();
            return GetCommonResult<NewStockEntrustResultInfo>(o);
        }

        

        /// <summary>
        /// Reads fund info for one trade and date with a GET request and its own parser. "errorno"
        /// is never read, so any reply whose "data" deserializes counts as success.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyTradeFund> StrategyTradeFundInfoQry(string tradeId, string queryDate)
        {
            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.StrategyTradeFundInfoQryResource, Method = Method.GET };

            request.AddParameters("userid", AIRobotStatic.USER_ID);

            request.AddParameters("trade_id", tradeId);
            request.AddParameters("date", queryDate);

            request.CookieContainer = AIRobotStatic.svrContainer;

            Response o = request.GetResponse();
            // There is no empty-content check here; null or blank content makes JObject.Parse
            // throw and ends in the catch below.
            if (null == o)
            {
                return new AIRobotApiResult<StrategyTradeFund>(ERROR_PARSE_EXCEPTION, "NULL返回");
            }
            int iStatus = (int)o.Status;
            if (iStatus >= 400)
            {
                return new AIRobotApiResult<StrategyTradeFund>(ERROR_PARSE_EXCEPTION, "解析json异常,返回码:" + iStatus.ToString());
            }

            AIRobotApiResult<StrategyTradeFund> result = new AIRobotApiResult<StrategyTradeFund>();
            try
            {
                JObject jsonResult = JObject.Parse(o.Content);
                string strData = jsonResult.GetValue("data").ToString();
                // ErrorNo is forced to 0 and ErrorInfo is left unset, so a server-side error still
                // comes back as success if "data" happens to deserialize.
                result.ErrorNo = 0;
                result.Result = JsonConvert.DeserializeObject<StrategyTradeFund>(strData);
            }
            catch
            {
                return new AIRobotApiResult<StrategyTradeFund>(ERROR_PARSE_EXCEPTION, "解析json异常,可能是角色id错误");
            }
            return result;
        }

        /// <summary>
        /// Lists custom strategies. The HTTP method depends on AIRobotStatic.IsQueryServer, and the
        /// "data" array is wrapped into an object before deserializing.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<CustomStrategyInfoList> CustomStrategyInfoQry()
        {
            // POST when IsQueryServer is true, otherwise GET; the same rule is used in
            // DelCustomStrategyInfo and the two trade result queries.
            Method method = AIRobotStatic.IsQueryServer ? Method.POST : Method.GET;
            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.CustomStrategyInfoQryResource, Method = method };

            request.AddParameters("userid", AIRobotStatic.USER_ID);

            request.AddParameters("attack_type", "all");

            request.CookieContainer = AIRobotStatic.svrContainer;
            Response o = request.GetResponse();
            if (null == o)
            {
                return new AIRobotApiResult<CustomStrategyInfoList>(ERROR_PARSE_EXCEPTION, "NULL返回");
            }
            int iStatus = (int)o.Status;
            if (iStatus >= 400)
            {
                return new AIRobotApiResult<CustomStrategyInfoList>(ERROR_PARSE_EXCEPTION, "解析json异常,返回码:" + iStatus.ToString());
            }

            AIRobotApiResult<CustomStrategyInfoList> result = new AIRobotApiResult<CustomStrategyInfoList>();
            try
            {
                JObject jsonResult = JObject.Parse(o.Content);
                string strData = jsonResult.GetValue("data").ToString();
                // The reply's "data" is a bare array, so it is wrapped as the AttackReferStockList
                // property: data [a,b] becomes {"AttackReferStockList":[a,b]}, which then
                // deserializes into CustomStrategyInfoList.
                strData = "{\"AttackReferStockList\":" + strData + "}";
                result.ErrorNo = 0;
                result.Result = JsonConvert.DeserializeObject<CustomStrategyInfoList>(strData);
            }
            catch
            {
                return new AIRobotApiResult<CustomStrategyInfoList>(ERROR_PARSE_EXCEPTION, "解析json异常,可能是角色id错误");
            }
            return result;
        }

        /// <summary>
        /// Deletes one custom strategy by id. Success comes from the integer in "data", not from
        /// "errorno", and Result is never filled.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<CustomStrategyInfoList> DelCustomStrategyInfo(string Id)
        {
            Method method = AIRobotStatic.IsQueryServer ? Method.POST : Method.GET;
            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.CustomStrategyInfoDelResource, Method = method };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            request.AddParameters("id", Id);


            request.CookieContainer = AIRobotStatic.svrContainer;
            Response o = request.GetResponse();
            if (null == o)
            {
                return new AIRobotApiResult<CustomStrategyInfoList>(ERROR_PARSE_EXCEPTION, "NULL返回");
            }
            int iStatus = (int)o.Status;
            if (iStatus >= 400)
            {
                return new AIRobotApiResult<CustomStrategyInfoList>(ERROR_PARSE_EXCEPTION, "解析json异常,返回码:" + iStatus.ToString());
            }

            try
            {
                AIRobotApiResult<CustomStrategyInfoList> result = new AIRobotApiResult<CustomStrategyInfoList>();
                JObject jsonResult = JObject.Parse(o.Content);
                // "data" must be an integer here; any other value, or no "data" at all, throws and
                // is reported as a parse error.
                int nres = jsonResult.GetValue("data").Value<int>();
                // Only 1 means deleted (ErrorNo 0). Any other number, including 0 or 2, gives
                // ErrorNo -1 with the not-found message.
                if (nres == 1)
                {
                    result.ErrorNo = 0;
                    result.ErrorInfo = "删除成功";
                }
                else
                {
                    result.ErrorNo = -1;
                    result.ErrorInfo = "该策略不存在";
                }

                return result;
            }
            catch
            {
                return new AIRobotApiResult<CustomStrategyInfoList>(ERROR_PARSE_EXCEPTION, "解析json异常,可能是角色id错误");
            }
        }



        /// <summary>
        /// Pages through past back-tests, sending pageIndex as "position" with the 60000 timeout.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<HisBackTestListInfo> GetBackTestListInfo(int pageIndex)
        {
            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.GetBackTestListResource, Method = Method.POST, TimeOut = 60 * 1000 };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            request.AddParameters("position", pageIndex.ToString());

            request.CookieContainer = AIRobotStatic.svrContainer;

            Response o = request.GetResponse();
            return GetCommonResult<HisBackTestListInfo>(o);

        }

        /// <summary>
        /// Fetches factor info for a back-test between two times, returned from "data" through the
        /// common parser.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<BackTestFactorInfo> GetBackTestFactorInfo(string backtestId, string startTime, string endTime)
        {
            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.GetBackTestFactorInfoResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            request.AddParameters("backTestId", backtestId);
            // Each time is sent under two keys, start_time and start_date carry startTime, and
            // end_time and end_date carry endTime, so both names reach the server with the same
            // value.
            request.AddParameters("start_time", startTime);
            request.AddParameters("start_date", startTime);
            request.AddParameters("end_time", endTime);
            request.AddParameters("end_date", endTime);

            request.CookieContainer = AIRobotStatic.svrContainer;

            Response o = request.GetResponse();
            return GetCommonResult<BackTestFactorInfo>(o);

        }

        /// <summary>
        /// Renames a back-test strategy; the new name goes under "userStrategyName" and only the
        /// status is parsed.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult ModStrategyName(string backtestId, string backtestName)
        {
            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.ModStrategyName, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            request.AddParameters("backTestId", backtestId);
            request.AddParameters("userStrategyName", backtestName);

            request.CookieContainer = AIRobotStatic.svrContainer;

            Response o = request.GetResponse();
            return GetCommonBaseResult(o);

        }

        /// <summary>
        /// Deletes a back-test strategy by id; only the status is parsed.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult DelStrategyId(string backtestId)
        {
            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.DelStrategyId, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            request.AddParameters("backTestId", backtestId);

            request.CookieContainer = AIRobotStatic.svrContainer;

            Response o = request.GetResponse();
            return GetCommonBaseResult(o);

        }

        /// <summary>
        /// Withdraws one order of a trade by its entrust number, with attack_type fixed to "all".
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult WithDrawEntrustStock(string tradeId,string entrustNo,string exchangeType = null)
        {
            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.EntrustStockWithDrawResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            request.AddParameters("trade_id", tradeId);
            request.AddParameters("entrust_no", entrustNo);
            request.AddParameters("attack_type", "all");
            // exchange_type is sent only when given; with the default null the key is left out.
            if(null != exchangeType)
            {
                request.AddParameters("exchange_type", exchangeType);
            }

            request.CookieContainer = AIRobotStatic.svrContainer;

            Response o = request.GetResponse();
            return GetCommonBaseResult(o);

        }

        /// <summary>
        /// Reads paged trade results with the IsQueryServer method rule and its own parser, which
        /// ignores "errorno" and sets ErrorNo to 0 whenever "data" deserializes. Despite its name,
        /// backtestId is sent under the "trade_id" key.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyTradeResult> QueryStrategyTradeResult(string backtestId , int position)
        {
            Method method = AIRobotStatic.IsQueryServer ? Method.POST : Method.GET;

            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.StrategyTradeResultResource, Method = method };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            request.AddParameters("trade_id", backtestId);
            request.AddParameters("trade_id", backtestId);
            request.AddParameters("position", position.ToString());

            request.CookieContainer = AIRobotStatic.svrContainer;

            Response o = request.GetResponse();
            //判断Response结果
            if (null == o)
            {
                return new AIRobotApiResult<StrategyTradeResult>(ERROR_PARSE_EXCEPTION, "返回结果为空");
            }

            int iStatus = (int)o.Status;
            // Status codes of 400 and above are reported before any parsing; like the fund query,
            // there is no empty-content check, so empty content fails inside Parse.
            if (iStatus >= 400)
            {
                return new AIRobotApiResult<StrategyTradeResult>(ERROR_PARSE_EXCEPTION, "解析json异常,返回码:" + iStatus.ToString());
            }

            //解析数据
            AIRobotApiResult<StrategyTradeResult> result = new AIRobotApiResult<StrategyTradeResult>();
            try
            {
                
                JObject jsonResult = JObject.Parse(o.Content);
                string strData = jsonResult.GetValue("data").ToString();
                // ErrorNo is set before deserializing, but on any failure the catch returns a
                // fresh result, so a reply that does not parse never keeps this 0.
                result.ErrorNo = 0;
                result.Result = JsonConvert.DeserializeObject<StrategyTradeResult>(strData);

            }
            catch
            {
                return new AIRobotApiResult<StrategyTradeResult>(ERROR_PARSE_EXCEPTION, "解析json异常,可能是角色id错误");
            }
            return result;
        }

        /// <summary>
        /// Same flow as QueryStrategyTradeResult against the statistics resource, returning
        /// StrategyTradeStat from "data" with ErrorNo forced to 0 on success.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyTradeStat> QueryStrategyTradeStat(string backtestId , int position)
        {
            Method method = AIRobotStatic.IsQueryServer ? Method.POST : Method.GET;

            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.StrategyTradeStatResource, Method = method };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            request.AddParameters("trade_id", backtestId);
            request.AddParameters("trade_id", backtestId);
            request.AddParameters("position", position.ToString());

            request.CookieContainer = AIRobotStatic.svrContainer;

            Response o = request.GetResponse();
            //判断Response结果
            if (null == o)
            {
                return new AIRobotApiResult<StrategyTradeStat>(ERROR_PARSE_EXCEPTION, "返回结果为空");
            }

            int iStatus = (int)o.Status;
            if (iStatus >= 400)
            {
                return new AIRobotApiResult<StrategyTradeStat>(ERROR_PARSE_EXCEPTION, "解析json异常,返回码:" + iStatus.ToString());
            }

            //解析数据
            AIRobotApiResult<StrategyTradeStat> result = new AIRobotApiResult<StrategyTradeStat>();
            try
            {

                JObject jsonResult = JObject.Parse(o.Content);
                string strData = jsonResult.GetValue("data").ToString();
                result.ErrorNo = 0;
                result.Result = JsonConvert.DeserializeObject<StrategyTradeStat>(strData);

            }
            catch
            {
                return new AIRobotApiResult<StrategyTradeStat>(ERROR_PARSE_EXCEPTION, "解析json异常,可能是角色id错误");
            }
            return result;
        }

        /// <summary>
        /// Reads the trade factor settings of one trade id through the common parser.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<TradeFactorInfoQuery> QueryTradeFactorInfo(string tradeId)
        {
            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.TradeFactorInfoQueryResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);

            request.AddParameters("trade_id", tradeId);

            request.CookieContainer = AIRobotStatic.svrContainer;


            Response o = request.GetResponse();
            return GetCommonResult<TradeFactorInfoQuery>(o);

        }

        /// <summary>
        /// Sends ai_date as given for the user; only the status is parsed.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult AIDateSetting(string aiDate)
        {
            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.AIDateSettingResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);

            request.AddParameters("ai_date", aiDate);

            request.CookieContainer = AIRobotStatic.svrContainer;


            Response o = request.GetResponse();
            return GetCommonBaseResult(o);
        }

        /// <summary>
        /// Reads the order detail of one back-test by id through the common parser.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AIRobotApiResult<StrategyEntrustDetailInfo> QueryBacktestEntrust(string backtestId)
        {
            Request request = new Request() { Domain = AIRobotStatic.DoMain, Resource = AIRobotStatic.BacktestEntrustQryResource, Method = Method.POST };

            request.AddParameters("userid", AIRobotStatic.USER_ID);
            request.AddParameters("backTestId", backtestId);

            request.CookieContainer = AIRobotStatic.svrContainer;


            Response o = request.GetResponse();
            return GetCommonResult<StrategyEntrustDetailInfo>(o);
        }

        /// <summary>
        /// Joins the ids with commas and no spaces, so ["a","b","c"] gives "a,b,c" and ["a"] gives
        /// "a". An empty list returns null rather than an empty string, and a null list throws on
        /// Count.
        /// </summary>
        private String ListToStr(List<string> mList)
        {
            string strT = null;
            for(int i=0;i<mList.Count; i++)
            {
                // strT starts as null so the first element is taken without a leading comma; each
                // later element is appended after a comma.
                if(strT == null)
                {
                    strT = mList[i];
                }
                else
                {
                    strT = strT + "," + mList[i];
                }
            }
            return strT;
        }
        #endregion
    }
}
