/*
 * Runs a delegate on a new background thread started in the constructor, then sets a done flag and
 * invokes the optional callback on that same thread. WaitForComplete yields once per frame until
 * the flag is set, so a Unity coroutine can wait for the work. The three classes differ only in
 * delegate shape: no argument, one argument, or one argument with a result handed to the callback.
 */
using System;
using System.Collections;
using Pathfinding.Serialization.JsonFx;
using System.Threading;
using UnityEngine;
using Random = System.Random;

namespace PRIBEVAN
{

    public class ActionThread
    {
        private bool _isDone;

        public ActionThread(Action action, Action<bool> callback)
        {
            var t = new Thread(delegate ()
            {
                
                if (action != null)
                    action();
                _isDone = true;

                // The callback runs on the worker thread, not Unity's main thread, and always
                // receives true.
                if (callback != null)
                    callback(_isDone);
                
                

        });
            t.Start();
        }

        //Coroutine
        public IEnumerator WaitForComplete()
        {
            while (_isDone == false) yield return null;
        }
    }

    public class ActionThread<T>
    {
        private bool _isDone;

        public ActionThread(Action<T> anExpensiveMethod, T methodParam, Action<bool> callback)
        {
            var t = new Thread(delegate ()
            {
                if (anExpensiveMethod != null)
                    anExpensiveMethod(methodParam);
                _isDone = true;
                if (callback != null)
                    callback(_isDone);



            });
            t.Start();
        }

        //Coroutine
        public IEnumerator WaitForComplete()
        {
            while (_isDone == false) yield return null;
        }
    }



    public class ActionThread<Input, Output>
    {
        private bool _isDone;


        public ActionThread(Func<Input, Output> anExpensiveMethod, Input methodParam, Action<bool,Output> callback)
        {
            var t = new Thread(delegate ()
            {
                if (anExpensiveMethod == null)
                    return;
               var output = anExpensiveMethod(methodParam);
                _isDone = true;
                // The result is passed along with the flag; there is no failure value, so callers
                // must detect errors from the output itself.
                if (callback != null)
                    callback(_isDone,output);



            });
            t.Start();
        }

        //Coroutine
        public IEnumerator WaitForComplete()
        {
            while (_isDone == false) yield return null;
        }
    }




}
