using System;
using System.Threading;

namespace ExGPG.Utility
{
    /// <summary>
    /// Rng based on thread scheduling.
    /// </summary>
    public class ThreadRng : Rng
    {
        /// <summary>
        /// <see cref="Rng.Generate(Int32)"/>
        /// </summary>
        public override byte[] Generate(int count)
        {
            // The counter and run flag are instance fields, so concurrent calls are serialized.
            lock (typeof(ThreadRng))
            {
                byte[] res = new byte[count];
                Generate(res);

                return res;
            }
        }

        /// <summary>
        /// Thread scheduling aware counter.
        /// </summary>
        private uint _counter;

        /// <summary>
        /// Free running thread control.
        /// </summary>
        private volatile bool _run;

        /// <summary>
        /// Generate thread scheduling entropy.
        /// </summary>
        /// <param name="buffer">Buffer to write entropy in.</param>
        private void Generate(byte[] buffer)
        {
            _counter = 0;
            _run = true;

            Thread th = new Thread(FreeRun);
            th.Start();

            // Gives the counting thread time to start before the first sample.
            Thread.Sleep(50);

            for (int i = 0; i < buffer.Length; i++)
            {
                Thread.SpinWait(10000);

                // Keeps the low 8 bits of the counter, which depend on how far the other thread
                // got during the spin.
                buffer[i] = (byte)_counter;
            }

            // Clears the flag and joins, so the counting thread ends before the buffer is
            // returned.
            _run = false;
            th.Join();
        }

        /// <summary>
        /// Free running.
        /// </summary>
        private void FreeRun()
        {
            while (_run)
            {
                _counter++;
            }
        }
    }
}
