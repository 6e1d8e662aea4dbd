/*
 * Declares one parameterless token-login operation that returns nothing.
 */
namespace DataManagerAPI.Service
{
    public interface IAccountService
    {
        void LoginWithToken();
    }
}
