/*
 * On start, wraps every assigned part as an isCombine item with no pivot and passes the list to
 * ChangeClothes, so all the parts are merged into one skinned mesh and then destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChangeClothesTest : MonoBehaviour
{
    public ChangeClothes clothes;
    public GameObject[] parts;
    private void Start()
    {
        List<ChangeClothes.ClothesInfo> clothesInfos= new List<ChangeClothes.ClothesInfo>();
        for (int i = 0; i < parts.Length; i++)
        {
            ChangeClothes.ClothesInfo info = new ChangeClothes.ClothesInfo();
            info.isCombine = true;
            info.go = parts[i];
            clothesInfos.Add(info);
        }
        clothes.SetClothes(clothesInfos);
    }


}
