using System.Collections.Generic;

namespace Bribebex.Component.AIRobot.ViewModel
{
    /// <summary>
    /// 消息中心的一个频道：保存订阅者，发布时逐个通知
    /// </summary>
    public class OperationAggregate<T>
    {
        private readonly List<NotifyEventHandler> m_Observers = new List<NotifyEventHandler>();

        /// <summary>
        /// 构造消息频道
        /// </summary>
        /// <param name="symbol">频道标识</param>
        public OperationAggregate(T symbol)
        {
            Symbol = symbol;
        }

        /// <summary>
        /// 频道标识
        /// </summary>
        public T Symbol { get; private set; }

        /// <summary>
        /// 订阅，同一订阅者只保存一次
        /// </summary>
        public void AddObserver(NotifyEventHandler ob)
        {
            if (ob == null)
            {
                return;
            }
            lock (m_Observers)
            {
                if (!m_Observers.Contains(ob))
                {
                    m_Observers.Add(ob);
                }
            }
        }

        /// <summary>
        /// 撤销订阅，未订阅的忽略
        /// </summary>
        public void RemoveObserver(NotifyEventHandler ob)
        {
            lock (m_Observers)
            {
                m_Observers.Remove(ob);
            }
        }

        /// <summary>
        /// 发布消息
        /// </summary>
        public void Publish(AIRobotOperation operation, object message)
        {
            // A copy is iterated, so an observer may subscribe or unsubscribe while it is called.
            NotifyEventHandler[] observers;
            lock (m_Observers)
            {
                observers = m_Observers.ToArray();
            }
            foreach (NotifyEventHandler ob in observers)
            {
                ob(operation, message);
            }
        }
    }
}
