/*
 * An Entry that, while ShouldReactToTextChanges is true, passes each new Text through
 * General.RemoveAlfa. It keeps at most six characters, and once exactly six are present it clamps
 * them to a valid time shown as HH:mm:ss. The flag defaults to false, so no formatting happens
 * until a caller sets it.
 */
using FENLEVIA.App.Utilities.Helpers;
using System;
using Xamarin.Forms;

namespace FENLEVIA.App.Controls
{
    public class ExtendedEntryTimeFormatted : Xamarin.Forms.Entry
    {
        public bool ShouldReactToTextChanges { get; set; }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            if (nameof(Text).Equals(propertyName))
            {
                if (!ShouldReactToTextChanges)
                {
                    base.OnPropertyChanged(propertyName);
                    return;
                }

                // The flag is turned off before Text is written below, because that write raises a
                // Text change again. That change then goes straight to the base call instead of
                // formatting a second time.
                ShouldReactToTextChanges = false;
                string numbersText = General.RemoveAlfa(Text);
                string timeFormated = numbersText;

                if (numbersText.Length > 6)
                {
                    numbersText = numbersText.Substring(0, 6);
                }

                // Example: "127580" passes the 235959 check and keeps hours 12. Its minutes 75
                // become 59, giving "125980", and its seconds 80 become 59, giving "12:59:59".
                // With fewer than six characters the text is left unformatted.
                if (numbersText.Length == 6)
                {
                    if (Convert.ToInt32(numbersText) > 235959)
                        numbersText = "235959";

                    if (Convert.ToInt32(numbersText.Substring(0, 2)) > 23)
                        numbersText = $"23{numbersText.Substring(2, 4)}";

                    if (Convert.ToInt32(numbersText.Substring(2, 2)) > 59)
                        numbersText = $"{numbersText.Substring(0, 2)}59{numbersText.Substring(4, 2)}";

                    if (Convert.ToInt32(numbersText.Substring(4, 2)) > 59)
                        numbersText = $"{numbersText.Substring(0, 2)}{numbersText.Substring(2, 2)}59";

                    timeFormated = $"{numbersText.Substring(0, 2)}:{numbersText.Substring(2, 2)}:{numbersText.Substring(4, 2)}";
                }

                this.Text = timeFormated;
                ShouldReactToTextChanges = true;
            }

            base.OnPropertyChanged(propertyName);
        }
    }
}
