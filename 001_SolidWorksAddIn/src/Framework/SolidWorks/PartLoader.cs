using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using Microsoft.Extensions.Logging;
using Brivodex.AddIn.Core.Framework.Extensions;
using Brivodex.AddIn.Core.Framework.Logging;
using System;
using System.Runtime.InteropServices;

namespace SolidWorksAddIn.Framework.SolidWorks
{
    /// <summary>
    /// Contains Functions to load different types of 3D parts into the SolidWorks model.
    /// </summary>
    public class PartLoader
    {
        private ISldWorks _sldWorks;
        private readonly ILogger _logger;

        /// <summary>
        /// Initializes the <see cref="PartLoader"/> with the SolidWorks instance and a logger
        /// </summary>
        /// <param name="sldWorks">SolidWorks instance to execute functions on.</param>
        /// <param name="logger">Logger to log errors to.</param>
        public PartLoader(ISldWorks sldWorks, ILogger logger)
        {
            _sldWorks = sldWorks;
            _logger = logger;
        }

        /// <summary>
        /// Loads a 3D Model into SolidWorks using InsertImportedFeature()
        /// </summary>
        /// <param name="partDoc">Part document to load the model into.</param>
        /// <param name="path">Path of the 3D fileto load.</param>
        /// <returns></returns>
        public IFeature LoadFeatureFromNonStep(IPartDoc partDoc, string path)
        {
            // The helper saves each preference's current value before overriding it, so
            // ResetValues can put back the user's own STL deflection settings after the import.
            var setting = new SolidworksUserSettingsHelper(_sldWorks);
            setting.SetValue(swUserPreferenceIntegerValue_e.swSTLLinearDeflection, 0);
            setting.SetValue(swUserPreferenceIntegerValue_e.swSTLAngleDeflection, 0);
            // The import runs while both STL deflection preferences are 0. An errorCode of 0 means
            // success; any other value is logged and null is returned.
            var feature = partDoc.InsertImportedFeature(path, out var errorCode);
            // The reset runs before the error code is checked, so the preferences are restored on
            // both the success and the failure path.
            setting.ResetValues();
            if (errorCode == 0)
            {
                return (IFeature)feature;
            }
            _logger.LogError($"Failed to load analysis mesh into document\nError Code {errorCode}".WithStackTrace());
            return null;
        }

        /// <summary>
        /// Loads a 3D STEP file into SolidWorks using InsertPart3()
        /// A step file is converted to a solidpart and imported into SolidWorks as a part file
        /// </summary>
        /// <param name="partDoc">Part document to load the model into.</param>
        /// <param name="path">Path of the 3D fileto load.</param>
        /// <returns></returns>
        public IFeature LoadFeatureFromStep(IPartDoc partDoc, string path)
        {
            try
            {
                // Any exception from conversion or insertion is logged and becomes a null return,
                // so callers must handle null.
                var solidPartPath = ConvertStepToSolidpart(path);
                // Inserts the solid bodies of the converted part, taken from its "Default"
                // configuration.
                return partDoc.InsertPart3(solidPartPath, (int)swInsertPart_e.swInsertPartImportSolids, "Default");
            }
            catch (Exception ex)
            {
                _logger.LogError($"Failed to load optimized model into document\n{ex}".WithStackTrace());
                return null;
            }
        }

        /// <summary>
        /// Converts a STEP file to a solidpart
        /// </summary>
        /// <param name="path">Path of the file to load.</param>
        private string ConvertStepToSolidpart(string path)
        {
            //Check if the conversion to a solid part file is set.
            bool prefCurrentState = _sldWorks.GetUserPreferenceToggle((int)swUserPreferenceToggle_e.swConvertStepFileToPartFile);
            bool wasVisible = _sldWorks.Visible;

            //Set the conversion for step files to partfiles to true.
            _sldWorks.SetUserPreferenceToggle((int)swUserPreferenceToggle_e.swConvertStepFileToPartFile, true);

            // The finally restores the user's conversion toggle and the window's visibility even
            // when loading, saving or closing throws.
            try
            {
                var solidpartPath = GetSolidpartOutputPathFor(path);
                _sldWorks.Visible = false;
                int errorCode = 0;

                // Import options are read for this specific STEP file and passed to LoadFile4
                // below.
                ImportStepData solidPartLoadOptions = (ImportStepData)_sldWorks.GetImportFileData(path);

                //SolidWorks can load the step file as a solidpart, so by load we let solidworks convert the file.
                ModelDoc2 solidPartModel = _sldWorks.LoadFile4(path, "", solidPartLoadOptions, ref errorCode);

                //after loading the file we save or own solidpart file.
                solidPartModel.SaveAs(solidpartPath);
               
                //and close the previously loaded solidpart model from SolidWorks.
                _sldWorks.CloseDoc(solidPartModel.GetTitle());

                // Released only after CloseDoc, because the title is read from this reference
                // first.
                Marshal.ReleaseComObject(solidPartModel);

                //Error output.
                if (errorCode > 0)
                {
                    _logger.LogError($"Failed to convert file. Error Code: {errorCode}");
                }
                else
                {
                    _logger.LogInformation("File was successfully converted.");
                }

                // The path is returned even when errorCode is above 0; that case is only logged.
                return solidpartPath;
            }
            finally
            {
                //Reset the state to whatever the user had previously.
                _sldWorks.SetUserPreferenceToggle((int)swUserPreferenceToggle_e.swConvertStepFileToPartFile, prefCurrentState);
                _sldWorks.Visible = wasVisible;
            }
        }

        /// <summary>
        /// Replaces only the text after the last dot, e.g. "C:\tmp\part.v2.step" becomes
        /// "C:\tmp\part.v2.sldprt".
        /// </summary>
        private string GetSolidpartOutputPathFor(string inputPath)
        {
            var sections = inputPath.Split('.');
            sections[sections.Length - 1] = "sldprt";
            return string.Join(".", sections);
        }
    }
}
