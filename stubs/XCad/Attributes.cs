// Stand-in for the xCAD framework's attributes and resource lookup (Xarial.XCad.Base.Attributes,
// Xarial.XCad.Reflection, not served): titles and icons name a resource of a resources class.
using System;
using System.Reflection;

namespace Xarial.XCad.Base.Attributes
{
    [AttributeUsage(AttributeTargets.All)]
    public class TitleAttribute : Attribute
    {
        public TitleAttribute(Type resType, string resName)
        {
            Title = Reflection.ResourceHelper.GetResource<string>(resType, resName);
        }

        public string Title { get; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class IconAttribute : Attribute
    {
        public IconAttribute(Type resType, string resName)
        {
            ResourceType = resType;
            ResourceName = resName;
        }

        public Type ResourceType { get; }
        public string ResourceName { get; }
    }
}

namespace Xarial.XCad.Reflection
{
    public static class ResourceHelper
    {
        /// <summary>
        /// Reads the static property of the resources class that carries the resource's name.
        /// </summary>
        public static T GetResource<T>(Type resType, string resName)
        {
            var property = resType.GetProperty(resName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (property == null)
            {
                throw new NullReferenceException($"Resource '{resName}' is missing in '{resType.FullName}'");
            }

            return (T)property.GetValue(null);
        }
    }
}
