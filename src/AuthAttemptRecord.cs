using System;
using Gardalor;

/// <summary>
/// A cached sign-in attempt: whose it was and when (UTC) it was recorded.
/// </summary>
interface AuthAttemptRecord
{
    DateTime GetCreatedAt();

    AuthInfo GetAuthInfo();
}
