/*
 * Finds the Outlook account that matches an SMTP address, a store, a folder or a current-user
 * entry ID, and reads an account's address or entry ID. The lookups walk the session's 1-based
 * Accounts collection and test each account with GetEmailFromAccount, GetEntryIdForAccount or its
 * delivery store's StoreID. FindAccountForStore, GetUniqueAccountForFolder and GetAccountForFolder
 * all go through GetAccountsForStore and then GetAccountsInSameStore. Intermediate COM objects are
 * released with ReleaseComObject in finally blocks, while any account or folder handed back is
 * left unreleased for the caller. Most failures are logged and turned into null, an empty string
 * or an empty list instead of exceptions.
 */
using Belviren.Tools;
using Belviren.Tools.Extensions;
using Belviren.Tools.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Belviren.OutlookCommon
{
    public static class GupAccountsHelper
    {
        public static string GetEmailFromAccount(Outlook.Account account)
        {
            using (GupAutomaticLogger auto = new GupAutoLoggerTimeStamp())
            {
                // The null check sits outside the try, so this ArgumentNullException reaches the
                // caller instead of being swallowed by the empty catch.
                if (account == null)
                {
                    throw new ArgumentNullException( "account" );
                }

                Outlook.Recipient curUser = null;
                try
                {
                    // SmtpAddress is accepted only when it contains '@'; an empty or non-address
                    // value falls through to the current user.
                    if (account.SmtpAddress != null &&
                        account.SmtpAddress.Contains('@'))
                    {
                        auto.LogElapsedTime( "ok : SmtpAddress", GupLogger.EGupLogType.DebugBulk );
                        return account.SmtpAddress.ToLower();
                    }

                    // Kept in curUser so the finally block can release the Recipient whichever
                    // path leaves the try.
                    curUser = account.CurrentUser;

                    if (curUser != null &&
                        !string.IsNullOrEmpty( curUser.Address ) &&
                        curUser.Address.Contains('@'))
                    {
                        auto.LogElapsedTime( "ok : curUser.Address", GupLogger.EGupLogType.DebugBulk );
                        return curUser.Address.ToLower();
                    }

                    // Reached only when both sources lack an '@'; the method then falls through to
                    // the empty-string return.
                    GupLogger.LogString( "Hack failed for account (" + account.DisplayName.CryptString() + ")" );
                }
                catch
                { }
                finally
                {
                    // Also runs after both early returns, so the Recipient is released even when
                    // its address was used.
                    curUser.ReleaseComObject();
                }
            }
            return string.Empty;
        }
        
        /// <summary>
        /// Returns the Account for the SMTP address <paramref name="smtpAddress"/>
        /// Returns <see langword="null"/> (<see cref="Nothing"/>) if no account found.
        /// </summary>
        /// <param name="smtpAddress"></param>
        /// <returns></returns>
        public static Outlook.Account FindAccountForSmtp(string smtpAddress)
        {
            Outlook.Account account;
            Outlook.Accounts accounts;
            Outlook.NameSpace session;

            // Scans the session accounts and returns the first whose address equals smtpAddress
            // ignoring case, or null. Null and blank input throw before any COM call; later
            // failures are logged and yield null.
            using (GupAutomaticLogger auto = new GupAutoLoggerTimeStamp())
            {

                if (smtpAddress == null)
                {
                    throw new ArgumentNullException();
                }

                if (string.IsNullOrWhiteSpace( smtpAddress ))
                {
                    throw new ArgumentException();
                }

                session = null;
                accounts = null;

                try
                {
                    // Lower-cased because GetEmailFromAccount returns lower case, which makes the
                    // comparison case-insensitive; only the local parameter is reassigned.
                    smtpAddress = smtpAddress.ToLower();
                    session = GupOutlookCommon.Application.Session;
                    accounts = session.Accounts;

                    // Outlook collections are 1-based, so iAcc runs from 1 to Count inclusive.
                    for (int iAcc = 1; iAcc <= accounts.Count; iAcc++)
                    {
                        account = null;
                        try
                        {
                            account = accounts[iAcc];
                            if (account != null)
                            {
                                if (GetEmailFromAccount( account ) == smtpAddress)
                                {
                                    // The matched account is returned unreleased; the caller owns
                                    // it and must release it.
                                    return account;
                                }
                                // Non-matching accounts are released straight away, so only the
                                // returned account stays alive.
                                account.ReleaseComObject();
                            }

                        }
                        catch
                        {
                            // On a failure the current account is released and the exception is
                            // rethrown to the outer catch, which logs it and ends the whole scan
                            // with null.
                            account.ReleaseComObject();
                            throw;
                        }
                    }

                }
                catch (Exception ex)
                {
                    GupLogger.LogException( ex );
                }
                finally
                {
                    // Runs on every exit, including right after a matching account is returned.
                    accounts.ReleaseComObject();
                    session.ReleaseComObject();
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the accounts owning the given store
        /// </summary>
        /// <param name="store"></param>
        /// <param name="onlyFirstAccount"></param>
        /// <returns></returns>
        internal static List<Outlook.Account> GetAccountsInSameStore(Outlook.Store store, bool onlyFirstAccount)
        {
            // Collects the accounts whose delivery store has the same StoreID as store; the caller
            // owns the accounts in the returned list. The list stays empty when store is null,
            // when nothing matches or when an exception occurs.
            List<Outlook.Account> res = new List<Outlook.Account>();

            Outlook.Account curAccount;
            Outlook.Accounts accounts;

            using (GupAutomaticLogger auto = new GupAutoLoggerTimeStamp())
            {
                accounts = null;
                Outlook.NameSpace session = null;
                try
                {
                    if (store != null)
                    {
                        session = store.Session;
                        accounts = session.Accounts;
                        for (int iAccount = 1; iAccount <= accounts.Count; iAccount++)
                        {
                            curAccount = accounts[iAccount];
                            Outlook.Store accStore = null;
                            try
                            {
                                if (curAccount != null)
                                {
                                    // DeliveryStore can throw for some accounts; the error is
                                    // ignored and accStore stays null, so that account simply does
                                    // not match.
                                    try
                                    {
                                        accStore = curAccount.DeliveryStore;
                                    }
                                    catch
                                    { }
                                    // Stores are matched by StoreID string equality rather than by
                                    // wrapper reference.
                                    if (accStore != null &&
                                        accStore.StoreID == store.StoreID)
                                    {
                                        res.AddIfNotExists( curAccount );
                                        // Clearing curAccount hands ownership to res: the finally
                                        // block then has nothing of this account to release, while
                                        // non-matching accounts are still released there.
                                        curAccount = null;

                                        if (onlyFirstAccount)
                                        {
                                            // Leaving the loop through break still runs the
                                            // finally block, so accStore is released.
                                            break;
                                        }
                                    }
                                }

                            }
                            catch
                            {
                                // On an error every account already collected is released and the
                                // list emptied before rethrowing, so the outer catch leaves an
                                // empty result.
                                res.ReleaseComObject();
                                res.Clear();
                                throw;
                            }
                            finally
                            {
                                accStore.ReleaseComObject();
                                curAccount.ReleaseComObject();
                            }
                        }

                        // A miss on a store that has a display name is logged as a warning; the
                        // empty list is still returned.
                        if (res.Count == 0 &&
                            !string.IsNullOrEmpty( store.DisplayName ))
                        {
                            GupLogger.LogString( "Can't find account for store : ", GupLogger.EGupLogType.Warning );
                        }
                    }
                }
                catch (Exception ex)
                {
                    GupLogger.LogException( ex );
                }
                finally
                {
                    accounts.ReleaseComObject();
                    session.ReleaseComObject();
                }
            }

            return res;
        }

        /// <summary>
        /// Wrapper over GetAccountsInSameStore that can also report addresses. When smtps is
        /// non-null it is cleared and refilled so that smtps[i] holds the lower-cased address of
        /// result[i], or an empty string when none could be read; a null smtps skips the address
        /// reads.
        /// </summary>
        internal static List<Outlook.Account> GetAccountsForStore(Outlook.Store store, bool onlyFirstAccount, List<string> smtps)
        {
            List<Outlook.Account> resAccounts = new List<Outlook.Account>();
            using (GupAutomaticLogger auto = new GupAutoLoggerTimeStamp())
            {
                bool doGetSmtps = smtps != null;

                if (resAccounts.Count == 0)
                {
                    resAccounts = GetAccountsInSameStore( store, onlyFirstAccount );
                    if (doGetSmtps)
                    {
                        smtps.Clear();
                        foreach (Outlook.Account account in resAccounts)
                        {
                            smtps.Add( GetEmailFromAccount( account ) );
                        }
                    }
                }
            }
            return resAccounts;
        }

        /// <summary>
        /// Gets the account matching the store.
        /// </summary>
        /// <param name="store"></param>
        /// <returns></returns>
        public static Outlook.Account FindAccountForStore(Outlook.Store store)
        {
            // Returns the first account whose delivery store is store, or null; passing true stops
            // the scan at the first match. The caller owns the returned account.
            if (store == null)
            {
                throw new ArgumentNullException();
            }
            List<Outlook.Account> accounts = GetAccountsForStore( store, true, null );
            if (accounts.Count > 0)
            {
                return accounts[0];
            }
            return null;
        }
        
        /// <summary>
        /// Same lookup, with the address discarded.
        /// </summary>
        public static Outlook.Account GetUniqueAccountForFolder(Outlook.MAPIFolder folder)
        {
            return GetUniqueAccountForFolder(folder, out _);
        }

        /// <summary>
        /// Returns an account only when exactly one account delivers into the folder's store, and
        /// sets relevantEmailAddress to its address; with zero or several matches it returns null
        /// and the address stays empty. A null folder leads to a null store, an empty list and so
        /// null.
        /// </summary>
        public static Outlook.Account GetUniqueAccountForFolder(Outlook.MAPIFolder folder, out string relevantEmailAddress)
        {
            Outlook.Account res;
            Outlook.Store accStore;

            using (GupAutomaticLogger auto = new GupAutoLoggerTimeStamp())
            {
                relevantEmailAddress = string.Empty;
                accStore = null;
                try
                {
                    if (folder != null)
                    {
                        accStore = folder.Store;
                    }

                    List<string> smtpAddresses = new List<string>();
                    // Passing false here collects every match, which is what separates a unique
                    // account from an ambiguous one.
                    List<Outlook.Account> accounts = GetAccountsForStore( accStore, false, smtpAddresses );

                    if (accounts.Count == 1)
                    {
                        // The address collected with the account is preferred; GetEmailFromAccount
                        // is called again only when that entry is empty.
                        if (smtpAddresses.Count > 0 &&
                            !string.IsNullOrEmpty( smtpAddresses[0] ))
                        {
                            relevantEmailAddress = smtpAddresses[0];
                        }
                        else
                        {
                            relevantEmailAddress = GetEmailFromAccount( accounts[0] );
                        }

                        res = accounts[0];
                        return res;
                    }
                    else if (accounts.Count > 1)
                    {
                        string storeDisplayName = string.Empty;
                        try
                        {
                            if (accStore != null && !string.IsNullOrEmpty( accStore.DisplayName ))
                            {
                                storeDisplayName = accStore.DisplayName;
                            }
                        }
                        catch
                        { }
                        // The ambiguous case is logged as a warning and every matched account is
                        // released, since none is returned; a failure while reading DisplayName
                        // still leads to the log and the release.
                        GupLogger.LogStringOnce( "Multiple accounts found => returning null : store display name=" + storeDisplayName, GupLogger.EGupLogType.Warning );
                        foreach (Outlook.Account acc in accounts)
                        {
                            acc.ReleaseComObject();
                        }

                    }
                    // Reached for zero matches and for several; both give null.
                    res = null;
                    return res;

                }
                finally
                {
                    // Only the store is released; an account returned above stays alive for the
                    // caller.
                    accStore.ReleaseComObject();
                }
            }
        }


        /// <summary>
        /// Obtient l'account associé au folder / store fourni (ou null si aucun n'est trouvé)
        /// 
        /// (Remarque: dans bon nombre de cas, le Store n'a pas de lien direct avec un Account OL, 
        /// puisqu'on peut cliquer droit sur un store et indiquer "use this account for sending", ce qui va lier un Store à un nom de compte.)
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        public static Outlook.Account GetAccountForFolder(Outlook.MAPIFolder folder)
        {
            // Unlike GetUniqueAccountForFolder, takes the first account that delivers into the
            // folder's store even when several do, and returns null only when none does. The
            // caller owns the returned account; only the store is released here.
            using (GupAutomaticLogger auto = new GupAutoLoggerTimeStamp())
            {
                Outlook.Store store = null;
                try
                {
                    if (folder != null)
                    {
                        store = folder.Store;
                    }

                    List<Outlook.Account> accounts = GetAccountsForStore( store, true, null );
                    if (accounts.Count > 0)
                    {
                        return accounts[0];
                    }
                    return null;

                }
                finally
                {
                    store.ReleaseComObject();
                }
            }
        }

        /// <summary>
        /// Scans the session accounts for the one whose CurrentUser entry ID equals
        /// currentUserEntryID and returns it unreleased, or null. Null or blank input throws before
        /// any COM access.
        /// </summary>
        public static Outlook.Account FindAccountForEntryID(string currentUserEntryID)
        {
            if (currentUserEntryID == null)
            {
                throw new ArgumentNullException();
            }

            if (string.IsNullOrWhiteSpace( currentUserEntryID ))
            {
                throw new ArgumentException();
            }

            Outlook.Account res;
            Outlook.Account account;
            Outlook.Accounts accounts;
            Outlook.NameSpace session;

            using (GupAutomaticLogger auto = new GupAutoLoggerTimeStamp())
            {
                session = null;
                accounts = null;

                try
                {
                    session = GupOutlookCommon.Application.Session;
                    // A missing session or Accounts collection gives null rather than an
                    // exception; the finally block still runs.
                    if (session == null)
                    {
                        res = null;
                        return res;
                    }
                    accounts = session.Accounts;
                    if (accounts == null)
                    {
                        res = null;
                        return res;
                    }

                    for (int iAcc = 1; iAcc <= accounts.Count; iAcc++)
                    {
                        account = null;
                        try
                        {
                            account = accounts[iAcc];
                            if (account != null)
                            {
                                // Uses exact, case-sensitive equality; an account with no
                                // CurrentUser yields a null entry ID and never matches. An
                                // exception from GetEntryIdForAccount is rethrown below and ends
                                // the whole scan with null.
                                if (GupAccountsHelper.GetEntryIdForAccount( account ) == currentUserEntryID)
                                {
                                    res = account;
                                    return res;
                                }
                                account.ReleaseComObject();
                            }
                        }
                        catch
                        {
                            account.ReleaseComObject();
                            throw;
                        }
                    }

                }
                catch (Exception ex)
                {
                    GupLogger.LogException( ex );
                }
                finally
                {
                    accounts.ReleaseComObject();
                    session.ReleaseComObject();
                }
            }
            return null;
        }

        /// <summary>
        /// Uses Account.CurrentUser to infer the EntryId and returns it.
        /// Returns <see langword="null"/> (<see cref="Nothing"/>) otherwise.
        /// </summary>
        /// <param name="acc"></param>
        /// <returns></returns>
        public static string GetEntryIdForAccount(Outlook.Account acc)
        {
            // Returns the entry ID of the account's CurrentUser, or null when there is no current
            // user. Unlike GetEmailFromAccount it has no catch, so COM errors reach the caller,
            // while the Recipient is still released in finally.
            Outlook.Recipient curUser = null;

            using (GupAutomaticLogger auto = new GupAutoLoggerTimeStamp())
            {
                if (acc == null)
                {
                    throw new ArgumentNullException();
                }
                try
                {
                    curUser = acc.CurrentUser;
                    return (curUser == null) ? null : curUser.EntryID;

                }
                finally
                {
                    curUser.ReleaseComObject();
                }
            }
        }

        /// <summary>
        /// Obtain the default folder relative to the given account's store, or to the session when no account is given.
        /// </summary>
        /// <param name="acc"></param>
        /// <param name="defaultFolder"></param>
        /// <returns></returns>
        public static Outlook.MAPIFolder GetDefaultFolder(Outlook.OlDefaultFolders defaultFolder, Outlook.Account acc = null)
        {
            // Returns the default folder of the given kind from the session when acc is null, or
            // from the account's delivery store otherwise. The caller owns the returned folder,
            // and the session or store used to reach it is released here. Failures are logged and
            // give null.
            Outlook.MAPIFolder res = null;
            bool done = false;
            Outlook.NameSpace outlookSession = null;
            Outlook.Store ownerStore = null;
            try
            {
                if (acc == null)
                {
                    outlookSession = GupOutlookCommon.Application.Session;
                    res = outlookSession.GetDefaultFolder( defaultFolder );
                }
                else
                {
                    ownerStore = acc.DeliveryStore;
                    res = ownerStore.GetDefaultFolder( defaultFolder );
                }

                // done marks a folder that is handed to the caller, so the finally block must not
                // release it.
                if (res != null)
                {
                    done = true;
                }
                return res;
            }
            catch (Exception ex)
            {
                GupLogger.LogException( ex );
            }
            finally
            {
                // When no folder is handed back, whatever was obtained is released and res is
                // cleared, so the return after the catch yields null.
                if (!done)
                {
                    res.ReleaseComObject();
                    res = null;
                }
                ownerStore.ReleaseComObject();
                outlookSession.ReleaseComObject();
            }
            return res;
        }
    }
}
