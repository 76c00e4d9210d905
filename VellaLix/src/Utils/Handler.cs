/*
 * Runs actions one at a time on a single background thread, in order of the time each is due.
 * Every post inserts into a list kept sorted by due time, under a lock on that list, and pulses
 * the loop thread. The loop sleeps until the head item is due, removes it and runs it outside the
 * lock. sendAction wraps the action with an event and blocks until it has run, and shutdown
 * empties the list and ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace VellaLix.Utils
{
    /// <summary>
    /// 单线程消息循环: postAction 异步执行, postActionDelay 延时执行, sendAction 同步等待执行完成
    /// </summary>
    public class Handler
    {
        private class Item { public Action action; public DateTime due; }

        private readonly List<Item> mQueue = new List<Item>();
        private readonly Thread mThread;
        private bool mShutdown = false;

        public Handler(string name)
        {
            mThread = new Thread(loop) { Name = name, IsBackground = true };
            mThread.Start();
        }

        public void postAction(Action action)
        {
            postActionDelay(action, 0);
        }

        public void postActionDelay(Action action, long delayMs)
        {
            if (action == null) return;
            lock (mQueue)
            {
                if (mShutdown) return;
                Item item = new Item { action = action, due = DateTime.Now.AddMilliseconds(delayMs) };
                // Inserts after the last item due no later than the new one, which keeps the list
                // sorted and equal due times in post order. For dues 10, 20, 20, 30, a new 20
                // finds index 2 and goes in at 3; no match gives -1, so the item goes in at index
                // 0.
                int i = mQueue.FindLastIndex(x => x.due <= item.due);
                mQueue.Insert(i + 1, item);
                Monitor.PulseAll(mQueue);
            }
        }

        public void sendAction(Action action)
        {
            // On the loop thread itself the action runs inline, because waiting on the queue would
            // block the only thread that could run it.
            if (Thread.CurrentThread == mThread)
            {
                action();
                return;
            }
            ManualResetEventSlim done = new ManualResetEventSlim(false);
            postAction(() => { try { action(); } finally { done.Set(); } });
            // Rechecks every 100 ms so that a shutdown which cleared the wrapper releases the
            // caller. The method then returns without the action having run.
            while (!done.Wait(100))
            {
                lock (mQueue) { if (mShutdown) return; }
            }
        }

        public void removeAction(Action action)
        {
            lock (mQueue) { mQueue.RemoveAll(x => x.action == action); }
        }

        public bool hasAction(Action action)
        {
            lock (mQueue) { return mQueue.Exists(x => x.action == action); }
        }

        public void shutdown()
        {
            lock (mQueue)
            {
                mShutdown = true;
                mQueue.Clear();
                Monitor.PulseAll(mQueue);
            }
        }

        private void loop()
        {
            while (true)
            {
                Action action;
                lock (mQueue)
                {
                    while (!mShutdown && (mQueue.Count == 0 || mQueue[0].due > DateTime.Now))
                    {
                        // Sleeps until the head item is due, at least 1 ms, or with no limit while
                        // the list is empty. A post pulses the wait, so a new, earlier head is
                        // checked again.
                        int wait = mQueue.Count == 0 ? Timeout.Infinite : Math.Max(1, (int)(mQueue[0].due - DateTime.Now).TotalMilliseconds);
                        Monitor.Wait(mQueue, wait);
                    }
                    if (mShutdown) return;
                    action = mQueue[0].action;
                    mQueue.RemoveAt(0);
                }
                // The action runs outside the lock, so it can post more work. Its exceptions are
                // logged under the thread name and the loop goes on with the next item.
                try { action(); }
                catch (Exception e) { log4net.LogManager.GetLogger(mThread.Name).Error("handler action exception: " + e); }
            }
        }
    }
}
