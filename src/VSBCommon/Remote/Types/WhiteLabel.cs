namespace VSBCommon.Remote.Types
{
    /// <summary>
    /// The reseller's branding: product title, footer texts and links, and the colour theme.
    /// </summary>
    [System.Serializable]
    public class WhiteLabel
    {
        [System.Serializable]
        public class Theme
        {
            public ColorPaletteResult palette;
        }

        public Theme theme;
        public string titleProps;
        public string footerCopyright;
        public string footerHomeLink;
        public string footerPrivacyLink;
        public string footerTermsLink;
    }
}
