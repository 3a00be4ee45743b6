/*
 * Holds the result of an image prediction request: an identifier, project, iteration and a set of
 * scored tags.
 */
using System.Collections.Generic;

namespace FENLEVIA.App.Models.Data
{
    public class CustomVision
    {
        public CustomVision()
        {
            // Starts with an empty list, so Predictions is not null unless a caller assigns null.
            Predictions = new List<Prediction>();
        }

        public string Id { get; set; }

        public string Project { get; set; }

        public string Iteration { get; set; }

        public IEnumerable<Prediction> Predictions { get; set; }
    }
}
