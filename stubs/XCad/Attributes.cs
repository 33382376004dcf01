// Stand-in for the xCAD framework's attributes and resource lookup (Xarial.XCad.Base.Attributes,
// Xarial.XCad.Reflection, not served): titles, icons and help links name a resource of a
// resources class. The host shows none of them.
using System;
using System.Reflection;

namespace Xarial.XCad.Base.Attributes
{
    [AttributeUsage(AttributeTargets.All)]
    public class TitleAttribute : Attribute
    {
        public TitleAttribute(Type resType, string resName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class IconAttribute : Attribute
    {
        public IconAttribute(Type resType, string resName)
        {
        }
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
