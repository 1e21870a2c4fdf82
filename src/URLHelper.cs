/*
 * Separates a URL's query string, either dropping it or parsing it into a name-to-value
 * dictionary.
 */
using System.Collections.Generic;
using System.Web;

public static class URLHelper
{
    public static string RemoveQueryFromURL(string url)
    {
        return url.Split('?')[0];
    }

    /// <summary>The query's values by name, decoded.</summary>
    public static Dictionary<string, string> QueryFromURLToDict(string url)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        int start = url.IndexOf('?');
        if (start >= 0)
        {
            // The fragment after '#' is dropped before parsing. For example, 'a?x=1&y=%20b#top'
            // yields x='1' and y=' b'.
            var query = HttpUtility.ParseQueryString(url.Substring(start + 1).Split('#')[0]);
            foreach (string key in query)
            {
                // A value given without a name comes back under a null key, which is skipped.
                if (key != null)
                {
                    dict[key] = query[key];
                }
            }
        }
        return dict;
    }
}
