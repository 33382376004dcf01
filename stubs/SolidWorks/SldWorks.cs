// Stand-in for the SolidWorks application (a CAD host that can't be had here): holds the open
// documents and the active one, keeps user preferences in a dictionary, records the messages sent
// to the user and raises the document events. Open is the host's own way to open a file, as the
// user would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SolidWorks.Interop.sldworks
{
    public class SldWorks : ISldWorks
    {
        private readonly List<Document> _documents = new List<Document>();
        private readonly Dictionary<int, bool> _toggles = new Dictionary<int, bool>();
        private readonly Dictionary<int, int> _integerValues = new Dictionary<int, int>();

        public event DSldWorksEvents_FileNewNotify2EventHandler FileNewNotify2;
        public event DSldWorksEvents_FileOpenPostNotifyEventHandler FileOpenPostNotify;

        public object ActiveDoc { get; private set; }
        public bool Visible { get; set; } = true;
        public List<string> Messages { get; } = new List<string>();

        /// <summary>
        /// Opens a part or assembly file and makes it the active document, then raises the open
        /// event.
        /// </summary>
        public ModelDoc2 Open(string path)
        {
            var doc = Load(path);
            ActiveDoc = doc;
            FileOpenPostNotify?.Invoke(path);
            return doc;
        }

        internal ModelDoc2 Load(string path)
        {
            var fullPath = Path.GetFullPath(path);
            var open = _documents.FirstOrDefault(d => d.GetPathName() == fullPath);
            if (open != null)
            {
                return open;
            }

            var lines = File.ReadAllLines(fullPath);
            Document doc = Path.GetExtension(fullPath).Equals(".sldasm", StringComparison.OrdinalIgnoreCase)
                ? new AssemblyDocument(this, fullPath, lines)
                : new PartDocument(fullPath, Path.GetFileName(fullPath), lines);
            _documents.Add(doc);
            return doc;
        }

        public object ActivateDoc2(string name, bool silent, ref int errors) => Activate(name, ref errors);

        public object ActivateDoc3(string name, bool useUserPreferences, int option, ref int errors) => Activate(name, ref errors);

        private object Activate(string name, ref int errors)
        {
            var doc = _documents.FirstOrDefault(d => d.GetTitle() == name || d.GetPathName() == name);
            errors = doc == null ? 1 : 0;
            if (doc != null)
            {
                ActiveDoc = doc;
            }
            return doc;
        }

        public object GetDocuments() => _documents.Cast<object>().ToArray();

        /// <summary>
        /// A preference that was never set reads false in this stub, while SolidWorks answers with
        /// the user's stored or default setting.
        /// </summary>
        public bool GetUserPreferenceToggle(int userPreferenceToggle) =>
            _toggles.TryGetValue(userPreferenceToggle, out var value) && value;

        public void SetUserPreferenceToggle(int userPreferenceToggle, bool onFlag) => _toggles[userPreferenceToggle] = onFlag;

        public int GetUserPreferenceIntegerValue(int userPreferenceValue) =>
            _integerValues.TryGetValue(userPreferenceValue, out var value) ? value : 0;

        public bool SetUserPreferenceIntegerValue(int userPreferenceValue, int value)
        {
            _integerValues[userPreferenceValue] = value;
            return true;
        }

        /// <summary>
        /// Messages are only appended to Messages in this stub, whereas SolidWorks shows them to
        /// the user in a message box.
        /// </summary>
        public void SendMsgToUser(string message) => Messages.Add(message);

        public object GetImportFileData(string fileName) => new ImportData();

        public ModelDoc2 LoadFile4(string fileName, string argString, object importData, ref int errors)
        {
            errors = File.Exists(fileName) ? 0 : 1;
            return errors == 0 ? Load(fileName) : null;
        }

        public void CloseDoc(string name)
        {
            var doc = _documents.FirstOrDefault(d => d.GetTitle() == name);
            if (doc == null)
            {
                return;
            }

            _documents.Remove(doc);
            if (ActiveDoc == doc)
            {
                ActiveDoc = _documents.LastOrDefault();
            }
            doc.Close();
        }

        public object GetMathUtility() => new MathUtilityImpl();

        /// <summary>
        /// Always an empty array in this stub, whereas SolidWorks returns the paths of its
        /// installed material databases.
        /// </summary>
        public object GetMaterialDatabases() => new string[0];

        public string RevisionNumber() => "32.1.0";

        private class ImportData : ImportStepData
        {
        }
    }
}
