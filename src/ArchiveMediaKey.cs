using System;
using Gardalor.NewArchive;

/// <summary>
/// Key for archive media: two keys are equal only when archive type, media type and content id all
/// match.
/// </summary>
public struct ArchiveMediaKey : System.IEquatable<ArchiveMediaKey> {
   public readonly Gardalor.NewArchive.ArchiveTypes ArchiveType;

   public readonly Gardalor.NewArchive.MediaTypes MediaType;

   public readonly System.Guid ContentId;

   public ArchiveMediaKey(ArchiveTypes archiveType, MediaTypes mediaType, Guid contentId) {
      ArchiveType = archiveType;
      MediaType = mediaType;
      ContentId = contentId;
   }

   public bool Equals(ArchiveMediaKey other) {
      return ArchiveType.Equals(other.ArchiveType) && MediaType.Equals(other.MediaType) && ContentId.Equals(other.ContentId);
   }

   public override bool Equals(object obj) {
      if(!(obj is ArchiveMediaKey)) {
         return false;
      }

      return Equals((ArchiveMediaKey)obj);
   }

   /// <summary>
   /// Hashes the content id alone, which keeps the rule that equal keys hash equally; keys that
   /// differ only in archive or media type share a hash bucket.
   /// </summary>
   public override int GetHashCode() {
      return ContentId.GetHashCode();
   }
}
