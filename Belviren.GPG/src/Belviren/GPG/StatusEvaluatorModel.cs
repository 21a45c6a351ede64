/*
 * Carries raw GnuPG status output into verification evaluation, with the expected signer address
 * and whether to check it.
 */
using Belviren.GPGWrapper;
using Belviren.Tools;

namespace Belviren.GPG
{
    public class StatusEvaluatorModel
    {
        public StatusEvaluatorModel()
        {
        }

        public string RawStatusData { get; set; }

        public string ExpectedEmailAddress { get; set; }

        /// <summary>
        /// Address checking is on by default, so a good signature from an unknown or mismatched
        /// signer becomes SignElse unless this is cleared.
        /// </summary>
        public bool ValidateEmailAddress { get; set; } = true;
    }
}
