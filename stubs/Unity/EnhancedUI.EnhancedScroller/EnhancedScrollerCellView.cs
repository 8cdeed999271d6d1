// Stand-in for the EnhancedScroller asset's EnhancedScrollerCellView: the base of a scroller's cell.
using System;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public class EnhancedScrollerCellView : MonoBehaviour
    {
        [NonSerialized] public int dataIndex;

        /// <summary>Called by the scroller's RefreshActiveCellViews.</summary>
        public virtual void RefreshCellView()
        {
        }
    }
}
