/*
 * Loader with source path, parameters, Load, loaded resource and error message.
 */
#pragma warning disable CS1591
namespace UgcCore.Interfaces
{
    public interface ILoader
    {
        string SourcePath { get; }
        string ErrorMessage { get; }
        object GetLoadedResource();
        object[] LoaderParams { get; }
        void Load();
    }
}
