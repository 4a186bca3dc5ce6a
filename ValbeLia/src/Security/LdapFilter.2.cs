using System.Text;

namespace ValbeLia.Security;

/// <summary>
/// RFC 4515 filter escaping for values interpolated into LDAP filters.
/// Without it a username like "*" matches every entry.
/// </summary>
public static class LdapFilter
{
    public static string Escape(string value)
    {
        // Capacity is only a starting size; each escape adds two characters.
        var sb = new StringBuilder(value.Length);
        foreach (var c in value)
        {
            switch (c)
            {
                // Each special character becomes a backslash and two hex digits, so "a*b" becomes
                // "a\2ab".
                case '\\': sb.Append("\\5c"); break;
                case '*': sb.Append("\\2a"); break;
                case '(': sb.Append("\\28"); break;
                case ')': sb.Append("\\29"); break;
                case '\0': sb.Append("\\00"); break;
                default: sb.Append(c); break;
            }
        }

        return sb.ToString();
    }
}
