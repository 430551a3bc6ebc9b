/*
 * Declares the plugin kinds and the contract for one plugin file. It exposes the file's path,
 * whether it is a plugin, any error, its plugin records and its plugins, and has Load, Unload,
 * PopulatePropertyLoaderPluginInfo and Dispose.
 */
using System;
using System.Collections.Generic;

namespace NationalInstruments.TestStand.PropertyLoader
{
    public enum PluginType
    {
        ManagedPlugin,
        NativePlugin,
        LabVIEWPlugin,
    }
    public interface IPluginModule:IDisposable
    {
        IPropertyLoaderPlugins PropertyLoaderPlugins
        {
            get;
        }

        string PluginPath { get;}
        bool IsPlugin { get; }
        bool PluginContainError { get; }
        string ErrorDescription { get; }
        PluginType Type { get; }

        System.Collections.Generic.IList<PropertyLoaderPluginInfo> PluginInformations
        {
            get;
        }

        void Load();
        void Unload();
        void PopulatePropertyLoaderPluginInfo();
    }
}
