/*
 * A mail stored outside the mail store, as IExternallySavedMailAccessor opens it.
 */
namespace Belviren.GPG4O.Main
{
    public interface IExternallySavedMailWrapper
    {
    }
}
