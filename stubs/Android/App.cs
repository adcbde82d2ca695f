// Stand-in for Android.App: the application (its data folder, package, assets, providers and
// resources, set up at start as Android does from the manifest) and the activity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public partial class Application : Context
    {
        public static readonly Application Instance = new Application();

        public static string DataDir { get; private set; }
        public static string PackageName { get; private set; }
        public static string AssetsDir => Path.Combine(AppContext.BaseDirectory, "Assets");
        public static Type ResourceClass { get; private set; }
        public static Type MainLauncher => AppAssemblies.SelectMany(a => a.GetTypes())
            .FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
        internal static readonly List<Assembly> AppAssemblies = new List<Assembly>();

        // Boots the app as Android does: the manifest's package, the app's resource designer,
        // then each [ContentProvider] created and OnCreate'd. The calling thread becomes the main thread.
        public static void Start(string dataDir)
        {
            Looper.PrepareMainLooper();
            DataDir = dataDir;
            Directory.CreateDirectory(dataDir);
            var manifest = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
            // Without AndroidManifest.xml beside the program, PackageName keeps its earlier value,
            // null on a first start, whereas on Android every app has the package its manifest
            // declares.
            if (File.Exists(manifest))
                PackageName = XDocument.Load(manifest).Root.Attribute("package")?.Value;
            AppAssemblies.Clear();
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                Assembly assembly;
                try { assembly = Assembly.LoadFrom(file); } catch (BadImageFormatException) { continue; }
                if (assembly.GetReferencedAssemblies().Any(a => a.Name == typeof(Application).Assembly.GetName().Name))
                    AppAssemblies.Add(assembly);
            }
            var designer = AppAssemblies.SelectMany(a => a.GetCustomAttributes<ResourceDesignerAttribute>().Where(d => d.IsApplication)
                .Select(d => a.GetType(d.FullName))).FirstOrDefault();
            if (designer != null)
            {
                ResourceClass = designer;
                ResourceIdManager.UpdateIdValues();
            }
            var resolver = ContentResolver.Instance;
            lock (resolver.Providers) resolver.Providers.Clear();
            foreach (var type in AppAssemblies.SelectMany(a => a.GetTypes()))
            {
                var attribute = type.GetCustomAttribute<ContentProviderAttribute>();
                if (attribute == null) continue;
                var provider = (ContentProvider)Activator.CreateInstance(type);
                provider.Context = Instance;
                lock (resolver.Providers)
                    foreach (var authority in attribute.Authorities) resolver.Providers[authority] = provider;
                provider.OnCreate();
            }
        }
    }

}
