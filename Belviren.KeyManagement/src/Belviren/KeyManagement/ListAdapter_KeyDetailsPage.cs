/*
 * Exposes key detail pages as a BindingList so they can be data-bound, adding no behaviour.
 */
using System.ComponentModel;

namespace Belviren.KeyManagement
{
    public class ListAdapter_KeyDetailsPage : BindingList<KeyDetailsPage>
    {
        public ListAdapter_KeyDetailsPage()
        {
        }
    }
}
