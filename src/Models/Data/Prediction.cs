/*
 * Holds one scored tag from an image prediction: its probability, tag id and tag name.
 */
using Newtonsoft.Json;

namespace FENLEVIA.App.Models.Data
{
    public class Prediction
    {
        public float Probability { get; set; }

        public string TagId { get; set; }

        public string TagName { get; set; }
    }
}
