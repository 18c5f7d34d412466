public static partial class ExceptionExtensions
{
    /// <summary>
    /// Matches exact runtime types only, starting with the exception itself and following the
    /// InnerException chain; a subclass of exceptionType does not count.
    /// </summary>
    public static bool ContainsException(this System.Exception exception, System.Type exceptionType)
    {
        if (exception.GetType() == exceptionType)
        {
            return true;
        }
        for (var inner = exception.InnerException; inner != null; inner = inner.InnerException)
        {
            if (inner.GetType() == exceptionType)
            {
                return true;
            }
        }
        return false;
    }
}
