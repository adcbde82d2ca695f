// Stand-in for Android.Runtime and Android.Provider: attributes the code carries, the resource id
// update Xamarin runs at start, and the standard column names.
using System;
using System.Linq;
using System.Reflection;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Assembly)]
    public class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }

    public static class ResourceIdManager
    {
        // Calls the app's Resource.UpdateIdValues, which gives the libraries' ids the app's values.
        public static void UpdateIdValues()
        {
            Android.App.Application.ResourceClass?.GetMethod("UpdateIdValues", BindingFlags.Public | BindingFlags.Static)?.Invoke(null, null);
        }
    }
}

namespace Android.Provider
{
    public static class BaseColumns
    {
        public const string Id = "_id";
        public const string Count = "_count";
    }
}
