namespace ValbeLia.Security;

/// Escaping for LDAP filters and DNs.
///
/// <see cref="Escape"/> follows RFC 4515 for filter values.  <see cref="EscapeDn"/>
/// follows RFC 4514 for DN values: the DN metacharacters (double quote, plus,
/// comma, semicolon, angle brackets, equals, backslash) are backslash-escaped,
/// as are a leading space or number sign and a trailing space.
public static class LdapFilter
{
    /// <summary>
    /// A null value throws at value.Length, and an empty one returns empty. Example: a*(b) becomes
    /// a\2a\28b\29.
    /// </summary>
    public static string Escape(string value)
    {
        var sb = new System.Text.StringBuilder(value.Length);
        foreach (var c in value)
        {
            switch (c)
            {
                case '*': sb.Append(@"\2a"); break;
                case '(': sb.Append(@"\28"); break;
                case ')': sb.Append(@"\29"); break;
                case '\\': sb.Append(@"\5c"); break;
                case '\0': sb.Append(@"\00"); break;
                default: sb.Append(c); break;
            }
        }
        return sb.ToString();
    }

    /// RFC 4514: a backslash before each special character, and NUL as \00.
    public static string EscapeDn(string value)
    {
        var sb = new System.Text.StringBuilder(value.Length);
        for (var i = 0; i < value.Length; i++)
        {
            var c = value[i];
            // Position matters only for space and #, so either one in mid-value passes through
            // unescaped. Example: "#a b " becomes "\#a b\ ", and a lone space becomes "\ ".
            bool leadTrail = (i == 0 && c is ' ' or '#') || (i == value.Length - 1 && c == ' ');
            if (leadTrail || c is '"' or '+' or ',' or ';' or '<' or '=' or '>' or '\\')
            {
                sb.Append('\\').Append(c);
            }
            else if (c == '\0')
            {
                sb.Append(@"\00");
            }
            else
            {
                sb.Append(c);
            }
        }
        return sb.ToString();
    }
}
