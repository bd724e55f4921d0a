/*
 * Two serializable envelopes carry an error number and error text back from AIRobot API requests.
 * The generic form also carries a typed Result payload.
 */
using System;

namespace Bribebex.Engine.AIRobot
{
    /// <summary>
    /// AIRobot api 请求时返回结果
    /// </summary>
    [Serializable]
    public class AIRobotApiResult
    {
        public AIRobotApiResult() { }

        public AIRobotApiResult(int errorNo, string errorInfo)
        {
            this.ErrorNo = errorNo;
            this.ErrorInfo = errorInfo;
        }

        public int ErrorNo { get; set; }

        public string ErrorInfo { get; set; }
    }

    /// <summary>
    /// AIRobot api 请求时返回结果(带值类型)
    /// </summary>
    [Serializable]
    public class AIRobotApiResult<T>
    {
        public AIRobotApiResult() { }

        public AIRobotApiResult(int errorNo, string errorInfo)
        {
            this.ErrorNo = errorNo;
            this.ErrorInfo = errorInfo;
        }

        public int ErrorNo { get; set; }

        public string ErrorInfo { get; set; }
        /// <summary>
        /// Neither constructor sets this, so it stays default(T) until the caller assigns it.
        /// </summary>
        public T Result { get; set; }
    }
}
