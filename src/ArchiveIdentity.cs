/*
 * Immutable key for an archive made of its archive type, media type and Guid. Object equality goes
 * through the typed Equals overload, and the hash uses only Id, so identities that differ just in
 * type share a hash.
 */
using System;

public partial struct ArchiveIdentity : IEquatable<ArchiveIdentity> {
    public readonly Gardalor.NewArchive.ArchiveTypes ArchiveType;
    public readonly Gardalor.NewArchive.MediaTypes MediaType;
    public readonly Guid Id;

    public ArchiveIdentity(Gardalor.NewArchive.ArchiveTypes archiveType, Gardalor.NewArchive.MediaTypes mediaType, Guid id) {
        ArchiveType = archiveType;
        MediaType = mediaType;
        Id = id;
    }

    public override bool Equals(object obj) {
        return (obj is ArchiveIdentity) ? Equals((ArchiveIdentity)obj) : false;
    }

    public override int GetHashCode() {
        return Id.GetHashCode();
    }
}
