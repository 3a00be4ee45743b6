using System;

namespace FENLEVIA.App.Abstractions
{
    /*Classe criada para fazer alguns ajustes específicos para entidades de com Id do tipo Int ou String*/
    public interface IEntityId<T> where T : IEquatable<T>
    {
        /// <summary>
        /// The IEquatable constraint lets repositories compare both int and string ids by value.
        /// </summary>
        T Id { get; set; }
    }

}
