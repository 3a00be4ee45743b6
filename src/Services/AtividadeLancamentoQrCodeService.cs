/*
 * Stores and reads the QR-code rows attached to activity launches through the injected repository.
 * Most members pass their call straight to the repository. Populate replaces the whole stored set,
 * and DeleteByAtividadeLancamento removes every row linked to one launch id, one row at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;

namespace FENLEVIA.App.Services
{
    public class AtividadeLancamentoQrCodeService : IAtividadeLancamentoQrCodeService
    {
        private readonly IAtividadeLancamentoQrCodeRepository _atividadeLancamentoQrCodeRepository;

        public AtividadeLancamentoQrCodeService(IAtividadeLancamentoQrCodeRepository atividadeLancamentoQrCodeRepository)
        {
            _atividadeLancamentoQrCodeRepository = atividadeLancamentoQrCodeRepository;
        }

        public Task InsertAsync(AtividadeLancamentoQrCode model)
        {
            return _atividadeLancamentoQrCodeRepository.InsertAsync(model);
        }

        public Task UpdateAsync(AtividadeLancamentoQrCode model)
        {
            return _atividadeLancamentoQrCodeRepository.UpdateAsync(model);
        }

        public Task UpsertAsync(AtividadeLancamentoQrCode model)
        {
            return _atividadeLancamentoQrCodeRepository.UpsertAsync(model);
        }

        public Task<AtividadeLancamentoQrCode> GetByIdAsync(string id)
        {
            return _atividadeLancamentoQrCodeRepository.GetByIdAsync(id);
        }

        public Task DeleteAsync(AtividadeLancamentoQrCode model)
        {
            return _atividadeLancamentoQrCodeRepository.DeleteAsync(model);
        }

        public Task DeleteOldAsync(IEnumerable<AtividadeLancamentoQrCode> localList, IEnumerable<AtividadeLancamentoQrCode> list)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Deletes every stored row before inserting the list, so afterwards the store holds
        /// exactly the given items; an empty list leaves it empty. Reversing the two awaits would
        /// wipe the rows just inserted.
        /// </summary>
        public async Task Populate(IEnumerable<AtividadeLancamentoQrCode> list)
        {
            await _atividadeLancamentoQrCodeRepository.DeleteAllAsync();
            await _atividadeLancamentoQrCodeRepository.InsertAllAsync(list);
        }

        public Task<IEnumerable<AtividadeLancamentoQrCode>> GetFullByAtividadeLancamentoAsync(string idAtividadeLancamento)
        {
            return _atividadeLancamentoQrCodeRepository.GetFullByAtividadeLancamentoAsync(idAtividadeLancamento);
        }

        /// <summary>
        /// Looks up the launch's QR codes, then deletes each one by its Id. The
        /// AtividadeLancamentoService save and delete paths call this before writing or removing a
        /// launch's QR codes.
        /// </summary>
        public async Task DeleteByAtividadeLancamento(string idAtividadeLancamento)
        {
            var a = await _atividadeLancamentoQrCodeRepository.GetFullByAtividadeLancamentoAsync(idAtividadeLancamento);

            // When the launch has no QR codes, this returns without making any delete call.
            if (!a.Any())
            {
                return;
            }

            foreach (var atividade in a)
            {
                // Each delete is awaited before the next starts, so a launch with 5 QR codes costs
                // 5 sequential repository calls.
                await _atividadeLancamentoQrCodeRepository.DeleteAsync(atividade.Id);
            }
        }
    }
}
