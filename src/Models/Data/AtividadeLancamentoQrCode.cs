using System;
using FENLEVIA.App.Abstractions;
using SQLite;

namespace FENLEVIA.App.Models.Data
{
    /// <summary>
    /// Armazena os QRCodes que foram lidos para as atividades.
    /// </summary>
    [Table("atividade_lancamento_qrcode")]
    public class AtividadeLancamentoQrCode : IEntityId<string>
    {
        public AtividadeLancamentoQrCode()
        {
            // GUID key made locally, so each scan is a separate row and the same code may be
            // stored more than once.
            Id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Indexed for loading all scans of one entry.
        /// </summary>
        [Indexed]
        public string IdAtividadeLancamento { get; set; }

        public string QrCode { get; set; }

        [PrimaryKey]
        public string Id { get; set; }
    }
}
