using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Function.DataStructure;

/// <summary>
/// Asks the shop server for the current shop's models that match the brand, category and face size
/// choices, and hands them to the GlassesSelector.
/// </summary>
public class FilterManager : MonoBehaviour
{
    // Inspector assigned.
    public ShopManager ExternalShopManager;
    public BrandManager ExternalBrandManager;
    public CategoryManager ExternalCategoryManager;
    public FaceSizeManager ExternalFaceSizeManager;
    public Function.User.GlassesSelectionManagement.GlassesSelector ExternalGlassesSelector;




    /// <summary>
    /// Called after every filter choice; an empty choice filters nothing.
    /// </summary>
    public void OnBeginFilter()
    {
        // A search still running for older choices would otherwise land after this one.
        StopAllCoroutines();
        StartCoroutine(getModelInformation());
    }




    private IEnumerator getModelInformation()
    {
        WWW w = new WWW("http://" + ExternalShopManager.ServerAddress + "/upload/search_json.php?model&store_id=" + ExternalShopManager.GetShopID()
            + "&brand_id=" + ExternalBrandManager.GetSelectedBrand()
            + "&category_id=" + ExternalCategoryManager.GetSelectedCategory()
            + "&face_size=" + ExternalFaceSizeManager.GetFaceSize());
        yield return w;

        // Expects an object with a ModelInfoList array.
        ModelInfoWrapper wrapper = JsonUtility.FromJson<ModelInfoWrapper>(w.text);
        ExternalGlassesSelector.SetModelInfoList(wrapper.ModelInfoList);
    }




    private struct ModelInfoWrapper
    {
        public List<ModelInfo> ModelInfoList;
    }
}
