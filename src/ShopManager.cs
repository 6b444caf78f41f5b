using UnityEngine;

/// <summary>
/// Keeps the current shop and where its server is; BrandManager and CategoryManager refetch their
/// lists when the shop changes.
/// </summary>
public class ShopManager : MonoBehaviour
{
    // Inspector assigned.
    public string ServerAddress = "203.0.113.10";

    public event System.Action ShopChanged;

    private string _shopID = string.Empty;




    /// <summary>
    /// Called by a shop choice on screen.
    /// </summary>
    public void ChangeShop(string shopID)
    {
        _shopID = shopID;

        if(ShopChanged != null)
        {
            ShopChanged();
        }
    }


    public string GetShopID()
    {
        return _shopID;
    }
}
