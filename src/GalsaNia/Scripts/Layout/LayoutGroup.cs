/*
 * Lays out the active children of an NGUI container in a single row or column and places each one
 * by its measured widget bounds, with a fixed gap between them. It also resizes an attached widget
 * to the total content size. Setting repositionNow, or running Start, raises mReposition;
 * LateUpdate then runs Reposition once and disables the component again. Reposition empties the
 * cached child list so the children getter rebuilds and sorts it. RepositionVariableSize then
 * measures and places the children and applies the pivot shift, and onReposition fires last.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Scripts.Layout {
    public class LayoutGroup : UIWidgetContainer {
        public enum LayoutDirection {
            Horizontal = 0,
            Vertical = 1
        }

        public enum Alignment {
            TopLeft = 0,
            BottomRight = 1,
            Middle = 2
        }

        public enum Sorting {
            None = 0,
            Alphabetic = 1,
            Horizontal = 2,
            Vertical = 3,
            Custom = 4,
        }

        public LayoutDirection layoutDirection;
        public Alignment alignment = Alignment.Middle;
        public Sorting sorting;
        public bool ReverseSorting;

        public int gap;
        public UIWidget.Pivot pivot;
        public OnReposition onReposition;

        protected UIPanel mPanel;
        protected UIWidget mWidget;

        protected List<Transform> mChildren = new List<Transform>();
        protected bool mInitDone = false;
        protected bool mReposition = false;
        [SerializeField]
        [HideInInspector]
        private bool sorted; // Deprecated variable

        /// <summary>
        /// Write-only trigger: assigning true re-enables the component so the next LateUpdate
        /// repositions; assigning false does nothing.
        /// </summary>
        public bool repositionNow {
            set {
                if (value) {
                    mReposition = true;
                    enabled = true;
                }
            }
        }

        public List<Transform> children {
            get {
                // The list acts as a cache that is rebuilt only when empty, so Reposition and
                // Clear empty it first to force a fresh scan.
                if (mChildren.Count == 0) {
                    Transform myTrans = transform;
                    mChildren.Clear();

                    for (int i = 0; i < myTrans.childCount; ++i) {
                        Transform t = myTrans.GetChild(i);

                        // Inactive children are skipped and keep whatever position they had.
                        if (t && t.gameObject && NGUITools.GetActive(t.gameObject)) mChildren.Add(t);
                    }

                    // The deprecated serialized flag still switches sorting on when sorting is
                    // None; that case, like Custom, falls through to the virtual Sort.
                    if ((sorting != Sorting.None) || sorted) {
                        if (sorting == Sorting.Alphabetic) {
                            mChildren.Sort(UIGrid.SortByName);
                        } else if (sorting == Sorting.Horizontal) {
                            mChildren.Sort(UIGrid.SortHorizontal);
                        } else if (sorting == Sorting.Vertical) {
                            mChildren.Sort(UIGrid.SortVertical);
                        } else {
                            Sort(mChildren);
                        }

                        // Reversal happens only when some sorting ran.
                        if (ReverseSorting) mChildren.Reverse();
                    }
                }

                return mChildren;
            }
        }

        public void Clear() {
            // Children are collected first so that destroying them does not change the transform's
            // child set while it is being enumerated.
            var destroylist = new List<GameObject>();

            foreach (Transform child in transform) {
                destroylist.Add(child.gameObject);
            }

            foreach (GameObject gameObject in destroylist) {
                DestroyImmediate(gameObject);
            }

            mChildren.Clear();
        }

        /// <summary>
        /// Hook for Custom sorting; by default it sorts by name like Alphabetic.
        /// </summary>
        protected virtual void Sort(List<Transform> list) {
            list.Sort(UIGrid.SortByName);
        }

        /// <summary>
        /// The first pass measures each child's bounds, scaled by its local scale. It sums sizes
        /// plus gaps along the layout axis and keeps the maximum on the other axis. Example,
        /// horizontal with gap 10, widths 100 and 50, heights 20 and 40: xGap = 10+100+10+50-10 =
        /// 160 and yGap = 40.
        /// </summary>
        protected void RepositionVariableSize(List<Transform> children) {
            float xOffset = 0f;
            float yOffset = 0f;
            float xGap = 0f;
            float yGap = 0f;

            var count = children.Count;
            var combinedChildBounds = new Bounds[count];

            for (int i = 0, imax = count; i < imax; ++i) {
                Transform t = children[i];
                Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t);
                Vector3 scale = t.localScale;

                b.min = Vector3.Scale(b.min, scale);
                b.max = Vector3.Scale(b.max, scale);

                combinedChildBounds[i].Encapsulate(b);
                combinedChildBounds[i] = b;

                if (layoutDirection == LayoutDirection.Horizontal) {
                    xGap += gap;
                    xGap += combinedChildBounds[i].size.x;

                    yGap = Math.Max(combinedChildBounds[i].size.y, yGap);
                } else {
                    yGap += gap;
                    yGap += combinedChildBounds[i].size.y;

                    xGap = Math.Max(combinedChildBounds[i].size.x, xGap);
                }
            }

            // Removes the extra leading gap, since n children have only n-1 gaps between them.
            if (layoutDirection == LayoutDirection.Horizontal) xGap -= gap;
            else yGap -= gap;

            if (mWidget != null) {
                // The int casts truncate fractional content sizes.
                mWidget.SetDimensions((int)xGap, (int)yGap);
                mWidget.pivot = this.pivot;
            }

            for (int i = 0, imax = count; i < imax; ++i) {
                Transform t = children[i];
                Bounds b = combinedChildBounds[i];
                Vector3 p = t.localPosition;

                if (layoutDirection == LayoutDirection.Horizontal) {
                    // extents.x - center.x equals -min.x, so the child's left edge lands at
                    // xOffset. Example: a 100-wide child centred on its origin gets p.x = 50, and
                    // the next child starts at 110.
                    p.x = xOffset + b.extents.x - b.center.x;
                    xOffset += (b.max.x - b.min.x) + gap;
                    if (alignment == Alignment.Middle) {
                        // Centres the child vertically in the band from -yGap to 0. Example: yGap
                        // 40 and a 20-high child centred on its origin give p.y = 10+10-40 = -20,
                        // so the child spans -30 to -10.
                        p.y = (yGap - b.size.y) / 2 + b.extents.y - b.center.y - yGap;
                    } else if (alignment == Alignment.TopLeft) {
                        // A child centred on its origin ends up with its top edge at 0.
                        p.y = -b.extents.y;
                    } else {
                        // Puts the child's bottom edge at -yGap.
                        p.y = b.extents.y - b.center.y - yGap;
                    }
                } else {
                    // Stacks upward from the bottom: the first child's bottom edge sits at -yGap,
                    // and each later child sits higher.
                    p.y = yOffset + b.extents.y - b.center.y - yGap;
                    yOffset += (b.max.y - b.min.y) + gap;

                    if (alignment == Alignment.Middle) {
                        // Centres the child horizontally within 0..xGap.
                        p.x = (xGap - b.size.x) / 2 + b.extents.x - b.center.x;
                    } else if (alignment == Alignment.TopLeft) {
                        // A child centred on its origin ends up with its left edge at 0.
                        p.x = b.extents.x;
                    } else {
                        // A child centred on its origin ends up with its right edge at xGap.
                        p.x = xGap - b.extents.x;
                    }
                }

                t.localPosition = p;
            }

            // The content now spans 0..xGap by -yGap..0, which is a top-left origin. For other
            // pivots every child is shifted so that the pivot point lands on the origin. Example:
            // a centre pivot with xGap 160 and yGap 40 moves children by (-80, +20).
            if (pivot != UIWidget.Pivot.TopLeft) {
                Vector2 po = NGUIMath.GetPivotOffset(pivot);

                float x, y;

                if (layoutDirection == LayoutDirection.Horizontal) {
                    x = Mathf.Lerp(0f, xGap, po.x);
                    y = Mathf.Lerp(-yGap, 0f, po.y);
                } else {
                    x = Mathf.Lerp(0f, xGap, po.x);
                    y = Mathf.Lerp(-yGap, 0f, po.y);
                }

                for (int i = 0; i < count; i++) {
                    Transform t = children[i];
                    Vector3 v = t.localPosition;
                    v.x -= x;
                    v.y -= y;
                    t.localPosition = v;
                }
            }
        }

        [ContextMenu("Execute")]
        public virtual void Reposition() {
            // During play, a call made before Init on an active object only raises the flag, and
            // LateUpdate performs it after Start has run Init.
            if (Application.isPlaying && (!mInitDone && NGUITools.GetActive(this))) {
                mReposition = true;
                return;
            }

            // Calls from the context menu in the editor can arrive before Start, so Init runs here
            // on demand.
            if (!mInitDone) Init();
            mReposition = false;

            // Forces the child list to be rebuilt so that added, removed or re-activated children
            // are picked up.
            mChildren.Clear();
            List<Transform> ch = children;
            if (ch.Count > 0) RepositionVariableSize(ch);
            if (onReposition != null) onReposition();
        }

        protected virtual void Start() {
            Init();
            mReposition = true;
        }

        protected virtual void Init() {
            mInitDone = true;

            mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
            mWidget = gameObject.GetComponent<UIWidget>();
        }

        /// <summary>
        /// Runs at most one pending reposition and then switches itself off, so it costs nothing
        /// per frame until repositionNow re-enables it.
        /// </summary>
        protected virtual void LateUpdate() {
            if (mReposition) Reposition();
            enabled = false;
        }

        public delegate void OnReposition();
    }
}
