namespace System
{
    /// <summary>
    /// Marks a request type for Gardalor's serializers, beside [Serializable] and [GardalorSerializable].
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
    public sealed class GardalorSerializationAttribute : Attribute
    {
    }
}
