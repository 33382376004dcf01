/*
 * Supplies the status icons as image bytes and provides one colour string. ResourcePaths holds the
 * manifest resource names of the images. DynamicResourceService reads each image through
 * ResourceReader the first time its property is used and keeps the bytes in a field for later
 * calls. Each icon property has its own cache field.
 */
using Brivodex.AddIn.Core.Framework.IO;

namespace Brivodex.AddIn.Core
{
    /// <summary>
    /// These are embedded resource names made of the assembly namespace plus the folder path with
    /// dots. Renaming or moving an image file means updating the matching name here.
    /// </summary>
    class ResourcePaths
    {
        public string BlueOptimizationIcon => "Brivodex.AddIn.Core.Properties.img.optimization_blue.png";
        public string GreenOptimizationIcon => "Brivodex.AddIn.Core.Properties.img.optimization_green.png";
        public string RedOptimizationIcon => "Brivodex.AddIn.Core.Properties.img.optimization_red.png";
        public string GreyOptimizationIcon => "Brivodex.AddIn.Core.Properties.img.optimization_grey.png";
        public string GreyFeasibilityIcon => "Brivodex.AddIn.Core.Properties.img.feasibility_grey.png";
        public string RedFeasibilityIcon => "Brivodex.AddIn.Core.Properties.img.feasibility_red.png";
        public string OrangeFeasibilityIcon => "Brivodex.AddIn.Core.Properties.img.feasibility_orange.png";
        public string GreenFeasibilityIcon => "Brivodex.AddIn.Core.Properties.img.feasibility_green.png";
    }

    public class DynamicResourceService : IDynamicResourceService
    {
        /// <summary>
        /// This is created once in the constructor. The icon properties depend on it, so it is
        /// never null when they run.
        /// </summary>
        private ResourcePaths _resourcePaths;

        private byte[] _blueOptimizationIcon;
        private byte[] _greenOptimizationIcon;
        private byte[] _redOptimizationIcon;
        private byte[] _greyOptimizationIcon;
        private byte[] _greyFeasibilityIcon;
        private byte[] _redFeasibilityIcon;
        private byte[] _orangeFeasibilityIcon;
        private byte[] _greenFeasibilityIcon;

        public DynamicResourceService()
        {
            _resourcePaths = new ResourcePaths();
        }

        /// <summary>
        /// The null-coalescing assignment caches on first read, and later reads return the same
        /// array. If the reader returns null, the field stays null and every access reads the
        /// resource again.
        /// </summary>
        public byte[] BlueOptimizationIcon => _blueOptimizationIcon ?? (_blueOptimizationIcon = ResourceReader.ReadFromBitmapResource(_resourcePaths.BlueOptimizationIcon));
        public byte[] GreenOptimizationIcon => _greenOptimizationIcon ?? (_greenOptimizationIcon = ResourceReader.ReadFromBitmapResource(_resourcePaths.GreenOptimizationIcon));
        public byte[] RedOptimizationIcon => _redOptimizationIcon ?? (_redOptimizationIcon = ResourceReader.ReadFromBitmapResource(_resourcePaths.RedOptimizationIcon));
        public byte[] GreyOptimizationIcon => _greyOptimizationIcon ?? (_greyOptimizationIcon = ResourceReader.ReadFromBitmapResource(_resourcePaths.GreyOptimizationIcon));
        public byte[] GreyFeasibilityIcon => _greyFeasibilityIcon ?? (_greyFeasibilityIcon = ResourceReader.ReadFromBitmapResource(_resourcePaths.GreyFeasibilityIcon));
        public byte[] RedFeasibilityIcon => _redFeasibilityIcon ?? (_redFeasibilityIcon = ResourceReader.ReadFromBitmapResource(_resourcePaths.RedFeasibilityIcon));
        public byte[] OrangeFeasibilityIcon => _orangeFeasibilityIcon ?? (_orangeFeasibilityIcon = ResourceReader.ReadFromBitmapResource(_resourcePaths.OrangeFeasibilityIcon));
        public byte[] GreenFeasibilityIcon => _greenFeasibilityIcon ?? (_greenFeasibilityIcon = ResourceReader.ReadFromBitmapResource(_resourcePaths.GreenFeasibilityIcon));
        /// <summary>
        /// This is a hexadecimal RGB colour string returned as text. It is not a loaded resource.
        /// </summary>
        public string SubtleGray => "#B1AA9C";
    }
}
