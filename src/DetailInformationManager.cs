/*
 * Shows the page of the selected glasses in a UniWebView with back, forward and close controls.
 * Enter and Exit show or hide the whole panel through its CanvasGroup. OnDetailInformation loads
 * the ClickUrl of the selected glasses and reveals ControlPanel, and OnCloseDetailInformation
 * hides both again.
 */
using UnityEngine;

public class DetailInformationManager : MonoBehaviour
{
    // Inspector assigned.
    public UniWebView WebView;
    public Function.User.GlassesSelectionManagement.GlassesSelector ExternalGlassesSelector;
    public GameObject SelfPanel;
    public GameObject ControlPanel;
    public UnityEngine.UI.CanvasScaler ExternalCanvasScaler;




    public void Enter()
    {
        SelfPanel.GetComponent<CanvasGroup>().alpha = 1.0f;
        SelfPanel.GetComponent<CanvasGroup>().interactable = true;
        SelfPanel.GetComponent<CanvasGroup>().blocksRaycasts = true;
    }

    
    public void Exit()
    {
        SelfPanel.GetComponent<CanvasGroup>().alpha = 0.0f;
        SelfPanel.GetComponent<CanvasGroup>().interactable = false;
        SelfPanel.GetComponent<CanvasGroup>().blocksRaycasts = false;
    }


    public void OnPreviousPage()
    {
        WebView.GoBack();
    }


    public void OnNextPage()
    {
        WebView.GoForward();
    }


    public void OnDetailInformation()
    {
        // With no URL the method returns before ControlPanel is shown or the web view is touched.
        string URL = ExternalGlassesSelector.CurrentSelectedGlassesInfo.ClickUrl;

        if(URL == null)
        {
            return;
        }

        ControlPanel.GetComponent<CanvasGroup>().alpha = 1.0f;
        ControlPanel.GetComponent<CanvasGroup>().interactable = true;
        ControlPanel.GetComponent<CanvasGroup>().blocksRaycasts = true;

        WebView.Load(URL);
        // Leaves a 100-unit band at the top edge that the web view does not cover.
        WebView.insets = new UniWebViewEdgeInsets(100, 0, 0, 0);
        WebView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
    }


    /// <summary>
    /// Reverses OnDetailInformation: hides ControlPanel and then the web view.
    /// </summary>
    public void OnCloseDetailInformation()
    {
        ControlPanel.GetComponent<CanvasGroup>().alpha = 0.0f;
        ControlPanel.GetComponent<CanvasGroup>().interactable = false;
        ControlPanel.GetComponent<CanvasGroup>().blocksRaycasts = false;

        WebView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
    }




    void Start()
    {}


    void Update()
    {}
}
