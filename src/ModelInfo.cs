namespace Function.DataStructure
{
    /// <summary>
    /// One model found by FilterManager; ClickUrl is null when the shop gives no product page.
    /// </summary>
    [System.Serializable]
    public struct ModelInfo
    {
        public string Color;
        public string ClickUrl;
    }
}
