/*
 * Lists the brands of the current shop as toggles and keeps the one chosen brand for filtering.
 * Each ShopChanged event from ExternalShopManager clears the old brands. Then getBrandInformation
 * fetches the brand JSON, downloadLogo fetches each logo in turn, and createBrandToggle builds one
 * toggle per brand, so the three steps run strictly one after another. _brandList, _brandLogoList
 * and _brandsToggles stay parallel by index. Picking or clearing a toggle updates
 * _selectedBrandID, the header name and the header image, then asks ExternalFilterManager to
 * filter again; other code reads the choice through GetSelectedBrand.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class BrandManager : MonoBehaviour
{
    // Inspector assigned.
    public ShopManager ExternalShopManager;
    public ToggleGroup BrandToggleGroup;
    public CanvasScaler ExternalCanvasScaler;
    /// <summary>
    /// Shown while a brand is chosen and hidden by ResetSelection; its alpha, interactable and
    /// blocksRaycasts are always set together.
    /// </summary>
    public CanvasGroup ResetSelectionButton;
    /// <summary>
    /// Logo for any brand whose address is "*"; several toggles can share it, so refreshBrands
    /// never destroys it.
    /// </summary>
    public Texture2D DefaultTexture;
    public GameObject BrandPrefab;
    public GameObject ParentPanel;
    /// <summary>
    /// Its CanvasGroup is made clickable when the panel opens and blocked when it closes.
    /// </summary>
    public GameObject ParentParentPanel;
    /// <summary>
    /// OnBrandPanel opens or closes the panel from this toggle's value; it is turned off whenever a
    /// brand is picked or the panel closes.
    /// </summary>
    public Toggle TurnOnToggle;
    public Animator PanelAnimator;
    public Animator BackgroundAnimator;
    public Text SelectedBrandName;
    public RawImage SelectedBrandImage;
    public FilterManager ExternalFilterManager;

    /// <summary>
    /// _brandLogoList[i] is the logo for _brandList[i]; createBrandToggle relies on this to pair
    /// them by row.
    /// </summary>
    private List<BrandInfo> _brandList = new List<BrandInfo>();
    private List<Texture2D> _brandLogoList = new List<Texture2D>();
    /// <summary>
    /// Each toggle's GameObject name is set to its brand ID, which onBrandSelect copies into
    /// _selectedBrandID.
    /// </summary>
    private List<GameObject> _brandsToggles = new List<GameObject>();
    /// <summary>
    /// Empty means no brand is chosen.
    /// </summary>
    private string _selectedBrandID = string.Empty;

    /// <summary>
    /// Ratio of the real screen to the canvas reference resolution, set in Start; layout sizes
    /// written for the reference screen are multiplied by it.
    /// </summary>
    private float _scalerWidth = 1.0f;
    private float _scalerHeight = 1.0f;




    /// <summary>
    /// Clears the brand choice: the header text and image go back to their defaults, the reset
    /// button hides, every toggle turns off, and the filter runs again.
    /// </summary>
    public void ResetSelection()
    {
        _selectedBrandID = string.Empty;
        SelectedBrandName.text = "全部";
        hideResetSelectionButton();
        SelectedBrandImage.texture = Texture2D.whiteTexture;

        foreach(var e in _brandsToggles)
        {
            e.GetComponent<Toggle>().isOn = false;
        }

        ExternalFilterManager.OnBeginFilter();
    }


    public void OpenBrandPanel()
    {
        // Acts only while the animator is in the "收起状态" state, so a second call during or after
        // the opening animation does nothing.
        if(PanelAnimator.GetCurrentAnimatorStateInfo(0).IsName("收起状态"))
        {
            PanelAnimator.Play("向下弹出");
            BackgroundAnimator.Play("ZoomIn");

            ParentParentPanel.GetComponent<CanvasGroup>().blocksRaycasts = true;
            ParentParentPanel.GetComponent<CanvasGroup>().interactable = true;
        }
    }


    public void CloseBrandPanel()
    {
        // Mirrors OpenBrandPanel but acts only from the "弹出状态" state; it also turns TurnOnToggle
        // off so the toggle matches the closed panel.
        if(PanelAnimator.GetCurrentAnimatorStateInfo(0).IsName("弹出状态"))
        {
            PanelAnimator.Play("向上收回");
            BackgroundAnimator.Play("ZoomOut");

            ParentParentPanel.GetComponent<CanvasGroup>().blocksRaycasts = false;
            ParentParentPanel.GetComponent<CanvasGroup>().interactable = false;
            
            if(TurnOnToggle.isOn)
            {
                TurnOnToggle.isOn = false;
            }
        }
    }


    /// <summary>
    /// Opens or closes the panel to follow the current value of TurnOnToggle.
    /// </summary>
    public void OnBrandPanel()
    {
        if(TurnOnToggle.isOn)
        {
            OpenBrandPanel();
        }
        else
        {
            CloseBrandPanel();
        }
    }


    /// <summary>
    /// Returns the chosen brand ID, or an empty string when none is chosen.
    /// </summary>
    public string GetSelectedBrand()
    {
        return _selectedBrandID;
    }




    /// <summary>
    /// Screen.width is an int but referenceResolution.x is a float, so the ratio is not truncated;
    /// e.g. a 1080-wide screen over a 720 reference gives 1.5. No brands are loaded here; the first
    /// list arrives with the first ShopChanged event.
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




    private void onShopChanged()
    {
        // The chosen brand belongs to the old shop, and its logo is destroyed with the old toggles.
        if(_selectedBrandID != string.Empty)
        {
            ResetSelection();
        }

        refreshBrands();
    }


    /// <summary>
    /// Order matters: old brands, logos and toggles are cleared before the new request starts,
    /// because downloadLogo appends logos by index to match _brandList.
    /// </summary>
    private void refreshBrands()
    {
        // A fetch still running for the old shop would append to the lists below.
        StopAllCoroutines();

        _brandList.Clear();
        foreach(var e in _brandLogoList)
        {
            // Logos that came from DefaultTexture are in this list as well; the shared texture is
            // kept and only the downloaded ones are destroyed.
            if(e != DefaultTexture)
            {
                DestroyImmediate(e);
            }
        }
        _brandLogoList.Clear();

        deleteBrandToggle();

        StartCoroutine(getBrandInformation());
    }


    private IEnumerator getBrandInformation()
    {
        // Requests the brand list for the shop ID from ExternalShopManager; the yield suspends the
        // coroutine until the response arrives.
        WWW w = new WWW("http://" + ExternalShopManager.ServerAddress + "/upload/search_json.php?brand&store_id=" + ExternalShopManager.GetShopID());
        yield return w;

        // JsonUtility maps JSON keys to fields by name, so the reply must be an object whose
        // BrandInfoList array holds objects with Brand_ID, Brand_Name and
        // Brand_LogoDownloadAddress.
        BrandInfoWrapper wrapper = JsonUtility.FromJson<BrandInfoWrapper>(w.text);
        _brandList.AddRange(wrapper.BrandInfoList);
        // Logos are fetched only after the list is filled, since downloadLogo walks _brandList.
        StartCoroutine(downloadLogo());
    }




    /// <summary>
    /// Destroy is deferred to the end of the frame, but the list is cleared at once so new toggles
    /// start from an empty list.
    /// </summary>
    private void deleteBrandToggle()
    {
        foreach(var e in _brandsToggles)
        {
            Destroy(e);
        }

        _brandsToggles.Clear();
    }


    /// <summary>
    /// Builds one toggle per brand as a vertical list with rows 133 reference units apart; e.g. 5
    /// brands make the panel 665 tall, with rows at y 0, -133 and so on down to -532.
    /// </summary>
    private void createBrandToggle()
    {
        // Adjust Parent Panel height.
        ParentPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(ParentPanel.GetComponent<RectTransform>().sizeDelta.x, _brandList.Count * 133);

        int row = 0;

        foreach(var e in _brandList)
        {
            GameObject button = Instantiate(BrandPrefab);
            button.transform.SetParent(ParentPanel.transform);
            // Sizes are multiplied by the screen ratio, so with _scalerWidth 1.5 the toggle is
            // 952.5 wide; the row offsets are not scaled.
            button.GetComponent<RectTransform>().sizeDelta = new Vector2(635 * _scalerWidth, 130 * _scalerHeight);
            button.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -133 * row);


            // The name carries the brand ID so onBrandSelect can recover it from the toggle alone.
            button.name = e.Brand_ID;
            button.transform.FindChild("Label").GetComponent<Text>().text = e.Brand_Name;
            // row is the index of e in _brandList and increments here, so each toggle takes the
            // logo at the same index.
            button.transform.FindChild("PanelLogo").GetComponentInChildren<RawImage>().texture = _brandLogoList[row++];
            button.transform.FindChild("PanelLogo").GetComponent<RectTransform>().sizeDelta = new Vector2(160 * _scalerWidth, 80 * _scalerHeight);
            button.transform.FindChild("PanelLogo").FindChild("RawImage").GetComponent<RectTransform>().sizeDelta = new Vector2(183 * _scalerWidth, 150 * _scalerHeight);
            button.transform.FindChild("Label").GetComponent<RectTransform>().sizeDelta = new Vector2(300 * _scalerWidth, 130 * _scalerHeight);
            button.transform.FindChild("Label").GetComponent<RectTransform>().anchoredPosition = new Vector2(-140 * _scalerWidth, 0);
            button.transform.FindChild("PanelLogo").GetComponent<RectTransform>().anchoredPosition = new Vector2(140 * _scalerWidth, 0);

            button.GetComponent<Toggle>().isOn = false;
            // All toggles share ParentPanel's ToggleGroup, so turning one on turns the previous
            // one off.
            button.GetComponent<Toggle>().group = ParentPanel.GetComponent<ToggleGroup>();
            button.GetComponent<Toggle>().onValueChanged.AddListener(onBrandSelect);


            _brandsToggles.Add(button);
        }
    }


    /// <summary>
    /// Handles every brand toggle change; isOn tells whether the toggle that fired was turned on or
    /// off.
    /// </summary>
    private void onBrandSelect(bool isOn)
    {
        if(isOn)
        {
            // The event does not say which toggle fired, so the list is searched for the one that
            // is on, and the first match is taken.
            foreach(var e in _brandsToggles)
            {
                if(e.GetComponent<Toggle>().isOn)
                {
                    _selectedBrandID = e.name;
                    SelectedBrandImage.texture = e.transform.FindChild("PanelLogo").GetComponentInChildren<RawImage>().texture;
                    SelectedBrandName.text = e.transform.FindChild("Label").GetComponent<Text>().text;

                    TurnOnToggle.isOn = false;

                    showResetSelectionButton();
                    ExternalFilterManager.OnBeginFilter();
                    break;
                }
            }
        }
        // 如果是取消了当前选择。
        else
        {
            // If any other brands option has been selected, break.
            if(BrandToggleGroup.AnyTogglesOn())
            {
                return;
            }

            // Reached only when no toggle is on any more, meaning the chosen brand was turned off,
            // so the choice is cleared and the opener toggle turned off.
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


    /// <summary>
    /// Fetches logos one at a time in _brandList order and waits for each download before the next,
    /// so _brandLogoList ends with one entry per brand in the same order. For example, brand A with
    /// "*" and brand B with an address give [DefaultTexture, B's texture].
    /// </summary>
    private IEnumerator downloadLogo()
    {
        
        for(int i = 0; i < _brandList.Count; ++i)
        {
            // If logo address == *, use default image.
            if(_brandList[i].Brand_LogoDownloadAddress == "*")
            {
                _brandLogoList.Add(DefaultTexture);
            }
            else
            {
                string download = "http://" + _brandList[i].Brand_LogoDownloadAddress;
                Debug.Log("!!!当前下载地址：" + download);

                WWW www = new WWW(download);
                yield return www;

                Texture2D tex = www.texture;
                _brandLogoList.Add(tex);
            }

            
        }

        Debug.Log("！！！！！品牌Logo下载完成");
        // Toggles are built only once every logo is in the list.
        createBrandToggle();
    }




    /// <summary>
    /// JsonUtility needs this attribute to fill the list elements of this type.
    /// </summary>
    [System.Serializable]
    private struct BrandInfo
    {
        public string Brand_ID;
        public string Brand_Name;
        public string Brand_LogoDownloadAddress;
    }


    /// <summary>
    /// Top-level type handed to JsonUtility, which cannot parse a bare JSON array.
    /// </summary>
    private struct BrandInfoWrapper
    {
        public List<BrandInfo> BrandInfoList;
    }
}
