/*
 * Holds fourteen independent disabled-feature flags as private booleans. Each flag is read through
 * a FeatureNNDisabled method and written through a matching SetFeatureNNDisabled method. A fresh
 * instance has every flag false, so nothing is disabled until a setter runs.
 * DisabledFeaturesProvider caches a single instance and hands the same reference to every caller,
 * so a setter called on that instance changes what all of its readers see.
 */
using Gardalor.ConfigProviding;

/// <summary>
/// Inherits DisabledFeatures2, the type that IDisabledFeaturesSource.DisabledFeatures returns, so
/// callers of the provider see this object through the base type.
/// </summary>
public class DisabledFeatures : DisabledFeatures2
{
    #region Accessors

    /// <summary>
    /// Getters and setters carry no validation and raise no change notification; the field is
    /// returned or replaced as is.
    /// </summary>
    public bool Feature01Disabled()
    {
        return _feature01Disabled;
    }

    /// <summary>
    /// Each setter touches only its own field, so flags never influence one another.
    /// </summary>
    public void SetFeature01Disabled(bool value)
    {
        _feature01Disabled = value;
    }

    public bool Feature02Disabled()
    {
        return _feature02Disabled;
    }

    public void SetFeature02Disabled(bool value)
    {
        _feature02Disabled = value;
    }

    public bool Feature03Disabled()
    {
        return _feature03Disabled;
    }

    public void SetFeature03Disabled(bool value)
    {
        _feature03Disabled = value;
    }

    public bool Feature04Disabled()
    {
        return _feature04Disabled;
    }

    public void SetFeature04Disabled(bool value)
    {
        _feature04Disabled = value;
    }

    public bool Feature05Disabled()
    {
        return _feature05Disabled;
    }

    public void SetFeature05Disabled(bool value)
    {
        _feature05Disabled = value;
    }

    public bool Feature06Disabled()
    {
        return _feature06Disabled;
    }

    public void SetFeature06Disabled(bool value)
    {
        _feature06Disabled = value;
    }

    public bool Feature07Disabled()
    {
        return _feature07Disabled;
    }

    public void SetFeature07Disabled(bool value)
    {
        _feature07Disabled = value;
    }

    public bool Feature08Disabled()
    {
        return _feature08Disabled;
    }

    public void SetFeature08Disabled(bool value)
    {
        _feature08Disabled = value;
    }

    public bool Feature09Disabled()
    {
        return _feature09Disabled;
    }

    public void SetFeature09Disabled(bool value)
    {
        _feature09Disabled = value;
    }

    public bool Feature10Disabled()
    {
        return _feature10Disabled;
    }

    public void SetFeature10Disabled(bool value)
    {
        _feature10Disabled = value;
    }

    public bool Feature11Disabled()
    {
        return _feature11Disabled;
    }

    public void SetFeature11Disabled(bool value)
    {
        _feature11Disabled = value;
    }

    public bool Feature12Disabled()
    {
        return _feature12Disabled;
    }

    public void SetFeature12Disabled(bool value)
    {
        _feature12Disabled = value;
    }

    public bool Feature13Disabled()
    {
        return _feature13Disabled;
    }

    public void SetFeature13Disabled(bool value)
    {
        _feature13Disabled = value;
    }

    public bool Feature14Disabled()
    {
        return _feature14Disabled;
    }

    public void SetFeature14Disabled(bool value)
    {
        _feature14Disabled = value;
    }

    #endregion

    #region Fields

    /// <summary>
    /// Left unset, each field keeps the bool default of false, meaning the feature is not disabled.
    /// </summary>
    private bool _feature01Disabled;
    private bool _feature02Disabled;
    private bool _feature03Disabled;
    private bool _feature04Disabled;
    private bool _feature05Disabled;
    private bool _feature06Disabled;
    private bool _feature07Disabled;
    private bool _feature08Disabled;
    private bool _feature09Disabled;
    private bool _feature10Disabled;
    private bool _feature11Disabled;
    private bool _feature12Disabled;
    private bool _feature13Disabled;
    private bool _feature14Disabled;

    #endregion

}
