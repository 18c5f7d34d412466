using System;

public partial struct ArchiveIdentity {
    /// <summary>
    /// Two identities are equal when archive type, media type and id all match.
    /// </summary>
    public bool Equals(ArchiveIdentity other) {
        return ArchiveType == other.ArchiveType && MediaType == other.MediaType && Id == other.Id;
    }
}
