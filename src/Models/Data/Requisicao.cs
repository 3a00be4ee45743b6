/*
 * Maps a requisicoes table row, with an optional employee and company, and builds its description
 * from the other fields.
 */
using FENLEVIA.App.Abstractions;
using SQLite;
using System;
using Unity;

namespace FENLEVIA.App.Models.Data
{
    [Table("requisicoes")]
    public class Requisicao: IEntityId<int>, IEntityDescricao
    {
        private string _descricao;

        public int Id { get; set; }
        public DateTime Data { get; set; }
        public int? IdFuncionario { get; set; }
        public string NomeFuncionario { get; set; }
        public int? Empresa { get; set; }
        public string NomeEmpresa { get; set; }
        public string Observacao { get; set; }
        public string Descricao
        {
            // Built on every read. For example, Id 7, NomeEmpresa "X" and a null Observacao give
            // "7 <date> X "; null parts become empty, and the date follows the current culture. A
            // value set here goes to _descricao and does not change what the getter returns.
            get => $"{Id} {this.Data.ToShortDateString()} {NomeEmpresa} {Observacao}";
            set => _descricao = value;
        }

    }
}
