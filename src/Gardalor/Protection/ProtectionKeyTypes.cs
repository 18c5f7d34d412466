namespace Gardalor.Protection
{
    /// <summary>
    /// Lists protection key types, and Undefinite marks an unknown type.
    /// </summary>
    public enum ProtectionKeyTypes
    {
        Guardant,
        Hasp,
        Undefinite
    }
}
