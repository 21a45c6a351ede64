/*
 * Exposes the accounts of the current Outlook session as a sequence of account layers. OlItem
 * fetches the session's Accounts collection on each call. GetAccounts turns that collection into a
 * new list of AccountLayer objects, each holding only this layer as parent plus a key from
 * BuildUniqueId. Each account therefore finds its own COM object again through this layer. Every
 * enumeration, lookup and GetAt call builds that list afresh, while Count asks Outlook separately.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belviren.Tools;
using Microsoft.Office.Interop.Outlook;

namespace Belviren.OLKernel.ObjectLayer
{

    [LayerInterface(typeof(IAccountsLayer), true)]
    public class AccountsLayer : OlAbstractLayer, IAccountsLayer, IEnumerable<IAccountLayer>, IEnumerable
    {
        public AccountsLayer()
        {
        }

        protected override object OlItem
        {
            get
            {
                // gets the accounts of the current session
                return OlTools.ExecSynchronized(() =>
                {
                    using (var session = new FensatecComAutoRelease(OlTools.Application.Session))
                    {
                        if (session.ValidComObj)
                        {
                            return (session.Item as NameSpace).Accounts;
                        }
                    }

                    // Null when the session wrapper does not hold a valid COM object.
                    return null;
                });
            }
        }

        public override void Dispose()
        {
            // Guarded so that a second Dispose call does not enumerate the accounts again.
            if (!IsDisposed)
            {
                foreach (var acc in this)
                {
                    if (acc is System.IDisposable)
                        (acc as System.IDisposable).Dispose();
                }
            }

            base.Dispose();
        }

        public int Count => GetProp<int>("Count");

        private IEnumerable<IAccountLayer> GetAccounts()
        {
            return OlTools.ExecSynchronized(() =>
            {
                var list = new List<IAccountLayer>();
                using (var accounts = new FensatecComAutoRelease(OlItem))
                {
                    if (accounts.ValidComObj)
                    {
                        var acc = accounts.Item as Accounts;
                        for (int i = 1; i <= acc.Count; i++)
                        {
                            var account = acc[i];
                            // The Account is released here once its key is read; the new layer
                            // keeps only the key.
                            using (new FensatecComAutoRelease(account))
                            {
                                list.Add(new AccountLayer(this, AccountLayer.BuildUniqueId(account)));
                            }
                        }
                    }
                }

                return list;
            });
        }

        IEnumerable<IAccountLayer> IAccountsLayer.Accounts => GetAccounts();

        public IAccountLayer FindAccount(string emailAddress)
        {
            // Both sides are lowercased for a case-insensitive match, so emailAddress must not be
            // null; an account with no resolvable address yields "", so FindAccount("") can match
            // it.
            emailAddress = emailAddress.ToLower();
            return this.FirstOrDefault(a => a.GetEmailFromAccount().ToLower() == emailAddress);
        }

        public IAccountLayer FindAccountStoreId(string storeId)
        {
            return this.FirstOrDefault((a) =>
            {
                using (var store = new FensatecComAutoRelease(a.DeliveryStore))
                {
                    // Exact, case-sensitive comparison of the delivery store's StoreID; the store
                    // is released after the comparison.
                    return (store.Item as Store).StoreID == storeId;
                }
            });
        }

        public IAccountLayer GetAt(int idx)
        {
            // The bounds come from a separate Count read, e.g. with Count 3, idx 3 returns null
            // and idx 0 returns the first account of a fresh enumeration.
            if (idx >= 0 && idx < Count)
            {
                return this.ElementAtOrDefault(idx);
            }

            return null;
        }

        public bool HaveAccount(string emailAddress)
        {
            return FindAccount(emailAddress) != null;
        }


        #region IEnumerable

        public IEnumerator<IAccountLayer> GetEnumerator()
        {
            return GetAccounts().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        
        IEnumerator<IAccountLayer> IEnumerable<IAccountLayer>.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

    }
}
