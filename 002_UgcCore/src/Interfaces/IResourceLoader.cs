/*
 * Loads UI or object resources by integer id with extra parameters, handing the ILoader to a
 * callback.
 */
using System;
#pragma warning disable CS1591
namespace UgcCore.Interfaces
{
    public interface IResourceLoader
    {
        void LoadUISource(int id, Action <ILoader> callback,params object[] loadParams);
        void LoadObjectSource(int id, Action <ILoader> callback,params object[] loadParams);
        void Dispose();
    }
}
