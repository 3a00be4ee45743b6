/*
 * Contract for any entity that exposes a readable and writable string Descricao.
 */
namespace FENLEVIA.App.Abstractions
{
    public interface IEntityDescricao
    {
        string Descricao { get; set; }
    }
}
