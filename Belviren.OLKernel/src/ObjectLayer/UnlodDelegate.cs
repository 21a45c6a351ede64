/*
 * Declares a callback receiving an entry ID string; IMailItemLayer.Unload uses this type.
 */
namespace Belviren.OLKernel.ObjectLayer
{
    public delegate void UnlodDelegate (string entryId);
}
