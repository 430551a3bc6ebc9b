// Stand-in for TestStand's engine API (NationalInstruments.TestStand.Interop.API): the Engine (folders, resource strings,
// named types, property objects, station globals, edit contexts, UI messages), FileInformation, PropertyObjectFile and
// undo stacks/items that really undo.
//
// Folders: everything lives under one root folder: environment variable TESTSTAND_STANDIN_ROOT, or by default the folder
// "TestStand" beside NationalInstruments.TestStand.Stubs.dll.
//
// Resource strings: every *.ini under <root>/Components/Language/English. Format:
//   ; comment
//   [SECTION]
//   KEY = "text with {0} placeholders"      (quotes optional and stripped; \n \t \" \\ are unescaped)
//
// Named types and step types: every *.xml under <root>/Components/TypePalettes, read in file-name order. Format:
//   <Types>
//     <Type Name="MyType"> <Prop .../>* </Type>          a container type; its sub-properties in the <Prop> form of PropertyXml.cs
//     <StepType Name="MyStep"> <Prop .../>* </StepType>  default properties of steps of that type
//   </Types>
// A type may use types defined before it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace NationalInstruments.TestStand.Interop.API
{
    /// <summary>The part of the engine the code reaches through the IEngine interface.</summary>
    public interface IEngine
    {
        /// <summary>Makes an edit-time sequence context for a step, sequence or sequence file object.</summary>
        SequenceContext NewEditContext(PropertyObject selectedObject, object selectedObjects, out object editArgs);
    }

    /// <summary>A UI message posted by the engine or a thread (kept in Engine.UIMessages).</summary>
    public class UIMessage
    {
        /// <summary>Message code.</summary>
        public UIMessageCodes Event { get; internal set; }
        /// <summary>Object data (e.g. the undo item of UIMsg_NewUndoStackItem).</summary>
        public object ActiveXData { get; internal set; }
    }

    /// <summary>The TestStand engine.</summary>
    public partial class Engine : IEngine
    {
        #region Fields

        private Dictionary<string, string> mStrings;
        private Dictionary<string, PropertyObject> mTypes;
        private Dictionary<string, PropertyObject> mStepTypes;
        private readonly Dictionary<string, SequenceFile> mSequenceFiles = new Dictionary<string, SequenceFile>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Messages posted through PostUIMessage and Thread.PostUIMessageEx, oldest first.</summary>
        public List<UIMessage> UIMessages { get; } = new List<UIMessage>();

        #endregion

        /// <summary>Creates an engine with empty station globals.</summary>
        public Engine()
        {
            GlobalsFile = new PropertyObjectFile(this, null) { Path = Path.Combine(RootFolder, "Cfg", "StationGlobals.ini") };
            Globals = new PropertyObject(PropertyValueTypes.PropValType_Container, "StationGlobals");
            GlobalsFile.Data.InsertSubProperty("", 0, 0, Globals);
        }

        #region Folders and files

        /// <summary>Root folder of the stand-in TestStand installation.</summary>
        public static string RootFolder
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("TESTSTAND_STANDIN_ROOT");
                return string.IsNullOrEmpty(root) ? Path.Combine(Path.GetDirectoryName(typeof(Engine).Assembly.Location), "TestStand") : root;
            }
        }

        /// <summary>Folder for one of the TestStand paths.</summary>
        public string GetTestStandPath(TestStandPaths pathType)
        {
            switch (pathType)
            {
                case TestStandPaths.TestStandPath_ProgramFilesComponent: return Path.Combine(RootFolder, "Components");
                case TestStandPaths.TestStandPath_PublicComponent: return Path.Combine(RootFolder, "Public", "Components");
                case TestStandPaths.LocalAppData: return Path.Combine(RootFolder, "LocalAppData");
                case TestStandPaths.Icons: return Path.Combine(RootFolder, "Components", "Icons");
                case TestStandPaths.TS_PLUGINS: return Path.Combine(RootFolder, "Components", "PropertyLoader");
                case TestStandPaths.TS_UserModulesDir: return Path.Combine(RootFolder, "Public", "Components", "Modules");
                default: return RootFolder;
            }
        }

        /// <summary>Information about a file on disk.</summary>
        public FileInformation GetFileInformation(string path) => new FileInformation(path);

        #endregion

        #region Resource strings

        /// <summary>Resource string of the category and symbol; found tells whether it exists (else defaultString is returned).</summary>
        public string GetResourceString(string category, string symbol, object defaultString, out object found)
        {
            if (mStrings == null) LoadStrings();
            bool ok = mStrings.TryGetValue(category + "\n" + symbol, out string text);
            found = ok;
            return ok ? text : (defaultString as string ?? "");
        }

        /// <summary>Resource string of the category and symbol, or "".</summary>
        public string RString(string category, string symbol) => GetResourceString(category, symbol, "", out object found);

        private void LoadStrings()
        {
            mStrings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string folder = Path.Combine(RootFolder, "Components", "Language", "English");
            if (!Directory.Exists(folder)) return;
            foreach (string file in Directory.GetFiles(folder, "*.ini", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                string section = "";
                foreach (string raw in File.ReadAllLines(file))
                {
                    string line = raw.Trim();
                    if (line.Length == 0 || line.StartsWith(";")) continue;
                    if (line.StartsWith("[") && line.EndsWith("]")) { section = line.Substring(1, line.Length - 2).Trim(); continue; }
                    int eq = line.IndexOf('=');
                    if (eq <= 0) continue;
                    string text = line.Substring(eq + 1).Trim();
                    if (text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\"")) text = text.Substring(1, text.Length - 2);
                    mStrings[section + "\n" + line.Substring(0, eq).Trim()] = PropertyObject.Unescape(text);
                }
            }
        }

        #endregion

        #region Types and property objects

        private void LoadTypes()
        {
            mTypes = new Dictionary<string, PropertyObject>(StringComparer.OrdinalIgnoreCase);
            mStepTypes = new Dictionary<string, PropertyObject>(StringComparer.OrdinalIgnoreCase);
            string folder = Path.Combine(RootFolder, "Components", "TypePalettes");
            if (!Directory.Exists(folder)) return;
            foreach (string file in Directory.GetFiles(folder, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
            {
                foreach (XElement e in XDocument.Load(file).Root.Elements())
                {
                    string name = (string)e.Attribute("Name");
                    var type = new PropertyObject(PropertyValueTypes.PropValType_Container, name) { mTypeName = name };
                    PropertyXml.ReadChildren(e, type, this);
                    (e.Name.LocalName == "StepType" ? mStepTypes : mTypes)[name] = type;
                }
            }
        }

        /// <summary>Prototype of a named type, or null.</summary>
        internal PropertyObject FindType(string typeName)
        {
            if (mTypes == null) LoadTypes();
            return mTypes.TryGetValue(typeName, out PropertyObject t) ? t : null;
        }

        /// <summary>Default properties of a step type, or null.</summary>
        internal PropertyObject FindStepType(string typeName)
        {
            if (mStepTypes == null) LoadTypes();
            return mStepTypes.TryGetValue(typeName, out PropertyObject t) ? t : null;
        }

        /// <summary>A new value of a basic type or a named type.</summary>
        internal PropertyObject NewValue(PropertyValueTypes valueType, string typeName)
        {
            if (!string.IsNullOrEmpty(typeName))
            {
                PropertyObject t = FindType(typeName) ?? throw PropertyObject.Error("Unknown type '" + typeName + "'.");
                PropertyObject o = t.Clone("", 0);
                o.mName = "";
                return o;
            }
            return new PropertyObject(valueType == PropertyValueTypes.PropValType_NamedType ? PropertyValueTypes.PropValType_Container : valueType);
        }

        /// <summary>Creates a property object (an empty array of that type when asArray).</summary>
        public PropertyObject NewPropertyObject(PropertyValueTypes valueType, bool asArray, string typeNameParam, int options = 0)
        {
            PropertyObject value = NewValue(valueType, typeNameParam);
            return asArray ? PropertyObject.NewArray(value) : value;
        }

        /// <summary>Copy of a named type's default value, or null when no such type is defined.</summary>
        public PropertyObject GetTypeDefinition(string name) => FindType(name) == null ? null : NewValue(PropertyValueTypes.PropValType_NamedType, name);

        /// <summary>A new property object file.</summary>
        public PropertyObjectFile NewPropertyObjectFile(PropertyObjectFileTypes fileType) => new PropertyObjectFile(this, null);

        #endregion

        #region Globals, sequence files, contexts, messages

        /// <summary>Station globals.</summary>
        public PropertyObject Globals { get; }

        /// <summary>The file holding the station globals.</summary>
        public PropertyObjectFile GlobalsFile { get; }

        /// <summary>Loads a sequence file of the stand-in format; the same object for the same path until released as often as got.</summary>
        public SequenceFile GetSequenceFileEx(string path, int getSeqFileFlags = 0, TypeConflictHandlerTypes conflictHandler = TypeConflictHandlerTypes.ConflictHandler_Prompt)
        {
            string full = Path.GetFullPath(path);
            if (!mSequenceFiles.TryGetValue(full, out SequenceFile file))
            {
                file = SequenceFile.Load(this, full);
                mSequenceFiles[full] = file;
            }
            file.mLoadCount++;
            return file;
        }

        /// <summary>Releases a sequence file got with GetSequenceFileEx.</summary>
        public void ReleaseSequenceFileEx(SequenceFile sequenceFile, int options = 0)
        {
            if (--sequenceFile.mLoadCount <= 0) mSequenceFiles.Remove(sequenceFile.Path ?? "");
        }

        /// <summary>Finds a file: an existing absolute path, else relative to the folder of searchContext (a SequenceFile),
        /// the current folder or the root folder. Never prompts.</summary>
        public bool FindFile(string fileToFind, out string absolutePath, out bool userCancelled, FindFilePromptOptions promptOption,
            FindFileSearchListOptions srchListOption, bool isCommand, object searchContext)
        {
            userCancelled = false;
            string contextFolder = (searchContext as SequenceFile)?.Path is string p && p != "" ? Path.GetDirectoryName(p) : null;
            foreach (string folder in new[] { contextFolder, Directory.GetCurrentDirectory(), RootFolder })
            {
                string candidate = Path.IsPathRooted(fileToFind) || folder == null ? fileToFind : Path.Combine(folder, fileToFind);
                if (File.Exists(candidate))
                {
                    absolutePath = Path.GetFullPath(candidate);
                    return true;
                }
            }
            absolutePath = "";
            return false;
        }

        /// <summary>Window handle of the host application's main window: the stand-in has none (0).</summary>
        public int AppMainHwnd => 0;

        /// <summary>String helpers of the engine.</summary>
        public EngineUtility Utility { get; } = new EngineUtility();

        /// <summary>Starts an execution of a sequence (host side); get contexts with Execution.NewSequenceContext.</summary>
        public Execution NewExecution(SequenceFile sequenceFile, string sequenceName) => new Execution(this, sequenceFile, sequenceName);

        /// <summary>Edit-time context for a step, sequence or sequence file object (or any object, seen as Step).</summary>
        public SequenceContext NewEditContext(PropertyObject selectedObject, object selectedObjects, out object editArgs)
        {
            editArgs = null;
            return SequenceContext.ForEdit(this, selectedObject);
        }

        /// <summary>Records a UI message.</summary>
        public void PostUIMessage(Execution execution, Thread thread, UIMessageCodes eventCode, double numericData = 0, string stringData = "", object activeXData = null, bool synchronous = false)
        {
            UIMessages.Add(new UIMessage { Event = eventCode, ActiveXData = activeXData });
        }

        #endregion

        #region Undo

        /// <summary>A new empty undo stack.</summary>
        public UndoStack NewUndoStack() => new UndoStack();

        /// <summary>A creator of undo items for edits of objects of the file.</summary>
        public UndoItemCreator NewUndoItemCreator(EditKinds editKind, PropertyObjectFile file, string description) => new UndoItemCreator(file, description);

        #endregion
    }

    /// <summary>Information about a file.</summary>
    public class FileInformation
    {
        private readonly string mPath;

        internal FileInformation(string path) { mPath = path; }

        /// <summary>True when the file is a .NET assembly.</summary>
        public bool IsDotNetAssembly
        {
            get
            {
                try
                {
                    System.Reflection.AssemblyName.GetAssemblyName(mPath);
                    return true;
                }
                catch (BadImageFormatException) { return false; }
                catch (FileNotFoundException) { return false; }
            }
        }

        /// <summary>LabWindows/CVI DLLs are not recognised; always false.</summary>
        public bool IsCVIDll => false;
    }

    /// <summary>A file of property objects: a sequence file's, the station globals', or a standalone one.</summary>
    public class PropertyObjectFile
    {
        private readonly Engine mEngine;
        private readonly SequenceFile mSequenceFile;

        internal PropertyObjectFile(Engine engine, SequenceFile sequenceFile)
        {
            mEngine = engine;
            mSequenceFile = sequenceFile;
            Data = sequenceFile != null ? sequenceFile.AsPropertyObject().GetPropertyObject("Data", 0) : new PropertyObject(PropertyValueTypes.PropValType_Container, "Data");
        }

        /// <summary>Data of the file.</summary>
        public PropertyObject Data { get; }
        /// <summary>Path of the file.</summary>
        public string Path { get => mSequenceFile != null ? mSequenceFile.Path : mPath; set { if (mSequenceFile != null) mSequenceFile.Path = value; else mPath = value; } }
        private string mPath;
        /// <summary>File name, or "Untitled" when the file has no path.</summary>
        public string DisplayName => string.IsNullOrEmpty(Path) ? "Untitled" : System.IO.Path.GetFileName(Path);
        /// <summary>Number of changes made.</summary>
        public int ChangeCount { get; private set; }
        /// <summary>Counts a change.</summary>
        public void IncChangeCount() => ChangeCount++;
        /// <summary>Content type text.</summary>
        public string ContentType { get; set; } = "";
        /// <summary>File type description.</summary>
        public string FileTypeDescription { get; set; } = "";
        /// <summary>Version text.</summary>
        public string Version { get; set; } = "";
        /// <summary>Writing format.</summary>
        public FileWritingFormats FileWritingFormat { get; set; }
        /// <summary>Protection (never protected).</summary>
        public PropertyFileProtectionOptions Protection => PropertyFileProtectionOptions.plProtectionNone;
        /// <summary>True when the file on disk is read-only.</summary>
        public bool IsDiskFileReadOnly => File.Exists(Path) && new FileInfo(Path).IsReadOnly;
        /// <summary>Never locked.</summary>
        public bool Locked => false;

        /// <summary>Reads Data from Path (the generic &lt;Prop&gt; form); false when the file does not exist.</summary>
        public bool ReadFile(TypeConflictHandlerTypes handler)
        {
            if (!File.Exists(Path)) return false;
            Data.mSubs.Clear();
            PropertyXml.ReadChildren(XDocument.Load(Path).Root, Data, mEngine);
            return true;
        }

        /// <summary>Writes Data to Path.</summary>
        public void WriteFile(WriteFileFormat format)
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path)));
            var root = new XElement("PropertyObjectFile");
            PropertyXml.WriteChildren(Data, root);
            root.Save(Path);
        }
    }

    /// <summary>String helpers of the engine (Engine.Utility).</summary>
    public class EngineUtility
    {
        /// <summary>Escapes backslashes, double quotes and line breaks so that the text can stand in a string literal expression.</summary>
        public string Escape(string text, int options) => (text ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t");
        /// <summary>Same, with the options as an enum.</summary>
        public string Escape(string text, TSEngineEscapeOptions options) => Escape(text, (int)options);
    }

    /// <summary>An undoable edit.</summary>
    public interface IUndoItem
    {
        /// <summary>Reverts the edit.</summary>
        void Undo();
    }

    /// <summary>Undo item that puts an object back to a snapshot taken before an edit.</summary>
    internal class PropertyUndoItem : IUndoItem
    {
        private readonly PropertyObject mTarget, mSnapshot;
        private readonly PropertyObjectFile mFile;

        internal PropertyUndoItem(PropertyObject target, PropertyObject snapshot, PropertyObjectFile file)
        {
            mTarget = target;
            mSnapshot = snapshot;
            mFile = file;
        }

        /// <summary>Puts the object back to the snapshot.</summary>
        public void Undo()
        {
            mTarget.RestoreFrom(mSnapshot);
            mFile?.IncChangeCount();
        }
    }

    /// <summary>Several undo items undone as one, most recent first.</summary>
    internal class AggregateUndoItem : IUndoItem
    {
        private readonly List<IUndoItem> mItems;

        internal AggregateUndoItem(List<IUndoItem> items) { mItems = items; }

        /// <summary>Undoes every item, most recent first.</summary>
        public void Undo() { foreach (IUndoItem item in mItems) item.Undo(); }
    }

    /// <summary>Records the state of an object before an edit and makes an undo item for the edit.</summary>
    public class UndoItemCreator
    {
        private readonly PropertyObjectFile mFile;
        private PropertyObject mTarget, mSnapshot;

        internal UndoItemCreator(PropertyObjectFile file, string description) { mFile = file; }

        /// <summary>Starts an edit of the object (its state is recorded).</summary>
        public void BeginEditEx(PropertyObject editedObject, string description)
        {
            mTarget = editedObject;
            mSnapshot = editedObject.Clone("", 0);
        }

        /// <summary>Ends the edit.</summary>
        public void EndEdit() => HaveEditsBeenMade = !mTarget.SameAs(mSnapshot);

        /// <summary>True when the edited object changed between BeginEditEx and EndEdit.</summary>
        public bool HaveEditsBeenMade { get; private set; }

        /// <summary>The undo item of the edit.</summary>
        public IUndoItem CreateAndPostUndoItem(int flags, ApplicationSites site, object siteData) => new PropertyUndoItem(mTarget, mSnapshot, mFile);
    }

    /// <summary>Items of an undo stack; index 0 is the top (most recent).</summary>
    public class UndoItems
    {
        internal readonly List<IUndoItem> mItems = new List<IUndoItem>();

        /// <summary>Number of items.</summary>
        public int Count => mItems.Count;

        /// <summary>Removes and returns the item at the index (0 = top).</summary>
        public IUndoItem Remove(int index)
        {
            IUndoItem item = mItems[index];
            mItems.RemoveAt(index);
            return item;
        }
    }

    /// <summary>A stack of undo items.</summary>
    public class UndoStack
    {
        /// <summary>The items, top first.</summary>
        public UndoItems UndoItems { get; } = new UndoItems();

        /// <summary>Pushes an item on top.</summary>
        public void Push(IUndoItem item) => UndoItems.mItems.Insert(0, item);

        /// <summary>Replaces the top count items by one item that undoes them all.</summary>
        public void AggregateTopUndoItems(int count, string description, object reserved1 = null, object reserved2 = null)
        {
            List<IUndoItem> top = UndoItems.mItems.Take(count).ToList();
            UndoItems.mItems.RemoveRange(0, top.Count);
            Push(new AggregateUndoItem(top));
        }

        /// <summary>Pops the top item and undoes it.</summary>
        public void Undo()
        {
            if (UndoItems.Count > 0) UndoItems.Remove(0).Undo();
        }

        /// <summary>Removes all items.</summary>
        public void Clear() => UndoItems.mItems.Clear();
    }
}
