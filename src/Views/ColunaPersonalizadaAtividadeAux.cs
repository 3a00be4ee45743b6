/*
 * Pairs one table section with one custom column; both properties start null until set.
 */
using FENLEVIA.App.Models.Data;
using Xamarin.Forms;

namespace FENLEVIA.App.Views
{
    class ColunaPersonalizadaAtividadeAux
    {
        public TableSection Section { get; set; }
        public ColunasPersonalizadas ColunaPersonalizada { get; set; }
    }
}
