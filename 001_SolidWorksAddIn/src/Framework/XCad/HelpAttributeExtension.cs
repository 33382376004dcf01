/*
 * A help attribute for property pages that looks up its help link in a resource by name. The
 * optional what's-new link passes through unchanged.
 */
using System;
using Xarial.XCad.Reflection;
using Xarial.XCad.UI.PropertyPage.Attributes;

namespace SolidWorksAddIn.Framework.XCad
{
    public class HelpAttributeExtension : HelpAttribute
    {
        public HelpAttributeExtension(Type resType, string helpLinkResName, string whatsNewLink="") : 
            base(ResourceHelper.GetResource<string>(resType, helpLinkResName), whatsNewLink)
        {
        }
    }
}
