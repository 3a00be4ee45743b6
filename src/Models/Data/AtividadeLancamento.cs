/*
 * Maps the atividade_lancamentos SQLite table through sqlite-net, one row per entry, with ids,
 * quantities, times, dates and several text columns ending in Obj that are stored as plain
 * strings. Properties marked Ignore, such as Planejamento and IdPlanejamentos, are not columns and
 * live only in memory. IdPlanejamentos is a view over the stored IdPlanejamento text: setting it
 * writes JSON into that column, and reading it parses the column back, so both always reflect the
 * same state.
 */
using System;
using System.Collections.Generic;
using FENLEVIA.App.Abstractions;
using Newtonsoft.Json;
using SQLite;

namespace FENLEVIA.App.Models.Data
{
    /// <summary>
    /// Informa os lançamentos de atividades que foram feitos a partir do app
    /// </summary>
    [Table("atividade_lancamentos")]
    public class AtividadeLancamento : IEntityId<string>
    {
        private string _idPlanejamento;
        private IEnumerable<int> _idPlanejamentos;

        public AtividadeLancamento()
        {
            // Each new entry gets a fresh GUID text key, so it can be inserted before any id is
            // assigned elsewhere.
            Id = Guid.NewGuid().ToString();
        }

        [PrimaryKey]
        public string Id { get; set; }

        public int IdAtividade { get; set; }

        public int? IdInsumo { get; set; }

        public decimal Quantidade { get; set; }

        public decimal Valor { get; set; }

        public string Observacao { get; set; }

        public int? Tipo { get; set; }

        public int? TipoId { get; set; }

        public int Empresa { get; set; }

        public TimeSpan HoraInicial { get; set; }

        public TimeSpan HoraFinal { get; set; }

        public DateTime DataInicial { get; set; }

        public DateTime DataFinal { get; set; }

        public DateTime DataAlteracao { get; set; }

        public int? IdAtividadeSequencial { get; set; }

        public int? SituacaoAnterior { get; set; }

        public int? IdAlvo { get; set; }

        public int? IdAlvoAvaliacao { get; set; }

        public int? IdDescarteMotivo { get; set; }

        public string EmailUsuario { get; set; }

        public DateTime? Deleted { get; set; }

        public bool EmAndamento { get; set; }

        public string LocalizacoesObj { get; set; }

        public string LocalizacoesSubObj { get; set; }

        public string LocalizacoesEspecificaObj { get; set; }

        public string AtividadeLancamentoProdutosOriginalObj { get; set; }

        /// <summary>
        /// Not stored, so its value is lost when a row is read back from the table.
        /// </summary>
        [Ignore]
        public bool Planejamento { get; set; }

        [Ignore]
        public bool PlanejamentoHasDetails { get; set; }

        [Ignore]
        public IEnumerable<int> IdPlanejamentos
        {
            get
            {
                IEnumerable<int> retorno = null;
                try
                {
                    // Null or empty text gives an empty list; otherwise the text is parsed as a
                    // JSON array, so "[3,7]" yields 3 and 7, and the text "null" yields null.
                    retorno = string.IsNullOrEmpty(IdPlanejamento) ? new List<int>() : JsonConvert.DeserializeObject<IEnumerable<int>>(IdPlanejamento);
                }
                catch (Exception)
                {
                    // Text that is not a JSON array lands here. A plain number such as "5" gives a
                    // one-item list, while zero, negatives or unparsable text give an empty list.
                    int.TryParse(IdPlanejamento, out int retornoInt);
                    retorno = retornoInt <= 0 ? new List<int>() : new List<int> { retornoInt };
                }

                return retorno;
            }
            // Serializes the sequence to JSON text, so {3,7} is stored as "[3,7]", and a null
            // value is stored as the text "null".
            set => IdPlanejamento = JsonConvert.SerializeObject(value);
        }

        public string IdPlanejamento { get; set; }

        public bool LancamentoPlanejamento { get; set; }

        public int? NovaEmpresa { get; set; }

        public int? IdJob { get; set; }
    }
}
