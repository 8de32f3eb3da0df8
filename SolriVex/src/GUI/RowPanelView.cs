/*
 * Keeps all of the column panel's behaviour and only sets its underlying stack layout to place
 * children horizontally.
 */
using Microsoft.Maui.Controls;

namespace SolriVex.GUI {
    /// <summary>行面板：与列面板相同，子控件横向排列</summary>
    internal class RowPanelView : ColPanelView {
        public RowPanelView() {
            (Raw as StackLayout).Orientation = StackOrientation.Horizontal;
        }
    }
}
