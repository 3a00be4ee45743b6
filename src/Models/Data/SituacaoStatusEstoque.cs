/*
 * Maps the situacaostatusestoque table, where each row holds comma-separated lists of situation
 * ids and status ids as text.
 */
using FENLEVIA.App.Abstractions;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENLEVIA.App.Models.Data
{
    [Table("situacaostatusestoque")]
    public class SituacaoStatusEstoque : IEntityId<string>
    {
        public SituacaoStatusEstoque()
        {
            // Every new instance gets a fresh GUID string as its key, so rows do not need an
            // assigned Id.
            Id = Guid.NewGuid().ToString();
        }

        [PrimaryKey]
        public string Id { get; set; }

        public string Situacao { get; set; }

        public string Status { get; set; }

        [Ignore]
        public IEnumerable<int> Statuses => this.Status.Split(',').Select(i => Convert.ToInt32(i)).ToList();

        [Ignore]
        public IEnumerable<int> Situacoes => this.Situacao.Split(',').Select(i => Convert.ToInt32(i)).ToList();
    }
}
