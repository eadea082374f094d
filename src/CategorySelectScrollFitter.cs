/*
 * Sets the width of a target panel so it spans several two-row grid layouts plus a divider. Half a
 * second after the object is enabled, SetSize walks the fitData entries. For each entry whose grid
 * component is enabled, it adds the grid's anchored x offset and a width that GetGridWidth derives
 * from the grid's active children. It then adds the divider width and extraPadding and writes the
 * sum to target, keeping target's height.
 */
using UnityEngine;
using UnityEngine.UI;

public class CategorySelectScrollFitter : MonoBehaviour {
    public GridFitData[] fitData;
    public GridLayoutGroup parent;
    public GridLayoutGroup subParent;
    public RectTransform divider;
    public RectTransform target;
    public float extraPadding;

    private void OnEnable() {
        Invoke( "SetSize", 0.5f );
    }

    public void SetSize() {
        float newPanelSize = 0;

        for ( int i = 0; i < fitData.Length; i++ ) {
            RectTransform gridRect = fitData[i].parent.transform as RectTransform;

            if ( fitData[i].parent.enabled ) {
                newPanelSize += gridRect.anchoredPosition.x;
                // Each entry's numExtraChildren is subtracted from the count, so that many active
                // children are left out of the column count.
                newPanelSize += GetGridWidth( fitData[i].parent, -fitData[i].numExtraChildren );
            }
        }

        newPanelSize += divider.sizeDelta.x;
        newPanelSize += extraPadding;
        target.sizeDelta = new Vector2( newPanelSize, target.sizeDelta.y );
    }

    public float GetGridWidth( GridLayoutGroup layout, int childNumOffset = 0 ) {
        // determine number of active children
        int numChildren = 0;

        for ( int i = 0; i < layout.transform.childCount; i++ ) {
            if ( layout.transform.GetChild( i ).gameObject.activeSelf ) {
                numChildren++;
            }
        }

        numChildren += childNumOffset;

        // take half of #children for column #
        int halfChildren = ( numChildren % 2 == 0 )
            ? (int) ( numChildren * 0.5f )
            : (int) ( ( numChildren - 1 ) * 0.5f ) + 1;

        // Columns are half the children, rounded up: 5 children give 3 columns, so the width is 3
        // cells, 2 gaps and both paddings.
        float newSize = halfChildren * layout.cellSize.x;
        newSize += ( halfChildren - 1 ) * layout.spacing.x;
        newSize += layout.padding.left + layout.padding.right;


        return newSize;
    }

    [System.Serializable]
    public struct GridFitData {
        public GridLayoutGroup parent;
        public int numExtraChildren;
    }
}
