// Stand-in for UnityEngine.InputSystem.Utilities.ReadOnlyArray<TValue>: a read-only view of an
// array.
namespace UnityEngine.InputSystem.Utilities
{
    public struct ReadOnlyArray<TValue>
    {
        readonly TValue[] array;

        public ReadOnlyArray(TValue[] array)
        {
            this.array = array;
        }

        public int Count => array?.Length ?? 0;

        public TValue this[int index] => array[index];
    }
}
