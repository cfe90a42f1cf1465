using System;

namespace WelreRex.CircularBuffer
{
    /// <summary>
    /// Fixed-capacity FIFO ring of items. Put appends at the tail; CopyTo peeks and Get/Skip
    /// consume from the head.
    /// </summary>
    /// <remarks>Thread safe: a reader thread may Put while a processing thread reads and skips.</remarks>
    public class CircularBuffer<T>
    {
        #region Private Data

        private readonly object _lock = new object();
        private T[] _buffer;
        private int _head = 0;
        private int _size = 0;

        #endregion

        #region Constructor

        public CircularBuffer(int capacity)
        {
            _buffer = new T[capacity];
        }

        #endregion

        #region Properties

        /// <summary>
        /// Number of items stored.
        /// </summary>
        public int Size
        {
            get { lock (_lock) { return _size; } }
        }

        /// <summary>
        /// Changing the capacity keeps the stored items in order; it cannot drop below Size.
        /// </summary>
        public int Capacity
        {
            get { lock (_lock) { return _buffer.Length; } }
            set
            {
                lock (_lock)
                {
                    if (value < _size)
                        throw new ArgumentOutOfRangeException("value", "Capacity cannot be less than Size");

                    T[] newBuffer = new T[value];
                    CopyTo(0, newBuffer, 0, _size);
                    _buffer = newBuffer;
                    _head = 0;
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Stores as many of the items as fit and returns how many that was.
        /// </summary>
        public int Put(T[] src, int offset, int count)
        {
            lock (_lock)
            {
                int n = Math.Min(count, _buffer.Length - _size);
                for (int i = 0; i < n; i++)
                    _buffer[(_head + _size + i) % _buffer.Length] = src[offset + i];
                _size += n;
                return n;
            }
        }

        public void Clear()
        {
            lock (_lock)
            {
                Array.Clear(_buffer, 0, _buffer.Length);
                _head = 0;
                _size = 0;
            }
        }

        /// <summary>
        /// Copies count items, starting srcIndex items after the head, without removing them.
        /// </summary>
        public void CopyTo(int srcIndex, T[] dst, int dstIndex, int count)
        {
            lock (_lock)
            {
                if (srcIndex < 0 || count < 0 || srcIndex + count > _size)
                    throw new ArgumentOutOfRangeException("count", "Not enough items in the buffer");

                for (int i = 0; i < count; i++)
                    dst[dstIndex + i] = _buffer[(_head + srcIndex + i) % _buffer.Length];
            }
        }

        /// <summary>
        /// Drops up to count items from the head.
        /// </summary>
        public void Skip(int count)
        {
            lock (_lock)
            {
                count = Math.Min(count, _size);
                if (count <= 0)
                    return;

                _head = (_head + count) % _buffer.Length;
                _size -= count;
            }
        }

        /// <summary>
        /// Removes and returns count items from the head.
        /// </summary>
        public T[] Get(int count)
        {
            lock (_lock)
            {
                T[] result = new T[count];
                CopyTo(0, result, 0, count);
                Skip(count);
                return result;
            }
        }

        #endregion
    }
}
