// Stand-in for the documents of SolidWorks (a CAD host that can't be had here), kept in memory.
// A part file is plain text: each non-empty line names a solid body, and a line
// "material: NAME|DATABASE" gives the part's material. An assembly file lists its component part
// files, one path per line. The feature tree is a flat list in tree order in which folders own the
// features that follow them; an imported file becomes a feature with one body, and a body that was
// not renamed carries the name of its feature.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SolidWorks.Interop.swconst;

namespace SolidWorks.Interop.sldworks
{
    internal abstract class Document : ModelDoc2, ModelDocExtension, FeatureManager, SelectionMgr
    {
        private const string FOLDER_TYPE = "FtrFolder";
        private readonly string _path;
        private readonly string _title;
        private readonly string[] _lines;
        private readonly List<(object Item, int Mark)> _selection = new List<(object, int)>();
        private int _featureManagerWidth = 250;
        private int _nextId = 1;
        private int _nextFolder = 1;

        protected Document(string path, string title, string[] lines)
        {
            _path = path;
            _title = title;
            _lines = lines;
        }

        internal List<FeatureImpl> Features { get; } = new List<FeatureImpl>();

        protected abstract swDocumentTypes_e DocumentType { get; }

        public string GetTitle() => _title;
        public string GetPathName() => _path;
        int IModelDoc2.GetType() => (int)DocumentType;
        public object SelectionManager => this;
        public FeatureManager FeatureManager => this;
        public ModelDocExtension Extension => this;
        public Feature IFirstFeature() => Features.FirstOrDefault();
        /// <summary>
        /// Both view calls do nothing here because there is no window, whereas SolidWorks changes
        /// the displayed view.
        /// </summary>
        public void ShowNamedView2(string viewName, int viewId) { }
        public void ViewZoomtofit2() { }
        public void ClearSelection2(bool all) => _selection.Clear();
        public int GetFeatureManagerWidth() => _featureManagerWidth;

        public int SetFeatureManagerWidth(int width)
        {
            _featureManagerWidth = width;
            return width;
        }

        public bool SaveAs(string newName)
        {
            // The document's own lines are written whatever the extension of newName, whereas
            // SolidWorks picks an export format from the extension.
            File.WriteAllLines(newName, _lines);
            return true;
        }

        public bool SaveAs2(string name, int version, int options, object exportData, string extensionName, bool saveAsToPdf, ref int errors, ref int warnings)
        {
            // Version, options and export data are ignored, and no error or warning is ever
            // reported.
            errors = 0;
            warnings = 0;
            return SaveAs(name);
        }

        internal virtual void Close()
        {
        }

        internal FeatureImpl AddFeature(string name, string typeName)
        {
            var feature = new FeatureImpl(this, _nextId++, name, typeName);
            Features.Add(feature);
            return feature;
        }

        internal FeatureImpl Find(string name) => Features.FirstOrDefault(f => f.Name == name);

        internal void Select(object item, bool append, int mark)
        {
            if (!append)
            {
                _selection.Clear();
            }
            _selection.Add((item, mark));
        }

        private IEnumerable<(object Item, int Mark)> Selected(int mark) => _selection.Where(s => mark == -1 || s.Mark == mark);

        public int GetSelectedObjectCount2(int mark) => Selected(mark).Count();

        public object GetSelectedObjectsComponent4(int index, int mark) => Selected(mark).ElementAtOrDefault(index - 1).Item as Component2;

        public object CreateSelectData() => new SelectDataImpl();

        /// <summary>
        /// A feature with everything a folder owns, in tree order.
        /// </summary>
        private List<FeatureImpl> Subtree(FeatureImpl feature) =>
            Features.Skip(Features.IndexOf(feature)).TakeWhile(f => f == feature || f.IsInside(feature)).ToList();

        public bool ReorderFeature(string featureName, string ownerFeatureName, int moveLocation)
        {
            var feature = Find(featureName);
            var owner = Find(ownerFeatureName);
            if (feature == null || owner == null || owner == feature || owner.IsInside(feature))
            {
                return false;
            }

            var block = Subtree(feature);
            Features.RemoveAll(block.Contains);
            var ownerIndex = Features.IndexOf(owner);
            switch ((swMoveLocation_e)moveLocation)
            {
                case swMoveLocation_e.swMoveFirstInside:
                    Features.InsertRange(ownerIndex + 1, block);
                    feature.Parent = owner;
                    break;
                case swMoveLocation_e.swMoveToEnd:
                    Features.InsertRange(ownerIndex + Subtree(owner).Count, block);
                    feature.Parent = owner;
                    break;
                default:
                    Features.InsertRange(ownerIndex + Subtree(owner).Count, block);
                    feature.Parent = owner.Parent;
                    break;
            }
            return true;
        }

        public bool DeleteSelection2(int options)
        {
            var selected = _selection.Select(s => s.Item).OfType<FeatureImpl>().ToList();
            foreach (var feature in selected.Where(Features.Contains))
            {
                // Owned features are deleted only when options equals swDelete_Children exactly.
                // SolidWorks reads options as flags, so a combined value such as absorbed plus
                // children behaves differently here.
                var removed = options == (int)swDeleteSelectionOptions_e.swDelete_Children ? Subtree(feature) : new List<FeatureImpl> { feature };
                foreach (var child in Features.Where(f => f.Parent == feature))
                {
                    child.Parent = feature.Parent;
                }
                Features.RemoveAll(removed.Contains);
            }
            _selection.Clear();
            return selected.Count > 0;
        }

        public Feature InsertFeatureTreeFolder2(int type)
        {
            var selected = _selection.Select(s => s.Item).OfType<FeatureImpl>().FirstOrDefault();
            if (selected == null)
            {
                return null;
            }

            var folder = new FeatureImpl(this, _nextId++, $"Folder{_nextFolder++}", FOLDER_TYPE) { Parent = selected.Parent };
            Features.Insert(Features.IndexOf(selected), folder);
            if (type == (int)swFeatureTreeFolderType_e.swFeatureTreeFolder_Containing)
            {
                ReorderFeature(selected.Name, folder.Name, (int)swMoveLocation_e.swMoveToEnd);
            }
            return folder;
        }

        public Feature InsertMoveCopyBody2(double transX, double transY, double transZ, double transDist, double rotPointX, double rotPointY,
            double rotPointZ, double rotAngleX, double rotAngleY, double rotAngleZ, bool copy, int numCopies)
        {
            foreach (var body in Selected(1).Select(s => s.Item).OfType<BodyImpl>())
            {
                body.Move(transX, transY, transZ);
            }
            // Only the translation is applied, and only to bodies selected with mark 1. Rotation,
            // distance, copy and the number of copies are ignored, so unlike SolidWorks no copies
            // are made.
            return AddFeature($"Body-Move/Copy{_nextId}", "MoveCopyBody");
        }
    }

    internal class PartDocument : Document, PartDoc
    {
        private const string MATERIAL_PREFIX = "material:";
        private readonly string _material = "";
        private readonly string _materialDatabase = "";

        public PartDocument(string path, string title, string[] lines) : base(path, title, lines)
        {
            foreach (var line in lines.Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                if (line.StartsWith(MATERIAL_PREFIX))
                {
                    var material = line.Substring(MATERIAL_PREFIX.Length).Split('|');
                    _material = material[0].Trim();
                    _materialDatabase = material.Length > 1 ? material[1].Trim() : "";
                }
                else
                {
                    AddFeature(line, "Extrusion").AddBody(line);
                }
            }
        }

        public event DPartDocEvents_DestroyNotify2EventHandler DestroyNotify2;

        protected override swDocumentTypes_e DocumentType => swDocumentTypes_e.swDocPART;

        internal override void Close() => DestroyNotify2?.Invoke(0);

        public object GetBodies2(int bodyType, bool visibleOnly)
        {
            var bodies = Features.Where(f => !f.Suppressed).SelectMany(f => f.Bodies)
                .Where(b => bodyType != (int)swBodyType_e.swSheetBody && (!visibleOnly || b.Visible))
                .Cast<object>().ToArray();
            return bodies.Length == 0 ? null : bodies;
        }

        public object InsertImportedFeature(string fileName, out int errorCode)
        {
            errorCode = File.Exists(fileName) ? 0 : 1;
            if (errorCode != 0)
            {
                return null;
            }

            var extension = Path.GetExtension(fileName).ToLowerInvariant();
            // No geometry is read: the feature gets a single body named after it, and a missing
            // file gives error code 1.
            var feature = AddFeature(Path.GetFileNameWithoutExtension(fileName), extension is ".stp" or ".step" ? "MBimport" : "BaseBody");
            feature.AddBody(null);
            return feature;
        }

        public Feature InsertPart3(string fileName, int options, string configName)
        {
            var feature = AddFeature(Path.GetFileNameWithoutExtension(fileName), "MBimport");
            // Options and the configuration name are ignored. Each non-material line of the part
            // file becomes one body of the feature, and no geometry is read.
            foreach (var line in File.ReadAllLines(fileName).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith(MATERIAL_PREFIX)))
            {
                feature.AddBody(line);
            }
            return feature;
        }

        public string GetMaterialPropertyName2(string configName, out string database)
        {
            database = _materialDatabase;
            return _material;
        }
    }

    internal class AssemblyDocument : Document
    {
        public AssemblyDocument(SldWorks sw, string path, string[] lines) : base(path, Path.GetFileName(path), lines)
        {
            Components = lines.Select(l => l.Trim()).Where(l => l.Length > 0)
                .Select(l => new ComponentImpl(sw.Load(Path.Combine(Path.GetDirectoryName(path)!, l))))
                .ToList();
        }

        public List<ComponentImpl> Components { get; }

        protected override swDocumentTypes_e DocumentType => swDocumentTypes_e.swDocASSEMBLY;
    }

    internal class FeatureImpl : Feature
    {
        private readonly Document _doc;
        private readonly int _id;
        private readonly string _typeName;
        private object _materialPropertyValues;

        public FeatureImpl(Document doc, int id, string name, string typeName)
        {
            _doc = doc;
            _id = id;
            Name = name;
            _typeName = typeName;
        }

        public string Name { get; set; }
        public FeatureImpl Parent { get; set; }
        public bool Suppressed { get; private set; }
        public List<BodyImpl> Bodies { get; } = new List<BodyImpl>();

        /// <summary>
        /// An imported feature lists its bodies in a solid body folder below it.
        /// </summary>
        private FeatureImpl BodyFolder => _typeName == "MBimport" ? new FeatureImpl(_doc, 0, "Solid Bodies", "FeatSolidBodyFolder") { Parent = this } : null;

        public bool IsInside(FeatureImpl folder) => Parent != null && (Parent == folder || Parent.IsInside(folder));

        public BodyImpl AddBody(string name)
        {
            var body = new BodyImpl(_doc, this, name);
            Bodies.Add(body);
            return body;
        }

        public int GetID() => _id;
        public string GetTypeName2() => _typeName;
        public object GetFirstSubFeature() => BodyFolder;
        public object GetNextSubFeature() => null;
        public object GetSpecificFeature2() => _typeName == "FeatSolidBodyFolder" ? new BodyFolderImpl(Parent.Bodies) : this;

        public bool GetBox(ref object box)
        {
            if (Bodies.Count == 0)
            {
                return false;
            }

            var boxes = Bodies.Select(b => (double[])b.GetBodyBox()).ToList();
            box = Enumerable.Range(0, 6).Select(i => i < 3 ? boxes.Min(b => b[i]) : boxes.Max(b => b[i])).ToArray();
            return true;
        }

        public object GetNextFeature() => IGetNextFeature();

        public Feature IGetNextFeature() => _doc.Features.ElementAtOrDefault(_doc.Features.IndexOf(this) + 1);

        public bool Select2(bool append, int mark)
        {
            _doc.Select(this, append, mark);
            return true;
        }

        /// <summary>
        /// Replaces an imported feature by a plain body feature at the end of the tree that takes
        /// over its bodies.
        /// </summary>
        public bool BreakLink(bool keepAppearance, bool keepReferences)
        {
            if (_typeName != "MBimport")
            {
                return false;
            }

            var feature = _doc.AddFeature(Name + "-Body", "BaseBody");
            foreach (var body in Bodies)
            {
                feature.AddBody(body.IsRenamed ? body.Name : null);
            }
            _doc.Features.Remove(this);
            return true;
        }

        public bool SetSuppression(int suppressState)
        {
            Suppressed = suppressState == 0;
            return true;
        }

        public bool SetMaterialPropertyValues2(object materialPropertyValues, int configOpt, object configNames)
        {
            _materialPropertyValues = materialPropertyValues;
            return true;
        }

        public object GetMaterialPropertyValues2(int configOpt, object configNames) => _materialPropertyValues;
    }

    internal class BodyImpl : Body2
    {
        private readonly Document _doc;
        private readonly FeatureImpl _feature;
        /// <summary>
        /// Every body starts as the same 0.1 m cube at the origin, stored as minimum x, y, z then
        /// maximum x, y, z, instead of a box measured from real geometry.
        /// </summary>
        private readonly double[] _box = { 0, 0, 0, 0.1, 0.1, 0.1 };
        private string _name;

        public BodyImpl(Document doc, FeatureImpl feature, string name)
        {
            _doc = doc;
            _feature = feature;
            _name = name;
        }

        public bool IsRenamed => _name != null;

        public string Name
        {
            get => _name ?? _feature.Name;
            set => _name = value;
        }

        public bool Visible { get; private set; } = true;

        public object GetBodyBox() => _box.ToArray();

        public void Move(double x, double y, double z)
        {
            for (var i = 0; i < 6; i++)
            {
                _box[i] += i % 3 == 0 ? x : i % 3 == 1 ? y : z;
            }
        }

        public bool ApplyTransform(MathTransform transform)
        {
            var data = (double[])transform.ArrayData;
            // Only the translation part of the transform is applied; its rotation and scale are
            // ignored, unlike SolidWorks.
            Move(data[9], data[10], data[11]);
            return true;
        }

        public void HideBody(bool hide) => Visible = !hide;

        public bool Select2(bool append, SelectData data)
        {
            _doc.Select(this, append, data?.Mark ?? 0);
            return true;
        }
    }

    internal class BodyFolderImpl : IBodyFolder
    {
        private readonly List<BodyImpl> _bodies;

        public BodyFolderImpl(List<BodyImpl> bodies)
        {
            _bodies = bodies;
        }

        public int GetBodyCount() => _bodies.Count;

        public object GetBodies() => _bodies.Cast<object>().ToArray();
    }

    internal class ComponentImpl : Component2
    {
        private readonly ModelDoc2 _model;

        public ComponentImpl(ModelDoc2 model)
        {
            _model = model;
        }

        public object GetModelDoc() => _model;
    }

    internal class SelectDataImpl : SelectData
    {
        public int Mark { get; set; }
    }

    /// <summary>
    /// Transforms are 16 values as SolidWorks keeps them: rotation 0-8, translation 9-11, scale 12.
    /// </summary>
    internal class MathUtilityImpl : MathUtility
    {
        public object CreateVector(object arrayData) => new MathVectorImpl((double[])arrayData);

        public MathTransform ComposeTransform(MathVector xVector, MathVector yVector, MathVector zVector, MathVector translation, double scale) =>
            new MathVectorImpl(new[] { xVector, yVector, zVector, translation }.SelectMany(v => (double[])v.ArrayData)
                .Concat(new[] { scale, 0, 0, 0 }).ToArray());

        private class MathVectorImpl : MathVector, MathTransform
        {
            public MathVectorImpl(double[] data)
            {
                ArrayData = data;
            }

            public object ArrayData { get; }
        }
    }
}
