namespace System
{
    /// <summary>
    /// Marks a type whose instances Gardalor's serializers may write and read, beside [Serializable].
    /// The optional number identifies the type to them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum, Inherited = false)]
    public sealed class GardalorSerializableAttribute : Attribute
    {
        public GardalorSerializableAttribute()
        {
        }

        public GardalorSerializableAttribute(int id)
        {
            Id = id;
        }

        public int Id { get; }
    }
}
