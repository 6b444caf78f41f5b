/*
 * Shows one button per color of the current glasses in a fading panel. DisplayColorOption opens
 * the panel, removes the old buttons and creates new ones in the order of modelInfoList. Clicking
 * a button passes that position to ExternalGlassesSelector.OnSelect and then closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Function.DataStructure;

public class ColorManager : MonoBehaviour
{
    // Inspector parameters.
    public GameObject ParentPanel;
    public GameObject IconPrefab;
    public Function.User.GlassesSelectionManagement.GlassesSelector ExternalGlassesSelector;

    // Workspace.
    public Animator PanelAnimator;


    


    /// <summary>
    /// Acts only from the "面板隐藏" state, so it does nothing while the panel is already shown.
    /// </summary>
    public void OpenSelectPanel()
    {
        if(PanelAnimator.GetCurrentAnimatorStateInfo(0).IsName("面板隐藏"))
        {
            
            Debug.Log("淡入");
            PanelAnimator.Play("淡入");
            ParentPanel.GetComponent<CanvasGroup>().blocksRaycasts = true;
            ParentPanel.GetComponent<CanvasGroup>().interactable = true;
        }
    }


    public void CloseSelectPanel()
    {
        if(PanelAnimator.GetCurrentAnimatorStateInfo(0).IsName("面板显示"))
        {
            PanelAnimator.Play("淡出");
            ParentPanel.GetComponent<CanvasGroup>().blocksRaycasts = false;
            ParentPanel.GetComponent<CanvasGroup>().interactable = false;
        }
    }


    /// <summary>
    /// The height fits 100 per option plus a 6 gap between options: 3 options give 300 + 12 = 312.
    /// </summary>
    public void DisplayColorOption(List<ModelInfo> modelInfoList)
    {
        OpenSelectPanel();
        clearColorOption();
        
        ParentPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(300,  100 * modelInfoList.Count + 6 * (modelInfoList.Count - 1));

        int index = 0;

        foreach(var e in modelInfoList)
        {
            createIcon(e.Color, index++);
        }
    }




    void Start()
    {}


    void Update()
    {}




    /// <summary>
    /// infoIndex is a parameter, so each lambda keeps its own value, the position of the model in
    /// the list.
    /// </summary>
    private void createIcon(string colorName, int infoIndex)
    {
        GameObject icon = Instantiate(IconPrefab);
        icon.transform.SetParent(ParentPanel.transform);
        // Resets the scale after SetParent, which by default keeps the world transform and can
        // change the local scale under a scaled canvas.
        icon.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        icon.transform.GetComponentInChildren<Text>().text = colorName;

        // Bind select event.
        Button button = icon.GetComponent<Button>();
        button.onClick.AddListener(()=>
        {
            ExternalGlassesSelector.OnSelect(infoIndex);
        });

        button.onClick.AddListener(()=>
        {
            CloseSelectPanel();
        });
    }


    /// <summary>
    /// DestroyImmediate removes the child at once, so index 0 is always the next remaining child;
    /// with a deferred Destroy the loop would hit the same child every time.
    /// </summary>
    private void clearColorOption()
    {
        int childCount = ParentPanel.transform.childCount;

        for(int i = 0; i < childCount; ++i)
        {
            DestroyImmediate(ParentPanel.transform.GetChild(0).gameObject);
        }
    }


    private void createColorOption()
    {
        
    }
}
