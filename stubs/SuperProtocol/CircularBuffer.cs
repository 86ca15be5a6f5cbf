// Stand-in for SuperProtocol.Analyzer.Common's ring buffer (no registry serves that library):
// a fixed-capacity FIFO whose indexer counts from the head. The meter code fills it on the serial
// port's thread while a decode pass reads it, so every member takes the lock, and an index past
// the items held reads default rather than throwing.

namespace SuperProtocol.Analyzer.Common.Buffer
{
    public class CircularBuffer<T>
    {
        private readonly T[] _items;
        private int _head;

        public CircularBuffer(int capacity)
        {
            _items = new T[capacity];
        }

        public int Count { get; private set; }

        public T this[int index]
        {
            get
            {
                lock (_items)
                {
                    return index >= 0 && index < Count ? _items[(_head + index) % _items.Length] : default(T);
                }
            }
        }

        /// <summary>Adds one item at the tail; false when the buffer is full.</summary>
        public bool TryEnqueue(T item)
        {
            lock (_items)
            {
                if (Count == _items.Length) return false;
                _items[(_head + Count) % _items.Length] = item;
                Count++;
                return true;
            }
        }

        /// <summary>Adds count items of array from offset; false, adding none, when they do not fit.</summary>
        public bool TryEnqueue(T[] array, int offset, int count)
        {
            lock (_items)
            {
                if (Count + count > _items.Length) return false;
                for (int i = 0; i < count; i++) TryEnqueue(array[offset + i]);
                return true;
            }
        }

        /// <summary>Takes count items from the head into a new array; false when fewer are held.</summary>
        public bool TryDequeue(int count, ref T[] array)
        {
            lock (_items)
            {
                if (count < 0 || count > Count) return false;
                array = new T[count];
                for (int i = 0; i < count; i++) array[i] = _items[(_head + i) % _items.Length];
                _head = (_head + count) % _items.Length;
                Count -= count;
                return true;
            }
        }

        public void Reset()
        {
            lock (_items)
            {
                _head = 0;
                Count = 0;
            }
        }
    }
}
