/*
 * Describes a background job read from a server, with its state history kept as raw JSON. State
 * turns that JSON into JobState objects on first read and caches them.
 */
using FENLEVIA.App.Resources;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace FENLEVIA.App.Models.Data
{
    public class Job
    {
        public int? Id { get; set; }

        public int StateId { get; set; }

        public string StateName { get; set; }

        public string InvocationData { get; set; }

        public string Arguments { get; set; }

        public DateTime? CreatedAt { get; set; }

        public DateTime? ExpereAt { get; set; }

        public string StateJSON { get; set; }

        /// <summary>
        /// Caches the parsed state list. Once this is set, later changes to StateJSON are not
        /// reflected until State is set to null.
        /// </summary>
        private List<JobState> _state;

        public List<JobState> State
        {
            // A null or empty StateJSON yields an empty list. JSON that cannot be parsed yields a
            // single "Failed" entry carrying a localized message, so callers always get a list
            // back instead of an exception.
            get
            {
                if (_state != null)
                    return _state;
                else if (string.IsNullOrEmpty(StateJSON))
                    _state = new List<JobState>();
                else
                {
                    try
                    {
                        _state = JsonConvert.DeserializeObject<List<JobState>>(this.StateJSON);
                    }
                    catch (Exception)
                    {
                        _state = new List<JobState>()
                        {
                            new JobState()
                            {
                                Name = "Failed", Reason = AppResources.MensagemFalhaCarregarStateJob
                            }
                        };
                    }
                }
                return _state;
            }
            // Replaces the cache directly. Assigning null makes the next read parse StateJSON
            // again.
            set => _state = value;
        }
    }
}
