/*
 * Creates or drops tables, and both methods default lancamentos to true.
 */
using System.Threading.Tasks;

namespace FENLEVIA.App.Abstractions.Services
{
    public interface IDatabaseService
    {
        Task CreateTables(bool lancamentos = true);
        Task DropTables(bool lancamentos = true);
    }
}
