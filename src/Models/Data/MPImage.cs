using FENLEVIA.App.Abstractions;
using SQLite;
using System;
using Xamarin.Forms;

namespace FENLEVIA.App.Models.Data
{
    /// <summary>
    /// Photo stored as a file at Path and linked to its record (activity entry or lot note)
    /// through IdVinculo.
    /// </summary>
    [Table("images")]
    public class MPImage : IEntityId<string>
    {
        public MPImage()
        {
            // Made here because the photo file is named after the Id as soon as the image is
            // created.
            Id = Guid.NewGuid().ToString();
        }

        [PrimaryKey]
        public string Id { get; set; }

        public string IdVinculo { get; set; }

        public string Path { get; set; }

        /// <summary>
        /// File content, filled just before the upload; not stored.
        /// </summary>
        [Ignore]
        public string ContentBase64 { get; set; }

        /// <summary>
        /// Job id the server returns for the uploaded image.
        /// </summary>
        public int IdHangFire { get; set; }

        [Ignore]
        public ImageSource ImageSource { get; set; }
    }
}
