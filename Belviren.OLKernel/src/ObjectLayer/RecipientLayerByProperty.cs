/*
 * Reads the Outlook recipient as a named property of the parent layer's item. It falls back to the
 * base item when there is no parent or the parent is not valid.
 */
namespace Belviren.OLKernel.ObjectLayer
{
    public class RecipientLayerByProperty : RecipientLayer
    {
        string _nameOfRecipientProperty;

        public RecipientLayerByProperty(OlAbstractLayer parent, string nameOfRecipientProperty):
            base(parent)
        {
            _nameOfRecipientProperty = nameOfRecipientProperty;
        }

        protected override object OlItem
        {
            get
            {
                if (ParentLayer == null || !ParentLayer.IsValidObj)
                    return base.OlItem;
                return ParentLayer.GetProp<object>(_nameOfRecipientProperty);
            }
        }
    }
}
