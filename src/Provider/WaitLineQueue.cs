/*
 * Queues recognized sentences and hands them to one handler in arrival order, one per 100 ms timer
 * tick. A newer version of a sentence that is still waiting (matched by HaveSame) replaces its
 * text in place. A sentence handed on before it was Complete is remembered, so that its next
 * version is marked isHandle = true as a continuation. Every list access, including the handler
 * call from the timer, runs under one lock. Stop drains the line on the caller's thread and then
 * calls back.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace AsrProvider.Provider
{
    /// <summary>
    /// 语音播放队列：识别出的句子按到达顺序，每个节拍交出一条给处理者
    /// </summary>
    public class WaitLineQueue
    {
        private const int tickMilliseconds = 100;
        private readonly object locker = new object();
        //还在排队的句子
        private readonly List<SuccessModel> line = new List<SuccessModel>();
        //已经交出一部分、还没说完的句子
        private readonly List<SuccessModel> handedOn = new List<SuccessModel>();
        private Action<SuccessModel> dequeHandler;
        private Timer timer;

        public void SetDequeHandler(Action<SuccessModel> handler)
        {
            dequeHandler = handler;
        }

        public void StartTick()
        {
            lock (locker)
            {
                // A second StartTick does nothing while a timer runs; once Stop has set timer to
                // null, the queue can tick again.
                if (timer == null)
                {
                    // Due time and period are both 100 ms. The handler runs inside the lock, so
                    // AddAndLock waits while a handler is busy.
                    timer = new Timer(a => { lock (locker) { handOnHead(); } }, null, tickMilliseconds, tickMilliseconds);
                }
            }
        }

        public void AddAndLock(SuccessModel model, bool isHandle)
        {
            lock (locker)
            {
                // The caller's flag is stored first; a continuation below overrides it.
                model.isHandle = isHandle;
                //同一句话还在排队，就地更新为最新内容
                var waiting = line.Find(a => a.HaveSame(model));
                if (waiting != null)
                {
                    // The waiting entry keeps its place, so the latest text goes out at the
                    // original position and the new model object is dropped. For example, 甲/1 "一"
                    // and then "一二" before any tick leave one entry reading "一二".
                    waiting.Update(model);
                    return;
                }
                //这句话已经交出过一部分，剩下的是续接
                if (handedOn.Exists(a => a.HaveSame(model)))
                {
                    // For example, 甲/1 "一二" went out with status Process and stayed in handedOn,
                    // so "一二三" arrives here marked as a continuation.
                    model.isHandle = true;
                }
                line.Add(model);
            }
        }

        /// <summary>
        /// 交出所有还在排队的，停止节拍，然后回调一次
        /// </summary>
        public void Stop(Action callback)
        {
            lock (locker)
            {
                if (timer != null)
                {
                    // A tick already waiting on the lock finds the line empty after the drain
                    // below and returns at once.
                    timer.Dispose();
                    timer = null;
                }
                // Hands everything on under the lock, in order, on the caller's thread.
                while (line.Count > 0)
                {
                    handOnHead();
                }
                // Cleared so that after a restart, old sentences are not taken as continuations.
                handedOn.Clear();
            }
            // Runs outside the lock, once, after every waiting sentence has been handed on.
            if (callback != null)
            {
                callback();
            }
        }

        private void handOnHead()
        {
            if (line.Count == 0)
            {
                return;
            }
            var head = line[0];
            line.RemoveAt(0);
            // Any older record of this sentence goes, and a Complete head is not added back, so a
            // later sentence that matches it starts fresh.
            handedOn.RemoveAll(a => a.HaveSame(head));
            if (head.StatusCode != Status.Complete)
            {
                handedOn.Add(head);
            }
            if (dequeHandler != null)
            {
                dequeHandler(head);
            }
        }
    }
}
