namespace Gardalor.Config
{
    /// <summary>
    /// The database server that keeps the archive's events.
    /// </summary>
    public enum ArchiveDatabaseType
    {
        Firebird,
        PostgreSql
    }
}
