/*
 * Maps a shipping record that links a QR code to optional order ids in the
 * "ordens_producao_expedicao" table. Each row gets a GUID key.
 */
using FENLEVIA.App.Abstractions;
using SQLite;
using System;

namespace FENLEVIA.App.Models.Data
{
    [Table("ordens_producao_expedicao")]
    public class OrdemProducaoProdutoExpedicao : IEntityId<string>
    {
        public OrdemProducaoProdutoExpedicao()
        {
            // Every construction generates a new GUID. A loaded row's stored Id replaces it when
            // the property is set.
            this.Id = Guid.NewGuid().ToString();
        }

        /// <inheritdoc />
        [PrimaryKey]
        public string Id { get; set; }
        public int? IdOC { get; set; }
        public int? IdPedidoDeVendaProduto { get; set; }
        public string QrCode { get; set; }
    }
}
