/*
 * In-memory model of one activity entry with its related employees, products, lots, QR codes and
 * planning ids. It has no SQLite table attribute. Most references come as an Id paired with a text
 * name, such as IdEstagio and Estagio, so a screen can show the entry without further lookups.
 */
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models.Data.DTO;
using System;
using System.Collections.Generic;

namespace FENLEVIA.App.Models.Data
{
    public class DetalheAtividadeLancamento
    {
        public string Atividade { get; set; }
        public AtividadePadrao AtividadePadrao { get; set; }
        public string AtividadeSequencial { get; set; }
        public string Insumo { get; set; }
        public string Empresa { get; set; }
        public string Alvo { get; set; }
        public string Avaliacao { get; set; }

        public int IdLote { get; set; }
        /// <summary>
        /// None of these lists is initialized here, so each stays null until a caller assigns it.
        /// </summary>
        public IList<AtividadeLancamentoMefDTO> MEFs { get; set; }
        public IList<AtividadeLancamentoFuncionarioDTO> Funcionarios { get; set; }
        public IList<AtividadeLancamentoProdutoDTO> Produtos { get; set; }
        public IList<AtividadeLancamentoQrCode> QrCodes { get; set; }
        public IList<AtividadeLancamentoLoteDTO> Lotes { get; set; }
        public IList<int> IdPlanejamento { get; set; }
        public bool Planejamento { get; set; }

        /// <summary>
        /// This location id is a string, matching the string key of Localizacao. The sub and
        /// specific location ids below are nullable ints.
        /// </summary>
        public string IdLocalizacao { get; set; }
        public string Localizacao { get; set; }
        public int? IdSubLocalizacao { get; set; }
        public string SubLocalizacao { get; set; }

        public int? IdLocalizacaoEspecifica { get; set; }
        public string LocalizacaoEspecifica { get; set; }

        public int? IdEstagio { get; set; }
        public string Estagio { get; set; }

        public int? IdCicloProdutivo { get; set; }
        public string CicloProdutivo { get; set; }

        public int? IdMotivoDescarte { get; set; }
        public string MotivoDescarte { get; set; }

        public int Id { get; set; }
        public DateTime DataInicial { get; set; }
        public TimeSpan HoraInicial { get; set; }
        /// <summary>
        /// Takes the date part of DataInicial and adds HoraFinal, ignoring both the clock time
        /// stored in DataInicial and HoraInicial. For example, a start on some day at 14:30 with
        /// HoraFinal of 16:00 gives that same day at 16:00. A HoraFinal of 25 hours rolls into the
        /// next day.
        /// </summary>
        public DateTime DataFinal => DataInicial.Date.Add(HoraFinal);
        public TimeSpan HoraFinal { get; set; }
        public int IdAtividade { get; set; }
        public int? IdInsumo { get; set; }
        public decimal? Quantidade { get; set; }
        public decimal Valor { get; set; }
        public string Observacao { get; set; }
        public int? IdEmpresa { get; set; }
        public int MovimentoInsumo { get; set; }
        public DateTime? AlteracaoDataHora { get; set; }
        public int? IdAtividadeSequencial { get; set; }
        public int? IdAlvo { get; set; }
        public int? IdAvaliacao { get; set; }
        public string NovaEmpresaDescricao { get; set; }
    }
}
