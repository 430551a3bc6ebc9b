// Stand-in for TestStand's engine API enums (NationalInstruments.TestStand.Interop.API): every spelling the Property Loader uses.
// Our own values, chosen to act like TestStand's flags (the stand-in acts on InsertIfMissing = 0x1 and QuietInvalidType only).
namespace NationalInstruments.TestStand.Interop.API
{
    /// <summary>Value type of a property object.</summary>
    public enum PropertyValueTypes
    {
        PropValType_Number = 0, PropValType_String = 1, PropValType_Boolean = 2, PropValType_Container = 3,
        PropValType_Reference = 4, PropValType_Array = 5, PropValType_NamedType = 6, PropValType_Enum = 7,
        Number = 0, String = 1, Boolean = 2, Container = 3, ActiveXData = 4, Array = 5, Enum = 7, UnknownDataType = -1
    }

    /// <summary>Representation of a number.</summary>
    public enum PropertyRepresentations
    {
        PropRep_Double = 0, PropRep_Int64 = 1, PropRep_UInteger64 = 2, PropRep_Single = 3,
        Default = 0, Int64 = 1, UInt64 = 2
    }

    /// <summary>Options of the property object methods (flags).</summary>
    [System.Flags]
    public enum PropertyOptions
    {
        PropOption_NoOptions = 0, PropOption_InsertIfMissing = 0x1, PropOption_CoerceToType = 0x1F8, PropOption_EvaluateJIT = 0x10000,
        PropOption_RuntimeTypesOnly = 0x100000, PropOption_NoValue = 0x200000,
        NoOptions = 0, InsertIfMissing = 0x1, DoNotCreate = 0x400, DisableErrorReporting = 0x800,
        DefaultValue = 0x1000, QuietInvalidType = 0x2000, EnableBuiltInLookup = 0x4000
    }

    /// <summary>Same options, other spelling.</summary>
    [System.Flags]
    public enum PropertySearchOptions { PropOption_NoOptions = 0, PropOption_InsertIfMissing = 0x1 }

    /// <summary>Same options, other spelling.</summary>
    [System.Flags]
    public enum PropOption { NoOptions = 0, InsertIfMissing = 0x1 }

    /// <summary>Same options, C++ spelling.</summary>
    [System.Flags]
    public enum PropOptions { kPropOptions_NoOptions = 0, kPropOptions_InsertIfMissing = 0x1 }

    /// <summary>Options of EvaluateEx.</summary>
    [System.Flags]
    public enum EvalOptions { kEvalOptions_ConvertResultToString = 0x8 }

    /// <summary>Options of EvaluateEx, other spelling.</summary>
    [System.Flags]
    public enum EvaluationOptions { NoOptions = 0, DoNotAlterValues = 0x2, ConvertResultToString = 0x8 }

    /// <summary>Options of GetValString.</summary>
    [System.Flags]
    public enum StringValOptions { kStringOptions_DontThrowOnNULL = 0x4000000, kStringOptions_DoThrowOnCStringExceptions = 0x8000000 }

    /// <summary>Step groups of a sequence.</summary>
    public enum StepGroups { StepGroup_Setup = 0, StepGroup_Main = 1, StepGroup_Cleanup = 2 }

    /// <summary>UI message codes.</summary>
    public enum UIMessageCodes { UIMsg_DataModified = 3, UIMsg_PropagateSequenceFileChanges = 36, UIMsg_NewUndoStackItem = 41 }

    /// <summary>Scopes of sequence default values kept by an execution.</summary>
    public enum SequenceDefaultValueScopes { ScopeRun = 0, ScopeRootSequenceCallChain = 1 }

    /// <summary>Kinds of edits for undo items.</summary>
    public enum EditKinds { EditKindOperationState = 0 }

    /// <summary>Application sites for undo items.</summary>
    public enum ApplicationSites { ApplicationSiteNone = 0 }

    /// <summary>Folders known to the engine.</summary>
    public enum TestStandPaths
    {
        TS_PATHS_LOCAL_DIR = 0, TestStandPath_ProgramFilesComponent = 1, TestStandPath_PublicComponent = 2,
        LocalAppData = 3, Icons = 4, TS_PLUGINS = 5, TS_UserModulesDir = 6
    }

    /// <summary>FindFile prompt options.</summary>
    [System.Flags]
    public enum FindFilePromptOptions
    {
        FindFile_PromptHonorUserPreference = 0, FFPO_DoNotPromptUserToBrowseIfFileIsMissing = 0x1,
        TSFindFilePromptTryWorkingDirectory = 0x10, TSFindFilePromptTryDatabaseFilesFolder = 0x20
    }

    /// <summary>FindFile search list options.</summary>
    [System.Flags]
    public enum FindFileSearchListOptions { FindFile_AddDirToSrchList_Ask = 0, FFSLO_DoNotIncludeFileContainingSequence = 0x1, TSFindFileSearchListTryDatabaseFilesFolder = 0x2 }

    /// <summary>Escape options.</summary>
    public enum TSEngineEscapeOptions { TSEscapeOptionEntireString = 0 }

    /// <summary>Type conflict handling when reading a file.</summary>
    public enum TypeConflictHandlerTypes { ConflictHandler_Prompt = 0 }

    /// <summary>Write format of a property object file.</summary>
    public enum WriteFileFormat { WriteFileFormat_INI = 0 }

    /// <summary>Writing formats of a property object file.</summary>
    public enum FileWritingFormats { FileWritingFormats_Human_Readable = 0 }

    /// <summary>Kinds of property object files.</summary>
    public enum PropertyObjectFileTypes { PropertyObjectFileTypes_XML = 0 }

    /// <summary>Protection of a property object file.</summary>
    public enum PropertyFileProtectionOptions { plProtectionNone = 0 }
}
