/*
 * Turns an HTML fragment into well-formed XML for the reader. Named entities other than the five
 * XML ones are replaced by their characters or rejected, and void elements such as br and hr are
 * self-closed. The result is wrapped in one root element so that several top-level blocks parse as
 * a single document.
 */
using System.Text.RegularExpressions;

namespace QuareFen.Presentation.LibrariesUsed;

internal static partial class HtmlFragmentNormalizer
{
    internal const string RootElementName = "fragment";

    private static readonly IReadOnlyDictionary<string, string> HtmlOnlyEntities = new Dictionary<string, string>(StringComparer.Ordinal)
    {
        ["nbsp"] = "\u00A0",
        ["copy"] = "©",
    };

    private static readonly HashSet<string> XmlPredefinedEntities = new(StringComparer.Ordinal)
    {
        "amp", "lt", "gt", "quot", "apos",
    };

    internal static string Normalize(string fragment, string sourceName)
    {
        // Entities are resolved first so the void-element pass sees the final text; numeric
        // references such as &#169; are left for the XML parser, because the pattern skips any
        // '#'.
        var resolved = NamedEntity().Replace(fragment, match => Substitute(match, sourceName));
        // Example: "<br>" becomes "<br />" and "<hr class=\"x\">" becomes "<hr class=\"x\" />"; an
        // already closed "<br/>" or "<br />" fails the lookbehind and is left alone.
        var withVoidElementsClosed = UnclosedVoidElement().Replace(resolved, "<$1$2 />");
        return $"<{RootElementName}>{withVoidElementsClosed}</{RootElementName}>";
    }

    private static string Substitute(Match match, string sourceName)
    {
        var name = match.Groups[1].Value;
        if (XmlPredefinedEntities.Contains(name))
        {
            // The five XML entities are returned unchanged so the XML parser decodes them itself.
            return match.Value;
        }

        return HtmlOnlyEntities.TryGetValue(name, out var replacement)
            ? replacement
            : throw new LibrariesUsedFormatException(
                $"{sourceName} uses the entity &{name}; which the page cannot render.");
    }

    [GeneratedRegex(@"&(?!#)([A-Za-z][A-Za-z0-9]*);", RegexOptions.CultureInvariant)]
    private static partial Regex NamedEntity();

    [GeneratedRegex(@"<(hr|br|img|meta|input|link|area|base|col|embed|source|track|wbr)((?:\s[^>]*?)?)(?<!/)>", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)]
    private static partial Regex UnclosedVoidElement();
}
