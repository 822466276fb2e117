/*
 * Places a UI group's layout children on a circle or arc, and reports their stacked heights as the
 * minimum height. SetLayoutVertical does all of the placement. It takes a centre from
 * childAlignment and an angle step from Distribution and Fill, then sets each child's
 * anchoredPosition on a circle of Radius. SetLayoutHorizontal is empty.
 */
namespace GalsaNia.Scripts.Layout
{
    using UnityEngine.UI;
    using UnityEngine;
    using System;

    public class RingLayoutGroup : LayoutGroup
    {
        /// <summary>
        /// Both angles are in degrees and are turned into radians during layout. StartOffset
        /// rotates the ring, and Fill is the arc the children are spread over.
        /// </summary>
        [Range(0, 360)]
        public float StartOffset = 0;
        [Range(0, 360)]
        public float Fill = 360;
        public float Radius = 50;
        public DistributionMode Distribution;
        public CircleDirection Direction;

        private float heightSum;

        public float spacing;

        public override float minHeight
        {
            get { return this.heightSum; }
        }

        public override float preferredHeight
        {
            get { return 0; }
        }

        public override float flexibleHeight
        {
            get { return 0; }
        }

        public override void CalculateLayoutInputVertical()
        {
            this.heightSum = 0;

            foreach (var child in this.rectChildren)
            {
                this.heightSum += child.rect.height + this.spacing;
            }

            // Each child adds its height plus spacing, and the spacing after the last child is
            // removed. Three children of height 20 with spacing 5 give 75. With no children the
            // result is minus spacing.
            this.heightSum -= this.spacing;
        }

        public override void SetLayoutHorizontal()
        {

        }

        public override void SetLayoutVertical()
        {
            if (this.transform.childCount == 0)
            {
                return;
            }

            float xOffset = 0;
            float yOffset = 0;

            // Horizontally, left alignments keep 0, centre alignments use half the width and right
            // alignments use the full width. The next switch does the same vertically, with upper
            // alignments keeping 0.
            switch (this.childAlignment)
            {
                case TextAnchor.LowerCenter:
                case TextAnchor.MiddleCenter:
                case TextAnchor.UpperCenter:
                    xOffset = this.rectTransform.rect.width / 2;
                    break;
                case TextAnchor.LowerRight:
                case TextAnchor.MiddleRight:
                case TextAnchor.UpperRight:
                    xOffset = this.rectTransform.rect.width;
                    break;
            }

            switch (this.childAlignment)
            {
                case TextAnchor.MiddleLeft:
                case TextAnchor.MiddleCenter:
                case TextAnchor.MiddleRight:
                    yOffset = this.rectTransform.rect.height / 2;
                    break;
                case TextAnchor.LowerLeft:
                case TextAnchor.LowerCenter:
                case TextAnchor.LowerRight:
                    yOffset = this.rectTransform.rect.height;
                    break;
            }

            float darc = 0;

            // EvenOffset gives each child one slot and puts it in the middle of that slot: Fill
            // 360 with 4 children gives π/4, 3π/4, 5π/4 and 7π/4. The other mode puts the first
            // child at the start and the last child at the end: Fill 180 with 3 children gives 0,
            // π/2 and π. Max stops a single child from causing a division by zero.
            if (Distribution == DistributionMode.EvenOffset)
            {
                darc = (Mathf.PI * Fill / 180) / this.rectChildren.Count;
            }
            else
            {
                darc = (Mathf.PI * Fill / 180) / Mathf.Max(1, this.rectChildren.Count - 1);
            }

            for (int i = 0; i < this.rectChildren.Count; i++)
            {
                var arc = Distribution == DistributionMode.EvenOffset ? darc / 2 + darc * i : darc * i;

                arc += Mathf.PI * StartOffset / 180;

                // Negating the whole angle, start offset included, mirrors the ring about the
                // horizontal axis.
                if (Direction == CircleDirection.Clockwise)
                    arc = -arc;

                var child = this.rectChildren[i];
                var x = xOffset + (float)(Radius * Math.Cos(arc));
                var y = yOffset + (float)(Radius * Math.Sin(arc));
                child.anchoredPosition = new Vector2(x, y);
                // A centred pivot puts the middle of each child on its point of the circle.
                child.pivot = new Vector2(0.5f, 0.5f);
            }
        }
    }
}
