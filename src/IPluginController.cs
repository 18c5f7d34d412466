using System;

public interface IPluginController : Gardalor.IService
{
    /// <summary>
    /// As above, the callback can be set but not read. IsPaused is also write-only through this
    /// interface.
    /// </summary>
    CallbackHandler Callback { set; }
    bool IsPaused { set; }
    void Activate(ActivationContext context);
    void Deactivate();
    
}
