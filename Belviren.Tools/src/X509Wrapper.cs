/*
 * Looks up a certificate in the personal store by its hash and checks that it is usable: within
 * its validity period and holding a private key. FindCertificate must succeed before Validate,
 * which reads the field it sets. Both methods turn any failure into a settings exception, and
 * Dispose releases the certificate that was found.
 */
namespace Belviren.Tools {
    using System;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    ///     Wraps the X509 Certificate for easy manipulation
    /// </summary>
    public class X509Wrapper : IX509Wrapper, IDisposable {
        /// <summary>
        ///     The certificate
        /// </summary>
        private X509Certificate2 cert;

        /// <summary>
        ///     Finds the certificate from the store.
        /// </summary>
        /// <param name="hashCode">The hash code.</param>
        /// <param name="location">The store location.</param>
        /// <exception cref="Alrivia.Registry.OutlookSettingsException">Certificate with given hash not found in certificate store.</exception>
        public void FindCertificate(byte[] hashCode, StoreLocation location) {
            // Declared outside the try so that finally can close the store even when the
            // constructor or Open throws.
            X509Store store = null;
            try {
                store = new X509Store(StoreName.My, location);
                // OpenExistingOnly makes a missing store fail instead of being created, and that
                // failure lands in the catch below.
                store.Open(OpenFlags.OpenExistingOnly);

                X509Certificate2 found = null;
                foreach (var certificate in store.Certificates) {
                    // The first certificate whose hash bytes equal hashCode wins, every other one
                    // is disposed, and finally still closes the store on the return below.
                    if (found == null && HashEquals(certificate.GetCertHash(), hashCode)) {
                        found = certificate;
                    } else {
                        certificate.Dispose();
                    }
                }

                if (found != null) {
                    this.cert = found;
                    return;
                }
            } catch (Exception ex) {
                throw new OutlookSettingsException("Lookup certificate failed. " + ex.StackTrace);
            } finally {
                store?.Close();
            }

            // Reached only when the loop ends without a match.
            throw new OutlookSettingsException("Certificate with given hash not found in certificate store.");
        }

        /// <summary>
        ///     Validates the certificate
        /// </summary>
        /// <returns></returns>
        public X509ValidationResult Validate() {
            try {
                // Expiry is checked first, then the start date, then the private key, and the
                // first failing check decides the result.
                if (this.cert.NotAfter.CompareTo(DateTime.Now) < 0) {
                    return X509ValidationResult.Expired;
                }

                if (this.cert.NotBefore.CompareTo(DateTime.Now) > 0) {
                    return X509ValidationResult.NotYetValid;
                }

                if (!this.cert.HasPrivateKey) {
                    return X509ValidationResult.NoPrivateKey;
                }

                return X509ValidationResult.Valid;
            } catch (Exception ex) {
                throw new OutlookSettingsException("Certificate validation failed. " + ex.StackTrace);
            }
        }

        /// <inheritdoc />
        /// <summary>
        ///     Disposes the certificate
        /// </summary>
        public void Dispose() {
            this.cert?.Dispose();
        }

        /// <summary>
        /// Two null arrays count as equal and a single null as unequal; otherwise lengths and every
        /// byte must match.
        /// </summary>
        private static bool HashEquals(byte[] left, byte[] right) {
            if (left == null || right == null) {
                return left == right;
            }

            return left.SequenceEqual(right);
        }
    }
}
