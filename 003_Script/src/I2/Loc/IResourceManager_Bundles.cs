/*
 * Declares one bundle-loading hook; Object resolves to UnityEngine.Object, the only imported
 * namespace defining it.
 */
using UnityEngine;

namespace I2.Loc
{
    public interface IResourceManager_Bundles
	{
		Object LoadFromBundle (string path, System.Type assetType);
	}
}
