/*
 * Dresses a character from a list of clothing parts. Parts marked isCombine have their skinned
 * submeshes merged into one new SkinnedMeshRenderer on this object and rebound to same-named bones
 * found under it, and their source objects are then destroyed. The other parts are parented, with
 * a reset local transform, to a child found by name. SetClothes stores the list and runs the
 * combine before the hanging step; HungItems depends on mSkeleton, which CombineSkins sets.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChangeClothes : MonoBehaviour
{

    /// <summary>
    /// Root that holds the target bones and the combined renderer; CombineSkins sets it to this
    /// object when empty.
    /// </summary>
    private GameObject mSkeleton;
    /// <summary>
    /// Read by ReleaseRes, which destroys the items from this stored list, not from the list passed
    /// to CombineSkins.
    /// </summary>
    private List<ClothesInfo> clothes;

    public void SetClothes(List<ClothesInfo> clothes)
    {
        this.clothes = clothes;
        CombineSkins(clothes);
        HungItems(clothes);
    }


    public class ClothesInfo
    {
        public bool isCombine;
        public string pivot;
        public GameObject go;
    }

    /// <summary>
    /// Materials and submeshes are appended in the same order, one material per submesh, so each
    /// material lines up with its submesh in the combined mesh.
    /// </summary>
    public void CombineSkins(List<ClothesInfo> clothes)
    {
        if (mSkeleton == null)
        {
            mSkeleton = this.gameObject;
        }

        List<CombineInstance> combineInstances = new List<CombineInstance>(); ;
        List<Material> materials = new List<Material>();
        List<Transform> bones = new List<Transform>();


        for (int i = 0; i < clothes.Count; i++)
        {
            if (clothes[i].isCombine)
            {
                ChangeEquipCombine(clothes[i].go, ref combineInstances, ref materials, ref bones);
            }
        }
        SkinnedMeshRenderer uSkinnedMesh = mSkeleton.GetComponent<SkinnedMeshRenderer>();
        if (uSkinnedMesh != null)
        {
            // The old renderer is removed at once so the next line can add a fresh one to the same
            // object.
            DestroyImmediate(uSkinnedMesh);
        }
        uSkinnedMesh = mSkeleton.AddComponent<SkinnedMeshRenderer>();

        uSkinnedMesh.sharedMesh = new Mesh();
        // mergeSubMeshes false keeps one submesh per CombineInstance to match the material list;
        // useMatrices false ignores the instances' transforms.
        uSkinnedMesh.sharedMesh.CombineMeshes(combineInstances.ToArray(), false, false);
        uSkinnedMesh.bones = bones.ToArray();
        uSkinnedMesh.materials = materials.ToArray();

        ReleaseRes();
    }

    /// <summary>
    /// 合并方法 resgo:需要合并的资源
    /// </summary>
    /// <param name="resgo"></param>
    private void ChangeEquipCombine(GameObject resgo, ref List<CombineInstance> combineInstances, ref List<Material> materials, ref List<Transform> bones)
    {
        //角色的骨骼container

        Transform[] meshArray = mSkeleton.GetComponentsInChildren<Transform>();
        // Uses the first SkinnedMeshRenderer under the source part.
        SkinnedMeshRenderer skinmesh = resgo.GetComponentInChildren<SkinnedMeshRenderer>();





        materials.AddRange(skinmesh.materials);
        //将要添加的装备，附着到这个骨骼container上

        for (int sub = 0; sub < skinmesh.sharedMesh.subMeshCount; sub++)
        {

            CombineInstance ci = new CombineInstance();
            ci.mesh = skinmesh.sharedMesh;
            ci.subMeshIndex = sub;
            combineInstances.Add(ci);
        }
        bool isChangeRoot = false;
        // Each source bone maps to the first transform under mSkeleton with the same name; if no
        // name matches, that bone is skipped.
        foreach (var srcbone in skinmesh.bones)
        {
            isChangeRoot = false;

            string boneName = srcbone.name;
            foreach (var dstbone in meshArray)
            {
                if (dstbone.name != boneName)
                {
                    continue;
                }
                else
                {
                    bones.Add(dstbone);
                    isChangeRoot = true;
                    break;
                }
            }

        }

    }

    private void ReleaseRes()
    {
        // Destroys only the combined source objects, because their meshes now live in the merged
        // renderer.
        for (int i= clothes.Count - 1; i >=0; i--)
        {
            if (clothes[i].isCombine)
            {
                GameObject.DestroyImmediate(clothes[i].go);
            }
        }
    }


    /// <summary>
    /// Depth-first search of t's descendants, not t itself; returns the first match, or null if
    /// none.
    /// </summary>
    Transform FindChildRecursion(Transform t, string name)
    {
        foreach (Transform child in t)
        {
            if (child.name == name) return child;
            Transform ret = FindChildRecursion(child, name);
            if (ret != null) return ret;
        }
        return null;
    }
    public void HungItems(List<ClothesInfo> clothes)
    {
        for (int i = 0; i < clothes.Count; i++)
        {
            if (!clothes[i].isCombine)
            {
                // mSkeleton is null until CombineSkins has run.
                Transform pivot = FindChildRecursion(mSkeleton.transform, clothes[i].pivot);
                if (pivot == null)
                {
                    // A missing pivot ends the loop, so later parts in the list are not hung.
                    return;
                }
                ResetGameObject(clothes[i].go, pivot.gameObject);
            }
        }
    }

    void ResetGameObject(GameObject go, GameObject parent)
    {
        // Parents with local values kept, then zeroes the offset so the part sits exactly on the
        // pivot.
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
    }
}
