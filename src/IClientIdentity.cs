/*
 * Describes a client by display name, active flag and token, plus an address and description that
 * can be changed.
 */
using System.Data.SqlClient;

public interface IClientIdentity
{
    string DisplayName { get; }
    bool IsActive { get; }
    string Token { get; }
    string Address { get; set; }
    string Description { get; set; }
}
