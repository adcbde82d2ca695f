// Stand-in for Android.Net.Uri: content://authority/path URIs as Android parses them.
using System.Linq;

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text) { this.text = text; }

        public static Uri Parse(string uriString) { return new Uri(uriString); }

        public static Uri WithAppendedPath(Uri baseUri, string pathSegment)
        {
            return new Uri(baseUri.text.TrimEnd('/') + "/" + System.Uri.EscapeDataString(pathSegment));
        }

        public string Scheme => text.Contains(":") ? text.Substring(0, text.IndexOf(':')) : null;

        /// <summary>
        /// A URI without "://" gives an empty authority here, where Android gives null.
        /// </summary>
        public string Authority => Rest.Split('/')[0];

        public string[] PathSegments => Rest.Split('/').Skip(1).Where(s => s.Length > 0).Select(System.Uri.UnescapeDataString).ToArray();

        public string LastPathSegment => PathSegments.LastOrDefault();

        string Rest => text.Contains("://") ? text.Substring(text.IndexOf("://") + 3).Split('?', '#')[0] : "";

        public override string ToString() { return text; }
    }
}
