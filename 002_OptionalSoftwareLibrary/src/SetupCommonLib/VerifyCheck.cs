using System.Security.Cryptography.X509Certificates;

namespace SetupCommonLib
{
    /// <summary>
    /// Checks that a file carries an Authenticode signature whose certificate chain is trusted.
    /// </summary>
    public static class VerifyCheck
    {
        public static bool VerifyTrustCheck(string filePath)
        {
            try
            {
                X509Certificate2 certificate = new X509Certificate2(X509Certificate.CreateFromSignedFile(filePath));
                using (X509Chain chain = new X509Chain())
                {
                    return chain.Build(certificate);
                }
            }
            catch
            {
                // Unsigned, unreadable or missing files are not trusted.
                return false;
            }
        }
    }
}
