/*
 * Lists the product categories of the current shop as toggles, each with a downloaded icon, and
 * keeps the one chosen category for filtering. It follows the same chain as the brand list. A
 * ShopChanged event clears the old data, getCategoryInformation fetches the category JSON,
 * downloadIcon fetches the icons in order, and createCategoryToggle builds the toggles.
 * _categoryList, _categoryIconList and _categoryToggleList are parallel by index. Choosing or
 * clearing a category updates _selectedCategoryID, the header and the reset button, then calls
 * ExternalFilterManager.OnBeginFilter.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

public class CategoryManager : MonoBehaviour
{
    // Inspector parameter.
    public CanvasScaler ExternalCanvasScaler;
    public ShopManager ExternalShopManager;
    public GameObject CategoryPrefab;
    public GameObject ParentPanel;
    /// <summary>
    /// Made clickable when the panel opens and blocked when it closes.
    /// </summary>
    public CanvasGroup CategoryPanel;
    public Animator PanelAnimator;
    public Animator BackgroundAnimator;
    public Toggle TurnOnToggle;
    public ToggleGroup CategoryToggleGroup;
    public RawImage SelectedCategoryImage;
    public Text SelectedCategoryName;
    public FilterManager ExternalFilterManager;
    public CanvasGroup ResetSelectionButton;


    // Workspace.
    private List<GameObject> _categoryToggleList = new List<GameObject>();
    /// <summary>
    /// _categoryIconList[i] is the icon for _categoryList[i]; createCategoryToggle pairs them by
    /// row.
    /// </summary>
    private List<CategoryInfo> _categoryList = new List<CategoryInfo>();
    private List<Texture2D> _categoryIconList = new List<Texture2D>();

    // Select category storage.
    private string _selectedCategoryID = string.Empty;

    // Screen parameter.
    private float _scalerWidth = 1.0f;
    /// <summary>
    /// Set in Start as Screen.height over the reference height; e.g. 1920 over 1280 gives 1.5.
    /// </summary>
    private float _scalerHeight = 1.0f;



    /// <summary>
    /// Runs only from the "收起状态" state, so repeated calls while the panel is opening do nothing.
    /// </summary>
    public void OpenPanelMain()
    {
        if(PanelAnimator.GetCurrentAnimatorStateInfo(0).IsName("收起状态"))
        {
            PanelAnimator.Play("向下弹出");
            BackgroundAnimator.Play("ZoomIn");

            CategoryPanel.blocksRaycasts = true;
            CategoryPanel.interactable = true;
        }
    }


    /// <summary>
    /// Runs only from the "弹出状态" state, and turns TurnOnToggle off to match the closed panel.
    /// </summary>
    public void ClosePanelMain()
    {
        if(PanelAnimator.GetCurrentAnimatorStateInfo(0).IsName("弹出状态"))
        {
            PanelAnimator.Play("向上收回");
            BackgroundAnimator.Play("ZoomOut");

            CategoryPanel.blocksRaycasts = false;
            CategoryPanel.interactable = false;
            
            if(TurnOnToggle.isOn)
            {
                TurnOnToggle.isOn = false;
            }
        }
    }


    /// <summary>
    /// Clears the chosen category, restores the header defaults, hides the reset button, turns off
    /// the toggles and runs the filter again.
    /// </summary>
    public void ResetSelection()
    {
        _selectedCategoryID = string.Empty;
        SelectedCategoryName.text = "全部";
        hideResetSelectionButton();
        SelectedCategoryImage.texture = Texture2D.whiteTexture;

        // Looping toggle group to clear all result.
        foreach(var e in CategoryToggleGroup.ActiveToggles())
        {
            e.isOn = false;
        }

        ExternalFilterManager.OnBeginFilter();
    }


    /// <summary>
    /// Follows TurnOnToggle: opens the panel when it is on and closes it when it is off.
    /// </summary>
    public void OnCategoryPanel()
    {
        if(TurnOnToggle.isOn)
        {
            OpenPanelMain();
        }
        else
        {
            ClosePanelMain();
        }
    }


    /// <summary>
    /// Empty string while no category is chosen.
    /// </summary>
    public string GetSelectedCategory()
    {
        return _selectedCategoryID;
    }




    /// <summary>
    /// The ratios use float division; categories load on the first ShopChanged event, not here.
    /// </summary>
    private void Start()
    {
        _scalerWidth = Screen.width / ExternalCanvasScaler.referenceResolution.x;
        _scalerHeight = Screen.height / ExternalCanvasScaler.referenceResolution.y;

        ExternalShopManager.ShopChanged += onShopChanged;
    }


    void Update()
    {
    }


    /// <summary>
    /// Shared handler for every category toggle; when a toggle turns on, it copies that toggle's
    /// name, icon and label into the selection.
    /// </summary>
    private void onSelectCategory(bool isOn)
    {
        if(isOn)
        {
            // The event does not say which toggle fired, so the first toggle found on wins; its
            // name is the category ID.
            foreach(var e in _categoryToggleList)
            {
                if(e.GetComponent<Toggle>().isOn)
                {
                    _selectedCategoryID = e.name;
                    SelectedCategoryImage.texture = e.transform.FindChild("PanelLogo").GetComponentInChildren<RawImage>().texture;
                    SelectedCategoryName.text = e.transform.FindChild("Label").GetComponent<Text>().text;
                    TurnOnToggle.isOn = false;

                    showResetSelectionButton();
                    ExternalFilterManager.OnBeginFilter();
                    break;
                }
            }
        }
        else
        {
            // If any other categories option has been selected, break.
            if(CategoryToggleGroup.AnyTogglesOn())
            {
                return;
            }

            // Reached only when no toggle remains on, that is, when the chosen category was turned
            // off.
            ResetSelection();
            TurnOnToggle.isOn = false;
        }
    }


    private void showResetSelectionButton()
    {
        ResetSelectionButton.alpha = 1.0f;
        ResetSelectionButton.interactable = true;
        ResetSelectionButton.blocksRaycasts = true;
    }


    private void hideResetSelectionButton()
    {
        ResetSelectionButton.alpha = 0.0f;
        ResetSelectionButton.interactable = false;
        ResetSelectionButton.blocksRaycasts = false;
    }


    private IEnumerator getCategoryInformation()
    {
        // The yield suspends until the server replies with the category list for the current shop
        // ID.
        WWW w = new WWW("http://" + ExternalShopManager.ServerAddress + "/upload/search_json.php?cat&store_id=" + ExternalShopManager.GetShopID());
        yield return w;

        // JsonUtility matches field names, so the reply must hold a CategoryInfoList array of
        // objects with Category_Id, Category_Name and Category_IconDownloadAddress.
        CategoryInfoWrapper wrapper = JsonUtility.FromJson<CategoryInfoWrapper>(w.text);
        _categoryList.AddRange(wrapper.CategoryInfoList);
        StartCoroutine(downloadIcon());
    }


    /// <summary>
    /// Unlike the brand logos, each address is used as stored, with no prefix and no placeholder
    /// case; icons are fetched one at a time so _categoryIconList keeps the order of _categoryList.
    /// </summary>
    private IEnumerator downloadIcon()
    {
        for(int i = 0; i < _categoryList.Count; ++i)
        {
            string download = _categoryList[i].Category_IconDownloadAddress;

            WWW www = new WWW(download);
            yield return www;

            Texture2D tex = www.texture;
            _categoryIconList.Add(tex);
        }


        Debug.Log("！！！！！品牌Logo下载完成");
        // Toggles are built only after every icon has arrived.
        createCategoryToggle();
    }


    /// <summary>
    /// One toggle per category, with rows 133 reference units apart; e.g. 4 categories make the
    /// parent 532 tall, with rows at y 0, -133, -266 and -399.
    /// </summary>
    private void createCategoryToggle()
    {
        // Adjust Parent Panel height.
        ParentPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(ParentPanel.GetComponent<RectTransform>().sizeDelta.x, _categoryList.Count * 133);

        int row = 0;

        foreach(var e in _categoryList)
        {
            GameObject button = Instantiate(CategoryPrefab);

            button.transform.SetParent(ParentPanel.transform);
            // Sizes scale by the screen ratio, while the row offsets do not.
            button.GetComponent<RectTransform>().sizeDelta = new Vector2(635 * _scalerWidth, 130 * _scalerHeight);
            button.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -133 * row);


            button.name = e.Category_Id;
            button.transform.FindChild("Label").GetComponent<Text>().text = e.Category_Name;
            // row tracks the index in _categoryList, so each toggle gets the icon at the same
            // index.
            button.transform.FindChild("PanelLogo").GetComponentInChildren<RawImage>().texture = _categoryIconList[row++];
            button.transform.FindChild("PanelLogo").GetComponent<RectTransform>().sizeDelta = new Vector2(160 * _scalerWidth, 80 * _scalerHeight);
            button.transform.FindChild("PanelLogo").FindChild("RawImage").GetComponent<RectTransform>().sizeDelta = new Vector2(183 * _scalerWidth, 86 * _scalerHeight);
            button.transform.FindChild("Label").GetComponent<RectTransform>().sizeDelta = new Vector2(300 * _scalerWidth, 130 * _scalerHeight);
            button.transform.FindChild("Label").GetComponent<RectTransform>().anchoredPosition = new Vector2(-140 * _scalerWidth, 0);
            button.transform.FindChild("PanelLogo").GetComponent<RectTransform>().anchoredPosition = new Vector2(140 * _scalerWidth, 0);

            button.GetComponent<Toggle>().isOn = false;
            // Sharing ParentPanel's ToggleGroup keeps at most one category toggle on.
            button.GetComponent<Toggle>().group = ParentPanel.GetComponent<ToggleGroup>();
            button.GetComponent<Toggle>().onValueChanged.AddListener(onSelectCategory);


            _categoryToggleList.Add(button);
        }
    }


    /// <summary>
    /// Steps run in order: stop old fetches, clear the data, destroy the icons and toggles, then
    /// start a new fetch.
    /// </summary>
    private void refreshCategory()
    {
        // A fetch still running for the old shop would append to the lists below.
        StopAllCoroutines();

        _categoryList.Clear();

        foreach(var e in _categoryIconList)
        {
            // Every icon here came from a download, so all of them are destroyed.
            DestroyImmediate(e);
        }
        _categoryIconList.Clear();

        deleteCategoryToggle();

        StartCoroutine(getCategoryInformation());
    }


    /// <summary>
    /// Destroy waits for the end of the frame, but the list empties now so new toggles start fresh.
    /// </summary>
    private void deleteCategoryToggle()
    {
        // Delete category toggles.
        foreach(var e in _categoryToggleList)
        {
            Destroy(e);
        }

        _categoryToggleList.Clear();
    }


    /// <summary>
    /// Runs on ExternalShopManager.ShopChanged; it resets any choice first, then reloads the list
    /// for the new shop.
    /// </summary>
    private void onShopChanged()
    {
        // The chosen category belongs to the old shop, and its icon is destroyed with the old
        // toggles.
        if(_selectedCategoryID != string.Empty)
        {
            ResetSelection();
        }

        refreshCategory();
    }




    /// <summary>
    /// JsonUtility needs this attribute to fill the list elements.
    /// </summary>
    [System.Serializable]
    private struct CategoryInfo
    {
        public string Category_Id;
        public string Category_Name;
        public string Category_IconDownloadAddress;
    }


    /// <summary>
    /// Wrapper type for JsonUtility, which cannot parse a top-level JSON array.
    /// </summary>
    private struct CategoryInfoWrapper
    {
        public List<CategoryInfo> CategoryInfoList;
    }
}
