namespace Belviren.OLKernel
{
    /// <summary>Hidden-string accessor: returns its key (the id's decimal text); nothing is decoded.</summary>
    internal static class u
    {
        internal static string fk(int id)
        {
            return id.ToString();
        }
    }
}
