/*
 * Defines the shared vocabulary of the robot component: operation codes, panel identifiers, order
 * directions and element kinds. It also declares a delegate that pairs an operation code with an
 * untyped message.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Bribebex.Engine.AIRobot;

namespace Bribebex.Component.AIRobot
{
    /// <summary>
    /// Members take integer values from zero in declaration order, so None is the default value,
    /// and inserting a member mid-list renumbers every later one.
    /// </summary>
    public enum AIRobotOperation
    {
        None,           //无操作
        Change,
        PageChange,
        ModelReduce,
        StrategyReduce,
        RiskReduce,
        CustomReduce,            //自定义策略中的策略简单语法
        FundAllotReduce,         //资金分配中的股票列表减少
        FundAllotAllCheck,
        StrategyQuery,
        Add,
        Edit,
        Query,
        Trade,                  //回测：20170811
        StockChoose,
        Delete,
        ContentDetail,
        Close,
        Error,
        PTradeAIFund,       //查询PTrade账户资金
        PTradeAIEntrust,    //查询PTrade账户委托
        PTradeAIDeal,       //查询PTrade账户当日成交
        PTradeAIPosition,   //查询PTrade账户当日持仓
        PTradeAIFundError,  //查询PTrade账户资金错误
        PTradeAIEntrustError, //查询PTrade账户委托错误
        PTradeAIDealError,  //查询PTrade账户当日成交错误
        PTradeAIPositionError,  //查询PTrade账户当日持仓错误
        QueryHis,           //20180330 回测查询
        PTradeAIEntrustHis, //20180330 历史账户委托
        PTradeAIDealHis,    //20180330 历史账户成交
        PTradeAIPositionHis,//20180330 历史账户持仓
    }//AIRobot 界面所有控件消息

    /// <summary>
    /// Model is 0, so an uninitialised panel value means the model list.
    /// </summary>
    public enum AIRobotPanel
    {
        Model,              //模型列表
        Combin,             //组合编辑界面
        StrategyElement,    //策略编辑界面
        RiskElement,        //风控元素编辑界面
        EntrustElement,     //委托编辑界面
        StrategyGrid,       //策略设计界面加载列表
        BackTest,           //策略回测界面
        FactorReName,      //元素改名界面
        AIRobotTrade,       //交易面板
        CustomStrategy,     //自定义策略
        AIRobotMain,        //AIRobot主页20170822临时加入
        StrategyTradeLog,   //策略实时运行日志20180109
        PTradeAI,           //PTradeAI 交易20180330
        AITradeQuery,       //PTradeAI 交易查询20180330
    }

    public enum EntrustDirection
    {
        Buy,
        Sell,
        /// <summary>
        /// Both is a distinct value, not Buy and Sell combined, since the enum has no Flags
        /// attribute and Buy is zero.
        /// </summary>
        Both
    }

    public enum FactorElementType
    {
        TypeModel,
        TypeStrategy,
        TypeRisk,
        TypeEntrust,
        TypeCustom
    }

    /// <summary>
    /// The message is typed object, so a handler must cast it according to the operation it
    /// receives.
    /// </summary>
    public delegate void NotifyEventHandler(AIRobotOperation operation, object message);
}
