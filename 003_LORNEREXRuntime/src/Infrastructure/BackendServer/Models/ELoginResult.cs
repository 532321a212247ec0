/*
 * The two-valued outcome of a login attempt: Success or Failure.
 */
namespace LORNEREX.Runtime.Infrastructure.BackendServer.Models
{
    public enum ELoginResult
    {
        Success,
        Failure
    }
}
