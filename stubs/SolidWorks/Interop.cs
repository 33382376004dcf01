// Stand-in for SolidWorks.Interop.sldworks, the API of SolidWorks (a CAD host that can't be had
// here): the interfaces with the members the add-in calls. The in-memory documents behind them are
// in SldWorks.cs and Documents.cs.
namespace SolidWorks.Interop.sldworks
{
    public delegate int DSldWorksEvents_FileNewNotify2EventHandler(object newDoc, int docType, string templateName);

    public delegate int DSldWorksEvents_FileOpenPostNotifyEventHandler(string fileName);

    public delegate int DPartDocEvents_DestroyNotify2EventHandler(int destroyType);

    public interface ISldWorks
    {
        object ActiveDoc { get; }
        bool Visible { get; set; }
        object ActivateDoc2(string name, bool silent, ref int errors);
        object ActivateDoc3(string name, bool useUserPreferences, int option, ref int errors);
        object GetDocuments();
        bool GetUserPreferenceToggle(int userPreferenceToggle);
        void SetUserPreferenceToggle(int userPreferenceToggle, bool onFlag);
        int GetUserPreferenceIntegerValue(int userPreferenceValue);
        bool SetUserPreferenceIntegerValue(int userPreferenceValue, int value);
        void SendMsgToUser(string message);
        object GetImportFileData(string fileName);
        ModelDoc2 LoadFile4(string fileName, string argString, object importData, ref int errors);
        void CloseDoc(string name);
        object GetMathUtility();
        object GetMaterialDatabases();
        string RevisionNumber();
    }

    public interface IModelDoc2
    {
        string GetTitle();
        string GetPathName();
        int GetType();
        object SelectionManager { get; }
        FeatureManager FeatureManager { get; }
        ModelDocExtension Extension { get; }
        Feature IFirstFeature();
        void ShowNamedView2(string viewName, int viewId);
        void ViewZoomtofit2();
        void ClearSelection2(bool all);
        bool SaveAs(string newName);
        int GetFeatureManagerWidth();
        int SetFeatureManagerWidth(int width);
    }

    public interface ModelDoc2 : IModelDoc2
    {
    }

    public interface IPartDoc
    {
        object GetBodies2(int bodyType, bool visibleOnly);
        object InsertImportedFeature(string fileName, out int errorCode);
        Feature InsertPart3(string fileName, int options, string configName);
        string GetMaterialPropertyName2(string configName, out string database);
    }

    public interface PartDoc : IPartDoc
    {
        event DPartDocEvents_DestroyNotify2EventHandler DestroyNotify2;
    }

    public interface IBody2
    {
        string Name { get; set; }
        object GetBodyBox();
        bool ApplyTransform(MathTransform transform);
        void HideBody(bool hide);
        bool Select2(bool append, SelectData data);
    }

    public interface Body2 : IBody2
    {
    }

    public interface IFeature
    {
        string Name { get; set; }
        int GetID();
        string GetTypeName2();
        object GetFirstSubFeature();
        object GetNextSubFeature();
        object GetSpecificFeature2();
        bool GetBox(ref object box);
        object GetNextFeature();
        Feature IGetNextFeature();
        bool Select2(bool append, int mark);
        bool BreakLink(bool keepAppearance, bool keepReferences);
        bool SetSuppression(int suppressState);
        bool SetMaterialPropertyValues2(object materialPropertyValues, int configOpt, object configNames);
        object GetMaterialPropertyValues2(int configOpt, object configNames);
    }

    public interface Feature : IFeature
    {
    }

    public interface IBodyFolder
    {
        int GetBodyCount();
        object GetBodies();
    }

    public interface SelectionMgr
    {
        int GetSelectedObjectCount2(int mark);
        object GetSelectedObjectsComponent4(int index, int mark);
        object CreateSelectData();
    }

    public interface SelectData
    {
        int Mark { get; set; }
    }

    public interface Component2
    {
        object GetModelDoc();
    }

    public interface MathUtility
    {
        object CreateVector(object arrayData);
        MathTransform ComposeTransform(MathVector xVector, MathVector yVector, MathVector zVector, MathVector translation, double scale);
    }

    public interface MathVector
    {
        object ArrayData { get; }
    }

    public interface MathTransform
    {
        object ArrayData { get; }
    }

    public interface ModelDocExtension
    {
        bool ReorderFeature(string featureName, string ownerFeatureName, int moveLocation);
        bool DeleteSelection2(int options);
        bool SaveAs2(string name, int version, int options, object exportData, string extensionName, bool saveAsToPdf, ref int errors, ref int warnings);
    }

    public interface FeatureManager
    {
        Feature InsertFeatureTreeFolder2(int type);
        Feature InsertMoveCopyBody2(double transX, double transY, double transZ, double transDist, double rotPointX, double rotPointY,
            double rotPointZ, double rotAngleX, double rotAngleY, double rotAngleZ, bool copy, int numCopies);
    }

    /// <summary>
    /// This interface has no members here, while in SolidWorks this object carries options for
    /// importing STEP files.
    /// </summary>
    public interface ImportStepData
    {
    }
}
