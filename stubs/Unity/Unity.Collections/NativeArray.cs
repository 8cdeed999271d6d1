// Stand-in for Unity's NativeArray<T> (Unity.Collections): a plain managed array.
namespace Unity.Collections
{
    public struct NativeArray<T> where T : struct
    {
        private readonly T[] items;

        internal NativeArray(T[] array)
        {
            items = array;
        }

        public T this[int index]
        {
            get { return items[index]; }
            set { items[index] = value; }
        }
    }
}
