/*
 * Loads design-advice, issue or indexed optimized models from a file into a document, returning a
 * feature.
 */
using SolidWorks.Interop.sldworks;

namespace SolidWorksAddIn.Framework.SolidWorks
{
    public interface IModelLoader
    {
        IFeature LoadDesignAdviceModel(string filePath, ModelDoc2 modelDoc);
        IFeature LoadIssueModel(string filePath, ModelDoc2 modelDoc);
        IFeature LoadOptimizedModel(string filePath, ModelDoc2 modelDoc2, int modelIndex);
    }
}
