/*
 * Write-only text sink that takes one string per call.
 */
using System.ServiceModel;

public interface IStringSink
{
    void Write( string text );
}
