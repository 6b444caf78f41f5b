/*
 * Lets the user pick one of four face sizes from a popup panel and exposes the choice as a
 * one-letter code. Start wires every child toggle of FaceSizePanel to OnSelectFaceSize. A
 * selection closes the panel, stores the code and label, shows the reset button and asks
 * ExternalFilterManager to filter again. ResetSelection, or turning the chosen toggle off, sets
 * the code back to empty.
 */
using UnityEngine;

public class FaceSizeManager : MonoBehaviour
{
    // Inspector parameters.
    // Assigned in panel inspector.
    public UnityEngine.UI.ToggleGroup FaceSizeToggleGroup;
    public UnityEngine.UI.Text SelectedFaceSizeName;
    public UnityEngine.UI.Toggle TurnOnToggle;
    public GameObject FaceSizePanel;
    public Animator PanelAnimator;
    public Animator BackgroundAnimator;
    /// <summary>
    /// Order matters: OnSelectFaceSize maps indexes 0 to 3 to the codes C, S, M and L.
    /// </summary>
    public UnityEngine.UI.Toggle[] FaceSizeToggles;
    public FilterManager ExternalFilterManager;
    public CanvasGroup ResetSelectionButton;

    // Work space.
    private string _selectedFaceSizeID = string.Empty;


    
    /// <summary>
    /// Returns "C", "S", "M" or "L", or an empty string when none is chosen.
    /// </summary>
    public string GetFaceSize()
    {
        return _selectedFaceSizeID;
    }


    // Clear all selected result.
    public void ResetSelection()
    {
        _selectedFaceSizeID = string.Empty;
        SelectedFaceSizeName.text = "全部";
        hideResetSelectionButton();

        foreach(var e in FaceSizeToggles)
        {
            e.isOn = false;
        }

        ExternalFilterManager.OnBeginFilter();
    }


    /// <summary>
    /// Every toggle change closes the panel first, whether the toggle went on or off.
    /// </summary>
    public void OnSelectFaceSize(bool isOn)
    {
        // Close panel.
        CloseFaceSizePanel();

        // When the chosen toggle goes off and no other is on, the selection is cleared; if another
        // is on, its own turn-on event updates the choice.
        if(!isOn)
        {
            // If any other faceSize toggles has been selected, break.
            if(FaceSizeToggleGroup.AnyTogglesOn())
            {
                return;
            }

            ResetSelection();
        }
        else
        {
            // Toggles are checked in array order and the first one on decides; e.g. toggle 2 on
            // gives code "M".
            if(FaceSizeToggles[0].isOn)
            {
                _selectedFaceSizeID = "C";
                SelectedFaceSizeName.text = "儿童脸型";
                showResetSelectionButton();
                ExternalFilterManager.OnBeginFilter();
                return;
            }

            if(FaceSizeToggles[1].isOn)
            {
                _selectedFaceSizeID = "S";
                SelectedFaceSizeName.text = "偏小脸型";
                showResetSelectionButton();
                ExternalFilterManager.OnBeginFilter();
                return;
            }

            if(FaceSizeToggles[2].isOn)
            {
                _selectedFaceSizeID = "M";
                SelectedFaceSizeName.text = "中等脸型";
                showResetSelectionButton();
                ExternalFilterManager.OnBeginFilter();
                return;
            }

            if(FaceSizeToggles[3].isOn)
            {
                _selectedFaceSizeID = "L";
                SelectedFaceSizeName.text = "偏大脸型";
                showResetSelectionButton();
                ExternalFilterManager.OnBeginFilter();
                return;
            }
        }
    }
    

    /// <summary>
    /// Unlike the brand and category panels, this plays its animations without checking the
    /// animator state.
    /// </summary>
    public void OpenFaceSizePanel()
    {
        PanelAnimator.Play("ZoomIn");
        BackgroundAnimator.Play("ZoomIn");

        FaceSizePanel.GetComponent<CanvasGroup>().blocksRaycasts = true;
        FaceSizePanel.GetComponent<CanvasGroup>().interactable = true;
    }


    public void CloseFaceSizePanel()
    {
        PanelAnimator.Play("ZoomOut");
        BackgroundAnimator.Play("ZoomOut");
        FaceSizePanel.GetComponent<CanvasGroup>().blocksRaycasts = false;
        FaceSizePanel.GetComponent<CanvasGroup>().interactable = false;

        // Turning TurnOnToggle off keeps it in step with the closed panel.
        if(TurnOnToggle.isOn)
        {
            TurnOnToggle.isOn = false;
        }
    }


    public void OnFaceSizePanel()
    {
        if(TurnOnToggle.isOn)
        {
            OpenFaceSizePanel();
        }
        else
        {
            CloseFaceSizePanel();
        }
    }




    /// <summary>
    /// Every direct child of FaceSizePanel must carry a Toggle, or GetComponent returns null and
    /// AddListener throws.
    /// </summary>
    void Start()
    {
        // Bind on select event.
        for(int i = 0; i < FaceSizePanel.transform.childCount; ++i)
        {
            FaceSizePanel.transform.GetChild(i).GetComponent<UnityEngine.UI.Toggle>().onValueChanged.AddListener(OnSelectFaceSize);
        }
    }


    void Update()
    {}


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
}
