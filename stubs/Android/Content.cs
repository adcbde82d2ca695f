// Stand-in for Android.Content: contexts, the content resolver that routes content:// URIs to the
// app's providers, content values and batch operations, URI matching and the cursor loader.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Database;

namespace Android.Content
{
    public partial class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity";
        public const string NotificationService = "notification";
        public const string InputMethodService = "input_method";

        public ContentResolver ContentResolver => ContentResolver.Instance;

        public Res.AssetManager Assets => new Res.AssetManager();

        public string PackageName => Application.PackageName;

        public string GetString(int resId) { return Resources.GetString(resId); }

        public PM.PackageManager PackageManager => new PM.PackageManager();

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case NotificationService: return NotificationManager.Instance;
                case ActivityService: return ActivityManager.Instance;
                case InputMethodService: return Views.InputMethods.InputMethodManager.Instance;
                // Any other name gives null here, even services Android does provide, such as the
                // connectivity or clipboard service.
                default: return null;
            }
        }

        public Java.IO.File GetDatabasePath(string name)
        {
            return new Java.IO.File(Path.Combine(Application.DataDir, "databases", name));
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ContentProviderAttribute : Attribute
    {
        public ContentProviderAttribute(string[] authorities) { Authorities = authorities; }
        public string[] Authorities { get; }
        public string ReadPermission { get; set; }
        public string WritePermission { get; set; }
        public bool Exported { get; set; }
    }

    public abstract class ContentProvider : Java.Lang.Object
    {
        public Context Context { get; internal set; }
        public abstract bool OnCreate();
        public abstract ICursor Query(Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder);
        public abstract Net.Uri Insert(Net.Uri uri, ContentValues values);
        public abstract int Update(Net.Uri uri, ContentValues values, string selection, string[] selectionArgs);
        public abstract int Delete(Net.Uri uri, string selection, string[] selectionArgs);
        public abstract string GetType(Net.Uri uri);
    }

    public class ContentResolver : Java.Lang.Object
    {
        public const string CursorDirBaseType = "vnd.android.cursor.dir";
        public const string CursorItemBaseType = "vnd.android.cursor.item";

        internal static readonly ContentResolver Instance = new ContentResolver();
        internal readonly Dictionary<string, ContentProvider> Providers = new Dictionary<string, ContentProvider>();

        ContentProvider ProviderFor(Net.Uri uri)
        {
            lock (Providers)
            {
                // Every resolver call throws here for a non-content scheme or an unknown
                // authority. Android's Query and GetType give null in that case, and only its
                // Insert, Update and Delete throw.
                if (uri.Scheme != "content" || !Providers.TryGetValue(uri.Authority, out var provider))
                    throw new ArgumentException("Unknown URL " + uri);
                return provider;
            }
        }

        public ICursor Query(Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            return ProviderFor(uri).Query(uri, projection, selection, selectionArgs, sortOrder);
        }

        public Net.Uri Insert(Net.Uri uri, ContentValues values) { return ProviderFor(uri).Insert(uri, values); }

        public int Update(Net.Uri uri, ContentValues values, string where, string[] selectionArgs)
        {
            return ProviderFor(uri).Update(uri, values, where, selectionArgs);
        }

        public int Delete(Net.Uri uri, string where, string[] selectionArgs) { return ProviderFor(uri).Delete(uri, where, selectionArgs); }

        public string GetType(Net.Uri uri) { return ProviderFor(uri).GetType(uri); }

        // No observers are registered by the app, so there is no one to tell.
        public void NotifyChange(Net.Uri uri, Database.ContentObserver observer) { }

        public ContentProviderResult[] ApplyBatch(string authority, IList<ContentProviderOperation> operations)
        {
            // The authority argument is not used. Each operation runs as an insert against the
            // provider of its own URI, whereas Android applies the whole batch on the provider the
            // authority names.
            return operations.Select(operation => new ContentProviderResult(Insert(operation.Uri, operation.Values))).ToArray();
        }
    }

    public class ContentProviderResult : Java.Lang.Object
    {
        public ContentProviderResult(Net.Uri uri) { Uri = uri; }
        public Net.Uri Uri { get; }
    }

    // Only inserts are queued by the app.
    public class ContentProviderOperation : Java.Lang.Object
    {
        internal Net.Uri Uri;
        internal ContentValues Values;

        public static Builder NewInsert(Net.Uri uri) { return new Builder(new ContentProviderOperation { Uri = uri }); }

        public class Builder : Java.Lang.Object
        {
            readonly ContentProviderOperation operation;
            internal Builder(ContentProviderOperation operation) { this.operation = operation; }
            public Builder WithValues(ContentValues values) { operation.Values = values; return this; }
            public ContentProviderOperation Build() { return operation; }
        }
    }

    public class ContentValues : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public void Put(string key, string value) { Values[key] = value; }
        public void Put(string key, int value) { Values[key] = value; }
        public void Put(string key, long value) { Values[key] = value; }
        public void Put(string key, bool value) { Values[key] = value; }
        public void Put(string key, double value) { Values[key] = value; }
    }

    public static class ContentUris
    {
        public static Net.Uri WithAppendedId(Net.Uri contentUri, long id)
        {
            return Net.Uri.WithAppendedPath(contentUri, id.ToString());
        }
    }

    // Matches authority/path patterns where # stands for a number segment and * for any segment.
    public class UriMatcher : Java.Lang.Object
    {
        public const int NoMatch = -1;
        readonly int rootCode;
        readonly List<(string Authority, string[] Segments, int Code)> patterns = new List<(string, string[], int)>();

        public UriMatcher(int code) { rootCode = code; }

        public void AddURI(string authority, string path, int code)
        {
            patterns.Add((authority, (path ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries), code));
        }

        public int Match(Net.Uri uri)
        {
            var segments = uri.PathSegments;
            foreach (var pattern in patterns)
            {
                if (pattern.Authority == uri.Authority && pattern.Segments.Length == segments.Length &&
                    pattern.Segments.Zip(segments, (p, s) => p == s || p == "*" || (p == "#" && s.All(char.IsDigit))).All(m => m))
                    return pattern.Code;
            }
            // A URI with no path and an authority that some pattern uses gives the root code here.
            // Android gives the root code only to a URI with neither authority nor path, and
            // NoMatch to this case.
            return segments.Length == 0 && patterns.Any(p => p.Authority == uri.Authority) ? rootCode : NoMatch;
        }
    }

    public class CursorLoader : Java.Lang.Object
    {
        readonly Context context;
        readonly Net.Uri uri;
        readonly string[] projection, selectionArgs;
        readonly string selection, sortOrder;

        public CursorLoader(Context context, Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            this.context = context;
            this.uri = uri;
            this.projection = projection;
            this.selection = selection;
            this.selectionArgs = selectionArgs;
            this.sortOrder = sortOrder;
        }

        public Java.Lang.Object LoadInBackground()
        {
            return (Java.Lang.Object)context.ContentResolver.Query(uri, projection, selection, selectionArgs, sortOrder);
        }
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent() { }
        public Intent(Context packageContext, Type type) { Component = type; }
        public Intent(string action, Net.Uri uri) { Action = action; Data = uri; }

        public Type Component { get; set; }
        public string Action { get; }
        public Net.Uri Data { get; }
        public ActivityFlags Flags { get; private set; }

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent PutExtra(string name, int value) { extras[name] = value; return this; }
        public int GetIntExtra(string name, int defaultValue) { return extras.TryGetValue(name, out var value) ? (int)value : defaultValue; }

        public override string ToString() { return $"Intent {{ act={Action} dat={Data} cmp={Component?.FullName} }}"; }
    }

    public interface IDialogInterface { void Dismiss(); }

    public interface IDialogInterfaceOnDismissListener { void OnDismiss(IDialogInterface dialog); }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    // Only the app's own package is installed, so only it has a launch intent.
    public class PackageManager : Java.Lang.Object
    {
        public Intent GetLaunchIntentForPackage(string packageName)
        {
            if (packageName != Application.PackageName) return null;
            var main = Application.MainLauncher;
            return main == null ? null : new Intent(Application.Instance, main);
        }
    }
}

namespace Android.Content.Res
{
    // Reads the app's Assets folder as the build copies it beside the program.
    public class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName)
        {
            // A missing asset throws .NET's FileNotFoundException here, where Android throws
            // Java's FileNotFoundException.
            return File.OpenRead(Path.Combine(Application.AssetsDir, fileName));
        }
    }
}
