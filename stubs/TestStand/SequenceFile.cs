// Stand-in for TestStand's engine API (NationalInstruments.TestStand.Interop.API): sequence files, sequences, steps,
// executions, threads and sequence contexts, and the stand-in's own sequence file format.
//
// Sequence file format (plain XML; properties in the <Prop> form described in PropertyXml.cs):
//   <SequenceFile>
//     <FileGlobals> <Prop .../>* </FileGlobals>
//     <Attributes> <Prop .../>* </Attributes>                       sequence file attributes (optional)
//     <Sequence Name="MainSequence">
//       <Parameters> <Prop .../>* </Parameters>
//       <Locals> <Prop .../>* </Locals>
//       <Attributes> <Prop .../>* </Attributes>                     sequence attributes (optional)
//       <Setup> <Step .../>* </Setup>  <Main> ... </Main>  <Cleanup> ... </Cleanup>
//     </Sequence>
//   </SequenceFile>
//   <Step Name="Load Limits" Type="NI_PropertyLoader" Id="ID#:abc">  <Prop .../>* <Attributes>...</Attributes> </Step>
// A step starts from the default properties of its step type (from the type palettes) when the type is known;
// its <Prop>s change or add to them. The unique step id is kept in the step property TS.Id.
//
// Data layout of SequenceFile.AsPropertyObject(): Data.FileGlobalDefaults, Data.Seq.<sequence> with Locals, Parameters,
// Setup, Main, Cleanup (steps as sub-properties); sequence file attributes are Data's attributes.
// An execution works on copies: its FileGlobals per file and each call's Sequence (Locals, Parameters, steps) are
// clones made when the execution or call starts, so run-time changes do not touch the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace NationalInstruments.TestStand.Interop.API
{
    /// <summary>A sequence file.</summary>
    public class SequenceFile
    {
        private readonly Engine mEngine;
        private readonly PropertyObject mData;
        private readonly List<Sequence> mSequences = new List<Sequence>();
        private PropertyObjectFile mFile;
        internal int mLoadCount;

        internal static readonly string[] sGroups = { "Setup", "Main", "Cleanup" };

        /// <summary>A new file with no sequences.</summary>
        private SequenceFile(Engine engine)
        {
            mEngine = engine;
            mData = new PropertyObject(PropertyValueTypes.PropValType_Container) { mOwner = this };
            mData.Find("Data.FileGlobalDefaults", true);
            mData.Find("Data.Seq", true);
        }

        internal Engine Engine => mEngine;

        /// <summary>Path of the file ("" when never saved).</summary>
        public string Path { get; set; } = "";

        /// <summary>The file as a property object (Data.Seq, Data.FileGlobalDefaults).</summary>
        public PropertyObject AsPropertyObject() => mData;

        /// <summary>The file as a property object file.</summary>
        public PropertyObjectFile AsPropertyObjectFile() => mFile ?? (mFile = new PropertyObjectFile(mEngine, this));

        /// <summary>Default values of the file globals.</summary>
        public PropertyObject FileGlobalsDefaultValues => mData.Get("Data.FileGlobalDefaults");

        /// <summary>Number of sequences.</summary>
        public int NumSequences => mSequences.Count;
        /// <summary>Sequence by index.</summary>
        public Sequence GetSequence(int index) => mSequences[index];
        /// <summary>Sequence by name, or null.</summary>
        public Sequence GetSequenceByName(string name) => mSequences.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        /// <summary>True when a sequence of that name exists.</summary>
        public bool SequenceNameExists(string name) => GetSequenceByName(name) != null;
        /// <summary>Counts a change of the file.</summary>
        public void IncChangeCount() => AsPropertyObjectFile().IncChangeCount();

        /// <summary>Adds an empty sequence.</summary>
        private Sequence AddSequence(string name)
        {
            var po = new PropertyObject(PropertyValueTypes.PropValType_Container, name);
            foreach (string part in new[] { "Parameters", "Locals" }.Concat(sGroups)) po.Find(part, true);
            mData.Get("Data.Seq").InsertSubProperty("", 0, int.MaxValue, po);
            var sequence = new Sequence(this, po);
            mSequences.Add(sequence);
            return sequence;
        }

        #region Reading

        internal static SequenceFile Load(Engine engine, string path)
        {
            var file = new SequenceFile(engine) { Path = path };
            XElement root = XDocument.Load(path).Root;
            if (root.Element("FileGlobals") != null) PropertyXml.ReadChildren(root.Element("FileGlobals"), file.FileGlobalsDefaultValues, engine);
            if (root.Element("Attributes") != null) PropertyXml.ReadChildren(root.Element("Attributes"), file.mData.Get("Data").Attributes, engine);
            foreach (XElement s in root.Elements("Sequence"))
            {
                Sequence sequence = file.AddSequence((string)s.Attribute("Name"));
                PropertyObject po = sequence.AsPropertyObject();
                foreach (string part in new[] { "Parameters", "Locals" })
                {
                    if (s.Element(part) != null) PropertyXml.ReadChildren(s.Element(part), po.Get(part), engine);
                }
                if (s.Element("Attributes") != null) PropertyXml.ReadChildren(s.Element("Attributes"), po.Attributes, engine);
                for (int g = 0; g < sGroups.Length; g++)
                {
                    foreach (XElement st in s.Element(sGroups[g])?.Elements("Step") ?? Enumerable.Empty<XElement>())
                    {
                        string type = (string)st.Attribute("Type") ?? "";
                        PropertyObject defaults = engine.FindStepType(type);
                        PropertyObject step = defaults != null ? defaults.Clone("", 0) : new PropertyObject(PropertyValueTypes.PropValType_Container) { mTypeName = type };
                        step.mName = (string)st.Attribute("Name") ?? "";
                        PropertyXml.ReadChildren(st, step, engine);
                        step.SetValString("TS.Id", PropertyObject.InsertIfMissing, (string)st.Attribute("Id") ?? "ID#:" + Guid.NewGuid().ToString("N"));
                        po.Get(sGroups[g]).InsertSubProperty("", 0, int.MaxValue, step);
                    }
                }
                sequence.Rebuild();
            }
            return file;
        }

        #endregion
    }

    /// <summary>A sequence: parameters, locals and steps in the Setup, Main and Cleanup groups.</summary>
    public class Sequence
    {
        private readonly PropertyObject mData;
        private readonly List<Step>[] mSteps = { new List<Step>(), new List<Step>(), new List<Step>() };

        internal Sequence(SequenceFile file, PropertyObject data)
        {
            SequenceFile = file;
            mData = data;
            mData.mOwner = this;
            Rebuild();
        }

        /// <summary>File sequence this is a run-time copy or default-values copy of (null for the file's own).</summary>
        internal Sequence Source { get; set; }

        /// <summary>Re-reads the step objects from the data.</summary>
        internal void Rebuild()
        {
            for (int g = 0; g < 3; g++)
            {
                mSteps[g] = mData.Get(SequenceFile.sGroups[g]).mSubs.Select(p => p.mOwner as Step ?? new Step(this, p, (StepGroups)g)).ToList();
            }
        }

        /// <summary>A copy of this sequence with its own data (run-time copy).</summary>
        internal Sequence Copy() => new Sequence(SequenceFile, mData.Clone("", 0)) { Source = Source ?? this };

        /// <summary>File that holds the sequence.</summary>
        public SequenceFile SequenceFile { get; }
        /// <summary>Name of the sequence.</summary>
        public string Name { get => mData.mName; set => mData.mName = value; }
        /// <summary>The sequence as a property object.</summary>
        public PropertyObject AsPropertyObject() => mData;
        /// <summary>Locals.</summary>
        public PropertyObject Locals => mData.Get("Locals");
        /// <summary>Parameters.</summary>
        public PropertyObject Parameters => mData.Get("Parameters");
        /// <summary>Number of steps of the group.</summary>
        public int GetNumSteps(StepGroups stepGroup) => mSteps[(int)stepGroup].Count;
        /// <summary>Step by index in the group.</summary>
        public Step GetStep(int index, StepGroups stepGroup) => mSteps[(int)stepGroup][index];
        /// <summary>Step by unique id, or null.</summary>
        public Step GetStepByUniqueId(string uniqueStepId) => mSteps.SelectMany(s => s).FirstOrDefault(s => s.UniqueStepId == uniqueStepId);
    }

    /// <summary>A step of a sequence.</summary>
    public class Step
    {
        private readonly PropertyObject mData;

        internal Step(Sequence sequence, PropertyObject data, StepGroups group)
        {
            Sequence = sequence;
            mData = data;
            mData.mOwner = this;
            StepGroup = group;
        }

        /// <summary>Sequence that holds the step.</summary>
        public Sequence Sequence { get; }
        /// <summary>Name of the step.</summary>
        public string Name { get => mData.mName; set => mData.mName = value; }
        /// <summary>Unique id (TS.Id).</summary>
        public string UniqueStepId => mData.GetValString("TS.Id", 0);
        /// <summary>Group of the step.</summary>
        public StepGroups StepGroup { get; }
        /// <summary>The step's properties.</summary>
        public PropertyObject AsPropertyObject() => mData;
    }

    /// <summary>A thread of an execution.</summary>
    public class Thread
    {
        internal Thread(Execution execution) { Execution = execution; }

        /// <summary>Execution of the thread.</summary>
        public Execution Execution { get; }

        /// <summary>Records a UI message in the engine's UIMessages.</summary>
        public void PostUIMessageEx(UIMessageCodes eventCode, double numericData, string stringData, object activeXData, bool synchronous = false) =>
            Execution.Engine.PostUIMessage(Execution, this, eventCode, numericData, stringData, activeXData, synchronous);
    }

    /// <summary>An execution of a sequence: holds the run-time file globals and sequence default values.</summary>
    public class Execution
    {
        private readonly Dictionary<SequenceFile, PropertyObject> mFileGlobals = new Dictionary<SequenceFile, PropertyObject>();
        private readonly Dictionary<Tuple<Sequence, SequenceDefaultValueScopes>, Sequence> mDefaults = new Dictionary<Tuple<Sequence, SequenceDefaultValueScopes>, Sequence>();
        private SequenceContext mRoot;

        internal Execution(Engine engine, SequenceFile file, string sequenceName)
        {
            Engine = engine;
            Thread = new Thread(this);
            SequenceFile = file;
            Sequence = file.GetSequenceByName(sequenceName) ?? throw PropertyObject.Error("Sequence '" + sequenceName + "' does not exist.");
        }

        /// <summary>Engine.</summary>
        public Engine Engine { get; }
        /// <summary>The execution's thread.</summary>
        public Thread Thread { get; }
        /// <summary>File of the root sequence.</summary>
        public SequenceFile SequenceFile { get; }
        /// <summary>Root sequence (the file's).</summary>
        public Sequence Sequence { get; }

        /// <summary>Run-time file globals of the file (a copy made the first time the execution uses the file).</summary>
        internal PropertyObject FileGlobals(SequenceFile file)
        {
            if (!mFileGlobals.TryGetValue(file, out PropertyObject globals))
            {
                globals = file.FileGlobalsDefaultValues.Clone("FileGlobals", 0);
                mFileGlobals[file] = globals;
            }
            return globals;
        }

        /// <summary>Context running the step (host side). Without caller: the root call of the execution's sequence (one run-time
        /// copy, made on first use); with caller: a new call of the step's sequence made from the caller's context.</summary>
        public SequenceContext NewSequenceContext(Step step, SequenceContext caller = null)
        {
            Sequence fileSequence = step.Sequence.Source ?? step.Sequence;
            if (caller == null && mRoot != null && mRoot.Sequence.Source == fileSequence) return mRoot.At(step.UniqueStepId);
            Sequence defaults = mDefaults.Where(d => d.Key.Item1 == fileSequence).Select(d => d.Value).FirstOrDefault();
            Sequence runTime = (defaults ?? fileSequence).Copy();
            runTime.Source = fileSequence;
            var context = new SequenceContext(Engine, this, fileSequence.SequenceFile, runTime, runTime.GetStepByUniqueId(step.UniqueStepId), FileGlobals(fileSequence.SequenceFile), caller);
            if (caller == null) mRoot = context;
            return context;
        }

        /// <summary>Default values kept for later calls of the sequence, or null.</summary>
        public Sequence GetSequenceDefaultValues(Sequence sequence, SequenceDefaultValueScopes scope) =>
            mDefaults.TryGetValue(Tuple.Create(sequence.Source ?? sequence, scope), out Sequence s) ? s : null;

        /// <summary>A copy of the sequence to hold default values.</summary>
        public Sequence NewSequenceDefaultValues(Sequence sequence) => sequence.Copy();

        /// <summary>Keeps default values for later calls of their sequence in this execution.</summary>
        public void SetSequenceDefaultValues(Sequence defaultValues, SequenceDefaultValueScopes scope) =>
            mDefaults[Tuple.Create(defaultValues.Source ?? defaultValues, scope)] = defaultValues;
    }

    /// <summary>A sequence context: the step being run (or edited) and the data it sees.</summary>
    public class SequenceContext
    {
        private readonly PropertyObject mData;

        internal SequenceContext(Engine engine, Execution execution, SequenceFile file, Sequence sequence, Step step, PropertyObject fileGlobals, SequenceContext caller)
        {
            Engine = engine;
            Execution = execution;
            SequenceFile = file;
            Sequence = sequence;
            Step = step;
            FileGlobals = fileGlobals;
            Caller = caller;
            mData = new PropertyObject(PropertyValueTypes.PropValType_Container) { mOwner = this, mAliases = new Dictionary<string, PropertyObject>(StringComparer.OrdinalIgnoreCase) };
            var runState = new PropertyObject(PropertyValueTypes.PropValType_Container, "RunState") { mAliases = new Dictionary<string, PropertyObject>(StringComparer.OrdinalIgnoreCase) };
            Alias(mData, "StationGlobals", engine.Globals);
            Alias(mData, "FileGlobals", fileGlobals);
            Alias(mData, "Locals", sequence?.Locals);
            Alias(mData, "Parameters", sequence?.Parameters);
            Alias(mData, "Step", step?.AsPropertyObject());
            Alias(mData, "RunState", runState);
            Alias(mData, "ThisContext", mData);
            Alias(runState, "SequenceFile", file?.AsPropertyObject());
            Alias(runState, "Sequence", sequence?.AsPropertyObject());
            Alias(runState, "Step", step?.AsPropertyObject());
            Alias(runState, "Caller", caller?.mData);
            Alias(runState, "Root", Root.mData);
            Alias(runState, "ThisContext", mData);
        }

        static void Alias(PropertyObject container, string name, PropertyObject value)
        {
            if (value != null) container.mAliases[name] = value;
        }

        /// <summary>Edit-time context for the object: a step's, a sequence's or a file's data (else the object is seen as Step).</summary>
        internal static SequenceContext ForEdit(Engine engine, PropertyObject selected)
        {
            Step step = selected.mOwner as Step;
            Sequence sequence = step?.Sequence ?? selected.mOwner as Sequence;
            SequenceFile file = sequence?.SequenceFile ?? selected.mOwner as SequenceFile;
            var context = new SequenceContext(engine, null, file, sequence, step, file?.FileGlobalsDefaultValues, null);
            if (step == null && sequence == null && file == null) context.mData.mAliases["Step"] = selected;
            return context;
        }

        /// <summary>The same call positioned on another step of its sequence.</summary>
        internal SequenceContext At(string uniqueStepId) =>
            new SequenceContext(Engine, Execution, SequenceFile, Sequence, Sequence.GetStepByUniqueId(uniqueStepId), FileGlobals, Caller);

        /// <summary>Engine.</summary>
        public Engine Engine { get; }
        /// <summary>Execution, or null at edit time.</summary>
        public Execution Execution { get; }
        /// <summary>Thread, or null at edit time.</summary>
        public Thread Thread => Execution?.Thread;
        /// <summary>File of the sequence.</summary>
        public SequenceFile SequenceFile { get; }
        /// <summary>Sequence (the run-time copy during an execution).</summary>
        public Sequence Sequence { get; }
        /// <summary>Step (the run-time copy during an execution).</summary>
        public Step Step { get; }
        /// <summary>Context of the calling sequence, or null.</summary>
        public SequenceContext Caller { get; }
        /// <summary>Context of the root call.</summary>
        public SequenceContext Root => Caller?.Root ?? this;
        /// <summary>Station globals.</summary>
        public PropertyObject StationGlobals => Engine.Globals;
        /// <summary>File globals (run-time copy during an execution).</summary>
        public PropertyObject FileGlobals { get; }
        /// <summary>Locals of the sequence.</summary>
        public PropertyObject Locals => Sequence?.Locals;
        /// <summary>Parameters of the sequence.</summary>
        public PropertyObject Parameters => Sequence?.Parameters;
        /// <summary>True during an execution.</summary>
        public bool CanTrace() => Execution != null;
        /// <summary>The context as a property object: StationGlobals, FileGlobals, Locals, Parameters, Step, RunState, ThisContext.</summary>
        public PropertyObject AsPropertyObject() => mData;
    }
}
