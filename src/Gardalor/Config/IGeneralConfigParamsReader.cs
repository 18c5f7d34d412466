/*
 * View of general config parameters: Name and Id, the revision (RevId, RevNum, TimeStamp), the
 * schema version, both editions, the user count and the super-user credentials. Every member has
 * only a getter.
 */
using Gardalor.Log;
using System;

namespace Gardalor.Config
{
    public interface IGeneralConfigParamsReader : IService
    {
        string         Name           { get; }
        bool           ConfigExists   { get; }
        int            ActualSchemaVersion { get; }
        Guid           Id             { get; }
        Guid           RevId          { get; }
        int            RevNum         { get; }
        DateTime       TimeStamp      { get; }
        SystemEditions SystemEdition  { get; }
        ProductEditions ProductEdition  { get; }
        int             UsersCount     { get; }
        string          SuperUser      { get; }
        string          SuperPass      { get; }
    }
}
