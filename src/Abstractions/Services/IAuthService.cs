/*
 * Describes the signed-in session through read-only authentication and user-change flags, settable
 * user and company fields, and a logout whose optional message defaults to null.
 */
namespace FENLEVIA.App.Abstractions.Services
{
    public interface IAuthService
    {
        bool IsAuthenticated { get; }
        string UserEmail { get; set; }

        string PreviousUserEmail { get; }
        bool UserChanged { get; }
        string UserName { get; set; }
        string UserId { get; set; }

        string EmpresaId { get; set; }
        string EmpresaCNPJ { get; set; }
        string EmpresaNome { get; set; }

        void LogOut(string logoutMessage = null);
    }
}
