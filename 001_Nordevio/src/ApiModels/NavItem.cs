/*
 * Plain data for a navigation entry: a name, empty by default, and an optional icon.
 */
using System.Windows.Media;

namespace ApiModels
{
    public sealed class NavItem
    {
        public string Name { get; set; } = string.Empty;
        public ImageSource? IconImage { get; set; }
    }
}
