/*
 * Shared helpers: text dumps of lists and string maps, UTF-8 JSON conversion through
 * Newtonsoft.Json, random values from one shared Random, unwrapping of exceptions, and a clock
 * that can be pinned per thread. DateTimeProvider reads the innermost DateTimeProviderContext on
 * the current thread and falls back to the system clock when none is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using System.Threading;
using Newtonsoft.Json;

namespace Platform.Sdk.Util
{
    public static class Utils
    {
        public static string DumpDictionary(IDictionary<string, string> map)
        {
            // Each pair becomes "key: value" on its own line, and a null value shows as "<null>".
            return String.Join(Environment.NewLine, map.Select(pair => pair.Key + ": " + (pair.Value ?? "<null>")));
        }

        public static string DumpList<T>(this List<T> list)
        {
            if (list == null)
            {
                return "(null)";
            }
            else
            {
                // Items are joined with ", ", so a list of 1 and 2 gives "1, 2" and an empty list
                // gives an empty string.
                return String.Join(", ", list.ConvertAll(item => item.ToString()));
            }
        }

        public static long CurrentTimeMS()
        {
            // Ticks are 100 nanoseconds, so dividing by 10000 gives milliseconds. They count from
            // DateTime's zero point in local time, not from the Unix epoch.
            return DateTime.Now.Ticks / 10000;
        }

        public static byte[] ToJsonBytes(object data)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data));
        }

        public static T FromJsonBytes<T>(byte[] data)
        {
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data));
        }
        
        /// <summary>
        /// One Random instance shared by RandomInRange, RandomIn and RandomInt64.
        /// </summary>
        private static Random _rand = new Random();

        /// <summary>
        /// Returns the innermost exception's message if the exception is an aggregate exception.
        /// Otherwise, returns the base message.
        /// </summary>
        public static string ExceptionSummary(this Exception ex)
        {
            while (true)
            {
                // Single-child AggregateException layers are stripped first.
                ex = CleanupException(ex);
                
                switch (ex)
                {
                    case AggregateException aggEx:
                        // An aggregate with several inner exceptions continues with
                        // InnerException, which is the first of them.
                        ex = aggEx.InnerException;
                        break;
                    default:
                        return ex.Message;
                }
            }
        }

        public static class DateTimeProvider
        {
            public static DateTime Now
            {
                // The innermost open context wins; with none open, the real local time is used.
                get { return DateTimeProviderContext.Current == null? DateTime.Now: DateTimeProviderContext.Current.ContextDateTimeNow; }
            }
            public static DateTime UtcNow
            {
                // Converts the pinned or real local time to UTC.
                get { return Now.ToUniversalTime(); }
            }
            public static DateTime Today
            {
                get { return Now.Date; }
            }
        }

        /// <summary>
        /// Provides scoped overloading of the DateTimeProvider class
        /// that supplants the usage of DateTime.Now / UtcNow / Today in client code.
        /// </summary>
        public sealed class DateTimeProviderContext:IDisposable
        {
            /// <summary>
            /// The time reported while this context is the innermost one on its thread.
            /// </summary>
            internal DateTime ContextDateTimeNow;

            public DateTimeProviderContext(DateTime contextDateTimeNow)
            {
                ContextDateTimeNow = contextDateTimeNow;
                // Each new context is pushed onto a stack per thread. Nested using blocks
                // therefore pin nested times, and threads do not see each other's contexts.
                ThreadScopeStack.Value.Push(this);
            }

            private static readonly ThreadLocal<Stack> ThreadScopeStack =
                new ThreadLocal<Stack>(()=>new Stack());

            public static DateTimeProviderContext Current
            {
                get {
                    return ThreadScopeStack.Value.Count == 0? null: ThreadScopeStack.Value.Peek() as DateTimeProviderContext;
                }
            }

            public void Dispose()
            {
                // Pops whatever is on top, so contexts must be disposed in reverse order of
                // creation, as nested using blocks do.
                ThreadScopeStack.Value.Pop();
            }
        }


        public static int RandomInRange(int min, int max)
        {
            // Random.Next leaves out its upper bound, so max is raised by one to include it.
            // RandomInRange(1, 3) calls Next(1, 4) and can return 1, 2 or 3. At int.MaxValue the
            // bound cannot grow, so that value is never returned.
            var exclusiveMax = (int.MaxValue != max)? max + 1: max;
            // When max is below min, min itself is returned.
            return (exclusiveMax >= min) ? _rand.Next(min, exclusiveMax) : min;
        }
        
        public static T RandomIn<T>(T[] values)
        {
            // Next(0, n) gives an index from 0 to n-1, each with equal chance.
            var index = _rand.Next(0, values.Count());
            return values[index];
        }
        
        public static long RandomInt64()
        {
            var bytes = new byte[8];
            _rand.NextBytes(bytes);
            // Eight random bytes cover the whole long range, negative values included.
            return BitConverter.ToInt64(bytes, 0);
        }
        
        
        public static Exception CleanupException(this Exception ex)
        {
            while (true)
            {
                // Only an aggregate holding exactly one inner exception is unwrapped; one holding
                // several is returned unchanged.
                if (ex is AggregateException && ((AggregateException)ex).InnerExceptions.Count == 1 )
                {
                    ex = ex.InnerException;
                    continue;
                }
                break;
            }

            return ex;
        }
    }
}
