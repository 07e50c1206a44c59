namespace CYVANO.PublicAPI
{
    /// <summary>
    /// Направление сортировки.
    /// </summary>
    internal enum SortDirection
    {
        /// <summary>По возрастанию.</summary>
        Asc,

        /// <summary>По убыванию.</summary>
        Desc
    }
}
