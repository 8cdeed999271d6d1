// Stand-in for the EnhancedScroller asset's EnhancedScroller: ReloadData asks the delegate for the number
// of cells and then for every cell view, each a clone of the cell prefab under the scroller's container,
// in data order. No layout, scrolling or recycling: the cells of the previous load are destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public class EnhancedScroller : MonoBehaviour
    {
        public enum TweenType
        {
            immediate
        }

        public enum LoopJumpDirectionEnum
        {
            Closest
        }

        private readonly List<EnhancedScrollerCellView> activeCellViews = new List<EnhancedScrollerCellView>();
        private IEnhancedScrollerDelegate scrollerDelegate;
        private Transform container;
        private bool reloadData;

        /// <summary>The data source; setting it reloads the data in the next Update.</summary>
        public IEnhancedScrollerDelegate Delegate
        {
            get { return scrollerDelegate; }
            set
            {
                scrollerDelegate = value;
                reloadData = true;
            }
        }

        /// <summary>The child "Container" that holds the cells, made on first use.</summary>
        private Transform Container
        {
            get
            {
                if (container == null)
                {
                    container = transform.Find("Container");
                    if (container == null)
                    {
                        container = new GameObject("Container").transform;
                        container.SetParent(transform, false);
                    }
                }
                return container;
            }
        }

        private void Update()
        {
            if (reloadData) ReloadData();
        }

        public void ReloadData(float scrollPositionFactor = 0)
        {
            reloadData = false;
            foreach (EnhancedScrollerCellView old in activeCellViews)
            {
                if (old == null) continue;
                old.gameObject.SetActive(false);
                old.transform.SetParent(null, false);
                Destroy(old.gameObject);
            }
            activeCellViews.Clear();
            int count = scrollerDelegate != null ? scrollerDelegate.GetNumberOfCells(this) : 0;
            for (int i = 0; i < count; i++)
            {
                EnhancedScrollerCellView cellView = scrollerDelegate.GetCellView(this, i, i);
                if (cellView == null) continue;
                cellView.dataIndex = i;
                cellView.transform.SetParent(Container, false);
                cellView.transform.SetAsLastSibling();
                activeCellViews.Add(cellView);
            }
        }

        /// <summary>Clones the cell prefab under the container.</summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            return Instantiate(cellPrefab, Container);
        }

        public void RefreshActiveCellViews()
        {
            foreach (EnhancedScrollerCellView cellView in activeCellViews.ToArray())
            {
                if (cellView != null) cellView.RefreshCellView();
            }
        }

        /// <summary>Every cell is laid out already, so the jump has nothing to move; it completes at once.</summary>
        public void JumpToDataIndex(int dataIndex, float scrollerOffset = 0, float cellOffset = 0, bool useSpacing = true,
            TweenType tweenType = TweenType.immediate, float tweenTime = 0f, Action jumpComplete = null,
            LoopJumpDirectionEnum loopJumpDirection = LoopJumpDirectionEnum.Closest, bool forceCalculateRange = false)
        {
            jumpComplete?.Invoke();
        }
    }
}
