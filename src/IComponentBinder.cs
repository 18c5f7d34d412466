/*
 * Registers a component by its SearchOutcome-derived type, or binds a ServiceRequestContext.
 */
using Gardalor.Logger;

#pragma warning disable 612

// ReSharper disable once InconsistentNaming
public interface IComponentBinder
{
    void BindComponent<TOutcome>() where TOutcome : SearchOutcome;

    void BindContext(ServiceRequestContext selectName);
}
