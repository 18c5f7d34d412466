/*
 * Keeps four pieces of service state, each behind a get/set method pair, with no validation or
 * locking. A new instance starts at false, zero, false, false.
 */
using Gardalor;
 
public class ServiceStateHolder : IService, IServiceStateHolder
{
  private bool _isActive;
  private int _retryCount;
  private bool _isPaused;
  private bool _isMuted;

  public bool GetIsActive() => this._isActive;

  public void SetIsActive(bool value) => this._isActive = value;

  public int GetRetryCount() => this._retryCount;

  /// <summary>
  /// Stores any int as given, including negative values.
  /// </summary>
  public void SetRetryCount(int value) => this._retryCount = value;

  public bool GetIsPaused() => this._isPaused;

  public void SetIsPaused(bool value) => this._isPaused = value;

  public bool GetIsMuted() => this._isMuted;

  public void SetIsMuted(bool value) => this._isMuted = value;
}
