/*
 * Pairs a theme's display name with the path of its style XAML.
 */
namespace renrelio.vbecs.Control.Themes
{
    public class ThemeInfo
    {
        public string DisplayName { get; set; }

        public string StyleXamlPath { get; set; }
    }
}
