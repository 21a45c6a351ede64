namespace Belviren.OLKernel.ObjectLayer
{
    /// <summary>
    /// The account of the layer is defined by the property and not the account.
    /// </summary>
    public class AccountLayerByProperty : AccountLayer
    {
        public AccountLayerByProperty(OlAbstractLayer parent, string accountPropertyToUse) : base(parent, accountPropertyToUse)
        {
        }

        protected override object OlItem
        {
            get
            {
                if (ParentLayer == null || !ParentLayer.IsValidObj) return base.OlItem;

                if (string.IsNullOrEmpty(UniqueId)) return base.OlItem;


                return ParentLayer.GetProp<object>(UniqueId);
            }
        }
    }
}
