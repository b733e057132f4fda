/*
 * Stand-in for the maker's licence-agreement consent server, which the installer cannot reach
 * here. It records each consent it receives as one line appended to the file named by the
 * LAMGMT_CONSENT_FILE setting (environment variable); without that setting the server is out of
 * reach and the post fails.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace LAMgmtServer
{
    public static class ConsentServer
    {
        public const string FileSetting = "LAMGMT_CONSENT_FILE";

        public static Task PostAgreementAsync(string record)
        {
            string path = Environment.GetEnvironmentVariable(FileSetting);
            if (string.IsNullOrEmpty(path))
            {
                return Task.FromException(new IOException("consent server not reachable: " + FileSetting + " is not set"));
            }
            return Task.Run(() => File.AppendAllText(path, record + Environment.NewLine));
        }
    }
}
