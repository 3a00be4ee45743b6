/*
 * Describes one state entry of a job, with its reason, creation time and free-form data text.
 */
using System;

namespace FENLEVIA.App.Models.Data
{
    public class JobState
    {
        public int? Id { get; set; }

        public int JobId { get; set; }

        public string Name { get; set; }

        public string Reason { get; set; }

        public DateTime? CreatedAt { get; set; }

        public string Data { get; set; }
    }
}
