/*
 * Drives the example scene through Scene.Act with text commands such as "shop 1", "brand 11",
 * "face M", "color 3" and "detail", then reads its state back from UI components, animators and
 * the web view. Two helpers flatten a panel's children into strings, so a whole list is checked in
 * one assertion, order included. Each test makes its own Scene in a using statement, so it is
 * disposed at the end and nothing carries between tests. In every test, brand, category, face and
 * colour commands come after a shop command.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds the example's scene on the shop server stand-in's data and acts as a user.
/// </summary>
public class AppTests
{
    private static string[] entries(GameObject list)
    {
        return Enumerable.Range(0, list.transform.childCount).Select(i => list.transform.GetChild(i)).Select(e => e.gameObject.name + " " + e.FindChild("Label").GetComponent<Text>().text + " " + e.GetComponentInChildren<RawImage>().texture.name).ToArray();
    }


    /// <summary>
    /// Reads the first Text under each child of the colour panel's parent, giving the colour names
    /// in display order.
    /// </summary>
    private static string[] colours(Scene scene)
    {
        Transform panel = scene.Colour.ParentPanel.transform;
        return Enumerable.Range(0, panel.childCount).Select(i => panel.GetChild(i).GetComponentInChildren<Text>().text).ToArray();
    }


    [Fact]
    public void AShopsBrandsAndCategoriesBecomeTogglesAndAnotherShopReplacesThem()
    {
        using Scene scene = new Scene(null);
        // Expected image names are built from the running server's address, since each downloaded
        // texture is named by its URL.
        string images = "http://" + scene.Server.Address + "/upload/images/";

        scene.Act("shop 1");
        // Brand 12 shows DefaultTexture where the others show a downloaded image.
        Assert.Equal(new[] { "11 晴川 " + images + "brand11.png", "12 远山 DefaultTexture", "13 青木 " + images + "brand13.png" }, entries(scene.Brand.ParentPanel));
        Assert.Equal(new[] { "21 光学镜 " + images + "category21.png", "22 太阳镜 " + images + "category22.png" }, entries(scene.Category.ParentPanel));

        // The second shop replaces the lists rather than adding to them: three brands become two,
        // and two categories become one.
        scene.Act("shop 2");
        Assert.Equal(new[] { "14 白鹭 " + images + "brand14.png", "15 松石 " + images + "brand15.png" }, entries(scene.Brand.ParentPanel));
        Assert.Equal(new[] { "23 儿童镜 " + images + "category23.png" }, entries(scene.Category.ParentPanel));

        // The brand without a logo keeps the shared default one.
        scene.Act("shop 1");
        Assert.Equal("12 远山 DefaultTexture", entries(scene.Brand.ParentPanel)[1]);
    }


    [Fact]
    public void ABrandIsChosenSwitchedAndTurnedOff()
    {
        using Scene scene = new Scene(null);
        scene.Act("shop 1");

        scene.Act("brand 11");
        Assert.Equal("11", scene.Brand.GetSelectedBrand());
        Assert.Equal("晴川", scene.Brand.SelectedBrandName.text);
        Assert.EndsWith("brand11.png", scene.Brand.SelectedBrandImage.texture.name);
        // Alpha 1 on the reset button marks a brand as chosen; it drops to 0 once the choice is
        // cleared below.
        Assert.Equal(1.0f, scene.Brand.ResetSelectionButton.alpha);

        scene.Act("brand 12");
        Assert.Equal("12", scene.Brand.GetSelectedBrand());
        Assert.Equal("DefaultTexture", scene.Brand.SelectedBrandImage.texture.name);
        // The brand toggles share a group, so choosing 12 turns 11 off.
        Assert.False(scene.Brand.ParentPanel.transform.FindChild("11").GetComponent<Toggle>().isOn);

        // Acting the chosen brand again turns its toggle off, which restores the empty id and the
        // 全部 label.
        scene.Act("brand 12");
        Assert.Equal("", scene.Brand.GetSelectedBrand());
        Assert.Equal("全部", scene.Brand.SelectedBrandName.text);
        // Same, not Equal: the cleared image must be the shared whiteTexture instance itself.
        Assert.Same(Texture2D.whiteTexture, scene.Brand.SelectedBrandImage.texture);
        Assert.Equal(0.0f, scene.Brand.ResetSelectionButton.alpha);

        // Another shop clears the choice, whose toggle and logo are gone.
        scene.Act("brand 11");
        scene.Act("shop 2");
        Assert.Equal("", scene.Brand.GetSelectedBrand());
        Assert.Same(Texture2D.whiteTexture, scene.Brand.SelectedBrandImage.texture);
    }


    [Fact]
    public void TheCategoryResetButtonClearsTheChoice()
    {
        using Scene scene = new Scene(null);
        scene.Act("shop 1");

        scene.Act("category 22");
        Assert.Equal("22", scene.Category.GetSelectedCategory());
        Assert.Equal("太阳镜", scene.Category.SelectedCategoryName.text);

        scene.Act("reset category");
        Assert.Equal("", scene.Category.GetSelectedCategory());
        Assert.Equal("全部", scene.Category.SelectedCategoryName.text);
        // The reset leaves no toggle in the group on, not just an empty selected id.
        Assert.False(scene.Category.CategoryToggleGroup.AnyTogglesOn());
        Assert.Equal(0.0f, scene.Category.ResetSelectionButton.alpha);

        // Another shop clears the choice, whose toggle and icon are gone.
        scene.Act("category 22");
        scene.Act("shop 2");
        Assert.Equal("", scene.Category.GetSelectedCategory());
        Assert.Same(Texture2D.whiteTexture, scene.Category.SelectedCategoryImage.texture);
    }


    [Fact]
    public void ThePanelOpensOnlyWhenCollapsedAndClosesOnlyWhenOpen()
    {
        using Scene scene = new Scene(null);

        // With no Update between them, the close is expected to leave the animator in the opening
        // state 向下弹出.
        scene.Brand.OpenBrandPanel();
        scene.Brand.CloseBrandPanel();
        Assert.True(scene.Brand.PanelAnimator.GetCurrentAnimatorStateInfo(0).IsName("向下弹出"));

        // Update(0) moves the animator on; the second open is then expected to leave it in 弹出状态.
        scene.Brand.PanelAnimator.Update(0);
        scene.Brand.OpenBrandPanel();
        Assert.True(scene.Brand.PanelAnimator.GetCurrentAnimatorStateInfo(0).IsName("弹出状态"));

        scene.Brand.CloseBrandPanel();
        Assert.True(scene.Brand.PanelAnimator.GetCurrentAnimatorStateInfo(0).IsName("向上收回"));
        // Closing also makes the outer panel's CanvasGroup non-interactable.
        Assert.False(scene.Brand.ParentParentPanel.GetComponent<CanvasGroup>().interactable);
    }


    /// <summary>
    /// One case per face-size id, each with the name its label is expected to show.
    /// </summary>
    [Theory]
    [InlineData("C", "儿童脸型")]
    [InlineData("S", "偏小脸型")]
    [InlineData("M", "中等脸型")]
    [InlineData("L", "偏大脸型")]
    public void EachFaceSizeGivesItsIdAndNameAndTurningItOffResets(string id, string name)
    {
        using Scene scene = new Scene(null);
        scene.Act("shop 1");

        scene.Act("face " + id);
        Assert.Equal(id, scene.FaceSize.GetFaceSize());
        Assert.Equal(name, scene.FaceSize.SelectedFaceSizeName.text);

        scene.Act("face " + id);
        Assert.Equal("", scene.FaceSize.GetFaceSize());
        Assert.Equal("全部", scene.FaceSize.SelectedFaceSizeName.text);
    }


    [Fact]
    public void TheSearchReturnsOnlyMatchingModelsAndAllWithNothingChosen()
    {
        using Scene scene = new Scene(null);
        scene.Act("shop 1");

        scene.Act("brand 11");
        scene.Act("face M");
        // Brand 11 with face M matches two colours; resetting both lists all five of shop 1's
        // models.
        Assert.Equal(new[] { "黑色", "玳瑁" }, colours(scene));

        scene.Act("reset brand");
        scene.Act("reset face");
        Assert.Equal(new[] { "黑色", "玳瑁", "金色", "银色", "蓝色" }, colours(scene));
    }


    [Fact]
    public void AColourButtonSelectsTheModelAtItsPlaceAndClosesThePanel()
    {
        using Scene scene = new Scene(null);
        scene.Act("shop 1");
        scene.Act("brand 11");
        // Choosing a brand shows the colour panel, in state 面板显示.
        Assert.True(scene.Colour.PanelAnimator.GetCurrentAnimatorStateInfo(0).IsName("面板显示"));

        // "color 3" picks the third colour entry, 金色, whose click address ends in 103, and hides
        // the colour panel.
        scene.Act("color 3");
        Assert.Equal("金色", scene.Selector.CurrentSelectedGlassesInfo.Color);
        Assert.Equal("https://shop.example/model/103", scene.Selector.CurrentSelectedGlassesInfo.ClickUrl);
        Assert.True(scene.Colour.PanelAnimator.GetCurrentAnimatorStateInfo(0).IsName("面板隐藏"));
    }


    [Fact]
    public void DetailOpensTheChosenPageBelowTheInsetAndBackReturns()
    {
        using Scene scene = new Scene(null);
        scene.Act("shop 1");
        scene.Act("brand 11");

        scene.Act("color 1");
        // Opening detail twice, on models 1 and 2, leaves the later page showing, inset 100 from
        // the top, with the control panel at alpha 1.
        scene.Act("detail");
        scene.Act("color 2");
        scene.Act("detail");
        Assert.Equal("https://shop.example/model/102", scene.WebView.url);
        Assert.True(scene.WebView.isShowing);
        Assert.Equal(100, scene.WebView.insets.top);
        Assert.Equal(1.0f, scene.Detail.ControlPanel.GetComponent<CanvasGroup>().alpha);

        // Back returns to the page opened first, model 101.
        scene.Act("back");
        Assert.Equal("https://shop.example/model/101", scene.WebView.url);

        // Close hides the web view and sets the control panel's alpha back to 0.
        scene.Act("close");
        Assert.False(scene.WebView.isShowing);
        Assert.Equal(0.0f, scene.Detail.ControlPanel.GetComponent<CanvasGroup>().alpha);
    }


    [Fact]
    public void AModelWithNoClickUrlOpensNothing()
    {
        using Scene scene = new Scene(null);
        scene.Act("shop 1");
        scene.Act("brand 12");

        // Brand 12's first model has no click address, so detail leaves the url null and the view
        // hidden.
        scene.Act("color 1");
        scene.Act("detail");
        Assert.Null(scene.WebView.url);
        Assert.False(scene.WebView.isShowing);
        Assert.Equal(0.0f, scene.Detail.ControlPanel.GetComponent<CanvasGroup>().alpha);
    }
}
