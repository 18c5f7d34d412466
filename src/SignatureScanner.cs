/*
 * Searches a 30-byte window read from a start position for ExportHeader.ExportTag, as ASCII text
 * ignoring case, and returns the position just after the tag.
 */
using System;
using System.IO;
using System.Text;

internal sealed class SignatureScanner
{
    private const int _IsDepersonalizedPlaceMarkerSearchMaxLength = 30;

    public bool FindMarker(Stream stream, int startPos, out int outPos)
    {
        stream.Position = startPos;

        outPos = 0;

        var bytesInput = new byte[_IsDepersonalizedPlaceMarkerSearchMaxLength];

        stream.Read(bytesInput, 0, _IsDepersonalizedPlaceMarkerSearchMaxLength);

        string subString = Encoding.ASCII.GetString(ExportHeader.ExportTag);
        string input = Encoding.ASCII.GetString(bytesInput);

        var ind = input.IndexOf(subString, StringComparison.InvariantCultureIgnoreCase);

        if (ind <= 0)
            return false;

        // Relative to startPos: a tag of length 4 found at index 6 gives outPos 10.
        outPos = ind + subString.Length;

        return true;
    }

    /// <summary>
    /// Wraps the array in a stream, so startPos is an offset into the array.
    /// </summary>
    public bool FindMarker(byte[] bytesInput, int startPos, out int outPos)
    {
        using (var memoryStream = new MemoryStream(bytesInput))
        {
            return FindMarker(memoryStream, startPos, out outPos);
        }
    }
}
