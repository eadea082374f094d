using System;

/// <summary>
/// Buys decks from the store. A paid purchase unlocks the deck's storeId in PlayerPrefs, where
/// DeckManager and CategoryDescriptionScreen read it, unlocks the deck and raises OnPurchaseEvent
/// with the deck's id.
/// </summary>
public class Purchaser : M8.SingletonBehaviour<Purchaser>
{
    public event Action<string> OnPurchaseEvent;

    /// <summary>
    /// The store's price for the product, or an empty string while it has none.
    /// </summary>
    public string GetPriceStringForId(string p_storeId)
    {
        string price = AppStore.GetPrice(p_storeId);
        return price == null ? string.Empty : price;
    }

    public void BuyProductID(string p_storeId)
    {
        if (!AppStore.Purchase(p_storeId))
        {
            return;
        }
        DeckManager.instance.UnlockDeck(p_storeId);

        CharadesSetData deck = DeckManager.instance.GetDeckByStoreId(p_storeId);
        // The deck list places decks by their own id, so the bought deck is unlocked under it too.
        DeckManager.instance.UnlockDeck(deck.categoryId);
        if (null != OnPurchaseEvent)
        {
            OnPurchaseEvent(deck.categoryId);
        }
    }
}
