/*
 * Runs work on a background thread while ProgressDialog is displayed, and keeps the UI thread
 * pumping messages until the work ends. It then returns the work's result, or rethrows the work's
 * exception on the calling thread.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace ExGPG
{
    public static class Executor
    {
        public static T Execute<T>(Func<T> work)
        {
            var instance = new Executor<T>(work);
            return instance.Execute();
        }

        /// <summary>
        /// Adapts an Action to the generic path by returning a placeholder true.
        /// </summary>
        public static void Execute(Action work)
        {
            Execute<bool>(() =>
            {
                work();
                return true;
            });
        }
    }

    public class Executor<T>
    {
        private Func<T> _work;
        private Exception _exception;
        private bool _done;
        private T _result;

        public Executor(Func<T> work)
        {
            _work = work;
        }

        public T Execute()
        {
            ProgressDialog.Display();
            _done = false;
            var workThread = new Thread(Work);
            workThread.Start();
            // Polling with Application.DoEvents every 10 ms keeps the window responsive instead of
            // blocking the UI thread on a join.
            while (!_done)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            ProgressDialog.Finish();
            if (_exception != null)
                throw _exception;
            return _result;
        }

        private void Work()
        {
            try
            {
                try
                {
                    _result = _work();
                }
                catch (Exception ex)
                {
                    _exception = ex;
                }
            }
            finally
            {
                // Set in finally, so the waiting loop ends whether the work returned or threw.
                _done = true;
            }
        }
    }
}
