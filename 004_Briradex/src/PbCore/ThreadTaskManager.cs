// Runs background tasks (thumbnails, adding materials) one at a time on a thread of its own, the
// waiting task with the highest priority first. A task reports through TaskWorking on that thread
// and through TaskWorkEnded on the thread that made it (when that thread has a synchronization
// context, e.g. the UI thread), so the UI sees the end after all progress it was sent.
using System;
using System.Collections.Generic;
using System.Threading;

namespace PbCore
{
    public class ThreadTaskManager
    {
        private static readonly ThreadTaskManager s_instance = new ThreadTaskManager();

        private readonly List<TaskCommandBase> m_waiting = new List<TaskCommandBase>();
        private Thread m_thread;

        public static ThreadTaskManager Instance
        {
            get { return s_instance; }
        }

        public void AddCommand(TaskCommandBase command)
        {
            if (null == command)
            {
                return;
            }
            lock (m_waiting)
            {
                int index = m_waiting.FindIndex(waiting => waiting.Priority < command.Priority);
                m_waiting.Insert(index < 0 ? m_waiting.Count : index, command);
                if (null == m_thread)
                {
                    m_thread = new Thread(Run);
                    m_thread.Name = "ThreadTaskManager";
                    m_thread.IsBackground = true;
                    m_thread.Priority = ThreadPriority.BelowNormal;
                    m_thread.Start();
                }
                Monitor.Pulse(m_waiting);
            }
        }

        private void Run()
        {
            while (true)
            {
                TaskCommandBase command;
                lock (m_waiting)
                {
                    while (0 == m_waiting.Count)
                    {
                        Monitor.Wait(m_waiting);
                    }
                    command = m_waiting[0];
                    m_waiting.RemoveAt(0);
                }
                command.Execute();
            }
        }
    }

    /// <summary>
    /// A task for ThreadTaskManager: Work does the job on the task thread.
    /// </summary>
    public abstract class TaskCommandBase
    {
        private readonly SynchronizationContext m_context = SynchronizationContext.Current;

        protected TaskCommandBase()
        {
            Priority = TaskPriority.Normal;
        }

        public TaskPriority Priority { get; set; }

        public event TaskWorkingEventHandler TaskWorking;
        public event TaskWorkEndedEventHandler TaskWorkEnded;

        protected abstract void Work();

        protected void OnTaskWorking(TaskWorkingEventArgs e)
        {
            TaskWorkingEventHandler handler = TaskWorking;
            if (null != handler)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Runs the work; a failure is logged and ends the task like a finished one.
        /// </summary>
        internal void Execute()
        {
            try
            {
                Work();
            }
            catch (Exception ex)
            {
                SimpleLog.LogError(GetType().Name + ": " + ex);
            }
            if (null != m_context)
            {
                m_context.Post(state => RaiseTaskWorkEnded(), null);
            }
            else
            {
                RaiseTaskWorkEnded();
            }
        }

        private void RaiseTaskWorkEnded()
        {
            TaskWorkEndedEventHandler handler = TaskWorkEnded;
            if (null != handler)
            {
                handler(this, new TaskWorkEndedEventArgs());
            }
        }
    }
}
