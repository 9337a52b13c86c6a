using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QUALETRO.WebServiceHost.Utils
{
    public static class ADUtils
    {
        public static bool IsDomainUser(string name)
        {
            return name?.Split(new[]{'@'}, StringSplitOptions.RemoveEmptyEntries).Length == 2 || name?.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries).Length == 2;
        }

        public static string UserNameFragment(string name)
        {
            if (name?.Contains("@") == true)
            {
                // Split with None keeps empty parts, so '@d' gives an empty user, and 'a@b@c'
                // gives 'a'.
                return name.Split(new[] { '@' }, StringSplitOptions.None)[0];
            }

            if (name?.Contains("\\") == true)
            {
                return name.Split(new[] { '\\' }, StringSplitOptions.None)[1];
            }

            return string.Empty;
        }

        public static string DomainNameFragment(string name)
        {
            if (name?.Contains("@") == true)
            {
                return name.Split(new[] { '@' }, StringSplitOptions.None)[1];
            }

            if (name?.Contains("\\") == true)
            {
                return name.Split(new[] { '\\' }, StringSplitOptions.None)[0];
            }

            return string.Empty;
        }

        public static string ToDownLevelLogonName(string name)
        {
            var domain = DomainNameFragment(name);
            if (domain?.Contains(".") == true)
            {
                var tmp = domain.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                if (tmp.Length > 1)
                {
                    domain = tmp[0];
                }
                return domain + "\\" + UserNameFragment(name);
            }

            return string.IsNullOrEmpty(domain) ? domain : domain + "\\" + UserNameFragment(name);
        }
        

        public static string ToDistinguishedName(string name)
        {
            var parts = new List<string>(name.Split('.'));
            parts = parts.Select(x => "dc=" + x).ToList();

            return string.Join(",", parts).ToLowerInvariant();
        }

        public static string ToFQDNName(string name)
        {
            // Matching 'dc=' ignores case here, and a name without it yields an empty string.
            // 'cn=x,DC=A,dc=b' gives 'a.b'.
            if (name?.ToLowerInvariant().Contains("dc=") == true)
            {
                var parts = new List<string>(name.Substring(name.ToLowerInvariant().IndexOf("dc=")).Split(','));
                parts = parts.Select(x => x.Substring(3)).ToList();

                return string.Join(".", parts).ToLowerInvariant();
            }

            return string.Empty;
        }

        /// <summary>
        /// Same escaping as ADHelper's private copy: '(' becomes '\28' and '*' becomes '\2a'. A
        /// null argument throws.
        /// </summary>
        public static string EscapeLdapSearchFilter(string searchFilter)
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
    }
}
