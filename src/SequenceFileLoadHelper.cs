using System;
using System.IO;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// Gives the sequence file that a Property Loader source names: the sequence file of the context for
    /// "&lt;Current Sequence File&gt;", a file of the running call chain, or else the file loaded through the engine,
    /// which is released when this object is disposed.
    /// </summary>
    internal class SequenceFileLoadHelper : IDisposable
    {
        #region private members

        private SequenceContext mSequenceContext;
        private SequenceFile mSequenceFile;
        private bool mLoadedByHelper;

        #endregion

        #region public member functions

        /// <summary>
        /// Finds or loads the sequence file.
        /// </summary>
        /// <param name="sequenceFilePath">"&lt;Current Sequence File&gt;" or the path of the sequence file.</param>
        /// <param name="sequenceContext">The context of the step or of the edit operation.</param>
        /// <param name="executionHierarchyHelper">The call chain of the execution, or null when there is none.</param>
        /// <param name="promptToFindFile">True to let the engine prompt the user when the file is not found.</param>
        /// <param name="operation">The operation the file is wanted for.</param>
        internal SequenceFileLoadHelper(string sequenceFilePath, SequenceContext sequenceContext, ExecutionHierarchyHelper executionHierarchyHelper, bool promptToFindFile, Operation operation)
        {
            mSequenceContext = sequenceContext;
            // Either spelling of the current sequence file yields the context's file. That file is
            // never loaded here, so Dispose releases nothing.
            if (MiscUtil.StringEqualsIgnoreCase(sequenceFilePath, PropertyLoaderConstants.CurrentSequenceFileFormat1) ||
                MiscUtil.StringEqualsIgnoreCase(sequenceFilePath, PropertyLoaderConstants.CurrentSequenceFileFormat2))
            {
                mSequenceFile = sequenceContext.SequenceFile;
                return;
            }

            Engine engine = sequenceContext.Engine;
            string absolutePath;
            bool userCancelled;
            FindFilePromptOptions promptOption = promptToFindFile ? FindFilePromptOptions.FindFile_PromptHonorUserPreference : FindFilePromptOptions.FFPO_DoNotPromptUserToBrowseIfFileIsMissing;
            // A false result throws FileNotFoundException with the path as given, not the resolved
            // path.
            if (!engine.FindFile(sequenceFilePath, out absolutePath, out userCancelled, promptOption, FindFileSearchListOptions.FindFile_AddDirToSrchList_Ask, false, sequenceContext.SequenceFile))
            {
                throw new FileNotFoundException(MiscHelper.GetErrorDescription(engine, "SEQUENCE_FILE_NOT_FOUND", sequenceFilePath), sequenceFilePath);
            }

            // With a call chain, only the chain is searched and the context's file is not checked.
            // A file the chain lacks is loaded from disk below.
            if (executionHierarchyHelper != null)
            {
                mSequenceFile = executionHierarchyHelper.GetSequenceFile(absolutePath);
            }
            else if (sequenceContext.SequenceFile != null && MiscUtil.StringEqualsIgnoreCase(sequenceContext.SequenceFile.Path, absolutePath))
            {
                mSequenceFile = sequenceContext.SequenceFile;
            }

            // Only a file loaded here sets mLoadedByHelper. Dispose therefore never releases a
            // file owned by the execution or the context.
            if (mSequenceFile == null)
            {
                // Type conflicts with types already loaded prompt the user.
                mSequenceFile = engine.GetSequenceFileEx(absolutePath, 0, TypeConflictHandlerTypes.ConflictHandler_Prompt);
                mLoadedByHelper = true;
            }
        }

        /// <summary>
        /// The sequence file.
        /// </summary>
        internal SequenceFile SequenceFile
        {
            get
            {
                return mSequenceFile;
            }
        }

        /// <summary>
        /// Releases the sequence file if this object loaded it.
        /// </summary>
        public void Dispose()
        {
            if (mLoadedByHelper)
            {
                mSequenceContext.Engine.ReleaseSequenceFileEx(mSequenceFile, 0);
                // Clearing the flag keeps a second Dispose from releasing the file again.
                mLoadedByHelper = false;
            }
        }

        #endregion
    }
}
