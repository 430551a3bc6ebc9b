/*
 * Keeps window layout settings for the import/export tool in one file under the TestStand local
 * application data folder, with a separate entry for each sequence file. Initialize builds the
 * single instance for a sequence file, keyed by its file name or display name. The constructor
 * reads that file if it exists, or writes a default one. Reading copies the matching entry of the
 * Settings array into mSettingsData, which the layout properties then read and write in memory
 * only. Write and SaveSettings move that entry to the end of the array, trim the oldest entry when
 * ten are present, and save the file under a named mutex.
 */
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;
using System;
using System.Drawing;
using System.IO;
using System.Threading;

namespace NationalInstruments.TestStand.PropertyLoader.ImportExportTool
{
    internal class ImportExportToolSettingsFile
    {
        /// <summary>
        /// Names under which the import, export and alias sub-objects are stored inside the current
        /// settings container.
        /// </summary>
        private const string PropertyImportString = "PropertyImport";
        private const string PropertyExportString = "PropertyExport";
        private const string AliasNamesString = "AliasNames";
        /// <summary>
        /// Named system-wide mutex; file reads and writes in this class lock on this name, so
        /// separate processes running the tool take turns on the file.
        /// </summary>
        private const string ImportExportToolSettingsMutexName = @"NationalInstrumentsTestStandImportExportToolReadWriteSettingsMutex";
        /// <summary>
        /// Starts with a backslash because Initialize appends it directly to the local application
        /// data path.
        /// </summary>
        private const string ImportExportToolIniName = @"\ImportExportTool.ini";
        /// <summary>
        /// Used to create the settings file object and new property objects.
        /// </summary>
        private Engine mEngine;
        /// <summary>
        /// Settings container for the current identifier. It stays null until ReadSettingsData
        /// finds a matching entry or InitializeDefaultSettings creates one. The layout properties
        /// read and write it with option 0, and nothing reaches disk until Write.
        /// </summary>
        private PropertyObject mSettingsData;
        /// <summary>
        /// In-memory file whose Data holds the Settings array with one container per identifier;
        /// Write saves it in INI format.
        /// </summary>
        private PropertyObjectFile mPropertyObjectFile;
        /// <summary>
        /// Key for this sequence file's entry, taken from GetSequenceFileIdentifier.
        /// </summary>
        private string mIdentifier;
        /// <summary>
        /// Set only by Initialize.
        /// </summary>
        private static ImportExportToolSettingsFile mInstance;

        /// <summary>
        /// Returns a stored sub-object only when it exists and the Identifier saved in
        /// mSettingsData is non-empty and equal to mIdentifier, compared case-sensitively;
        /// otherwise returns null. SetDefaultSettings gives a freshly created container an empty
        /// Identifier, so callers get null until SetSettingsData writes mIdentifier into it.
        /// </summary>
        private PropertyObject GetPropertyObject(string name)
        {
            PropertyObject propertyObj = null;
            if (mSettingsData.Exists(name, 0))
            {
                propertyObj = mSettingsData.GetPropertyObject(name, 0);
                if (IdentifierFromSetting.Length > 0 && IdentifierFromSetting == mIdentifier)
                {

                    return propertyObj;
                }
            }
            propertyObj = null;
            return propertyObj;
        }

        /// <summary>
        /// Each Size property stores Height and Width as two numbers under dotted names. Reading
        /// casts them back to int, which drops any fraction, and rebuilds the Size in (width,
        /// height) order.
        /// </summary>
        internal Size AppSize
        {
            get
            {
                int height = (int)mSettingsData.GetValNumber("AppSize.Height", 0);
                int width = (int)mSettingsData.GetValNumber("AppSize.Width", 0);
                return new Size(width, height);
            }
            set
            {
                mSettingsData.SetValNumber("AppSize.Height", 0, value.Height);
                mSettingsData.SetValNumber("AppSize.Width", 0, value.Width);
            }
        }

        /// <summary>
        /// Identifier stored inside mSettingsData, which is separate from mIdentifier computed for
        /// the open sequence file; the two agree once SetSettingsData has run.
        /// </summary>
        internal string IdentifierFromSetting
        {
            get
            {
                return mSettingsData.GetValString("Identifier", 0);
            }
        }

        internal int SplitterDistance
        {
            get
            {
                return (int)mSettingsData.GetValNumber("SplitterDistance", 0);
            }
            set
            {
                mSettingsData.SetValNumber("SplitterDistance", 0, value);
            }
        }

        internal Size ImportOptionsPanelSize
        {
            get
            {
                int height = (int)mSettingsData.GetValNumber("ImportOptionsPanelSize.Height", 0);
                int width = (int)mSettingsData.GetValNumber("ImportOptionsPanelSize.Width", 0);
                return new Size(width, height);
            }
            set
            {
                mSettingsData.SetValNumber("ImportOptionsPanelSize.Height", 0, value.Height);
                mSettingsData.SetValNumber("ImportOptionsPanelSize.Width", 0, value.Width);
            }
        }

        internal Size ExportOptionsPanelSize
        {
            get
            {
                int height = (int)mSettingsData.GetValNumber("ExportOptionsPanelSize.Height", 0);
                int width = (int)mSettingsData.GetValNumber("ExportOptionsPanelSize.Width", 0);
                return new Size(width, height);
            }
            set
            {
                mSettingsData.SetValNumber("ExportOptionsPanelSize.Height", 0, value.Height);
                mSettingsData.SetValNumber("ExportOptionsPanelSize.Width", 0, value.Width);
            }
        }

        internal Size ImportOptionsPropertyPanelSize
        {
            get
            {
                int height = (int)mSettingsData.GetValNumber("ImportOptionsPropertyPanelSize.Height", 0);
                int width = (int)mSettingsData.GetValNumber("ImportOptionsPropertyPanelSize.Width", 0);
                return new Size(width, height);
            }
            set
            {
                mSettingsData.SetValNumber("ImportOptionsPropertyPanelSize.Height", 0, value.Height);
                mSettingsData.SetValNumber("ImportOptionsPropertyPanelSize.Width", 0, value.Width);
            }
        }

        internal Size ExportOptionsPropertyPanelSize
        {
            get
            {
                int height = (int)mSettingsData.GetValNumber("ExportOptionsPropertyPanelSize.Height", 0);
                int width = (int)mSettingsData.GetValNumber("ExportOptionsPropertyPanelSize.Width", 0);
                return new Size(width, height);
            }
            set
            {
                mSettingsData.SetValNumber("ExportOptionsPropertyPanelSize.Height", 0, value.Height);
                mSettingsData.SetValNumber("ExportOptionsPropertyPanelSize.Width", 0, value.Width);
            }
        }

        internal Size ImportOptionsUserControlSize
        {
            get
            {
                int height = (int)mSettingsData.GetValNumber("ImportOptionsUserControlSize.Height", 0);
                int width = (int)mSettingsData.GetValNumber("ImportOptionsUserControlSize.Width", 0);
                return new Size(width, height);
            }
            set
            {
                mSettingsData.SetValNumber("ImportOptionsUserControlSize.Height", 0, value.Height);
                mSettingsData.SetValNumber("ImportOptionsUserControlSize.Width", 0, value.Width);
            }
        }

        internal Size ExportOptionsUserControlSize
        {
            get
            {
                int height = (int)mSettingsData.GetValNumber("ExportOptionsUserControlSize.Height", 0);
                int width = (int)mSettingsData.GetValNumber("ExportOptionsUserControlSize.Width", 0);
                return new Size(width, height);
            }
            set
            {
                mSettingsData.SetValNumber("ExportOptionsUserControlSize.Height", 0, value.Height);
                mSettingsData.SetValNumber("ExportOptionsUserControlSize.Width", 0, value.Width);
            }
        }

        internal Size ImportOptionsSplitContainerSize
        {
            get
            {
                int height = (int)mSettingsData.GetValNumber("ImportOptionsSplitContainerSize.Height", 0);
                int width = (int)mSettingsData.GetValNumber("ImportOptionsSplitContainerSize.Width", 0);
                return new Size(width, height);
            }
            set
            {
                mSettingsData.SetValNumber("ImportOptionsSplitContainerSize.Height", 0, value.Height);
                mSettingsData.SetValNumber("ImportOptionsSplitContainerSize.Width", 0, value.Width);
            }
        }

        internal int ImportOptionsSplitterDistance
        {
            get
            {
                return (int)mSettingsData.GetValNumber("ImportOptionsSplitterDistance", 0);
            }
            set
            {
                mSettingsData.SetValNumber("ImportOptionsSplitterDistance", 0, value);
            }
        }

        internal int ImportPropertySelectorSplitterDistance
        {
            get
            {
                return (int)mSettingsData.GetValNumber("ImportPropertySelectorSplitterDistance", 0);
            }
            set
            {
                mSettingsData.SetValNumber("ImportPropertySelectorSplitterDistance", 0, value);
            }
        }

        internal Size ImportPropertySelectorSplitContainerSize
        {
            get
            {
                int height = (int)mSettingsData.GetValNumber("ImportPropertySelectorSplitContainerSize.Height", 0);
                int width = (int)mSettingsData.GetValNumber("ImportPropertySelectorSplitContainerSize.Width", 0);
                return new Size(width, height);
            }
            set
            {
                mSettingsData.SetValNumber("ImportPropertySelectorSplitContainerSize.Height", 0, value.Height);
                mSettingsData.SetValNumber("ImportPropertySelectorSplitContainerSize.Width", 0, value.Width);
            }
        }

        /// <summary>
        /// Column widths for the import and export panels are kept under separate keys in the same
        /// container.
        /// </summary>
        internal int ImportPanelKeyNameColumnWidth
        {
            get
            {
                return (int)mSettingsData.GetValNumber("ImportPanel.KeyNameColumnWidth", 0);
            }
            set
            {
                mSettingsData.SetValNumber("ImportPanel.KeyNameColumnWidth", 0, value);
            }
        }

        internal int ImportPanelValueNameColumnWidth
        {
            get
            {
                return (int)mSettingsData.GetValNumber("ImportPanel.ValueNameColumnWidth", 0);
            }
            set
            {
                mSettingsData.SetValNumber("ImportPanel.ValueNameColumnWidth", 0, value);
            }
        }

        internal int ExportOptionsSplitterDistance
        {
            get
            {
                return (int)mSettingsData.GetValNumber("ExportOptionsSplitterDistance", 0);
            }
            set
            {
                mSettingsData.SetValNumber("ExportOptionsSplitterDistance", 0, value);
            }
        }

        internal Size ExportOptionsSplitterContainerSize
        {
            get
            {
                int height = (int)mSettingsData.GetValNumber("ExportOptionsSplitterContainerSize.Height", 0);
                int width = (int)mSettingsData.GetValNumber("ExportOptionsSplitterContainerSize.Width", 0);
                return new Size(width, height);
            }
            set
            {
                mSettingsData.SetValNumber("ExportOptionsSplitterContainerSize.Height", 0, value.Height);
                mSettingsData.SetValNumber("ExportOptionsSplitterContainerSize.Width", 0, value.Width);
            }
        }

        internal int ExportPropertySelectorSplitterDistance
        {
            get
            {
                return (int)mSettingsData.GetValNumber("ExportPropertySelectorSplitterDistance", 0);
            }
            set
            {
                mSettingsData.SetValNumber("ExportPropertySelectorSplitterDistance", 0, value);
            }
        }

        internal Size ExportPropertySelectorSplitContainerSize
        {
            get
            {
                int height = (int)mSettingsData.GetValNumber("ExportPropertySelectorSplitContainerSize.Height", 0);
                int width = (int)mSettingsData.GetValNumber("ExportPropertySelectorSplitContainerSize.Width", 0);
                return new Size(width, height);
            }
            set
            {
                mSettingsData.SetValNumber("ExportPropertySelectorSplitContainerSize.Height", 0, value.Height);
                mSettingsData.SetValNumber("ExportPropertySelectorSplitContainerSize.Width", 0, value.Width);
            }
        }

        internal int ExportPanelKeyNameColumnWidth
        {
            get
            {
                return (int)mSettingsData.GetValNumber("ExportPanel.KeyNameColumnWidth", 0);
            }
            set
            {
                mSettingsData.SetValNumber("ExportPanel.KeyNameColumnWidth", 0, value);
            }
        }

        internal int ExportPanelValueNameColumnWidth
        {
            get
            {
                return (int)mSettingsData.GetValNumber("ExportPanel.ValueNameColumnWidth", 0);
            }
            set
            {
                mSettingsData.SetValNumber("ExportPanel.ValueNameColumnWidth", 0, value);
            }
        }

        /// <summary>
        /// The getter goes through GetPropertyObject, so it returns null when the stored identifier
        /// does not match. The setter replaces any existing PropertyImport sub-property: it deletes
        /// the old one, renames value and inserts it at index 0. A null value throws on the rename.
        /// </summary>
        internal PropertyObject PropertySourceImportObject
        {
            get
            {
                return GetPropertyObject(PropertyImportString);
            }
            set
            {
                if (mSettingsData.Exists(PropertyImportString, 0))
                {
                    mSettingsData.DeleteSubProperty(PropertyImportString, 0);
                }
                value.Name = PropertyImportString;
                mSettingsData.InsertSubProperty("", 0, 0, value);
            }
        }

        /// <summary>
        /// Uses the same replace-by-name scheme as PropertySourceImportObject, under the
        /// PropertyExport name.
        /// </summary>
        internal PropertyObject PropertySourceExportObject
        {
            get
            {
                return GetPropertyObject(PropertyExportString);
            }
            set
            {
                if (mSettingsData.Exists(PropertyExportString, 0))
                {
                    mSettingsData.DeleteSubProperty(PropertyExportString, 0);
                }
                value.Name = PropertyExportString;
                mSettingsData.InsertSubProperty("", 0, 0, value);
            }
        }

        /// <summary>
        /// Uses the same replace-by-name scheme as PropertySourceImportObject, under the AliasNames
        /// name.
        /// </summary>
        internal PropertyObject AliasNameObject
        {
            get
            {
                return GetPropertyObject(AliasNamesString);
            }
            set
            {
                if (mSettingsData.Exists(AliasNamesString, 0))
                {
                    mSettingsData.DeleteSubProperty(AliasNamesString, 0);
                }
                value.Name = AliasNamesString;
                mSettingsData.InsertSubProperty("", 0, 0, value);
            }
        }


        
        /// <summary>
        /// Null until Initialize runs; each later Initialize replaces it with a new object for the
        /// new sequence file.
        /// </summary>
        public static ImportExportToolSettingsFile Instance
        {
            get
            {
                return mInstance;
            }
        }

        /// <summary>
        /// Uses only the file name, so a path ending in \Test.seq gives Test.seq, and two files
        /// with the same name in different folders share one entry. An unsaved file has an empty
        /// path, so its display name is used instead.
        /// </summary>
        private static string GetSequenceFileIdentifier(SequenceFile selectedSequenceFile)
        {
            string identifier = string.Empty;
            string path = selectedSequenceFile.Path;
            path = Path.GetFileName(path);
            if (string.IsNullOrEmpty(path))
            {
                identifier = selectedSequenceFile.AsPropertyObjectFile().DisplayName;
            }
            else
            {
                identifier = path;
            }
            return identifier;
        }

        /// <summary>
        /// Builds the settings path from the TestStand local application data folder plus the ini
        /// name, then creates the instance, which reads or creates the file at once.
        /// </summary>
        public static void Initialize(Engine engine, SequenceFile seqFile)
        {
            string testStandAppDataPath = engine.GetTestStandPath(TestStandPaths.LocalAppData);
            mInstance = new ImportExportToolSettingsFile(engine, testStandAppDataPath + ImportExportToolIniName, GetSequenceFileIdentifier(seqFile));
        }

        /// <summary>
        /// Sets up a property object file created with the XML type, which Write later saves with
        /// the INI write format. Under the mutex it reads an existing file or writes a default one.
        /// Read and Write open the same named mutex again: a Windows mutex already owned by this
        /// thread is acquired again without blocking, and each ReleaseMutex balances one WaitOne.
        /// </summary>
        private ImportExportToolSettingsFile(Engine engine, string settingsFilePath, string identifier)
        {
            mEngine = engine;
            mPropertyObjectFile = mEngine.NewPropertyObjectFile(PropertyObjectFileTypes.PropertyObjectFileTypes_XML);
            mIdentifier = identifier;
            mPropertyObjectFile.ContentType = "ImportExportSettings";
            mPropertyObjectFile.FileTypeDescription = "";
            mPropertyObjectFile.FileWritingFormat = FileWritingFormats.FileWritingFormats_Human_Readable;
            mPropertyObjectFile.Path = settingsFilePath;
            mPropertyObjectFile.Version = "1.0";
            using (Mutex mutex = new Mutex(false, ImportExportToolSettingsMutexName))
            {
                mutex.WaitOne();
                try
                {
                    if (File.Exists(settingsFilePath))
                    {
                        Read();
                    }
                    else
                    {
                        // With mSettingsData still null, Write fills in the defaults first and
                        // then adds them as the first Settings entry.
                        Write(); //Initialize the default INI file
                    }
                }
                finally
                { 
                    mutex.ReleaseMutex(); 
                }
            }

        }

        /// <summary>
        /// Reloads the file, sets mSettingsData to the entry whose Identifier matches, and then
        /// applies SetDefaultSettings to it. If no entry matches, mSettingsData keeps its earlier
        /// value, or gets a new default container when it is null.
        /// </summary>
        internal void Read()
        {
            using (Mutex mutex = new Mutex(false, ImportExportToolSettingsMutexName))
            {
                mutex.WaitOne();
                try
                {
                    if (mPropertyObjectFile.ReadFile(TypeConflictHandlerTypes.ConflictHandler_Prompt))
                    {
                        ReadSettingsData();
                    }
                    // Runs whether or not ReadFile succeeded, so mSettingsData is not null after a
                    // normal return.
                    InitializeDefaultSettings();
                }
                catch //To catch errors if the ini file is corrupted.
                {
                    InitializeDefaultSettings(); //Use defaults in the case ini file is corrupted.
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
      
        }

        /// <summary>
        /// Accepts Settings only if it is an array of containers. It scans the array in order and
        /// takes the first element whose Identifier equals mIdentifier, ignoring case. When nothing
        /// matches, mSettingsData is left unchanged.
        /// </summary>
        private void ReadSettingsData()
        {
            if (mPropertyObjectFile.Data.Exists("Settings", 0))
            {
                PropertyObject settings = mPropertyObjectFile.Data.GetPropertyObject("Settings", 0);

                if (settings.Type.ValueType == PropertyValueTypes.PropValType_Array &&
                    settings.Type.ElementType.ValueType == PropertyValueTypes.PropValType_Container)
                {
                    int numItems = settings.GetNumElements();

                    for (int i = 0; i < numItems; i++)
                    {
                        PropertyObject sequenceFileSettings = settings.GetPropertyObjectByOffset(i, 0);
                        string idString = sequenceFileSettings.GetValString("Identifier", 0);

                        if (MiscUtil.StringEqualsIgnoreCase(idString, mIdentifier))
                        {
                            this.mSettingsData = sequenceFileSettings;
                            break;
                        }
                    }
                }
            }
        }
 
        /// <summary>
        /// Fills in defaults if nothing was read, moves the current entry into the Settings array,
        /// and then saves the whole file. The in-memory array update happens before the mutex is
        /// taken; only WriteFile runs under the lock.
        /// </summary>
        internal void Write()
        { 
            if (mSettingsData == null)
            {
                InitializeDefaultSettings();
            }

            SetSettingsData();
            using (Mutex mutex = new Mutex(false, ImportExportToolSettingsMutexName))
            {
                mutex.WaitOne();
                try
                {
                    // Saves every entry in the file, including those for other identifiers, using
                    // the INI write format.
                    mPropertyObjectFile.WriteFile(WriteFileFormat.WriteFileFormat_INI);
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Stamps mIdentifier into the current settings and makes sure Settings is an array of
        /// containers. It then removes the first entry with the same identifier, ignoring case, and
        /// appends the current settings as the last element, so the array runs from oldest to
        /// newest.
        /// </summary>
        private void SetSettingsData()
        { 
            mSettingsData.SetValString("Identifier", 0, mIdentifier);
           
            CreateArrayOfSettingsInPropFile();
            
            PropertyObject settings = mPropertyObjectFile.Data.GetPropertyObject("Settings", 0);

            int numItems = settings.GetNumElements();

            for (int i = 0; i < numItems; i++)
            {
                PropertyObject sequenceFileSettings = settings.GetPropertyObjectByOffset(i, 0);
                string idString = sequenceFileSettings.GetValString("Identifier", 0);

                if (MiscUtil.StringEqualsIgnoreCase(idString, mIdentifier))
                {
                    settings.DeleteElements(i, 1, 0);
                    break;
                }
            }

            numItems = settings.GetNumElements();

            // Drops the oldest entry only when exactly ten remain. For example, ten entries with
            // the current identifier at offset 3 fall to nine after its removal, so nothing is
            // trimmed and the append brings the count back to ten. Ten entries without that
            // identifier lose offset 0, and the append again gives ten.
            if (numItems == 10)
            {
                settings.DeleteElements(0, 1, 0);
            }

            // Grows the array by one and places mSettingsData in the new last slot.
            settings.SetNumElements(settings.GetNumElements() + 1, 0);
            settings.SetPropertyObjectByOffset(settings.GetNumElements() - 1, 0, mSettingsData);
        }
      
        /// <summary>
        /// If Settings is missing, or is anything other than an array of containers, it is deleted
        /// and replaced by an empty array; the true argument requests an array. A malformed entry
        /// therefore loses everything it held.
        /// </summary>
        private void CreateArrayOfSettingsInPropFile()
        {
            bool recreate = false;
            if (!mPropertyObjectFile.Data.Exists("Settings", 0))
            {
                recreate = true;
            }
            else
            {
                PropertyObject settings = mPropertyObjectFile.Data.GetPropertyObject("Settings", 0);

                if (settings.Type.ValueType != PropertyValueTypes.PropValType_Array ||
                            settings.Type.ElementType.ValueType != PropertyValueTypes.PropValType_Container)
                {
                    recreate = true;
                }
            }

            if (recreate)
            {
                if (mPropertyObjectFile.Data.Exists("Settings", 0))
                {
                    mPropertyObjectFile.Data.DeleteSubProperty("Settings", 0);
                }

                PropertyObject newSettings = mEngine.NewPropertyObject(PropertyValueTypes.PropValType_Container, true, "", 0);
                newSettings.Name = "Settings";
                mPropertyObjectFile.Data.InsertSubProperty("", 0, 0, newSettings);
            }
        }

        /// <summary>
        /// Creates an empty, non-array container only when none exists, then applies the defaults;
        /// an existing mSettingsData object is never replaced.
        /// </summary>
        private void InitializeDefaultSettings()
        {
            if (mSettingsData == null)
            {
                mSettingsData = mEngine.NewPropertyObject(PropertyValueTypes.PropValType_Container, false, "", 0);
            }

            SetDefaultSettings();
        }

        /// <summary>
        /// Sets default values for every key the layout properties use, plus an empty Identifier.
        /// Each call passes option 5, where the accessors pass 0.
        /// </summary>
        private void SetDefaultSettings()
        {
            mSettingsData.SetValNumber("AppSize.Height", 5, 601); 
            mSettingsData.SetValNumber("AppSize.Width", 5, 997);

            mSettingsData.SetValNumber("ImportOptionsPanelSize.Height", 5, 258); 
            mSettingsData.SetValNumber("ImportOptionsPanelSize.Width", 5, 675);

            mSettingsData.SetValNumber("ImportOptionsPropertyPanelSize.Height", 5, 258); 
            mSettingsData.SetValNumber("ImportOptionsPropertyPanelSize.Width", 5, 675);

            mSettingsData.SetValNumber("ImportOptionsUserControlSize.Height", 5, 490); 
            mSettingsData.SetValNumber("ImportOptionsUserControlSize.Width", 5, 743);

            mSettingsData.SetValNumber("ImportOptionsSplitContainerSize.Height", 5, 453); 
            mSettingsData.SetValNumber("ImportOptionsSplitContainerSize.Width", 5, 677);

            mSettingsData.SetValNumber("ImportPropertySelectorSplitContainerSize.Height", 5, 474);
            mSettingsData.SetValNumber("ImportPropertySelectorSplitContainerSize.Width", 5, 855);

            mSettingsData.SetValNumber("ImportOptionsSplitterDistance", 5, 260); 
            mSettingsData.SetValNumber("ImportPropertySelectorSplitterDistance", 5, 235);

            mSettingsData.SetValNumber("ImportPanel.KeyNameColumnWidth", 5, 265); 
            mSettingsData.SetValNumber("ImportPanel.ValueNameColumnWidth", 5, 470);

            mSettingsData.SetValNumber("ExportPanel.KeyNameColumnWidth", 5, 265); 
            mSettingsData.SetValNumber("ExportPanel.ValueNameColumnWidth", 5, 470);
            
            mSettingsData.SetValNumber("SplitterDistance", 5, 208); 
         

            mSettingsData.SetValNumber("ExportOptionsPanelSize.Height", 5, 258);
            mSettingsData.SetValNumber("ExportOptionsPanelSize.Width", 5, 675);

            mSettingsData.SetValNumber("ExportOptionsPropertyPanelSize.Height", 5, 258);
            mSettingsData.SetValNumber("ExportOptionsPropertyPanelSize.Width", 5, 675);

            mSettingsData.SetValNumber("ExportOptionsUserControlSize.Height", 5, 490);
            mSettingsData.SetValNumber("ExportOptionsUserControlSize.Width", 5, 743);

 
            mSettingsData.SetValNumber("ExportOptionsSplitterDistance", 5, 260); 
            mSettingsData.SetValNumber("ExportPropertySelectorSplitterDistance", 5, 235);

            mSettingsData.SetValNumber("ExportOptionsSplitterContainerSize.Height", 5, 453);
            mSettingsData.SetValNumber("ExportOptionsSplitterContainerSize.Width", 5, 677);

            mSettingsData.SetValNumber("ExportPropertySelectorSplitContainerSize.Height", 5, 483);
            mSettingsData.SetValNumber("ExportPropertySelectorSplitContainerSize.Width", 5, 922);

            // Left empty here; SetSettingsData writes the real identifier before the entry is
            // saved.
            mSettingsData.SetValString("Identifier", 5, "");
        }
 
        /// <summary>
        /// Saves the current in-memory settings to disk through Write.
        /// </summary>
        internal void SaveSettings()
        {
            Write();
        }

    }
}
