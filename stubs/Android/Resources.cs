// Stand-in for Android's resource system: an id maps to its type and name through the app's
// Resource class; strings come from the parts' strings.xml, layouts and menus from their XML,
// as the build copies them beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;

namespace Android
{
    // Android's own resource ids the code names.
    public static class Resource
    {
        public static class Drawable
        {
            public const int IcDelete = 0x0108001b;
            public const int IcDialogAlert = 0x01080027;
            public const int IcDialogInfo = 0x0108009b;
        }

        public static class String
        {
            public const int Cancel = 0x01040000;
            public const int Ok = 0x0104000a;
        }
    }

    public static class Resources
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        static Dictionary<int, (string Type, string Name)> names;
        static Dictionary<string, string> strings;

        static Dictionary<int, (string Type, string Name)> Names
        {
            get
            {
                if (names == null)
                {
                    var map = new Dictionary<int, (string, string)>
                    {
                        { Resource.String.Ok, ("String", "android:ok") },
                        { Resource.String.Cancel, ("String", "android:cancel") },
                    };
                    foreach (var type in Application.ResourceClass?.GetNestedTypes() ?? new Type[0])
                        foreach (var member in type.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                            map[(int)member.GetValue(null)] = (type.Name, member.Name);
                    names = map;
                }
                return names;
            }
        }

        public static (string Type, string Name) NameOf(int id)
        {
            // An unknown id throws ArgumentException here, where Android throws
            // Resources.NotFoundException.
            if (!Names.TryGetValue(id, out var name)) throw new ArgumentException($"Resource ID #0x{id:x} not found");
            return name;
        }

        public static string IdName(int id) { return Names.TryGetValue(id, out var name) && name.Type == "Id" ? name.Name : null; }

        public static int IdOf(string type, string name)
        {
            var field = Application.ResourceClass?.GetNestedType(type)?.GetField(name);
            if (field == null) throw new ArgumentException($"No resource {type}.{name}");
            return (int)field.GetValue(null);
        }

        public static string GetString(int id)
        {
            var name = NameOf(id);
            if (name.Type != "String") throw new ArgumentException($"Resource ID #0x{id:x} is not a string");
            return StringNamed(name.Name);
        }

        static string StringNamed(string name)
        {
            if (strings == null)
            {
                var map = new Dictionary<string, string> { { "android:ok", "OK" }, { "android:cancel", "Cancel" } };
                foreach (var file in FindFiles("strings.xml"))
                    foreach (var element in XDocument.Load(file).Root.Elements("string"))
                        map[element.Attribute("name").Value] = element.Value;
                strings = map;
            }
            return strings[name];
        }

        // A literal, or @string/name read through the strings.
        internal static string Text(string value)
        {
            return value != null && value.StartsWith("@string/") ? StringNamed(value.Substring(8)) : value;
        }

        internal static XElement Xml(int id, string folder)
        {
            var name = NameOf(id);
            // Only a folder named exactly as given is used, so qualified folders such as
            // layout-land are never read; Android chooses among them by the device configuration.
            var file = FindFiles(name.Name + ".axml").Concat(FindFiles(name.Name + ".xml"))
                .FirstOrDefault(f => Path.GetFileName(Path.GetDirectoryName(f)) == folder);
            if (file == null) throw new ArgumentException($"No {folder} resource {name.Name}");
            return XDocument.Load(file).Root;
        }

        internal static string Attr(XElement element, string name) { return element.Attribute(AndroidNs + name)?.Value; }

        internal static int IdAttr(XElement element)
        {
            var value = Attr(element, "id");
            return value == null ? 0 : IdOf("Id", value.Substring(value.IndexOf('/') + 1));
        }

        static IEnumerable<string> FindFiles(string name)
        {
            var root = Path.Combine(AppContext.BaseDirectory, "Resources");
            return Directory.Exists(root) ? Directory.GetFiles(root, name, SearchOption.AllDirectories) : new string[0];
        }
    }
}
