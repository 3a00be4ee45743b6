/*
 * A generic id and description pair exposed through IEntityDescricao.
 */
using FENLEVIA.App.Abstractions;

namespace FENLEVIA.App.Models
{
    public class ListObject<TId> : IEntityDescricao
    {
        public TId Id { get; set; }
        public string Descricao { get; set; }
    }
}
