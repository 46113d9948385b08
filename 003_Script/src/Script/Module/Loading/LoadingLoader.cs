/*
 * Base for loaders that fetch a package as bytes with UnityWebRequest inside a coroutine and hand
 * those bytes to an overridable completion hook. Subclasses call Load with a path or URL and may
 * extract a saved zip with UnPack.
 */
using System.Collections;
using UgcCore.Interfaces;
using UnityEngine.Networking;
using ICSharpCode.SharpZipLib.Zip;

namespace Script.Module.Loading
{
    public abstract class LoadingLoader
    {
        protected ICoroutineExecutor _coroutineExecutor;
        protected LoadingLoader(ICoroutineExecutor coroutineExecutor)
        {
            _coroutineExecutor = coroutineExecutor;
        }

        protected void Load(string path)
        {
            // The coroutine comes from the injected executor, so this class needs no MonoBehaviour
            // of its own.
            _coroutineExecutor.StartCoroutine(LoadPackage(path));
        }

        IEnumerator LoadPackage(string path)
        {
            UnityWebRequest request = UnityWebRequest.Get(path);
            yield return request.SendWebRequest();
            // The hook runs only once the request reports done, and it receives whatever bytes the
            // download handler holds.
            if (request.isDone)
            {
                LoadPackageComplete(request.downloadHandler.data);
            }
        }

        protected virtual void LoadPackageComplete(byte[] data)
        {
        }

        protected void UnPack(string srcPath,string DestPath)
        {
            FastZip fastZip = new FastZip();
            fastZip.ExtractZip(srcPath,DestPath,"");
        }
    }
}
