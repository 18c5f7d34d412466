/*
 * Tags ClientCredentials: checks whether one carries the tag, applies the tag to another, and
 * exposes the tag and a label.
 */
using Gardalor.RealTimeFrameProviding;
using CommonTools.ConflictsResolution;

public interface ITaggedReference
{
    bool IsTagged(ClientCredentials incomingFrame);
    void ApplyTag(ClientCredentials output);
    string Tag { get; }
    string Label { get; }
}
