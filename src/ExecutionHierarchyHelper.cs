/*
 * Records the chain of running sequence contexts, from the given context out through each Caller
 * link, and answers lookups against it. The list is built once in the constructor and never
 * changes afterwards, so it reflects the call chain at construction time. Entries are stored
 * innermost first. Each query is a linear, case-insensitive scan that stops at the first match, so
 * when a file or sequence appears at several call depths the innermost context wins. A query with
 * no match returns false or null.
 */
using NationalInstruments.TestStand.Interop.API;
using System.Collections.Generic;
using TSUtils = NationalInstruments.TestStand.TSUtils;
namespace NationalInstruments.TestStand.PropertyLoader
{
    /// <summary>
    /// Execution hierarchy helper class
    /// </summary>
    internal class ExecutionHierarchyHelper
    {
        #region private members

        /// <summary>
        /// Starting context of the walk. It is stored but not read again after the constructor.
        /// </summary>
        private SequenceContext mRootSequenceContext;
        /// <summary>
        /// Index 0 holds the starting context, and each later index holds the caller of the one
        /// before it.
        /// </summary>
        private List<ExecutionHierarchyInfo> mExecutionHierarchyList = new List<ExecutionHierarchyInfo>();

        #endregion

        #region public member functions

        /// <summary>
        /// Takes the snapshot of the call chain immediately.
        /// </summary>
        internal ExecutionHierarchyHelper(SequenceContext sequenceContext)
        {
            mRootSequenceContext = sequenceContext;
            CreateCurrentExecutionHierarchy(mRootSequenceContext);
        }

        /// <summary>
        /// Returns true when any recorded context has both the file path and the sequence name,
        /// compared ignoring case. A context without a sequence is recorded with an empty name.
        /// </summary>
        internal bool Exists(string sequenceFilePath, string sequenceName)
        {
            bool result = false;
            int totalExecutions = mExecutionHierarchyList.Count;
            for (int index = 0; index < totalExecutions; index++)
            {
                if (TSUtils.MiscUtil.StringEqualsIgnoreCase(sequenceFilePath, mExecutionHierarchyList[index].SequenceFilePath) &&
                    TSUtils.MiscUtil.StringEqualsIgnoreCase(sequenceName, mExecutionHierarchyList[index].SequenceName))
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Matches on file path only and returns the SequenceFile of the innermost matching
        /// context, or null.
        /// </summary>
        internal SequenceFile GetSequenceFile(string sequenceFilePath)
        {
            SequenceFile loadedSeqFile = null;
            int totalExecutions = mExecutionHierarchyList.Count;
            for (int index = 0; index < totalExecutions; index++)
            {
                if (TSUtils.MiscUtil.StringEqualsIgnoreCase(sequenceFilePath, mExecutionHierarchyList[index].SequenceFilePath))
                {
                    loadedSeqFile = mExecutionHierarchyList[index].SequenceContext.SequenceFile;
                    break;
                }
            }

            return loadedSeqFile;
        }

        /// <summary>
        /// Needs both path and name to match, and returns that context's Sequence, or null if no
        /// entry matches.
        /// </summary>
        internal Sequence GetSequence(string sequenceFilePath, string sequenceName)
        {
            Sequence result = null;
            int totalExecutions = mExecutionHierarchyList.Count;
            for (int index = 0; index < totalExecutions; index++)
            {
                if (TSUtils.MiscUtil.StringEqualsIgnoreCase(sequenceFilePath, mExecutionHierarchyList[index].SequenceFilePath) &&
                    TSUtils.MiscUtil.StringEqualsIgnoreCase(sequenceName, mExecutionHierarchyList[index].SequenceName))
                {
                    result = mExecutionHierarchyList[index].SequenceContext.Sequence;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the run-time FileGlobals of the innermost context executing the file, or null so
        /// the caller can fall back to something else.
        /// </summary>
        internal PropertyObject GetFileGlobals(string sequenceFilePath)
        {
            PropertyObject loadedFileGlobals = null;
            int totalExecutions = mExecutionHierarchyList.Count;
            for (int index = 0; index < totalExecutions; index++)
            {
                if (TSUtils.MiscUtil.StringEqualsIgnoreCase(sequenceFilePath, mExecutionHierarchyList[index].SequenceFilePath))
                {
                    loadedFileGlobals = mExecutionHierarchyList[index].SequenceContext.FileGlobals;
                    break;
                }
            }

            return loadedFileGlobals;
        }

        #endregion

        #region private member functions

        /// <summary>
        /// Recurses once per call depth, adding the context before its caller. A chain of three
        /// contexts yields three entries, ordered inner, middle, outer.
        /// </summary>
        private void CreateCurrentExecutionHierarchy(SequenceContext sequenceContext)
        {
            var newExecutionHierarchy = new ExecutionHierarchyInfo(sequenceContext);
            mExecutionHierarchyList.Add(newExecutionHierarchy);

            var parentContext = sequenceContext.Caller;
            if (parentContext != null)
            {
                CreateCurrentExecutionHierarchy(parentContext);
            }
        }

        /// <summary>
        /// Thin wrapper whose path and name are read live from the wrapped context each time they
        /// are asked for.
        /// </summary>
        private class ExecutionHierarchyInfo
        {
            internal ExecutionHierarchyInfo(SequenceContext sequenceContext)
            {
                SequenceContext = sequenceContext;
            }

            internal SequenceContext SequenceContext { get; private set; }

            internal string SequenceFilePath
            {
                get
                {
                    return SequenceContext.SequenceFile.Path;
                }
            }

            /// <summary>
            /// Yields an empty name instead of dereferencing a missing Sequence.
            /// </summary>
            internal string SequenceName
            {
                get
                {
                    string name = "";
                    if (SequenceContext.Sequence != null)
                    {
                        name = SequenceContext.Sequence.Name;
                    }
                    return name;
                }
            }

        }

        #endregion

    }
}
