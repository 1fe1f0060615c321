/*
 * Gives Queue a TryPeek that reports an empty queue by returning false with a default result
 * instead of throwing.
 */
using System;
using System.Collections.Generic;

namespace Platform.Sdk.Util
{
    public static class QueueExtensions
    {
        public static bool TryPeek<T>(this Queue<T> queue, out T result)
        {
            try
            {
                result = queue.Peek();
                return true;
            }
            catch (InvalidOperationException ) // queue is empty
            {
                result = default(T);
                return false;
            }
        }
    }
}
