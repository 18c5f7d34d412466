/*
 * Keeps three small types that pair an AuthInfo with timing or locking state. AuthSessionSnapshot
 * and UserAuthSession stamp the UTC time when they are constructed and return it with the
 * AuthInfo; UserAuthSession also carries a config user. AuthLock joins a one-slot semaphore with a
 * reference count. Release frees the semaphore and drops one reference, so the counts stay
 * balanced only when each Release follows one AddReference and one successful TryWait.
 */
using System;
using System.Threading;
using Gardalor;

class AuthSessionSnapshot : AuthAttemptRecord
{
    readonly AuthInfo _authInfo;
    readonly DateTime _createdAt = DateTime.UtcNow;

    public AuthSessionSnapshot(AuthInfo authInfo)
    {
        _authInfo = authInfo;
    }

    public DateTime GetCreatedAt()
    {
        return _createdAt;
    }
    
    public AuthInfo GetAuthInfo()
    {
        return _authInfo;
    }
}

class AuthLock
{
    volatile int _referenceCount;
    readonly AuthInfo _authInfo;
    DateTime _acquiredAt;

    bool _isHeld;
    /// <summary>
    /// Created with one free slot and a maximum of one, so only one caller can hold it at a time.
    /// </summary>
    readonly Semaphore _semaphore = new Semaphore(1, 1);

    public AuthLock(AuthInfo authInfo)
    {
        _authInfo = authInfo;
    }

    public AuthInfo CurrentAuthInfo
    {
        get { return _authInfo; }
    }

    public DateTime AcquiredAt {
        get { return _acquiredAt; }
        private set { _acquiredAt = value; }
    }

    public bool IsHeld
    {
        get { return _isHeld; }
        private set { _isHeld = value; }
    }


    public void AddReference()
    {
        _referenceCount++;
    }

    /// <summary>
    /// Returns false when the timeout in milliseconds runs out; -1 waits without limit.
    /// </summary>
    public bool TryWait(int timeout)
    {
        return _semaphore.WaitOne(timeout);
    }

    public void Acquire()
    {
        AcquiredAt = DateTime.UtcNow;
        IsHeld = true;
    }

    public void Release()
    {
        IsHeld = false;
        // Throws SemaphoreFullException if nothing holds the slot, and in that case the reference
        // count below is not decremented.
        _semaphore.Release();
        _referenceCount--;
    }

    /// <summary>
    /// Reports only the reference count, not whether the semaphore is held.
    /// </summary>
    public bool IsFree()
    {
        return _referenceCount == 0;
    }
}

class UserAuthSession : AuthAttemptRecord
{
    readonly AuthInfo _authInfo;
    readonly DateTime _createdAt = DateTime.UtcNow;

    public UserAuthSession(AuthInfo authInfo, Gardalor.Config.User user)
    {
        _authInfo = authInfo;
        User = user;
    }

    public DateTime GetCreatedAt()
    {
        return _createdAt;
    }
    
    public AuthInfo GetAuthInfo()
    {
        return _authInfo;
    }

    public Gardalor.Config.User User { get; }
}
