/*
 * Scrolls a list of credit lines upward and goes back to the previous screen once they have
 * passed. Each enable resets the scroll state and moves the grid back to its start; the lines are
 * built from creditItems only on the first enable. Update measures the scroll distance once per
 * enable. It then moves the grid up by m_moveRate units per second until that distance is covered,
 * and schedules onBack three seconds later. SpeedUp triples the rate.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditScreen : UIScreenManager.UIScreen {

    [System.Serializable]
    public class CreditItem
    {
        public bool isTitle = false;
        public string text;
    }

    public CreditItem[] creditItems;

    public CreditLine titlePrefab;
    public CreditLine linePrefab;
    public CreditLine endPrefab;

    public Image background;

    public VerticalLayoutGroup grid;

    public float moveRate;
    public float extraMoveDist;

    /// <summary>
    /// Guards line creation, so re-enabling the screen reuses the lines already under the grid.
    /// </summary>
    private bool m_hasSetup = false;
    float m_totalHeight = 0;
    float m_scrolledHeight = 0;
    bool m_queueClose = false;
    float m_moveRate;
    bool m_hasTotalHeight = false;
    float m_startTime;

    void OnEnable()
    {        
        setupCredits();
        m_startTime = Time.time;
    }

    void OnDisable()
    {
        CancelInvoke();
    }

    void Update()
    {
        if (null == grid)
            return;

        // Measured on the first Update after setupCredits clears the flag, by which point the grid
        // holds every line.
        if(!m_hasTotalHeight)
        {
            m_totalHeight = 0;

            for(int i=0; i<grid.transform.childCount; ++i )
            {
                GameObject child = grid.transform.GetChild(i).gameObject;

                RectTransform childRect = child.transform as RectTransform;

                m_totalHeight += childRect.rect.height;               
            }

            float totalPadding = grid.padding.top + grid.padding.bottom;
            float gridHeight = (grid.transform as RectTransform).rect.height;

            totalPadding += m_totalHeight > gridHeight ? m_totalHeight : gridHeight;
            totalPadding += extraMoveDist;

            m_totalHeight = totalPadding;
            m_hasTotalHeight = true;
        }

        if(m_scrolledHeight > m_totalHeight)
        {
            if(!m_queueClose)
            {
                m_queueClose = true;
                // The flag makes sure only one close is queued, however many frames pass after the
                // end; OnDisable cancels it if the screen closes first.
                Invoke("onBack", 3.0f);
            }
            return;
        }

        RectTransform gridRect = grid.transform as RectTransform;
        float moveDist = m_moveRate * Time.deltaTime;
        Vector2 currPos = gridRect.anchoredPosition;
        currPos.y += moveDist;
        gridRect.anchoredPosition = currPos;

        m_scrolledHeight += moveDist;
    }

    public void onBack()
    {
        UIScreenManager.Instance.Back();
    }

    public void SpeedUp()
    {
        // The rate is always computed from moveRate, so repeated calls don't compound, and
        // setupCredits restores the normal rate.
        m_moveRate = moveRate * 3.0f;
    }

    void setupCredits()
    {
        m_queueClose = false;
        m_scrolledHeight = 0;
        m_moveRate = moveRate;

        if (null != grid)
        {
            RectTransform backRect = background.rectTransform;
            RectTransform gridRect = grid.transform as RectTransform;

            Vector2 currPos = gridRect.anchoredPosition;
            // With the anchors on the bottom edge, a top pivot and y at 0, the grid's top starts
            // at the bottom of its parent, so the credits enter from below.
            gridRect.anchorMin = new Vector2(0.0f, 0.0f);
            gridRect.anchorMax = new Vector2(1, 0.0f);
            gridRect.pivot = new Vector2(0.5f, 1.0f);
            currPos.y = 0.0f;
            gridRect.anchoredPosition = currPos;
        }

        m_hasTotalHeight = false;

        if (m_hasSetup)
            return;

        m_hasSetup = true;
        RectTransform lastTransform = null;

		for(int i=0; i<creditItems.Length; ++i )
        {
            CreditItem item = creditItems[i];

            GameObject prefab = item.isTitle ? titlePrefab.gameObject : linePrefab.gameObject;

            GameObject creditObj = GameObject.Instantiate(prefab);

            CreditLine line = creditObj.GetComponent<CreditLine>();

            line.text.text = item.text;
            
            creditObj.SetActive(true);
            creditObj.transform.SetParent(grid.transform);
            // SetParent keeps the world transform by default, which can change the local scale, so
            // the scale is reset to one.
            creditObj.transform.localScale = Vector3.one;
        }        

        if(null != endPrefab)
        {
            GameObject endObj = GameObject.Instantiate(endPrefab.gameObject);
            endObj.transform.SetParent(grid.transform);
            endObj.transform.localScale = Vector3.one;

            RectTransform endRect = endObj.transform as RectTransform;
            m_totalHeight += endRect.rect.height;
        }
    }
}
