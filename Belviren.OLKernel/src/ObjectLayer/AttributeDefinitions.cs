using System;
using Belviren.OLKernel.EventWrapper;
using Microsoft.Office.Interop.Outlook;
using Belviren.Tools.Logging;
using Belviren.OLKernel.ObjectLayer;
using Belviren.Tools;
using Belviren.OutlookCommon;

namespace Belviren.OLKernel.ObjectLayer
{
    /// <summary>
    /// Defnition für eine Property, die einen spezielle COM-Schnittstelle in einen eigenen
    /// Wrapper übersetzt...
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false)]
    public class LayerInterface : System.Attribute
    {
        private Type _IType;
        /// <summary>
        /// Getter für LayerInterface Type
        /// </summary>
        public Type IType
        {
            get { return _IType; }
        }

        private void SetIType(Type value)
        {
            _IType = value;
        }

        private bool _CopyFromItem;
        /// <summary>
        /// Getter für CopyFromItem
        /// </summary>
        public bool CopyFromItem
        {
            get { return _CopyFromItem; }
        }

        private void SetCopyFromItem(bool value)
        {
            _CopyFromItem = value;
        }

        public LayerInterface(Type iType, bool copyFromItem = true)
        {
            SetIType(iType);
            SetCopyFromItem(copyFromItem);
        }

    }

    /// <summary>
    /// Definition für Eigenschaften, die vom Cache ausgenommen sind.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class ExcludeFromCache : System.Attribute
    {
        public ExcludeFromCache()
        {
        }

    }


}
