/*
 * Event arguments that carry a single value, fixed at construction.
 */
namespace System
{
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}
