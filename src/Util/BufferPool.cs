/*
 * Pools MemoryStream-backed buffers so that messages can be encoded and decoded into reused memory
 * instead of a new allocation each time. A caller takes a ReusableBuffer from BufferPool.GetBuffer
 * and writes into its Stream. Disposing the buffer hands it to ReturnBuffer, which resets it and
 * pushes it onto a bounded stack. A ReusableBuffer can also wrap its stream's backing array in a
 * FlatBuffers ByteBuffer, and setting Position moves that ByteBuffer's position with the stream's.
 * Until Init runs with positive limits there is no stack, so every request allocates a new buffer
 * and returned buffers are dropped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Google.FlatBuffers;

namespace Platform.Sdk.Util
{
    public class BufferPoolSettings
    {
        /// <summary>
        /// Upper bound on idle buffers kept by the pool; zero or less leaves pooling off in
        /// BufferPool.Init.
        /// </summary>
        public int MaxBuffers = 5;
        /// <summary>
        /// Capacity given to pooled buffers; larger requests, and buffers whose stream grew past
        /// this, never enter the pool.
        /// </summary>
        public int MaxBufferSize = 8192;
    }

    public sealed class ReusableBuffer : IDisposable
    {
        private ByteBuffer _buffer;
        public ArraySegment<byte> ContentSegment;

        public MemoryStream Stream { get; }

        /// <summary>
        /// This is the whole backing array, which can be longer than Length; only the first Length
        /// bytes hold written data.
        /// </summary>
        public byte[] Array => Stream.GetBuffer();
        public int Capacity => Stream.Capacity;
        public int Length => (int) Stream.Length;

        public int Position
        {
            get => (int) Stream.Position;
            set
            {
                Stream.Position = value;

                if (_buffer != null)
                {
                    _buffer.Position = value;
                }
            }
        }

        public ReusableBuffer(int capacity)
        {
            Stream = new MemoryStream(capacity);
        }

        public ByteBuffer GetByteBuffer()
        {
            return _buffer;
        }

        public ByteBuffer CreateByteBuffer()
        {
            // A new ByteBuffer is needed when none exists or when the stream has grown, because
            // growing a MemoryStream replaces the array the old ByteBuffer wraps.
            if (_buffer == null || _buffer.Length != Stream.Capacity)
            {
                _buffer = new ByteBuffer(Stream.GetBuffer())
                {
                    Position = Position
                };
            }

            return _buffer;
        }

        public void Reset()
        {
            Stream.Position = 0;
            // SetLength(0) empties the data while keeping the allocated capacity for the next
            // user.
            Stream.SetLength(0);

            if (_buffer != null)
            {
                //We want to reuse the ByteBuffer only if the memory stream wasn't expanded, 
                //otherwise we'll have to expand it later anyway
                if (_buffer.Length != Stream.Capacity)
                {
                    _buffer = null;
                }
                else
                {
                    _buffer.Position = 0;
                }
            }
        }

        public void Dispose()
        {
            BufferPool.ReturnBuffer(this);
        }
    }

    internal static class BufferPool
    {
        private static Stack<ReusableBuffer> _buffers;
        private static int _maxBuffers;
        private static int _maxReusableBufferSize;

        public static void Init(BufferPoolSettings settings)
        {
            // Once a stack exists, later calls change nothing; with a non-positive limit no stack
            // is made and the pool stays off.
            if (_buffers != null) return;
            _maxBuffers = settings.MaxBuffers;
            _maxReusableBufferSize = settings.MaxBufferSize;
            if (_maxBuffers > 0 && _maxReusableBufferSize > 0)
                _buffers = new Stack<ReusableBuffer>(_maxBuffers);
        }

        public static ReusableBuffer GetBuffer()
        {
            return GetBuffer(_maxReusableBufferSize);
        }

        public static ReusableBuffer GetBuffer(int size)
        {
            // An oversize request, or one made while the pool is off, gets a new buffer of exactly
            // that size, which ReturnBuffer will not keep.
            if (size > _maxReusableBufferSize || _buffers == null)
            {
                return new ReusableBuffer(size);
            }

            lock (_buffers)
            {
                if (_buffers.Count > 0)
                {
                    return _buffers.Pop();
                }
            }

            // An empty pool allocates at the full pooled size even for a small request, so the
            // buffer can be pooled when returned; GetBuffer(30) with MaxBufferSize 8192 gives an
            // 8192-byte buffer.
            return new ReusableBuffer(_maxReusableBufferSize);
        }

        public static void ReturnBuffer(ReusableBuffer buffer)
        {
            if (buffer == null) return;
            if (buffer.Capacity > _maxReusableBufferSize || _buffers == null) return;
            buffer.Reset();
            lock (_buffers)
            {
                // Contains stops a buffer that is disposed twice from being stacked twice and then
                // handed to two callers.
                if (_buffers.Count < _maxBuffers && !_buffers.Contains(buffer))
                {
                    _buffers.Push(buffer);
                }
            }
        }
    }
}
