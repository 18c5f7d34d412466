/*
 * Contract with two checks, each taking a user id and password and returning a bool.
 */
namespace Gardalor
{
    public interface ICredentialValidator
    {
        bool ValidateLogin(int userId, string password);
        bool ValidateCredentials(int userId, string password);
    }
}
