using System;
using System.Threading;
using System.Threading.Tasks;

namespace Core.Helpers
{
    /// <summary>
    /// Runs async work to its end from synchronous code. The work starts on the thread pool, so an
    /// await inside it never waits for the blocked calling thread.
    /// </summary>
    public static class AsyncHelper
    {
        static readonly TaskFactory Factory = new TaskFactory(CancellationToken.None, TaskCreationOptions.None, TaskContinuationOptions.None, TaskScheduler.Default);

        public static void RunSync(Func<Task> func) => Factory.StartNew(func).Unwrap().GetAwaiter().GetResult();

        public static T RunSync<T>(Func<Task<T>> func) => Factory.StartNew(func).Unwrap().GetAwaiter().GetResult();
    }

    public static class StringExtensions
    {
        /// <summary>The Contains overload with a comparison, which netstandard2.0 lacks.</summary>
        public static bool Contains(this string source, string value, StringComparison comparison) => source.IndexOf(value, comparison) >= 0;
    }
}
