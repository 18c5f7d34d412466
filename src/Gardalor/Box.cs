/*
 * Wraps a value type in a serializable reference object whose Value is set once, by the
 * constructor.
 */
namespace Gardalor
{
    [System.Serializable]
    [System.GardalorSerializable]
    public class Box<T> where T : struct
    {
        public readonly T Value;

        public Box(T value)
        {
            Value = value;
        }
    }
}
