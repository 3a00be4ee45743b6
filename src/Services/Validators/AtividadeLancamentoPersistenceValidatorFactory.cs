/*
 * Picks the persistence validator for an activity launch from the standard activity kind of its
 * Atividade, passing each validator only the services it uses; kinds without a dedicated case fall
 * back to the general launch validator.
 */
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Enums;
using FENLEVIA.App.Models.ViewModel;
using FENLEVIA.App.Validators;

namespace FENLEVIA.App.Services.Validators
{
    public static class AtividadeLancamentoPersistenceValidatorFactory
    {
        public static IValidator<AtividadeLancamentoViewModel> GetPersistenceValidator(this AtividadeLancamentoViewModel model,
            ILoteLocalizacaoService loteLocalizacaoService, IAtividadeLancamentoService atividadeLancamentoService)
        {
            // Reads model.Atividade, so the model must carry its Atividade before this extension
            // is called.
            switch (model.Atividade.AtividadePadrao)
            {
                // Plantio is the only case that receives the launch service instead of the
                // location service.
                case AtividadePadrao.Plantio: return new PlantioValidator(model, atividadeLancamentoService);
                case AtividadePadrao.Descarte: return new DescarteValidator(model, loteLocalizacaoService);
                case AtividadePadrao.Colheita: return new ColheitaValidator(model);
                // Transformacao is checked by the same validator as Colheita.
                case AtividadePadrao.Transformacao: return new ColheitaValidator(model);
                case AtividadePadrao.TransplanteDeMudas: return new TransplanteDeMudasValidator(model, loteLocalizacaoService);
                case AtividadePadrao.AlteracaoEstagio: return new AlteracaoEstagioValidator(model, loteLocalizacaoService);
                case AtividadePadrao.AlteracaoLocalizacao: return new AlteracaoLocalizacaoValidator(model, loteLocalizacaoService);
                case AtividadePadrao.Packing: return new PackingValidator(model, loteLocalizacaoService);
                case AtividadePadrao.Divisao: return new DivisaoValidator(model, loteLocalizacaoService);
                case AtividadePadrao.PreenchimentoDeRecipiente: return new PreparacaoMeioCulturaValidator(model, loteLocalizacaoService);
                case AtividadePadrao.AlteracaoDeEmpresa: return new AlteracaoEmpresaValidator(model, loteLocalizacaoService);
                // Any other AtividadePadrao value gets the general validator, which receives no
                // services.
                default: return new AtividadeLancamentoValidator(model);
            }
        }
    }
}
