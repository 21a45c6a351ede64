/*
 * Keeps a dictionary of ResolvedRecipient entries keyed by each recipient's UniqueId and syncs it
 * with the current recipient list. UpdateRecipients fills the dictionary; the other methods then
 * resolve, reset, override or query those entries and combine their key states. GPG groups are
 * fetched lazily and cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belviren.GPG;
using Belviren.Tools;
using Belviren.OLKernel;

namespace Belviren.OLCryptoEngine.SendOptionsProcessing
{
	public class RecipientResolver
	{
		private Dictionary<string,List<string>> gpgGroups = null;
		private ResolvedRecipientDict recepients = new ResolvedRecipientDict();

		public RecipientResolver()
		{
		}

		internal Dictionary<string, List<string>> GpgGruppen
		{
			get
			{
				// Loaded on first access; a null result is not cached, so the next access calls
				// GnuPG again.
				return gpgGroups ?? (gpgGroups = GnuPG.GetConfiguredGroups());
			}
		}

		public ResolvedRecipientDict RecpDict
		{
			get
			{
				return recepients;
			}
		}

		/// <summary>
		/// Every existing key starts as a deletion candidate, and each incoming recipient it sees
		/// again is taken off that list. Example: dictionary {A,B}, input {B,C} gives A removed, C
		/// added, and the result {B,C}.
		/// </summary>
		internal List<string> UpdateRecipients(IEnumerable<GupRecipient> recipients, MatchingRules rules = null)
		{
			if (recipients == null)
			{
				throw new ArgumentNullException();
			}

			List<string> addrToDelete = new List<string>(RecpDict.Keys);

			foreach (GupRecipient recipient in recipients)
			{
				// Recipients with neither an address nor distribution-list status are skipped, so
				// any entry they already had gets removed below.
				if (!string.IsNullOrEmpty(recipient.EmailAddress) || recipient.IsDistributionList)
				{
					string key = recipient.UniqueId;

					if (!RecpDict.ContainsKey(key))
					{
						RecpDict.Add(key, new ResolvedRecipient(this, recipient, null, true));
					}
					else
					{
						addrToDelete.Remove(key);
					}

					// An entry is still added or kept for a recipient with an error, but
					// rule-based resolution is skipped.
					if (!recipient.RecipientError)
					{
						RecpDict[key].Resolve(ResolvedRecipient.EResolvedBy.Rule, rules, false);
					}
				}
			}

			// remove recipients marked for deletion
			foreach (string ad in addrToDelete)
			{
				RecpDict.Remove(ad);
			}

			return new List<string>(RecpDict.Keys);
		}

		internal ResolvedRecipient GetResolvedRecipient(string emailAddress)
		{
			if (string.IsNullOrEmpty(emailAddress))
			{
				return null;
			}

			// The address is trimmed and lowercased before the direct dictionary lookup.
			emailAddress = emailAddress.Trim().ToLower();
			bool validEMailAddress = GupString.IsValidEmail(emailAddress);

			ResolvedRecipient resolvedRecipient = null;
			if (RecpDict.TryGetValue(emailAddress, out resolvedRecipient))
			{
				return resolvedRecipient;
			}
			else
			{
				foreach (var recp in RecpDict.Values)
				{
					if (recp.HasChilds)
					{
						// Case is ignored only when the address is a valid email; otherwise the
						// comparison is exact. The first matching child wins, in the dictionary's
						// enumeration order.
						resolvedRecipient = recp.Childs.Find(v => string.Equals(v.EmailAddress, emailAddress, validEMailAddress ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture));
						if (resolvedRecipient != null)
						{
							return resolvedRecipient;
						}
					}
				}
			}
			return null;
		}

		internal HashSet<string> GetMailAddressesWithMissingKeys()
		{
			HashSet<string> result = new HashSet<string>();
			foreach (ResolvedRecipient recipient in RecpDict.Values)
			{
				result.UnionWith(recipient.GetMailAddressesWithMissingKeys());
			}
			return result;
		}

		public bool ResolveRecipients(ResolvedRecipient.EResolvedBy resolveType, MatchingRules matchingRules)
		{
			bool isResolved = true;
			foreach (ResolvedRecipient r in RecpDict.Values)
			{
				// Non-short-circuit &= still resolves every recipient after one fails.
				isResolved &= r.Resolve(resolveType, matchingRules, false);
			}
			return isResolved;
		}

		internal bool AllRecipientsResolved()
		{
			foreach (ResolvedRecipient r in RecpDict.Values)
			{
				if (!r.IsResolved(true))
				{
					return false;
				}
			}
			return true;
		}

		internal SendOptions.KeyStatus GetKeyStatus()
		{
			// Precedence is Missing over Ambiguous over Ok over NotRequired, and no later state
			// lowers it. Example: Available, Ambiguous, Available ends as KeysAmbiguous. An empty
			// dictionary yields KeysNotRequired.
			SendOptions.KeyStatus keyStatus = SendOptions.KeyStatus.KeysNotRequired;

			foreach (ResolvedRecipient r in RecpDict.Values)
			{
				switch (r.GetKeyState(true))
				{
					case ResolvedRecipient.KeyState.KeyAvailable:
						if (keyStatus == SendOptions.KeyStatus.KeysNotRequired)
						{
							keyStatus = SendOptions.KeyStatus.KeysOk;
						}
						break;

					case ResolvedRecipient.KeyState.KeyMissing:
						keyStatus = SendOptions.KeyStatus.KeysMissing;
						break;

					case ResolvedRecipient.KeyState.KeyAmbiguous:
						if (keyStatus != SendOptions.KeyStatus.KeysMissing)
						{
							keyStatus = SendOptions.KeyStatus.KeysAmbiguous;
						}
						break;
				}
			}
			return keyStatus;
		}

		internal int GetMissingOrAmbiguousCount()
		{
			return RecpDict.Values.Sum(r => r.GetMissingOrAmbiguousCount());
		}

		internal void UnresolveAllRecipients()
		{
			foreach (ResolvedRecipient r in RecpDict.Values)
			{
				r.ResetResolvedRecipient(false);
			}
		}

		internal void SetRecipientResolvedByUser(string emailAddress, List<string> keys)
		{
			// An empty or unknown address yields null, so nothing changes.
			SetRecipientResolvedByUser(GetResolvedRecipient(emailAddress), keys, false);
		}


		public void SetRecipientResolvedByUser(ResolvedRecipient recipient, List<string> resolvedKeys = null, bool usePersistentKeys = false)
		{
			if (recipient == null)
			{
				return;
			}

			// Persistent keys apply only when no explicit keys are passed; in that case the
			// recipient is left untouched.
			usePersistentKeys &= (resolvedKeys == null);

			if (usePersistentKeys)
			{
				return;
			}

			recipient.RemoveKeysByType(ResolvedRecipient.EResolvedBy.User);
			if (resolvedKeys == null)
			{
				// With no keys given, earlier user keys are replaced by the single NO_ENCRYPTION
				// marker.
				resolvedKeys = new List<string>(new[] { GnuPG.NO_ENCRYPTION });
			}
			recipient.SetRecipientResolved(ResolvedRecipient.EResolvedBy.User, resolvedKeys);
		}

	}
}
