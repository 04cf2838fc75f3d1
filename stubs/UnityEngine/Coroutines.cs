// Stand-in engine core (internal): the coroutine scheduler and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Coroutines
    {
        enum Phase
        {
            Update,
            Fixed,
            EndOfFrame
        }

        sealed class Invocation
        {
            internal MonoBehaviour Owner;
            internal string Method;
            internal float Due;
            internal float Repeat;
        }

        // Locked where it is used: a worker thread may stop a coroutine (StopCoroutine) while the frame runs.
        static readonly List<Coroutine> s_Running = new List<Coroutine>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static int s_FixedStepCount;
        static bool s_InEndOfFrame;

        internal static void ResetStatics()
        {
            lock (s_Running)
            {
                foreach (Coroutine c in s_Running)
                {
                    c.m_Done = true;
                }
                s_Running.Clear();
                s_Invokes.Clear();
                s_FixedStepCount = 0;
                s_InEndOfFrame = false;
            }
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            lock (s_Running)
            {
                if (routine == null)
                {
                    return null;
                }
                if (!Object.IsAlive(owner) || !owner.m_GameObject.activeInHierarchy)
                {
                    Debug.LogError("Coroutine couldn't be started because the the game object '" + (Object.IsAlive(owner) ? owner.name : "") + "' is inactive!");
                    return null;
                }
                Coroutine co = new Coroutine();
                co.m_Owner = owner;
                co.m_Routine = routine;
                co.m_MethodName = methodName;
                co.m_Stack.Push(routine);
                s_Running.Add(co);
                Advance(co);
                return co;
            }
        }

        // Runs the coroutine until its next yield and records what it waits for.
        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                co.m_Wait = y;
                co.m_ResumeFrame = Time.s_FrameCount + 1;
                WaitForSeconds wfs = y as WaitForSeconds;
                if (wfs != null)
                {
                    co.m_ResumeTime = Time.s_Time + wfs.m_Seconds;
                }
                else if (y is WaitForFixedUpdate)
                {
                    co.m_ResumeFrame = s_FixedStepCount + 1;
                }
                else if (y is WaitForEndOfFrame)
                {
                    co.m_ResumeFrame = s_InEndOfFrame ? Time.s_FrameCount + 1 : Time.s_FrameCount;
                }
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            co.m_Stack.Clear();
            s_Running.Remove(co);
        }

        static Phase PhaseOf(object wait)
        {
            if (wait is WaitForFixedUpdate)
            {
                return Phase.Fixed;
            }
            if (wait is WaitForEndOfFrame)
            {
                return Phase.EndOfFrame;
            }
            return Phase.Update;
        }

        static bool Ready(Coroutine co)
        {
            object w = co.m_Wait;
            if (w is WaitForFixedUpdate)
            {
                return s_FixedStepCount >= co.m_ResumeFrame;
            }
            if (w is WaitForEndOfFrame)
            {
                return Time.s_FrameCount >= co.m_ResumeFrame;
            }
            if (Time.s_FrameCount < co.m_ResumeFrame)
            {
                return false;
            }
            if (w is WaitForSeconds)
            {
                return Time.s_Time >= co.m_ResumeTime;
            }
            Coroutine other = w as Coroutine;
            if (other != null)
            {
                return other.m_Done;
            }
            AsyncOperation op = w as AsyncOperation;
            if (op != null)
            {
                return op.m_IsDone;
            }
            return true;
        }

        static void Resume(Phase phase)
        {
            lock (s_Running)
            {
                if (s_Running.Count == 0)
                {
                    return;
                }
                foreach (Coroutine co in s_Running.ToArray())
                {
                    if (co.m_Done)
                    {
                        continue;
                    }
                    if (!Object.IsAlive(co.m_Owner) || !co.m_Owner.m_GameObject.activeInHierarchy)
                    {
                        Finish(co);
                        continue;
                    }
                    if (PhaseOf(co.m_Wait) == phase && Ready(co))
                    {
                        Advance(co);
                    }
                }
            }
        }

        // Frame step 2, after each physics step.
        internal static void ResumeFixed()
        {
            s_FixedStepCount++;
            Resume(Phase.Fixed);
        }

        // Frame step 4: coroutines, then Invoke timers.
        internal static void ResumeUpdate()
        {
            Resume(Phase.Update);
            RunInvokes();
        }

        // Frame step 8.
        internal static void ResumeEndOfFrame()
        {
            s_InEndOfFrame = true;
            try
            {
                Resume(Phase.EndOfFrame);
            }
            finally
            {
                s_InEndOfFrame = false;
            }
        }

        internal static void StopByName(MonoBehaviour owner, string methodName)
        {
            lock (s_Running)
            {
                foreach (Coroutine co in s_Running.ToArray())
                {
                    if (ReferenceEquals(co.m_Owner, owner) && co.m_MethodName == methodName)
                    {
                        Finish(co);
                    }
                }
            }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine co)
        {
            lock (s_Running)
            {
                if (co != null && ReferenceEquals(co.m_Owner, owner) && s_Running.Contains(co))
                {
                    Finish(co);
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            lock (s_Running)
            {
                foreach (Coroutine co in s_Running.ToArray())
                {
                    if (ReferenceEquals(co.m_Owner, owner))
                    {
                        Finish(co);
                    }
                }
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            Invocation inv = new Invocation();
            inv.Owner = owner;
            inv.Method = method;
            inv.Due = Time.s_Time + (time > 0f ? time : 0f);
            inv.Repeat = repeat;
            s_Invokes.Add(inv);
        }

        // All the owner's Invoke timers, or only those of one method.
        internal static void CancelInvokes(MonoBehaviour owner, string method = null)
        {
            s_Invokes.RemoveAll(i => ReferenceEquals(i.Owner, owner) && (method == null || i.Method == method));
        }

        static void RunInvokes()
        {
            if (s_Invokes.Count == 0)
            {
                return;
            }
            foreach (Invocation inv in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(inv))
                {
                    continue;
                }
                if (!Object.IsAlive(inv.Owner))
                {
                    s_Invokes.Remove(inv);
                    continue;
                }
                if (inv.Due > Time.s_Time)
                {
                    continue;
                }
                if (inv.Repeat > 0f)
                {
                    inv.Due += inv.Repeat;
                }
                else
                {
                    s_Invokes.Remove(inv);
                }
                Messages.CallByName(inv.Owner, inv.Method);
            }
        }
    }
}
