/*
 * Builds localized web links for the product from per-language tables keyed by the two language
 * codes defined here. Each public method looks up one table through GetLink, which falls back to
 * the English entry for any code without its own, so an unknown code still yields a link. The
 * support, FAQ, manuals and release-notes entries are derived from the main-page entry, while the
 * shop and license pages are complete literal addresses. The download-server constant is a plain
 * string, and the version status list address holds a {0} placeholder for string.Format to fill
 * with a version.
 */
namespace Belviren.Tools {
    using System.Collections.Generic;

    /// <summary>
    /// The tables are filled once, when the type is first used, and the code here only reads them
    /// afterwards.
    /// </summary>
    public static class UrlConstants {
        /// <summary>
        ///     "en"
        /// </summary>
        public const                   string                      LanguageEnglish       = "en";
        /// <summary>
        /// "de"
        /// </summary>
        public const                   string                      LanguageGerman        = "de";
        /// <summary>
        ///     Bayoos Downloadserver
        /// </summary>
        public const                   string                      UrlDownloadServer     = "https://download.example/files/";
        /// <summary>
        ///     GnuPG version status list
        /// </summary>
        public const                   string                      UrlGnuPgXmlVersionStates
            = "https://download.example/applinks/gnupg-statuslist.php?version={0}";

        /// <summary>
        /// This is the root of the derived tables, and the support table below reads its entries
        /// during static initialization. Static initializers run in textual order, so this field
        /// must stay declared above it; moving it lower would make type initialization fail with a
        /// TypeInitializationException.
        /// </summary>
        private static readonly Dictionary<string, string> extLinksUrlProductMainPage = new Dictionary<string, string>() {
            { LanguageEnglish, "https://www.torvalio.com" },
            { LanguageGerman, "https://www.torvalio.de" }
        };

        /// <summary>
        /// Each entry is the same-language main page plus a language-specific path, so changing a
        /// main-page entry moves the support, FAQ, manuals and release-notes links with it. Both
        /// language keys must exist in the main-page table, or initialization fails on the missing
        /// key.
        /// </summary>
        private static readonly Dictionary<string, string> extLinksUrlProductSupport = new Dictionary<string, string>() {
                                                                                                                              {
                                                                                                                                  LanguageEnglish,
                                                                                                                                  extLinksUrlProductMainPage[LanguageEnglish] +
                                                                                                                                  "/en/products/belviren/info/"
                                                                                                                              },
                                                                                                                              {
                                                                                                                                  LanguageGerman,
                                                                                                                                  extLinksUrlProductMainPage[LanguageGerman] +
                                                                                                                                  "/produkte/belviren/info/"
                                                                                                                              }
                                                                                                                          };

        /// <summary>
        /// Appends the faq fragment to the support page, so the link opens that page at that
        /// anchor. It depends on the support table being declared above.
        /// </summary>
        private static readonly Dictionary<string, string> extLinksUrlProductFaq = new Dictionary<string, string>() {
                                                                                                                        {
                                                                                                                            LanguageEnglish,
                                                                                                                            extLinksUrlProductSupport[LanguageEnglish] +
                                                                                                                            "#faq"
                                                                                                                        },
                                                                                                                        {
                                                                                                                            LanguageGerman,
                                                                                                                            extLinksUrlProductSupport[LanguageGerman] +
                                                                                                                            "#faq"
                                                                                                                        }
                                                                                                                    };

        /// <summary>
        /// Follows the same pattern with the manuals fragment: for "de" the result is the German
        /// main page, then the German info path, then that fragment.
        /// </summary>
        private static readonly  Dictionary<string, string> extLinksUrlProductManuals = new Dictionary<string, string>() {
                                                                                                                               {
                                                                                                                                   LanguageEnglish,
                                                                                                                                   extLinksUrlProductSupport[LanguageEnglish] +
                                                                                                                                   "#manuals"
                                                                                                                               },
                                                                                                                               {
                                                                                                                                   LanguageGerman,
                                                                                                                                   extLinksUrlProductSupport[LanguageGerman] +
                                                                                                                                   "#manuals"
                                                                                                                               }
                                                                                                                           };

        /// <summary>
        /// Uses the same support page with its own fragment, so all four derived links share one
        /// page and differ only after the hash sign.
        /// </summary>
        private static readonly Dictionary<string, string> extLinksUrlReleaseNotes = new Dictionary<string, string>() {
                                                                                                                           {
                                                                                                                               LanguageEnglish,
                                                                                                                               extLinksUrlProductSupport[LanguageEnglish] +
                                                                                                                               "#releaseNotes"
                                                                                                                           },
                                                                                                                           {
                                                                                                                               LanguageGerman,
                                                                                                                               extLinksUrlProductSupport[LanguageGerman] +
                                                                                                                               "#releaseNotes"
                                                                                                                           }
                                                                                                                       };

        /// <summary>
        /// These are complete literal addresses, not built from the main-page table, so a change of
        /// host or path there has to be repeated here by hand.
        /// </summary>
        private static readonly Dictionary<string, string> extLinksUrlProductShop = new Dictionary<string, string>() {
                                                                                                                          {
                                                                                                                              LanguageEnglish,
                                                                                                                              "https://www.torvalio.com/products/belviren/pricing/"
                                                                                                                          },
                                                                                                                          {
                                                                                                                              LanguageGerman,
                                                                                                                              "https://www.torvalio.de/produkte/belviren/preise/"
                                                                                                                          }
                                                                                                                      };

        /// <summary>
        /// Also literal, although it points at the same info page as the support table, with an
        /// upgrade fragment. Edits to the support path do not reach it.
        /// </summary>
        private static readonly Dictionary<string, string> lmsPage = new Dictionary<string, string>() {
                                                                                                           {
                                                                                                               LanguageEnglish,
                                                                                                               "https://www.torvalio.com/en/products/belviren/info/#upgrade"
                                                                                                           },
                                                                                                           {
                                                                                                               LanguageGerman,
                                                                                                               "https://www.torvalio.de/produkte/belviren/info/#upgrade"
                                                                                                           }
                                                                                                       };

        /// <summary>
        /// Returns the localized main page. Every Url method below is a thin wrapper that only
        /// picks its table and delegates to GetLink.
        /// </summary>
        public static string UrlProductMainPage(string languageId)
            => GetLink(extLinksUrlProductMainPage, languageId);

        /// <summary>
        /// Returns the support page for the language, or the English one when the code is unknown.
        /// </summary>
        public static string UrlProductSupport(string languageId)
            => GetLink(extLinksUrlProductSupport, languageId);

        /// <summary>
        /// For example, "de" yields the German main page, the German info path and the faq
        /// fragment, while "fr" has no entry and yields the English FAQ link.
        /// </summary>
        public static string UrlProductFaq(string languageId)
            => GetLink(extLinksUrlProductFaq, languageId);

        /// <summary>
        /// Returns the manuals link, resolved the same way and with the same English fallback.
        /// </summary>
        public static string UrlProductManuals(string languageId)
            => GetLink(extLinksUrlProductManuals, languageId);

        /// <summary>
        /// Returns the release-notes link from extLinksUrlReleaseNotes, with the English fallback.
        /// </summary>
        public static string UrlProductReleaseNotes(string languageId)
            => GetLink(extLinksUrlReleaseNotes, languageId);

        /// <summary>
        /// Returns the shop link, whose address does not follow the main-page table, unlike the
        /// support-based links.
        /// </summary>
        public static string UrlProductShop(string languageId)
            => GetLink(extLinksUrlProductShop, languageId);

        /// <summary>
        /// Returns the license management link, taken from the upgrade-fragment table lmsPage.
        /// </summary>
        public static string UrlLicenseManagement(string languageId) => GetLink(lmsPage, languageId);

        /// <summary>
        /// Shared lookup. Every table must hold an English entry, because that entry is the
        /// fallback for all other codes.
        /// </summary>
        private static string GetLink(Dictionary<string, string> urlDic, string languageId) {
            // The dictionaries use the default comparer, which is ordinal and case-sensitive, so
            // "EN" or "en-US" miss and fall through to English. A null languageId makes
            // TryGetValue throw ArgumentNullException.
            if (!urlDic.TryGetValue(languageId, out var url)) {
                // This uses the indexer, not TryGetValue, so a table without an English entry
                // would throw KeyNotFoundException here rather than return null.
                return urlDic[UrlConstants.LanguageEnglish];
            }

            // Reached only on an exact key match such as "de".
            return url;
        }
    }
}
