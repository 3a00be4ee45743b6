/*
 * Reads image rows from the images table by their link id, and logs any query failure through the
 * shared crash logger instead of letting the exception reach the caller.
 */
using FENLEVIA.App.Abstractions.Repositories;
using FENLEVIA.App.Abstractions.Services;
using FENLEVIA.App.Models.Data;
using FENLEVIA.App.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace FENLEVIA.App.Repositories
{
    public class ImageRepository : Repository<MPImage, string>, IImageRepository, ICrash
    {
        public readonly string _getFullQuery;
        public ImageRepository(ISqlService sqlService)
            : base(sqlService)
        {
            _getFullQuery =
                @" SELECT
                    i.*
                FROM images AS i";
        }


        public Task<IEnumerable<MPImage>> GetByIdVinculoAsync(string idVinculo)
        {
            try
            {
                return Task.FromResult<IEnumerable<MPImage>>(Connection.Query<MPImage>(_getFullQuery + @"                  
                WHERE
                    i.IdVinculo = ?", idVinculo));
            }
            catch (Exception e)
            {
                // The error is logged under this class name and the method name, then control
                // falls through to the empty list below, so a failed query looks to the caller
                // like one that found no images.
                LogCrash(e, MethodBase.GetCurrentMethod().Name);
            }
            return Task.FromResult<IEnumerable<MPImage>>(new List<MPImage>());
        }

        public void LogCrash(Exception e, string subCategory)
        {
            Crash.Log(e, GetType().Name, subCategory);
        }
    }
}
