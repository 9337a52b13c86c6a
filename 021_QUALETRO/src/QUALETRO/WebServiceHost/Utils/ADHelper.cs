using Novell.Directory.Ldap;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using log4net;
using System.Reflection;

namespace QUALETRO.WebServiceHost.Utils
{
    public class ADHelper : IDisposable
    {
        private const int DomainPort = 389;
        private const int SecuredDomainPort = 636;
        private bool disposed;
        /// <summary>
        /// Pool with one connection per directory host, matched by Host against the domain part of
        /// the user name case-insensitively. An entry is removed only when connecting or binding
        /// fails with an LDAP error other than invalid credentials.
        /// </summary>
        private readonly List<LdapConnection> ldapConnectionList = new List<LdapConnection>();

        public ADHelper()
        {
        }

        /// <summary>
        /// Returns true and fills groups only when the bind succeeds. LDAP errors other than
        /// invalid credentials are rethrown, and every other outcome returns false with an empty
        /// list. useSSL chooses port 636 with certificate checking or plain port 389, and it only
        /// matters when a new or disconnected connection has to be opened.
        /// </summary>
        public bool Authenticate(string userName, string password, out List<string> groups, ref bool useSSL)
        {
            if (userName?.Contains("@") == true)
            {
                var userNameFragments = userName.Split(new[] { '@' }, StringSplitOptions.RemoveEmptyEntries);
                if (userNameFragments.Length == 2)
                {                 
                    LdapConnection ldapConnection = null;
                    // A fresh connection is added to the pool before it is connected. If
                    // connecting then throws a non-49 LdapException, the catch below removes it
                    // again.
                    if (!ldapConnectionList.Any(x => x?.Host?.ToLowerInvariant() == userNameFragments[1].ToLowerInvariant()))
                    {
                        ldapConnection = new LdapConnection();
                        ldapConnectionList.Add(ldapConnection);
                    }
                    else
                    {
                        ldapConnection = ldapConnectionList.FirstOrDefault(x => x?.Host?.ToLowerInvariant() == userNameFragments[1].ToLowerInvariant());
                    }

                    try
                    {
                        // A reused connection that is still connected skips straight to Bind with
                        // the new credentials.
                        if (ldapConnection is null || !ldapConnection.Connected)
                        {
                            if (useSSL)
                            {
                                ldapConnection.SecureSocketLayer = true;

                                //add handler to check and automatically add the certificate to local user store
                                ldapConnection.UserDefinedServerCertValidationDelegate += SSLHandler;

                                //connect to remote domain controller with SSL
                                //port 389 for ldap
                                //port 636 for ldaps
                                ldapConnection.Connect(userNameFragments[1], SecuredDomainPort);

                            }
                            else
                            {
                                ldapConnection.SecureSocketLayer = false;  //port 389

                                ldapConnection.Connect(userNameFragments[1], DomainPort);  
                            }
                        }

                        // Binds with the full 'user@domain' string as given, while the group
                        // search below uses only the part before '@'.
                        ldapConnection?.Bind(userName, password);

                        if (ldapConnection?.Bound == true)
                        {                            
                            // Groups are looked up on the same bound connection, with the user
                            // part used as the sAMAccountName.
                            groups = GetGroups(ldapConnection, userNameFragments[1], userNameFragments[0]);
                            return true;
                        }

                    }
                    catch (LdapException exception)
                    {
                        // 49 - invalid credentials: the connection stays in the pool
                        if (exception.ResultCode != 49)
                        {
                            // The failed connection leaves the pool and is torn down before the
                            // exception is rethrown, so the next call for that domain creates a
                            // new one.
                            ldapConnectionList.Remove(ldapConnection);
                            Finalize(ldapConnection);

                            // 113 - SSL handshake failed, 91 - connect error: not retried without SSL, so
                            // the credentials are never sent in plain text
                            throw;
                        }
                    }
                }
            }

            // Reached for a name without '@', a name that does not split into exactly two parts, a
            // connection that did not end up bound, or invalid credentials (code 49).
            groups = new List<string>();
            return false;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // The flag makes repeated Dispose calls a no-op. The list itself is not cleared.
            if (!disposed)
            {
                foreach (var ldapConnection in ldapConnectionList)
                {
                    Finalize(ldapConnection);
                }

                disposed = true;
            }
        }


        /// <summary>
        /// Calls LdapConnection's own Finalize through reflection and then suppresses the GC
        /// finalizer, so the finalizer body runs here and not again at collection time.
        /// </summary>
        private void Finalize(LdapConnection conn)
        {
            /* 
             * Workaround for the Novell.Directory.Ldap client trying to abandon all pending
             * operations on an already closed connection: the disconnection routine is bypassed
             * and the object's finalizer is invoked directly.
             */


            try
            {
                Type ldapType = typeof(LdapConnection);
                if (ldapType != null)
                {
                    // DeclaredOnly restricts the lookup to a Finalize declared by LdapConnection
                    // itself. If none is found, nothing is invoked, but the finally block still
                    // suppresses finalization.
                    var destructorMethod = ldapType.GetMethod("Finalize", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic);
                    if (destructorMethod != null)
                    {
                        destructorMethod.Invoke(conn, null);
                    }
                }
            }
            finally
            {
                // Runs even when the invoked finalizer throws, which keeps the runtime from
                // calling it a second time. The exception itself still propagates.
                GC.SuppressFinalize(conn);
            }
        }


        /// <summary>
        /// Accepts the server certificate only when the platform reported no policy errors. An
        /// accepted certificate is also copied into the current user's personal store if an equal
        /// one is not already there.
        /// </summary>
        private bool SSLHandler(X509Certificate certificate, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            if (certificate is null || sslPolicyErrors != System.Net.Security.SslPolicyErrors.None)
            {
                return false;
            }

            using (var x509Store = new X509Store(StoreLocation.CurrentUser))
            {
                var certData = certificate.GetRawCertData();
                if (certData != null)
                {
                    var cert = new X509Certificate2(certData);
                    // ReadWrite access is needed for Add. The store is opened only after the
                    // certificate bytes are known to be present.
                    x509Store.Open(OpenFlags.ReadWrite);
                    if (!x509Store.Certificates.Contains(cert))
                    {
                        x509Store.Add(cert);
                    }
                    return true;
                }
            }

            // A certificate whose raw data comes back null is rejected.
            return false;
        }

        /// <summary>
        /// Turns a dotted domain into a search base: 'Dept.Corp' becomes 'dc=dept,dc=corp'.
        /// </summary>
        private string ToDistinguishedName(string name)
        {
            var parts = new List<string>(name.Split('.'));
            parts = parts.Select(x => "dc=" + x).ToList();

            return string.Join(",", parts).ToLowerInvariant();
        }

        /// <summary>
        /// Reverses that mapping for a DN. For 'CN=Admins,OU=Groups,DC=Dept,DC=Corp' it keeps
        /// everything from the first upper-case 'DC=', splits on commas and drops each
        /// three-character prefix, giving 'dept.corp'. The value must contain 'DC=' in upper case,
        /// because IndexOf returns -1 otherwise and Substring throws.
        /// </summary>
        private string ToFQDNName(string name)
        {
            var parts = new List<string>(name.Substring(name.IndexOf("DC=")).Split(','));
            parts = parts.Select(x => x.Substring(3)).ToList();

            return string.Join(".", parts).ToLowerInvariant();
        }

        /// <summary>
        /// Walks nested membership depth-first with an explicit stack, searching each newly seen
        /// group again by its name before '@' to find the groups it belongs to. The HashSet both
        /// collects the results and stops cycles: if A is in B and B is in A, the walk ends with
        /// {A, B}. All nested searches run in the user's domain, and the order of the returned list
        /// is not guaranteed.
        /// </summary>
        private List<string> GetGroups(LdapConnection ldapConnection, string domainName, string userName)
        {
            var hashSet = new HashSet<string>();
            var directGroups = new Stack<string>(GetGroupsForUserCore(ldapConnection, domainName, userName));

            while (directGroups.Count > 0)
            {
                var directGroup = directGroups.Pop();
                if (hashSet.Add(directGroup))
                {
                    foreach (var group in GetGroupsForUserCore(ldapConnection, domainName, directGroup?.Split('@')[0]))
                    {
                        directGroups.Push(group);
                    }
                }
            }
            return hashSet.ToList();
        }

        /// <summary>
        /// Because this is an iterator, the search does not start until the result is enumerated.
        /// It searches the whole subtree under the domain root for the escaped sAMAccountName and
        /// requests only cn and memberOf, with values included.
        /// </summary>
        private IEnumerable<string> GetGroupsForUserCore(LdapConnection ldapConnection, string domainName, string userName)
        {
            var results = ldapConnection?.Search(ToDistinguishedName(domainName),
                                                LdapConnection.SCOPE_SUB,
                                                $"(sAMAccountName={EscapeLdapSearchFilter(userName)})",
                                                new[] { "cn", "memberOf" },
                                                false);
            while (results?.hasMore() == true)
            {
                LdapEntry entry;
                try
                {
                    // An entry that throws while being read is skipped, and the loop moves on to
                    // the next result.
                    entry = results.next();
                }
                catch (LdapException)
                {
                    continue;
                }

                if (entry is null)
                {
                    continue;
                }

                foreach (var group in GetGroups(entry))
                {
                    yield return group;
                }
            }
        }

        /// <summary>
        /// Replaces filter metacharacters with backslash hex escapes so the name stays a literal
        /// value inside the filter: 'a*(b)' becomes 'a\2a\28b\29'. A null argument throws.
        /// </summary>
        private string EscapeLdapSearchFilter(string searchFilter)
        {
            var escapedFilter = new StringBuilder();

            foreach (var chr in searchFilter.ToCharArray())
            {
                switch (chr)
                {
                    case '\\':
                        escapedFilter.Append("\\5c");
                        break;
                    case '*':
                        escapedFilter.Append("\\2a");
                        break;
                    case '(':
                        escapedFilter.Append("\\28");
                        break;
                    case ')':
                        escapedFilter.Append("\\29");
                        break;
                    case '\0':
                        escapedFilter.Append("\\00");
                        break;
                    case '/':
                        escapedFilter.Append("\\2f");
                        break;
                    default:
                        escapedFilter.Append(chr);
                        break;
                }
            }
            return escapedFilter.ToString();
        }

        /// <summary>
        /// Yields one 'name@domain' string per memberOf value of the entry. An entry without a
        /// memberOf attribute yields nothing, and values that do not start with 'CN=' are dropped.
        /// </summary>
        private IEnumerable<string> GetGroups(LdapEntry entry)
        {
            var groups = entry.getAttribute("memberOf");

            if (groups is null)
            {
                yield break;
            }

            var stringValueArray = groups.StringValueArray;

            for (var i = 0; i < stringValueArray.Length; i++)
            {
                var stringValue = stringValueArray[i];

                var groupResult = GetGroupFromRegex(stringValue);

                if (!string.IsNullOrEmpty(groupResult))
                {
                    yield return groupResult;
                }
            }
        }

        private string GetGroupFromRegex(string value)
        {
            var match = Regex.Match(value, "^CN=([^,]*)");

            if (!match.Success)
            {
                return null;
            }

            return match.Groups[1].Value + "@" + ToFQDNName(value);
        }
    }
}
