using System;
using System.Linq;

namespace EvteTo.Horizon.Client.Extensions;

/// <summary>
/// String rules of the client; each is safe on null.
/// </summary>
public static class StringExtensions
{
    private const string InvalidUsernameChars = "\"/\\[]:;|=,+*?<>@";

    /// <summary>
    /// An https Uri for "host", "host:port" or an http or https URL; null when there is no valid
    /// host.
    /// </summary>
    public static Uri BuildHttpsUri(this string url)
    {
        if (string.IsNullOrWhiteSpace(url))
        {
            return null;
        }

        url = url.Trim();
        if (!url.Contains("://"))
        {
            url = "https://" + url;
        }

        if (!Uri.TryCreate(url, UriKind.Absolute, out var uri)
            || (uri.Scheme != Uri.UriSchemeHttps && uri.Scheme != Uri.UriSchemeHttp)
            || string.IsNullOrEmpty(uri.Host))
        {
            return null;
        }

        return new UriBuilder(uri) { Scheme = Uri.UriSchemeHttps, Port = uri.IsDefaultPort ? -1 : uri.Port }.Uri;
    }

    public static int CompareNoCase(this string value, string other) => string.Compare(value, other, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Keeps a quarter of the text at each end and replaces the middle with '*'.
    /// </summary>
    public static string MaskMiddle(this string value)
    {
        if (value == null)
        {
            return null;
        }

        int keep = value.Length / 4;
        return value[..keep] + new string('*', value.Length - 2 * keep) + value[^keep..];
    }

    /// <summary>user@domain</summary>
    public static bool IsUserPrincipalName(this string name) => IsPair(name, '@');

    /// <summary>DOMAIN\user</summary>
    public static bool IsSAMAccountName(this string name) => IsPair(name, '\\');

    public static bool IsValidUsername(this string name) =>
        !string.IsNullOrWhiteSpace(name) && name.IndexOfAny(InvalidUsernameChars.ToCharArray()) < 0;

    public static bool ContainsDomain(this string name) => name.IsUserPrincipalName() || name.IsSAMAccountName();

    public static bool IsValidKioskUsername(this string name) =>
        name != null && (name.StartsWith("cm-", StringComparison.OrdinalIgnoreCase) || name.StartsWith("custom-", StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// 00-15-5D-0A-0B-0C gives cm-00_15_5d_0a_0b_0c.
    /// </summary>
    public static string ToKioskUserAccount(this string macAddress) =>
        macAddress == null ? null : "cm-" + macAddress.Replace('-', '_').Replace(':', '_').ToLowerInvariant();

    /// <summary>
    /// Two valid usernames joined by the separator, which stands once.
    /// </summary>
    private static bool IsPair(string name, char separator)
    {
        var parts = name?.Split(separator);
        return parts?.Length == 2 && parts.All(IsValidUsername);
    }
}
