/*
 * Holds one mail recipient and the keys chosen to encrypt to it, forming a tree in which a
 * distribution list owns one child per member. Resolve tries sources in rising priority: the
 * address itself (Direct), then a GnuPG group entry (Groups), then matching rules (Rule). If
 * neither this node nor all its children end up with a usable key, it asks the user through the
 * RecipientResolver. Each source acts only while the current ResolvedBy does not outrank it and
 * the caller's maximum allows it, and a group or rule that no longer applies triggers a full reset
 * and re-run. GetKeyState, the missing counts and GetDisplayKey then read the collected
 * KeyResolveInfo entries, and they look into children only when this node has no keys of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belviren.GPG;
using Belviren.Tools;

namespace Belviren.OLCryptoEngine.SendOptionsProcessing
{
    public class ResolvedRecipient
    {
        /// <summary>
        /// Marker that the single-key setter rejects: any key string containing it is not stored.
        /// </summary>
        internal const string cNoKey = "RESOLVED_NOKEY";
        #region Types
        /// <summary>
        /// Order matters, because the resolve steps compare values with &lt; and &gt;, so a later
        /// member outranks an earlier one; All is used here as a filter value for
        /// GetKeyResolveInfoByType.
        /// </summary>
        public enum EResolvedBy
        {
            NotResolved,
            Direct,
            Groups,
            Rule,
            User,
            All
        }

        /// <summary>
        /// Flags, so GetKeyState can OR together the states of all children and then test each bit.
        /// </summary>
        [Flags]
        public enum KeyState
        {
            UnknownState    = 0,
            KeyAvailable    = 1,
            KeyAmbiguous    = 2,
            KeyMissing      = 4,
            KeyChanged      = 8
        }

        #endregion

        /// <summary>
        /// Supplies the GnuPG group table and the user prompt; every child node of the tree gets
        /// the same instance.
        /// </summary>
        private RecipientResolver                  _recipientResolver;
        /// <summary>
        /// Keys collected for this node only, each tagged with the source that supplied it;
        /// children keep their own lists.
        /// </summary>
        private List<KeyResolveInfo>               _encryptToKeys = new List<KeyResolveInfo>();
        /// <summary>
        /// Source that last supplied a used key, or NotResolved; the resolve steps compare it to
        /// skip sources it already outranks.
        /// </summary>
        private ResolvedRecipient.EResolvedBy      _resolvedBy = ResolvedRecipient.EResolvedBy.NotResolved;

        public readonly GupRecipient              GupRecipient;
        /// <summary>
        /// One entry per distribution list member, filled by the constructor; empty for a plain
        /// address.
        /// </summary>
        public readonly List<ResolvedRecipient>   ResolvedDistributionListRecipients = new List<ResolvedRecipient>();
        /// <summary>
        /// The owning list node, which the constructor passes when it creates children.
        /// </summary>
        internal readonly ResolvedRecipient       Parent;


        #region ctor
        /// <summary>
        /// Builds the whole tree at once: each member of a list is created with expansion left on,
        /// so nested lists expand too. Passing false keeps this node childless even if it is a
        /// list.
        /// </summary>
        internal ResolvedRecipient(RecipientResolver recipientResolver, GupRecipient gupRecipient, ResolvedRecipient parent, bool expandAddressLists = true)
        {
            _recipientResolver  = recipientResolver;
            this.ResolvedBy     = EResolvedBy.NotResolved;
            this.GupRecipient   = gupRecipient;
            this.Parent         = parent;
            if (expandAddressLists)
            {
                if (gupRecipient.IsDistributionList)
                {
                    foreach (GupRecipient childs in gupRecipient.DistributionEntries)
                    {
                        this.Childs.Add(new ResolvedRecipient(recipientResolver, childs, this));
                    }
                }
            }
        }
        #endregion

        #region Operators
        /// <summary>
        /// Recipients are equal when both are null, or when both have the same ResolvedBy, the same
        /// address and the same effective key set from Keys; children affect the result only
        /// through Keys, when this node has no keys of its own.
        /// </summary>
        public static bool operator == (ResolvedRecipient a, ResolvedRecipient b)
        {
            bool same = false;

            if (((object)a == null) && ((object)b == null))
            {
                same = true;
            }
            else if (((object)a == null) != ((object)b == null))
            {
                same = false;
            }
            else
            {
                if (a.ResolvedBy != b.ResolvedBy)
                {
                    same = false;
                }
                else
                {
                    if (a.GupRecipient.EmailAddress != b.GupRecipient.EmailAddress)
                    {
                        same = false;
                    }
                    else
                    {
                        same = a.Keys.SetEquals(b.Keys);
                    }
                }
            }
            return same;
        }

        /// <summary>
        /// != operator
        /// </summary>
        public static bool operator != (ResolvedRecipient a, ResolvedRecipient b)
        {
            return !(a == b);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns this node's non-empty keys of the given source, where All matches any source.
        /// Children are consulted only when this node holds no keys at all. Then a single child
        /// with no keys anywhere makes the whole result empty, so a list counts as covered only if
        /// every member has a key. Example: members holding key A and nothing gives an empty list,
        /// not [A].
        /// </summary>
        private List<KeyResolveInfo> GetKeyResolveInfoByType(EResolvedBy what, bool includeChilds)
        {
            List<KeyResolveInfo> ret = new List<KeyResolveInfo>();

            if (this.EncryptToKeys.Count > 0)
            {
                foreach (KeyResolveInfo ki in this.EncryptToKeys)
                {
                    if (!String.IsNullOrEmpty(ki.Key))
                    {
                        if ((what == EResolvedBy.All) || (what == ki.ResolvedBy))
                        {
                            ret.Add(ki);
                        }
                    }
                }
            }
            else if(includeChilds && this.HasChilds)
            {
                foreach (ResolvedRecipient childs in this.Childs)
                {
                    // Checks the child for any key at all before filtering it by the requested
                    // source.
                    List<KeyResolveInfo> ockupied = childs.GetKeyResolveInfoByType(EResolvedBy.All, true);
                    if (ockupied.Count == 0)
                    {
                        // ein Kind ist falsch, wir geben überhaupt nichts mehr zurück
                        return ockupied;
                    }
                    ret.AddRange(childs.GetKeyResolveInfoByType(what,true));
                }
            }
            return ret;
        }

        public List<KeyResolveInfo> EncryptToKeys { get { return _encryptToKeys; } }
        /// <summary>
        /// Returns only the keys of the highest-ranked source present, in the order User, Rule,
        /// Groups, Direct. Example: one Rule key R and two Direct keys D1 and D2 give just {R}. A
        /// node without keys returns the union of its children's keys, and here a child without
        /// keys simply adds nothing.
        /// </summary>
        public HashSet<string> Keys
        {
            get
            {
                HashSet<string> keys = new HashSet<string>();
                EResolvedBy[] resolvedBys = { EResolvedBy.User, EResolvedBy.Rule, EResolvedBy.Groups, EResolvedBy.Direct};
                foreach(ResolvedRecipient.EResolvedBy resBy in resolvedBys)
                {
                    foreach (KeyResolveInfo ki in _encryptToKeys)
                    {
                        if (ki.ResolvedBy == resBy)
                        {
                            keys.Add(ki.Key);
                        }
                    }
                    if(keys.Any()) //only 1 of resBy available, stop!
                    {
                        break;
                    }
                }
                if (keys.Any() == false) // not any keys found in this level => try with childs
                {
                    foreach (ResolvedRecipient childs in this.Childs)
                    {
                        keys.UnionWith(childs.Keys);
                    }
                }

                return keys;
            }
        }

        internal ResolvedRecipient.EResolvedBy ResolvedBy
        {
            get
            {
                return _resolvedBy;
            }
            set
            {
                _resolvedBy = value;
            }
        }
        
        public string EmailAddress
        {
            get
            {
                return this.GupRecipient.EmailAddress;
            }
        }

        /// <summary>
        /// if this is a distribution list, there are childs
        /// </summary>
        internal bool HasChilds
        {
            get
            {
                return this.ResolvedDistributionListRecipients.Count > 0;
            }
        }

        internal List<ResolvedRecipient> Childs
        {
            get
            {
                return this.ResolvedDistributionListRecipients;
            }
        }


        #endregion

        /// <summary>
        /// Walks backwards so that RemoveAt does not shift entries that are not yet visited.
        /// </summary>
        internal void RemoveKeysByType(EResolvedBy resolvedBy)
        {
            for (int i = this.EncryptToKeys.Count - 1; i > -1; i--)
            {
                if (this.EncryptToKeys[i].ResolvedBy == resolvedBy)
                {
                    this.EncryptToKeys.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Clears the keys and ResolvedBy of this node, and of the whole subtree when resetChilds
        /// is true.
        /// </summary>
        public void ResetResolvedRecipient(bool resetChilds = false)
        {
            this.EncryptToKeys.Clear();
            this.ResolvedBy = EResolvedBy.NotResolved;

            if ((resetChilds == true) && (this.HasChilds))
            {
                foreach (ResolvedRecipient child in this.Childs)
                {
                    child.ResetResolvedRecipient(resetChilds);
                }
            }
        }

        /// <summary>
        /// Adds keys on top of existing ones without clearing them first; entries may be key ids or
        /// mail addresses.
        /// </summary>
        public void SetRecipientResolved(EResolvedBy resolvedType, List<string> resolvedKeys)
        {
            SetRecipientResolved(resolvedKeys, resolvedType, false);
        }

        /// <summary>
        /// Runs the sources in priority order on this node, then the user prompt, then recurses
        /// into children only if this node is not resolved on its own. A group or rule step that
        /// finds its earlier result stale restarts the method with reEvaluate, which clears the
        /// subtree first. On that pass ResolvedBy can no longer be the stale Groups or Rule value,
        /// so neither step reports again and the recursion ends.
        /// </summary>
        public bool Resolve( EResolvedBy maxResolvedByType, MatchingRules matchingRules, bool reEvaluate = false)
        {
            if(reEvaluate)
            {
                ResetResolvedRecipient(true);
            }

            RtResolveByAddressToken(maxResolvedByType);

            bool needsReResolve;
            RtResolveByGroup(maxResolvedByType, matchingRules, out needsReResolve);
            if (needsReResolve)
            {
                return Resolve(maxResolvedByType, matchingRules, true);
            }

            bool needsReResolve1;
            RtResolveByRules(maxResolvedByType, matchingRules, out needsReResolve1);
            if (needsReResolve1)
            {
                return Resolve(maxResolvedByType, matchingRules, true);
            }

            // Asks the user only when neither this node nor every one of its children holds a
            // usable key.
            if (!this.IsResolved(true)) // we or all childs not resolved the key -> ask the user (not for tose that are already done
            {
                _recipientResolver.SetRecipientResolvedByUser(this, null, true);
            }

            // A node resolved by its own keys needs no per-member resolution.
            if (this.IsResolved(false))
                return true;

            foreach (ResolvedRecipient child in this.Childs)
            {
                child.Resolve( maxResolvedByType, matchingRules, reEvaluate);
            }
            // A list counts as resolved when all its members are, even without a key of its own.
            return this.IsResolved(true);;
        }

        /// <summary>
        /// Uses the recipient's own address as a key lookup when it is a valid address and clears
        /// existing keys first. It is skipped when a higher source already resolved the node or the
        /// caller's maximum is below Direct.
        /// </summary>
        private void RtResolveByAddressToken(EResolvedBy maxResolvedByType)
        {
            if (this.ResolvedBy > EResolvedBy.Direct)
                return;
            if (maxResolvedByType < EResolvedBy.Direct)
                return;

            if (GupString.IsValidEmail(this.GupRecipient.EmailAddress))
            {
                SetRecipientResolved(new List<string> {this.GupRecipient.EmailAddress}, EResolvedBy.Direct, true);
            }
        }
        /// <summary>
        /// Looks the address up among the GnuPG groups and, on a match, replaces all keys with
        /// those found for the group's member addresses. If the group now yields no keys while the
        /// node was resolved by Groups, the earlier group result is stale and the caller must
        /// re-resolve.
        /// </summary>
        private void RtResolveByGroup(EResolvedBy maxResolvedByType, MatchingRules matchingRules, out bool needsReResolve)
        {
            needsReResolve = false;

            if ((this.ResolvedBy > EResolvedBy.Groups)
                || (maxResolvedByType < EResolvedBy.Groups))
                return;

            foreach (KeyValuePair<string, List<string>> kv in _recipientResolver.GpgGruppen)
            {
                string mailAddress = kv.Key.ToLower();
                if (this.EmailAddress == mailAddress)
                {
                    List<string> gpgRecipients = kv.Value;
                    // das hat Priorität. Prüfen, ob die mail-Adressen aus der Gruppe einen/mehrere Keys haben.
                    List<PrimaryKey> keys;
                    // Both a successful lookup and a non-empty key list are needed; the first
                    // matching group ends the loop either way.
                    if (GnuPGKeyList.Instance().PublicKeysForEmails(gpgRecipients, out keys) && (keys.Count > 0))
                    {
                        SetRecipientResolved(keys, EResolvedBy.Groups, true);
                        break;
                    }
                    // schon mit nem gefundenen Key aufgelöst; gruppeninfo war dann falsch, wird entfernt
                    if (this.ResolvedBy == EResolvedBy.Groups)
                    {
                        needsReResolve = true;
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// Applies the matching rules for this address on top of existing keys. If the node was
        /// resolved Direct, its Direct keys are either relabelled as Rule keys (when the rules keep
        /// default keys) or dropped before the rule keys are added. If no rule matches while
        /// ResolvedBy is Rule, the earlier rule result is stale and the caller must re-resolve.
        /// </summary>
        private void RtResolveByRules(EResolvedBy maxResolvedByType, MatchingRules matchingRules, out bool needsReResolve)
        {
            needsReResolve = false;

            if ((this.ResolvedBy > EResolvedBy.Rule)
                || (maxResolvedByType < EResolvedBy.Rule))
                return;

            // A null rule set is treated the same as having no matching rule.
            MatchingRules matchingRulesForReceipt = matchingRules?.FilterByRecipient(this.GupRecipient.EmailAddress);
            if ((matchingRulesForReceipt != null) && (matchingRulesForReceipt.Any()))
            {
                if (ResolvedBy == EResolvedBy.Direct)
                {
                    if (matchingRulesForReceipt.KeepDefaultKeys())
                    {
                        //RULES: KEEP BY DEFAULT-KEYS, SO THIS IS NOW NOT EXPLIZIT! 
                        foreach (KeyResolveInfo ki in this.EncryptToKeys)
                        {
                            if (ki.ResolvedBy == EResolvedBy.Direct)
                            {
                                // Relabelling makes these keys rank as Rule in Keys, GetKeyState
                                // and GetDisplayKey, so several of them no longer count as
                                // ambiguous.
                                ki.ResolvedBy = EResolvedBy.Rule;
                            }
                        }
                    }
                    else
                    {
                        RemoveKeysByType(EResolvedBy.Direct);
                    }
                }
                List<string> ruleKeys = matchingRulesForReceipt.GetKeys().ToList();
                // Added without clearing, so relabelled keys stay next to the rule keys.
                this.SetRecipientResolved(ruleKeys, EResolvedBy.Rule, false);
            }
            else //no matching rule here
            {
                // Hmm. No matching Rules found. Did we resolve byRule earlier and have now to reset? 
                if (ResolvedBy == EResolvedBy.Rule)
                {
                    // used a Rule, now there is no such Rule anymore
                    needsReResolve = true;
                }
            }
        }

        /// <summary>
        /// True when this node has a source and GetKeyState reports KeyAvailable, or, with
        /// includeChilds, when it has members and all of them are resolved.
        /// </summary>
        internal bool IsResolved(bool includeChilds = true)
        {
            if ((this.ResolvedBy != EResolvedBy.NotResolved) && (this.GetKeyState(true) == KeyState.KeyAvailable))
            {
                return true;
            }

            if (includeChilds && this.HasChilds)
            {
                if (this.AreChildsResolved())
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Every member must be resolved recursively; IsResolved calls this only when members
        /// exist.
        /// </summary>
        internal bool AreChildsResolved()
        {
            foreach (ResolvedRecipient child in this.Childs)
            {
                if (!child.IsResolved(true)) // child not resolved OR missing keys (child.ResulvedBy == EResolvedBy.NotResolved)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Turns each entry into public keys usable for encryption: valid mail addresses are looked
        /// up by address, other non-empty strings as key ids. The first entry that finds nothing
        /// clears all keys of this node and stops, so one unknown entry discards the others.
        /// </summary>
        private void SetRecipientResolved(IEnumerable<string> resolvedKeys, EResolvedBy resolvedBy, bool resetRecipientsKeys)
        {
            if (resetRecipientsKeys)
            {
                // use adress token IF no keys were priorly added by other EResolvedBy-service (esp. Groups!)
                this.ResetResolvedRecipient(false);
            }

            bool keyUsed = false;
            foreach (string key in resolvedKeys)
            {
                // An explicit User choice of Strings.cNoKey ends here with no keys while still
                // marking the node as resolved by User.
                if ((resolvedBy == EResolvedBy.User) && (key == Strings.cNoKey))
                {
                    this.ResetResolvedRecipient(false);
                    this.ResolvedBy = resolvedBy;
                    return;
                }
                List<PrimaryKey> primaryKeys = null;
                bool isEmailAddress = GupString.IsValidEmail(key);
                if (isEmailAddress)
                {
                    primaryKeys = GnuPGKeyList.Instance().PublicKeysForOneEmail(key, GnuPGKeyCacheObject.EKeyUsage.Encryption);
                }
                else if (!String.IsNullOrEmpty(key)) // do not try to resolve by a empty id!
                {
                    primaryKeys = GnuPGKeyList.Instance().PublicKeys(key, GnuPGKeyCacheObject.EKeyUsage.Encryption);
                }
                if ((primaryKeys != null) && (primaryKeys.Count > 0))
                {
                    EResolvedBy realKeyResolvedBy = resolvedBy;
                    //a Key may get resolved through email token. Don't count if not explizitly asked for.
                    if (isEmailAddress && (resolvedBy != EResolvedBy.Groups && resolvedBy != EResolvedBy.Rule))
                    {
                        realKeyResolvedBy = EResolvedBy.Direct;
                    }
                    keyUsed |= this.SetRecipientResolved(primaryKeys, realKeyResolvedBy, false);
                }
                else
                {
                    // The clear also resets ResolvedBy to NotResolved.
                    this.ResetResolvedRecipient(false);
                    return;
                }
                if (keyUsed)
                {
                    this.ResolvedBy = resolvedBy;
                }
            }
        }

        /// <summary>
        /// Adds the best key id of each primary key and returns whether any id was stored;
        /// ResolvedBy changes only in that case.
        /// </summary>
        private bool SetRecipientResolved(List<PrimaryKey> keys, EResolvedBy resolvedBy, bool resetRecipientsKeys)
        {
            if (resetRecipientsKeys)
            {
                this.ResetResolvedRecipient(false);
            }
            bool keyUsed = false;
            foreach (PrimaryKey pk in keys)
            {
                keyUsed |= this.SetRecipientResolved(pk.BestKeyId, resolvedBy);
            }
            if (keyUsed)
            {
                this.ResolvedBy = resolvedBy;
            }

            return keyUsed;
        }

        /// <summary>
        /// Rejects empty ids and ids containing cNoKey. An id matches an existing entry when either
        /// ends with the other, ignoring case, so a short id and a longer id ending in it share one
        /// entry, whose source is updated.
        /// </summary>
        private bool SetRecipientResolved(string key, EResolvedBy resolvedBy)
        {
            if (String.IsNullOrEmpty(key))
            {
                return false;
            }

            if(key.Contains(cNoKey))
            {
                return false;
            }

            KeyResolveInfo ki = this._encryptToKeys.Find(delegate (KeyResolveInfo o) { return ((o.Key.EndsWith(key, StringComparison.OrdinalIgnoreCase)) || (key.EndsWith(o.Key, StringComparison.OrdinalIgnoreCase))); });
            if (ki != null)
            {
                ki.ResolvedBy = resolvedBy;
            }
            else
            {
                this._encryptToKeys.Add(new KeyResolveInfo(key, resolvedBy));
            }

            return true;
        }

        /// <summary>
        /// With keys on this node, the first source present in the order User, Direct, Rule, Groups
        /// decides. User, Rule or Groups give KeyAvailable, while Direct gives KeyAvailable for one
        /// key and KeyAmbiguous for more; two Direct keys plus one Rule key give KeyAmbiguous.
        /// Without own keys it falls back to the children, where any missing member beats any
        /// ambiguous one, which beats available.
        /// </summary>
        public KeyState GetKeyState(bool resolveChilds = true)
        {
            List<KeyResolveInfo> enctoKeys = GetKeyResolveInfoByType(EResolvedBy.All, false);

            if (enctoKeys.Count != 0)
            {
                // user considerd absolute
                enctoKeys = GetKeyResolveInfoByType(EResolvedBy.User, false);
                if (enctoKeys.Count > 0)
                {
                    return KeyState.KeyAvailable;
                }

                // if there are direct (unique) keys - return the key.
                enctoKeys = GetKeyResolveInfoByType(EResolvedBy.Direct, false);
                if (enctoKeys.Count > 0 )
                {
                    if (enctoKeys.Count <= 1)
                    {
                        return KeyState.KeyAvailable;
                    }
                    else
                    {
                        return KeyState.KeyAmbiguous;
                    }
                }

                enctoKeys = GetKeyResolveInfoByType(EResolvedBy.Rule, false);
                if (enctoKeys.Count > 0)
                {
                    return KeyState.KeyAvailable;
                }

                enctoKeys = GetKeyResolveInfoByType(EResolvedBy.Groups, false);
                if (enctoKeys.Count > 0)
                {
                    return KeyState.KeyAvailable;
                }

                // resolved nothing for this key, but has childs. Try to resolve by childs
                if (HasChilds == false)
                {
                    return KeyState.KeyMissing;
                }
            }
            KeyState state = KeyState.UnknownState;

            // With resolveChilds false, a node without its own keys always comes out as
            // KeyMissing.
            if (resolveChilds) // for simple check of 1 Record, dont resolve childs to save time. Used in RecipientNameAddress
            {
                foreach (ResolvedRecipient child in Childs)
                {
                    // Children are checked with their own children included, and ORing keeps the
                    // bit of every member.
                    state |= child.GetKeyState();
                }
            }

            if ((state & KeyState.KeyMissing) == KeyState.KeyMissing)
            {
                return KeyState.KeyMissing;
            }

            if ((state & KeyState.KeyAmbiguous) == KeyState.KeyAmbiguous)
            {
                return KeyState.KeyAmbiguous;
            }
            if ((state & KeyState.KeyAvailable) == KeyState.KeyAvailable)
            {
                return KeyState.KeyAvailable;
            }

            return KeyState.KeyMissing;
        }

        /// <summary>
        /// Counts the nodes in the subtree that are missing or ambiguous, judging each only by its
        /// own keys. Example: a list without its own key whose two members are one available and
        /// one missing counts 2, the list itself and the missing member.
        /// </summary>
        public int GetMissingOrAmbiguousCount()
        {
            int missingOfThis = 0;
            KeyState state = this.GetKeyState(false);
            if (state == KeyState.KeyAmbiguous)
            {
                missingOfThis = 1;
            }
            else if (state == KeyState.KeyMissing)
            {
                missingOfThis = 1;
            }

            int missingOfChilds = 0;
            foreach (ResolvedRecipient child in this.Childs)
            {
                missingOfChilds += child.GetMissingOrAmbiguousCount();
            }

            int missing = missingOfThis + missingOfChilds;

            return missing;
        }

        /// <summary>
        /// Collects the addresses of every node whose own keys are missing, including list nodes
        /// without a key of their own; ambiguous nodes are left out, and the set merges repeated
        /// addresses.
        /// </summary>
        internal HashSet<string> GetMailAddressesWithMissingKeys()
        {
            HashSet<string> missing = new HashSet<string>();

            if (this.GetKeyState(false) == ResolvedRecipient.KeyState.KeyMissing)
            {
                missing.Add(this.EmailAddress);
            }
            foreach (ResolvedRecipient child in this.Childs)
            {
                missing.UnionWith(child.GetMailAddressesWithMissingKeys());
            }

            return missing;
        }

        /// <summary>
        /// Gathers this node's own keys into resolvedKeys in the order User, Direct, Rule, Groups
        /// and picks the first key of the highest source for display. More than one Direct key with
        /// no User key sets KeyAmbiguous and leaves the pick to Rule or Groups keys, if there are
        /// any. The picked key is then matched against all encryption public keys; if none matches,
        /// the state becomes KeyMissing although the key is still returned.
        /// </summary>
        public KeyResolveInfo GetDisplayKey(out List<KeyResolveInfo> resolvedKeys, out KeyState keyState)
        {
            resolvedKeys = new List<KeyResolveInfo>();
            keyState = KeyState.UnknownState;

            List<KeyResolveInfo> encryptToKeys;
            KeyResolveInfo encToKey = null;
            
            encryptToKeys = GetKeyResolveInfoByType(EResolvedBy.User, false);
            if (encryptToKeys.Count > 0)
            {
                resolvedKeys.AddRange(encryptToKeys);
                encToKey = encryptToKeys[0];
            }
            
            encryptToKeys = GetKeyResolveInfoByType(EResolvedBy.Direct, false);
            if (encryptToKeys.Count > 0)
            {
                resolvedKeys.AddRange(encryptToKeys);
                if (encToKey == null)
                {
                    if (encryptToKeys.Count > 1)
                    {
                        keyState = KeyState.KeyAmbiguous;
                    }
                    else
                    {
                        encToKey = encryptToKeys[0];
                    }
                }
            }
            encryptToKeys = GetKeyResolveInfoByType(EResolvedBy.Rule, false);
            if (encryptToKeys.Count > 0)
            {
                resolvedKeys.AddRange(encryptToKeys);
                if (encToKey == null)
                {
                    encToKey = encryptToKeys[0];
                }
            }

            encryptToKeys = GetKeyResolveInfoByType(EResolvedBy.Groups, false);
            if (encryptToKeys.Count > 0)
            {
                resolvedKeys.AddRange(encryptToKeys);
                if (encToKey == null)
                {
                    encToKey = encryptToKeys[0];
                }
            }

            // An ambiguity set above is kept; otherwise the state follows whether a key was
            // picked.
            if (keyState == KeyState.UnknownState)
            {
                if (encToKey == null)
                {
                    keyState = KeyState.KeyMissing;
                }
                else
                {
                    keyState = KeyState.KeyAvailable;
                }
            }

            // the find primaryKey-code is not thread safe. Hence, do it now in the GUI-part so all infos are available
            if ((encToKey != null) && (encToKey.GpgKey == null))
            {
                // The lookup runs only while GpgKey is unset, so a KeyResolveInfo that already
                // carries its key skips it.
                List<PrimaryKey> allAvailableKeys = GnuPGKeyList.Instance().PublicKeys(string.Empty, GnuPGKeyCacheObject.EKeyUsage.Encryption);
                allAvailableKeys.Sort(Key.Compare);

                string keyHash = encToKey.Key.ToUpper();
                PrimaryPublicKey primaryKey = null;
                try
                {
                    // Compares each key against a Key built from the uppercased id; an exception
                    // leaves primaryKey null, and so does a match that is not a PrimaryPublicKey.
                    primaryKey = allAvailableKeys.Find(delegate (PrimaryKey o) { return (o == new Key(keyHash));}) as PrimaryPublicKey;
                }
                catch
                {
                    // whatever
                }

                if (primaryKey == null)
                {
                    keyState = KeyState.KeyMissing;
                }
                else
                {
                    encToKey.GpgKey = primaryKey;
                }
            }
            return encToKey;
        }
        #region debug

        /// <summary>
        /// Produces one line per key of this node, joined with Strings.cNewLine.
        /// </summary>
        public string KeysToDebugString()
        {
            string ret = String.Empty;
            foreach (KeyResolveInfo key in this.EncryptToKeys)
            {
                GupString.AddCsv(ref ret, key.ToDebugString(), Strings.cNewLine);
            }
            return ret;
        }
        #endregion
    }
}
