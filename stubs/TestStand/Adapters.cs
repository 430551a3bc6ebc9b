// Stand-in for TestStand's DLL Flexible Prototype Adapter and LabVIEW (G Flexible VI) Adapter
// (NationalInstruments.TestStand.Interop.AdapterAPI) and for Interop.API's Module. No DLL or VI can run here: a module
// runs a .NET function registered with the stand-in for its (module path, function name) or its VI path. Only tests
// register functions. Paths compare case-insensitively, with '\' and '/' alike.
//
// DLL functions: DllAdapter.RegisterFunction(modulePath, functionName, function). Modules are prototype-less: after
// LoadPrototype, Parameters holds only Parameters[0], the return value; the caller adds the others with Parameters.New.
// Execute calls function(a) where a[k] is the argument of Parameters[k + 1] (the return value is not in a):
//   numeric (C_INT)          by value: int; by address: int in, the function puts the new number in a[k]
//   C_STRING (string buffer) a StringBuilder holding the argument's string; what the function leaves in it (or a string
//                            it puts in a[k]) is written back to the argument
//   C_STRING_IN              string
//   C_COM_DISPATCH/VARIANT   the object the argument refers to (SetValIDispatch), or the argument's PropertyObject itself
//                            when it refers to nothing; by address, another object put in a[k] is written back as a reference
// The function's return value is written to the argument of Parameters[0] as a number.
//
// VIs: LabVIEWAdapter.RegisterVI(viPath, parameters, vi), viPath = "<llb path>\<vi name>", parameters = the VI's
// connector pane in order. Execute calls vi(a) where a[k] belongs to parameters[k]:
//   inputs:  Scalar -> double, Array (string) -> string, COM -> the object the argument refers to (as for DLLs); null
//            when the caller gave the parameter no argument value
//   outputs: null on entry; what the VI puts there is written back to the argument (number, string, object reference);
//            the error cluster (Cluster, LabVIEWParameterTypes_ErrorClust) takes object[] { bool status, int code,
//            string source }, written to the argument's Elements[0..2]; leaving it null means no error
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using NationalInstruments.TestStand.Interop.AdapterAPI;

namespace NationalInstruments.TestStand.Interop.API
{
    /// <summary>A code module of a step.</summary>
    public interface Module
    {
        /// <summary>Loads the module's code; true when it was found.</summary>
        bool Load(int loadOptions, object editArgs);
        /// <summary>Reads the module's prototype into its parameters.</summary>
        void LoadPrototype(int options);
        /// <summary>Unloads the module's code.</summary>
        void Unload();
    }

    public partial class Engine
    {
        private readonly DllAdapter mDllAdapter = new DllAdapter();
        private readonly LabVIEWAdapter mLabVIEWAdapter = new LabVIEWAdapter();

        /// <summary>The adapter with the key name ("DLL Flexible Prototype Adapter" or "G Flexible VI Adapter"), or null.</summary>
        public object GetAdapterByKeyName(string adapterKeyName) =>
            adapterKeyName == "DLL Flexible Prototype Adapter" ? mDllAdapter : adapterKeyName == "G Flexible VI Adapter" ? (object)mLabVIEWAdapter : null;
    }
}

namespace NationalInstruments.TestStand.Interop.AdapterAPI
{
    using NationalInstruments.TestStand.Interop.API;

    #region Enums

    /// <summary>Kind of a DLL parameter.</summary>
    public enum DllParameterCategories { Return = 0, String = 1, Initialize = 2 }

    /// <summary>How a DLL parameter is passed.</summary>
    public enum CommonCParameterPassOptions { Value = 0, Address = 1 }

    /// <summary>C type of a DLL parameter.</summary>
    public enum CommonCParameterTypes { C_INT = 0, C_STRING = 1, C_STRING_IN = 2, C_COM_DISPATCH = 3, C_COM_VARIANT = 4 }

    /// <summary>Kind of a VI connector.</summary>
    public enum LabVIEWParameterCategories
    {
        LabVIEWParameterCategories_Scalar = 0, LabVIEWParameterCategories_Array = 1, LabVIEWParameterCategories_Cluster = 2,
        LabVIEWParameterCategories_COM = 3
    }

    /// <summary>Direction of a VI connector.</summary>
    public enum LabVIEWParameterDirections { LabVIEWParameterDirections_ParameterIn = 0, LabVIEWParameterDirections_ParameterOut = 1 }

    /// <summary>Type of a VI connector (numbers and strings are told apart by their category).</summary>
    public enum LabVIEWParameterTypes { LabVIEWParameterTypes_Number = 0, LabVIEWParameterTypes_String = 1, LabVIEWParameterTypes_IDispatch = 2, LabVIEWParameterTypes_ErrorClust = 3 }

    #endregion

    #region Shared helpers

    internal static class AdapterHelper
    {
        /// <summary>Key under which a path is registered: full path, '/' separators, upper case.</summary>
        internal static string PathKey(string path) => Path.GetFullPath(path.Replace('\\', '/')).ToUpperInvariant();

        /// <summary>The object an object argument stands for: what it refers to, or itself when it refers to nothing.</summary>
        internal static object ObjectOf(PropertyObject argument)
        {
            object referenced = argument.GetValInterface("", 0);
            return referenced != null || argument.Type.ValueType == PropertyValueTypes.PropValType_Reference ? referenced : argument;
        }

        /// <summary>Writes an object returned by a module back to its argument as a reference.</summary>
        internal static void SetReference(PropertyObject argument, object value)
        {
            if (!ReferenceEquals(value, argument))
            {
                argument.mValueType = PropertyValueTypes.PropValType_Reference;
                argument.SetValInterface("", 0, value);
            }
        }
    }

    #endregion

    #region DLL adapter

    /// <summary>The C/C++ side of the DLL adapter.</summary>
    public interface CommonCAdapter
    {
        /// <summary>The functions a DLL exports.</summary>
        DllFunctions GetDllFunctions(string dllPath);
    }

    /// <summary>The DLL Flexible Prototype Adapter.</summary>
    public class DllAdapter : CommonCAdapter
    {
        private static readonly Dictionary<string, Dictionary<string, Func<object[], object>>> mFunctions =
            new Dictionary<string, Dictionary<string, Func<object[], object>>>();

        /// <summary>Registers the function that stands for functionName exported by the DLL at modulePath (see the file header).</summary>
        public static void RegisterFunction(string modulePath, string functionName, Func<object[], object> function)
        {
            string key = AdapterHelper.PathKey(modulePath);
            if (!mFunctions.ContainsKey(key))
            {
                mFunctions[key] = new Dictionary<string, Func<object[], object>>();
            }
            mFunctions[key][functionName] = function;
        }

        internal static Dictionary<string, Func<object[], object>> FunctionsOf(string modulePath)
        {
            mFunctions.TryGetValue(AdapterHelper.PathKey(modulePath), out Dictionary<string, Func<object[], object>> functions);
            return functions ?? new Dictionary<string, Func<object[], object>>();
        }

        /// <summary>This adapter as a C adapter.</summary>
        public CommonCAdapter AsCommonCAdapter() => this;

        /// <summary>A new module with no function chosen.</summary>
        public DllModule NewModule() => new DllModule();

        /// <summary>The functions registered for the DLL.</summary>
        public DllFunctions GetDllFunctions(string dllPath) => new DllFunctions(FunctionsOf(dllPath).Keys);
    }

    /// <summary>A function a DLL exports.</summary>
    public class DllFunction
    {
        internal DllFunction(string name) { UniqueDisplayName = name; }

        /// <summary>The function's name.</summary>
        public string UniqueDisplayName { get; }
    }

    /// <summary>The functions a DLL exports.</summary>
    public class DllFunctions : IEnumerable<DllFunction>
    {
        private readonly List<DllFunction> mFunctions = new List<DllFunction>();

        internal DllFunctions(IEnumerable<string> names)
        {
            foreach (string name in names)
            {
                mFunctions.Add(new DllFunction(name));
            }
        }

        /// <inheritdoc/>
        public IEnumerator<DllFunction> GetEnumerator() => mFunctions.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => mFunctions.GetEnumerator();
    }

    /// <summary>A parameter of a DLL function.</summary>
    public class DllParameter
    {
        /// <summary>Kind of parameter.</summary>
        public DllParameterCategories Category { get; set; }
        /// <summary>C type.</summary>
        public CommonCParameterTypes Type { get; set; }
        /// <summary>By value or by address.</summary>
        public CommonCParameterPassOptions Pass { get; set; }

        /// <summary>This parameter as a C parameter.</summary>
        public DllParameter AsCommonCParameter() => this;
    }

    /// <summary>The parameters of a DLL module; [0] is the return value.</summary>
    public class DllParameters
    {
        internal readonly List<DllParameter> mParameters = new List<DllParameter>();

        /// <summary>Number of parameters, the return value included.</summary>
        public int Count => mParameters.Count;

        /// <summary>Parameter at index.</summary>
        public DllParameter this[int index] => mParameters[index];

        /// <summary>Inserts a parameter at index.</summary>
        public void New(int index, string name, string description, DllParameterCategories category, CommonCParameterPassOptions pass, CommonCParameterTypes type) =>
            mParameters.Insert(index, new DllParameter { Category = category, Pass = pass, Type = type });

        /// <summary>One empty argument per parameter.</summary>
        public DllArguments NewArguments() => new DllArguments(Count);
    }

    /// <summary>An argument of a module call.</summary>
    public class DllArgument
    {
        /// <summary>The property the argument is taken from and written back to.</summary>
        public PropertyObject Value { get; set; }
    }

    /// <summary>The arguments of a DLL module call, one per parameter.</summary>
    public class DllArguments
    {
        private readonly DllArgument[] mArguments;

        internal DllArguments(int count)
        {
            mArguments = new DllArgument[count];
            for (int i = 0; i < count; i++)
            {
                mArguments[i] = new DllArgument();
            }
        }

        /// <summary>Argument of the parameter at index.</summary>
        public DllArgument this[int index] => mArguments[index];
    }

    /// <summary>A module that calls a DLL function.</summary>
    public class DllModule : Module
    {
        /// <summary>Path of the DLL.</summary>
        public string ModulePath { get; set; }
        /// <summary>Name of the function.</summary>
        public string FunctionName { get; set; }
        /// <summary>The function's parameters.</summary>
        public DllParameters Parameters { get; } = new DllParameters();

        /// <summary>This module as a C module.</summary>
        public DllModule AsCommonCModule() => this;

        /// <summary>True when the function is registered.</summary>
        public bool Load(int loadOptions, object editArgs) => DllAdapter.FunctionsOf(ModulePath).ContainsKey(FunctionName);

        /// <summary>Sets the parameters to the return value only (the stand-in has no prototypes).</summary>
        public void LoadPrototype(int options)
        {
            Parameters.mParameters.Clear();
            Parameters.New(0, "Return Value", "", DllParameterCategories.Return, CommonCParameterPassOptions.Value, CommonCParameterTypes.C_INT);
        }

        /// <summary>Nothing to unload.</summary>
        public void Unload()
        {
        }

        /// <summary>Calls the registered function with the arguments and writes back results (see the file header).</summary>
        public void Execute(SequenceContext sequenceContext, DllArguments arguments)
        {
            if (!DllAdapter.FunctionsOf(ModulePath).TryGetValue(FunctionName, out Func<object[], object> function))
            {
                throw new InvalidOperationException("Function '" + FunctionName + "' not found in '" + ModulePath + "'.");
            }

            object[] values = new object[Parameters.Count - 1];
            for (int i = 1; i < Parameters.Count; i++)
            {
                DllParameter parameter = Parameters[i];
                PropertyObject argument = arguments[i].Value;
                values[i - 1] = argument == null ? null
                    : parameter.Category == DllParameterCategories.Initialize ? AdapterHelper.ObjectOf(argument)
                    : parameter.Type == CommonCParameterTypes.C_STRING ? new StringBuilder(argument.GetValString("", 0))
                    : parameter.Type == CommonCParameterTypes.C_STRING_IN ? argument.GetValString("", 0)
                    : (object)(int)argument.GetValNumber("", 0);
            }

            object result = function(values);

            arguments[0].Value?.SetValNumber("", 0, Convert.ToDouble(result));
            for (int i = 1; i < Parameters.Count; i++)
            {
                DllParameter parameter = Parameters[i];
                PropertyObject argument = arguments[i].Value;
                if (argument == null)
                {
                    continue;
                }
                if (parameter.Type == CommonCParameterTypes.C_STRING)
                {
                    argument.SetValString("", 0, Convert.ToString(values[i - 1]));
                }
                else if (parameter.Pass == CommonCParameterPassOptions.Address)
                {
                    if (parameter.Category == DllParameterCategories.Initialize)
                    {
                        AdapterHelper.SetReference(argument, values[i - 1]);
                    }
                    else
                    {
                        argument.SetValNumber("", 0, Convert.ToDouble(values[i - 1]));
                    }
                }
            }
        }
    }

    #endregion

    #region LabVIEW adapter

    /// <summary>The LabVIEW (G Flexible VI) adapter.</summary>
    public class LabVIEWAdapter
    {
        private static readonly Dictionary<string, Tuple<LabVIEWParameter[], Action<object[]>>> mVIs =
            new Dictionary<string, Tuple<LabVIEWParameter[], Action<object[]>>>();

        /// <summary>Registers the VI at viPath ("&lt;llb path&gt;\&lt;vi name&gt;") with its connector pane (see the file header).</summary>
        public static void RegisterVI(string viPath, LabVIEWParameter[] parameters, Action<object[]> vi) =>
            mVIs[AdapterHelper.PathKey(viPath)] = Tuple.Create(parameters, vi);

        internal static Tuple<LabVIEWParameter[], Action<object[]>> Find(string viPath)
        {
            mVIs.TryGetValue(AdapterHelper.PathKey(viPath), out Tuple<LabVIEWParameter[], Action<object[]>> vi);
            return vi;
        }

        /// <summary>True when a VI is registered at the path ("&lt;llb path&gt;\&lt;vi name&gt;").</summary>
        public bool FileExistsInLLB(string path) => Find(path) != null;

        /// <summary>A new module with no VI chosen.</summary>
        public LabVIEWModule NewModule() => new LabVIEWModule();
    }

    /// <summary>A connector of a VI.</summary>
    public class LabVIEWParameter
    {
        /// <summary>Describes a connector, for LabVIEWAdapter.RegisterVI.</summary>
        public LabVIEWParameter(string parameterName, LabVIEWParameterDirections direction, LabVIEWParameterCategories category, LabVIEWParameterTypes type)
        {
            ParameterName = parameterName;
            Direction = direction;
            Category = category;
            Type = type;
        }

        /// <summary>Connector label.</summary>
        public string ParameterName { get; }
        /// <summary>Control or indicator.</summary>
        public LabVIEWParameterDirections Direction { get; }
        /// <summary>Kind of data.</summary>
        public LabVIEWParameterCategories Category { get; }
        /// <summary>Data type.</summary>
        public LabVIEWParameterTypes Type { get; }
    }

    /// <summary>The connectors of a VI module.</summary>
    public class LabVIEWParameters
    {
        internal LabVIEWParameter[] mParameters = new LabVIEWParameter[0];

        /// <summary>Number of connectors.</summary>
        public int Count => mParameters.Length;

        /// <summary>Connector at index.</summary>
        public LabVIEWParameter this[int index] => mParameters[index];

        /// <summary>One empty argument per connector; an error cluster's has three elements (status, code, source).</summary>
        public LabVIEWArguments NewArguments() => new LabVIEWArguments(mParameters);
    }

    /// <summary>An argument of a VI call, or an element of a cluster argument.</summary>
    public class LabVIEWArgument
    {
        internal LabVIEWArgument(int elementCount)
        {
            Elements = new LabVIEWArgument[elementCount];
            for (int i = 0; i < elementCount; i++)
            {
                Elements[i] = new LabVIEWArgument(0);
            }
        }

        /// <summary>The property the argument is taken from and written back to.</summary>
        public PropertyObject Value { get; set; }
        /// <summary>Elements of a cluster argument.</summary>
        public LabVIEWArgument[] Elements { get; }
    }

    /// <summary>The arguments of a VI call, one per connector.</summary>
    public class LabVIEWArguments
    {
        private readonly LabVIEWArgument[] mArguments;

        internal LabVIEWArguments(LabVIEWParameter[] parameters)
        {
            mArguments = new LabVIEWArgument[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                mArguments[i] = new LabVIEWArgument(parameters[i].Type == LabVIEWParameterTypes.LabVIEWParameterTypes_ErrorClust ? 3 : 0);
            }
        }

        /// <summary>Argument of the connector at index.</summary>
        public LabVIEWArgument this[int index] => mArguments[index];
    }

    /// <summary>A module that calls a VI.</summary>
    public class LabVIEWModule : Module
    {
        /// <summary>Path of the VI: "&lt;llb path&gt;\&lt;vi name&gt;".</summary>
        public string VIPath { get; set; }
        /// <summary>The VI's connectors.</summary>
        public LabVIEWParameters Parameters { get; } = new LabVIEWParameters();

        /// <summary>True when the VI is registered.</summary>
        public bool Load(int loadOptions, object editArgs) => LabVIEWAdapter.Find(VIPath) != null;

        /// <summary>Reads the registered VI's connector pane into Parameters (none when the VI is not registered).</summary>
        public void LoadPrototype(int options) => Parameters.mParameters = LabVIEWAdapter.Find(VIPath)?.Item1 ?? new LabVIEWParameter[0];

        /// <summary>Nothing to unload.</summary>
        public void Unload()
        {
        }

        /// <summary>Calls the registered VI with the arguments and writes back its outputs (see the file header).</summary>
        public void Execute(SequenceContext sequenceContext, LabVIEWArguments arguments)
        {
            Tuple<LabVIEWParameter[], Action<object[]>> vi = LabVIEWAdapter.Find(VIPath);
            if (vi == null)
            {
                throw new FileNotFoundException("VI '" + VIPath + "' not found.");
            }

            object[] values = new object[Parameters.Count];
            for (int i = 0; i < Parameters.Count; i++)
            {
                LabVIEWParameter parameter = Parameters[i];
                PropertyObject argument = arguments[i].Value;
                if (parameter.Direction == LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterIn && argument != null)
                {
                    values[i] = parameter.Category == LabVIEWParameterCategories.LabVIEWParameterCategories_COM ? AdapterHelper.ObjectOf(argument)
                        : parameter.Category == LabVIEWParameterCategories.LabVIEWParameterCategories_Array ? argument.GetValString("", 0)
                        : (object)argument.GetValNumber("", 0);
                }
            }

            vi.Item2(values);

            for (int i = 0; i < Parameters.Count; i++)
            {
                LabVIEWParameter parameter = Parameters[i];
                LabVIEWArgument argument = arguments[i];
                if (parameter.Direction != LabVIEWParameterDirections.LabVIEWParameterDirections_ParameterOut || values[i] == null)
                {
                    continue;
                }
                if (parameter.Category == LabVIEWParameterCategories.LabVIEWParameterCategories_Cluster)
                {
                    object[] error = (object[])values[i];
                    argument.Elements[0].Value?.SetValBoolean("", 0, Convert.ToBoolean(error[0]));
                    argument.Elements[1].Value?.SetValNumber("", 0, Convert.ToDouble(error[1]));
                    argument.Elements[2].Value?.SetValString("", 0, Convert.ToString(error[2]));
                }
                else if (argument.Value == null)
                {
                    continue;
                }
                else if (parameter.Category == LabVIEWParameterCategories.LabVIEWParameterCategories_COM)
                {
                    AdapterHelper.SetReference(argument.Value, values[i]);
                }
                else if (parameter.Category == LabVIEWParameterCategories.LabVIEWParameterCategories_Array)
                {
                    argument.Value.SetValString("", 0, Convert.ToString(values[i]));
                }
                else
                {
                    argument.Value.SetValNumber("", 0, Convert.ToDouble(values[i]));
                }
            }
        }
    }

    #endregion
}
