/*
 * Holds a two-part product version that can be serialized both as binary and as a data contract,
 * compares by Major and Minor, and prints as text such as v3.12.
 */
using Gardalor;
using CommonTools.Validation;
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

/// <summary>
/// Параметры версии продукта
/// </summary>
[Serializable, DataContract(Namespace = Constants.PrimaryNamespace)]
public class VersionNumber
{
    /// <summary>
    /// Основной номер версии
    /// </summary>
    [DataMember]
    public byte Major;

    /// <summary>
    /// Дополнительный номер версии
    /// </summary>
    [DataMember]
    public byte Minor;

    protected bool IsEqualTo(VersionNumber other)
    {
        return (this.Major == other.Major) && (this.Minor == other.Minor);
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        // Because of this exact type check, a subclass instance never equals a plain
        // VersionNumber, even when both numbers match.
        if (obj.GetType() != this.GetType())
        {
            return false;
        }

        return this.IsEqualTo((VersionNumber)obj);
    }

    public override string ToString()
    {
        // Major 2 and Minor 5 give v2.5; the bytes are printed in decimal without padding.
        return (("v" + Major) + ".") + Minor;
    }
}
