// The engine's part of the start: builds the scene in code as the editor would (objects, Inspector
// fields, bindings, the animators' end states), calls Start, and turns a typed action into the tap
// that the scene binds it to. The tests build their scene here too.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Function.User.GlassesSelectionManagement;

/// <summary>
/// Builds the whole scene in code, wires each manager's fields, then calls Start on every
/// behaviour. Act maps a typed action to the tap it stands for, and Describe turns the scene back
/// into text.
/// </summary>
public class Scene : IDisposable
{
    public readonly ShopServer Server;
    public readonly ShopManager Shop;
    public readonly FilterManager Filter;
    public readonly BrandManager Brand;
    public readonly CategoryManager Category;
    public readonly FaceSizeManager FaceSize;
    public readonly GlassesSelector Selector;
    public readonly ColorManager Colour;
    public readonly DetailInformationManager Detail;
    public readonly UniWebView WebView;

    /// <summary>
    /// Every animator made through animator() is listed here, so Act can give each one a frame
    /// after every action.
    /// </summary>
    private readonly List<Animator> _animators = new List<Animator>();
    /// <summary>
    /// Keyed "brand", "category" and "face"; Act treats a first word found here as naming one of
    /// the three lists.
    /// </summary>
    private readonly Dictionary<string, Toggle> _openers = new Dictionary<string, Toggle>();
    /// <summary>
    /// Keyed by the button's name; reset buttons are keyed "reset brand", "reset category" and
    /// "reset face".
    /// </summary>
    private readonly Dictionary<string, Button> _buttons = new Dictionary<string, Button>();


    /// <summary>
    /// Starts the shop server stand-in on dataFolder (null: the data beside the program).
    /// </summary>
    public Scene(string dataFolder)
    {
        // The server is started first, because its port is picked at start and ShopManager needs
        // the resulting Address.
        Server = new ShopServer(dataFolder);
        Shop = add<ShopManager>("ShopManager");
        // Overrides the Inspector default, so every request FilterManager builds from
        // ServerAddress goes to this server.
        Shop.ServerAddress = Server.Address;

        CanvasScaler scaler = add<CanvasScaler>("Canvas");
        scaler.referenceResolution = new Vector2(720, 1280);
        // Named so that Describe can show it by name when it ends up on a RawImage.
        Texture2D defaultTexture = new Texture2D { name = "DefaultTexture" };

        Filter = add<FilterManager>("FilterManager");
        Brand = add<BrandManager>("BrandManager");
        Category = add<CategoryManager>("CategoryManager");
        FaceSize = add<FaceSizeManager>("FaceSizeManager");
        Selector = add<GlassesSelector>("GlassesSelector");
        Colour = add<ColorManager>("ColorManager");
        Detail = add<DetailInformationManager>("DetailInformationManager");
        WebView = add<UniWebView>("WebView");

        Filter.ExternalShopManager = Shop;
        Filter.ExternalBrandManager = Brand;
        Filter.ExternalCategoryManager = Category;
        Filter.ExternalFaceSizeManager = FaceSize;
        Filter.ExternalGlassesSelector = Selector;

        Brand.ExternalShopManager = Shop;
        Brand.ExternalCanvasScaler = scaler;
        Brand.ExternalFilterManager = Filter;
        Brand.DefaultTexture = defaultTexture;
        // Each list gets its own prefab, since filterPrefab makes a new one on every call.
        Brand.BrandPrefab = filterPrefab();
        Brand.ParentParentPanel = add<CanvasGroup>("BrandPanel").gameObject;
        // The entry list is a child of the panel, and the list itself carries the ToggleGroup read
        // on the next line.
        Brand.ParentPanel = child<ToggleGroup>("BrandList", Brand.ParentParentPanel).gameObject;
        Brand.BrandToggleGroup = Brand.ParentPanel.GetComponent<ToggleGroup>();
        // The opener's handler runs on every flip, whichever way it goes (see opener).
        Brand.TurnOnToggle = opener("brand", Brand.OnBrandPanel);
        // Only the reset button's CanvasGroup is handed to the manager. It starts hidden, and
        // Describe reports it by its alpha.
        Brand.ResetSelectionButton = resetButton("brand", Brand.ResetSelection);
        Brand.PanelAnimator = dropDownAnimator();
        Brand.BackgroundAnimator = animator("ZoomOut");
        Brand.SelectedBrandName = add<Text>("SelectedBrandName");
        Brand.SelectedBrandImage = add<RawImage>("SelectedBrandImage");

        Category.ExternalShopManager = Shop;
        Category.ExternalCanvasScaler = scaler;
        Category.ExternalFilterManager = Filter;
        Category.CategoryPrefab = filterPrefab();
        Category.CategoryPanel = add<CanvasGroup>("CategoryPanel");
        Category.ParentPanel = child<ToggleGroup>("CategoryList", Category.CategoryPanel.gameObject).gameObject;
        Category.CategoryToggleGroup = Category.ParentPanel.GetComponent<ToggleGroup>();
        Category.TurnOnToggle = opener("category", Category.OnCategoryPanel);
        Category.ResetSelectionButton = resetButton("category", Category.ResetSelection);
        Category.PanelAnimator = dropDownAnimator();
        Category.BackgroundAnimator = animator("ZoomOut");
        Category.SelectedCategoryName = add<Text>("SelectedCategoryName");
        Category.SelectedCategoryImage = add<RawImage>("SelectedCategoryImage");

        FaceSize.ExternalFilterManager = Filter;
        FaceSize.FaceSizePanel = add<CanvasGroup>("FaceSizePanel").gameObject;
        FaceSize.FaceSizeToggleGroup = FaceSize.FaceSizePanel.AddComponent<ToggleGroup>();
        // The names C, S, M and L are what "face X" looks up with FindChild. The toggles sit
        // directly under the panel, which is why Act uses the panel itself as the face list.
        FaceSize.FaceSizeToggles = new[] { "C", "S", "M", "L" }.Select(e => child<Toggle>(e, FaceSize.FaceSizePanel)).ToArray();
        foreach(var e in FaceSize.FaceSizeToggles)
        {
            e.group = FaceSize.FaceSizeToggleGroup;
        }
        FaceSize.TurnOnToggle = opener("face", FaceSize.OnFaceSizePanel);
        FaceSize.ResetSelectionButton = resetButton("face", FaceSize.ResetSelection);
        // Plain animators have no end states, so Update never moves them off the state they start
        // in.
        FaceSize.PanelAnimator = animator("ZoomOut");
        FaceSize.BackgroundAnimator = animator("ZoomOut");
        FaceSize.SelectedFaceSizeName = add<Text>("SelectedFaceSizeName");

        Selector.ExternalColorManager = Colour;
        Colour.ExternalGlassesSelector = Selector;
        Colour.ParentPanel = add<CanvasGroup>("ColorPanel").gameObject;
        // Each colour icon is a Button with a Text child. Act invokes that Button, and Describe
        // reads the Text through GetComponentInChildren.
        Colour.IconPrefab = add<Button>("ColorIcon").gameObject;
        child<Text>("Label", Colour.IconPrefab);
        Colour.PanelAnimator = animator("面板隐藏");
        // Each pair maps a clip to the state it ends in, and Animator.Update makes that step in
        // Act's frame.
        Colour.PanelAnimator.EndStates.Add("淡入", "面板显示");
        Colour.PanelAnimator.EndStates.Add("淡出", "面板隐藏");

        Detail.WebView = WebView;
        Detail.ExternalGlassesSelector = Selector;
        Detail.ExternalCanvasScaler = scaler;
        // Both detail panels start at alpha 0, so Describe shows them as hidden until something
        // raises the alpha.
        Detail.SelfPanel = hidden(add<CanvasGroup>("DetailPanel")).gameObject;
        Detail.ControlPanel = hidden(add<CanvasGroup>("ControlPanel")).gameObject;
        // These names are also the words Act's last branch looks up, as in "enter" or "close".
        button("enter", Detail.Enter);
        button("exit", Detail.Exit);
        button("detail", Detail.OnDetailInformation);
        button("back", Detail.OnPreviousPage);
        button("forward", Detail.OnNextPage);
        button("close", Detail.OnCloseDetailInformation);

        // What the scene shows before anything is chosen.
        foreach(var e in new CanvasGroup[] { Brand.ParentParentPanel.GetComponent<CanvasGroup>(), Category.CategoryPanel, FaceSize.FaceSizePanel.GetComponent<CanvasGroup>(), Colour.ParentPanel.GetComponent<CanvasGroup>() })
        {
            // Describe's open() reads interactable, so all four panels start as closed.
            e.interactable = e.blocksRaycasts = false;
        }
        // All three selected-name labels start with the same text.
        Brand.SelectedBrandName.text = Category.SelectedCategoryName.text = FaceSize.SelectedFaceSizeName.text = "全部";
        Brand.SelectedBrandImage.texture = Category.SelectedCategoryImage.texture = Texture2D.whiteTexture;

        // Start runs only after every field above is set, as the engine calls Start once the scene
        // is loaded. The calls follow this array's order.
        foreach(var e in new MonoBehaviour[] { Shop, Filter, Brand, Category, FaceSize, Selector, Colour, Detail, WebView })
        {
            e.gameObject.SendMessage("Start");
        }
    }


    public void Dispose()
    {
        // Closing the listener also ends the server's listening loop.
        Server.Dispose();
    }


    /// <summary>
    /// One user action (see README), then a frame, in which every clip runs to its end.
    /// </summary>
    public void Act(string action)
    {
        // Split drops repeated spaces, so "brand   X" gives ["brand", "X"]. Program skips blank
        // lines, so words has at least one entry here.
        string[] words = action.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Only the second word is used: "shop 7 extra" passes "7". Without a second word, what is
        // null.
        string what = words.Length > 1 ? words[1] : null;

        if(words[0] == "shop")
        {
            // With no id given, ChangeShop receives null.
            Shop.ChangeShop(what);
        }
        else if(words[0] == "reset")
        {
            // An unknown list name throws KeyNotFoundException, which Program reports as not an
            // action.
            _buttons["reset " + what].onClick.Invoke();
        }
        else if(words[0] == "color")
        {
            // Colours are counted from 1, so "color 2" invokes child 1. A non-number throws
            // FormatException, and a missing or out-of-range number throws an ArgumentException
            // kind; Program catches all of these.
            Colour.ParentPanel.transform.GetChild(int.Parse(what) - 1).GetComponent<Button>().onClick.Invoke();
        }
        else if(what == null && _openers.ContainsKey(words[0]))
        {
            // A list's name alone flips its opener, which opens or closes the panel through the
            // manager's handler.
            tap(_openers[words[0]]);
        }
        else if(what != null && _openers.ContainsKey(words[0]))
        {
            GameObject list = words[0] == "brand" ? Brand.ParentPanel : words[0] == "category" ? Category.ParentPanel : FaceSize.FaceSizePanel;
            // Looks up a direct child by its object name. A missing entry becomes an
            // ArgumentException instead of a null toggle.
            tap(list.transform.FindChild(what)?.GetComponent<Toggle>() ?? throw new ArgumentException("no " + words[0] + " " + what));
        }
        else
        {
            // Any other first word must be a button name from button(); otherwise
            // KeyNotFoundException is thrown.
            _buttons[words[0]].onClick.Invoke();
        }

        // One frame per action: a clip started by the action reaches its end state before Describe
        // reads it. Each animator moves at most one step per Act.
        foreach(var e in _animators)
        {
            e.Update(0);
        }
    }


    /// <summary>
    /// What the screen shows.
    /// </summary>
    public string Describe()
    {
        StringBuilder screen = new StringBuilder();
        describeList(screen, "brand", Brand.ParentParentPanel.GetComponent<CanvasGroup>(), Brand.ParentPanel, Brand.SelectedBrandName, Brand.SelectedBrandImage, Brand.ResetSelectionButton);
        describeList(screen, "category", Category.CategoryPanel, Category.ParentPanel, Category.SelectedCategoryName, Category.SelectedCategoryImage, Category.ResetSelectionButton);
        // Face sizes have no image, so null makes describeList leave out the image part.
        describeList(screen, "face", FaceSize.FaceSizePanel.GetComponent<CanvasGroup>(), FaceSize.FaceSizePanel, FaceSize.SelectedFaceSizeName, null, FaceSize.ResetSelectionButton);

        screen.Append("colours (" + open(Colour.ParentPanel.GetComponent<CanvasGroup>()) + "):");
        for(int i = 0; i < Colour.ParentPanel.transform.childCount; ++i)
        {
            // Numbered from 1, to match Act's "color n".
            screen.Append(" " + (i + 1) + " " + Colour.ParentPanel.transform.GetChild(i).GetComponentInChildren<Text>().text);
        }

        // Before any colour is chosen this is the default ModelInfo. Its null Color and ClickUrl
        // print as empty strings.
        screen.AppendLine().AppendLine("glasses: " + Selector.CurrentSelectedGlassesInfo.Color + " " + Selector.CurrentSelectedGlassesInfo.ClickUrl);
        screen.AppendLine("detail panel " + shown(Detail.SelfPanel.GetComponent<CanvasGroup>()) + ", control panel " + shown(Detail.ControlPanel.GetComponent<CanvasGroup>()));
        // url is null before the first Load, so the line then ends in "on ".
        screen.Append("web view " + (WebView.isShowing ? "shown" : "hidden") + " on " + WebView.url);
        return screen.ToString();
    }




    private static void describeList(StringBuilder screen, string name, CanvasGroup panel, GameObject list, Text selectedName, RawImage selectedImage, CanvasGroup reset)
    {
        screen.Append(name + " panel " + open(panel) + ": " + selectedName.text);
        // A null texture prints as "[]".
        screen.Append(selectedImage == null ? "" : " [" + selectedImage.texture?.name + "]");
        screen.Append(", reset " + shown(reset));

        // Brand and category entries a line each, with their labels and logos; face sizes on one.
        for(int i = 0; i < list.transform.childCount; ++i)
        {
            Transform entry = list.transform.GetChild(i);
            // Only brand and category entries have a RawImage (under PanelLogo). Its presence
            // decides whether an entry gets its own indented line or joins the face sizes on one
            // line.
            RawImage logo = entry.GetComponentInChildren<RawImage>();
            screen.Append((logo == null ? " " : "\n  ") + (entry.GetComponent<Toggle>().isOn ? "[x] " : "[ ] ") + entry.gameObject.name);
            // Label is a direct child of the entry, as filterPrefab builds it.
            screen.Append(logo == null ? "" : " " + entry.FindChild("Label").GetComponent<Text>().text + " [" + logo.texture?.name + "]");
        }

        screen.AppendLine();
    }


    private static string open(CanvasGroup panel)
    {
        // A panel can be closed yet still visible: open() reads interactable, while shown() reads
        // alpha.
        return panel.interactable ? "open" : "closed";
    }


    private static string shown(CanvasGroup panel)
    {
        return panel.alpha > 0 ? "shown" : "hidden";
    }


    /// <summary>
    /// A tap on a toggle flips it.
    /// </summary>
    private static void tap(Toggle toggle)
    {
        toggle.isOn = !toggle.isOn;
    }


    private static T add<T>(string name) where T : Component, new()
    {
        // Every component gets its own new GameObject carrying the given name, which FindChild and
        // Describe match against.
        return new GameObject(name).AddComponent<T>();
    }


    private static T child<T>(string name, GameObject parent) where T : Component, new()
    {
        T component = add<T>(name);
        // SetParent removes the child from any earlier parent's list before adding it to the new
        // one.
        component.transform.SetParent(parent.transform);
        return component;
    }


    private static CanvasGroup hidden(CanvasGroup group)
    {
        group.alpha = 0.0f;
        group.interactable = group.blocksRaycasts = false;
        return group;
    }


    /// <summary>
    /// A brand or category entry: its toggle, its Label, and PanelLogo holding the RawImage.
    /// </summary>
    private static GameObject filterPrefab()
    {
        // Entry holds the Toggle at its root, with Label and PanelLogo as direct children and the
        // RawImage one level further down. describeList depends on this shape.
        GameObject prefab = add<Toggle>("Entry").gameObject;
        child<Text>("Label", prefab);
        GameObject logo = new GameObject("PanelLogo");
        logo.transform.SetParent(prefab.transform);
        child<RawImage>("RawImage", logo);
        return prefab;
    }


    private Animator animator(string state)
    {
        Animator animator = add<Animator>("Animator");
        // Sets the state the animator rests in until a clip with an end state is played.
        animator.Play(state);
        _animators.Add(animator);
        return animator;
    }


    private Animator dropDownAnimator()
    {
        // Starts folded. Each of the two clips maps to its end state, which Update reaches in the
        // next frame.
        Animator animator = this.animator("收起状态");
        animator.EndStates.Add("向下弹出", "弹出状态");
        animator.EndStates.Add("向上收回", "收起状态");
        return animator;
    }


    private Toggle opener(string name, UnityAction handler)
    {
        Toggle toggle = add<Toggle>(name + "Opener");
        // The new value is ignored, so turning the opener either on or off calls the same handler.
        toggle.onValueChanged.AddListener(isOn => handler());
        // Dictionary.Add throws ArgumentException on a repeated name, so each opener name can be
        // used once.
        _openers.Add(name, toggle);
        return toggle;
    }


    private void button(string name, UnityAction handler)
    {
        Button button = add<Button>(name);
        button.onClick.AddListener(handler);
        _buttons.Add(name, button);
    }


    private CanvasGroup resetButton(string name, UnityAction handler)
    {
        button("reset " + name, handler);
        // The CanvasGroup goes on the button's own object and starts at alpha 0, so Describe
        // prints "reset hidden".
        return hidden(_buttons["reset " + name].gameObject.AddComponent<CanvasGroup>());
    }
}
