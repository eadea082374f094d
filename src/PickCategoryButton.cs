/*
 * Deck button bound to the deck id in file. Init fills the label, icon and leet tab from the deck
 * data, and a click writes that deck and the free-rotation flag into GameCore. Init runs at Start
 * and again whenever DeckManager reports that this deck's asset bundle is ready. The
 * useCurrentDeck and usePreviousDeck flags re-point file on each Init; if both are set, the
 * previous deck wins.
 */
using UnityEngine;
using UnityEngine.UI;

public class PickCategoryButton : MonoBehaviour
{
	public string file ;
    public GameObject parent;
    public Text text;
    public Image image;
    public Image tab;
    public Sprite alphaSprite;
    public string inAnim;
    public string outAnim;
    public bool isFreeRotation = false;
    public bool useCurrentDeck = false;
    public bool usePreviousDeck = false;
    private Button m_button;

    void Awake()
    {
        if(null == m_button)
        {
            m_button = GetComponent<Button>();
            if(null != m_button)
            {
                // The click listener added here is removed in OnDestroy with RemoveAllListeners,
                // which also removes any other listeners added from code.
                m_button.onClick.AddListener(setFile);
            }
        }

        if(null != DeckManager.instance)
        {            
            // This subscription is removed in OnDestroy, so the manager does not call back into a
            // destroyed button.
            DeckManager.instance.OnAssetBundleReady += OnDeckAssetsReady;
        }

    }

    void OnDeckAssetsReady( string deckId )
    {
        // Check to see if this button is looking at the deck we are waiting for
        if( deckId == file )
        {
            Init();
        }
    }

    void Start()
	{
		Init();
	}

    public void Init()
    {
        if(useCurrentDeck)
        {
            file = GameCore.instance.categoryAsset;
        }

        if(usePreviousDeck)
        {
            file = GameCore.instance.previousCategoryAsset;
        }

        // Don't init if the file doesn't exist
        if (!DeckManager.instance.doesDeckExist(file))
        {
            return;
        }

        if (null != text)
        {
            var newText = DeckManager.instance.GetDeckByName(file).displayName;

            // Text is assigned only when it changes, so repeated Init calls leave the label as it
            // is.
            if (!text.text.Equals(newText))
            {
                text.text = newText;
            }
        }
        if (null != image)
        {
            var newSprite = DeckManager.instance.GetDeckByName(file).deckIcon;

            if (image.sprite != newSprite)
            {
                // The check runs before the fallback, so a deck without an icon reassigns the
                // default icon on every Init.
                if (null == newSprite)
                {
                    newSprite = DeckManager.instance.defaultDeckIcon;
                }

                image.sprite = newSprite;
            }

        }

        if (null != tab)
        {
            bool tabVisible = DeckManager.instance.GetDeckByName(file).isLeet;

            if (tab.gameObject.activeSelf != tabVisible)
            {
                tab.gameObject.SetActive(tabVisible);
            }
        }

        // A free-rotation button whose deck is not viral-unlocked hides its parent. Nothing here
        // turns the parent back on.
        if (isFreeRotation)
        {
            if (string.IsNullOrEmpty(file))
            {
                parent.SetActive(false);
            }
            else if (!CharadesSetData.CheckViralUnlocked(file))
            {
                parent.SetActive(false);
            }
        }
    }

    void OnDestroy()
    {
        if(null != m_button)
        {
            m_button.onClick.RemoveAllListeners();
            m_button = null;
        }

        if (null != DeckManager.instance)
        {
            DeckManager.instance.OnAssetBundleReady -= OnDeckAssetsReady;
        }
    }

    public void setFile()
	{
		GameCore.instance.categoryAsset = file;
        // The free-rotation flag travels with the chosen deck, so GameCore knows how this deck was
        // picked.
        GameCore.instance.isFreeRotation = isFreeRotation;
	}

    public void PlayInAnim()
    {
        if (null != GetComponent<Animation>())
        {
            GetComponent<Animation>().Play(inAnim);
        }
    }

    public void PlayOutAnim()
    {
        if (null != GetComponent<Animation>())
        {
            GetComponent<Animation>().Play(outAnim);
        }
    }
}
