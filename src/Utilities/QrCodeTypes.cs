using System;
using System.Collections.Generic;

namespace FENLEVIA.App.Utilities
{
    /// <summary>
    /// The type tags that QrCode.GetObject puts in Item1 of its result and that the readers
    /// compare. Init must run before a code is read, or every tag is null.
    /// </summary>
    public static class QrCodeTypes
    {
        public static Type Alvo { get; private set; }
        public static Type AlvoAvaliacao { get; private set; }
        public static Type Atividade { get; private set; }
        public static Type DescarteMotivo { get; private set; }
        public static Type Empresa { get; private set; }
        public static Type Funcionario { get; private set; }
        public static Type Localizacao { get; private set; }
        public static Type LocalizacaoEspecifica { get; private set; }
        public static Type LocalizacaoSub { get; private set; }
        public static Type LoteDTO { get; private set; }
        /// <summary>
        /// A lot number can name several lots, so this tag carries a list of LoteDTO.
        /// </summary>
        public static Type LotesDTO { get; private set; }
        public static Type Mef { get; private set; }
        public static Type MovimentoRecipienteQrCode { get; private set; }
        public static Type OrdemProducaoDTO { get; private set; }

        public static void Init()
        {
            Alvo = typeof(Models.Data.Alvo);
            AlvoAvaliacao = typeof(Models.Data.AlvoAvaliacao);
            Atividade = typeof(Models.Data.Atividade);
            DescarteMotivo = typeof(Models.Data.DescarteMotivo);
            Empresa = typeof(Models.Data.Empresa);
            Funcionario = typeof(Models.Data.Funcionario);
            Localizacao = typeof(Models.Data.Localizacao);
            LocalizacaoEspecifica = typeof(Models.Data.LocalizacaoEspecifica);
            LocalizacaoSub = typeof(Models.Data.LocalizacaoSub);
            LoteDTO = typeof(Models.Data.DTO.LoteDTO);
            LotesDTO = typeof(IEnumerable<Models.Data.DTO.LoteDTO>);
            Mef = typeof(Models.Data.Mef);
            MovimentoRecipienteQrCode = typeof(Models.Data.MovimentoRecipienteQrCode);
            OrdemProducaoDTO = typeof(Models.Data.DTO.OrdemProducaoDTO);
        }
    }
}
