using System;

namespace Gardalor.Util.ThreadUtility
{
/// <summary>
/// The simple using pattern to execute function to dispose instance
/// Synonymous with Disposable
/// </summary>
public sealed class Scope : IDisposable
{
    #region Variables
    /// <summary>
    /// Empty scope
    /// </summary>
    public static readonly Scope Empty = new Scope( null );

    /// <summary>
    /// The call back function
    /// </summary>
    private Action m_fnDispose;
    #endregion

    #region Functions
    /// <summary>
    /// A null action gives a scope whose Dispose does nothing, the same as Empty.
    /// </summary>
    public static Scope Create(Action fnDispose)
    {
        return new Scope( fnDispose );
    }
    #endregion

    #region IDisposable members
    /// <summary>
    /// Execute the stored function to dispose
    /// </summary>
    public void Dispose()
    {
        // Clearing after the call makes repeated Dispose run the action once. If the action
        // throws, it stays set and a later Dispose runs it again.
        if ( m_fnDispose != null )
        {
            m_fnDispose();
            m_fnDispose = null;
        }
    }
    #endregion

    #region Constructors
    /// <summary>
    /// Construct a scope with the specified fnDispose
    /// </summary>
    /// <param name="fnDispose">The disopser function</param>
    private Scope( Action fnDispose )
    {
        m_fnDispose = fnDispose;
    }
    #endregion
}
}
