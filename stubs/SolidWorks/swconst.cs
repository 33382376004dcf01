// Stand-in for SolidWorks.Interop.swconst, the constants of the SolidWorks API (SolidWorks, a CAD
// host, can't be had here): the enums the add-in names.
namespace SolidWorks.Interop.swconst
{
    public enum swDocumentTypes_e
    {
        swDocPART = 1,
        swDocASSEMBLY = 2
    }

    public enum swBodyType_e
    {
        swAllBodies = -1,
        swSolidBody = 0,
        swSheetBody = 1
    }

    public enum swStandardViews_e
    {
        swIsometricView = 7
    }

    public enum swFeatureTreeFolderType_e
    {
        swFeatureTreeFolder_EmptyBefore = 1,
        swFeatureTreeFolder_Containing = 2
    }

    public enum swMoveLocation_e
    {
        swMoveAfter = 1,
        swMoveFirstInside = 2,
        swMoveToEnd = 3
    }

    public enum swDeleteSelectionOptions_e
    {
        swDelete_Children = 2
    }

    public enum swSaveAsVersion_e
    {
        swSaveAsCurrentVersion = 0
    }

    public enum swUserPreferenceIntegerValue_e
    {
        swSTLLinearDeflection = 1,
        swSTLAngleDeflection = 2
    }

    /// <summary>
    /// Only one member is declared here, unlike the SolidWorks enum, which lists many preference
    /// toggles.
    /// </summary>
    public enum swUserPreferenceToggle_e
    {
        swConvertStepFileToPartFile = 1
    }

    public enum swInConfigurationOpts_e
    {
        swThisConfiguration = 1
    }

    public enum swInsertPart_e
    {
        swInsertPartImportSolids = 1
    }

    public enum swFeatureSuppressionAction_e
    {
        swSuppressFeature = 0,
        swUnSuppressFeature = 1
    }

    public enum swRebuildOnActivation_e
    {
        swDontRebuildActiveDoc = 1
    }
}
