/*
 * Factory returning an authentication context from GetConverter and a value transformer from
 * GetFrameSink.
 */
#pragma warning disable 1591
#pragma warning disable 1591
public interface IConverterFactory
{
    IAuthenticationContext GetConverter();

    IValueTransformer GetFrameSink();
}
#pragma warning restore 1591
