/*
 * Runs the trading window. Once ScriptableObjectsConstants reports itself initiated, it creates
 * one buy row per priced item and a fixed pool of sell rows. It then switches between the buy and
 * sell lists, shows or hides the window, and keeps the money text in step with the player. Sell
 * rows are matched to inventory entries by index and refreshed whenever the sell list opens or a
 * sale completes.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Constants;

public class TradingMenuManager : MonoBehaviour
{
    public GameObject TradingMenuObject;
    [SerializeField] private Button buyButton;
    [SerializeField] private Button sellButton;
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private TMP_Text playerMoneyCountText;
    [SerializeField] private GameObject buyOfferGameObject;
    [SerializeField] private GameObject emptyBuyOffersHolder;
    [SerializeField] private GameObject sellingOfferGameObject;
    [SerializeField] private GameObject emptySellOffersHolder;
    private Player player;

    private ScriptableObjectsConstants scriptableObjectsConstants;
    List<(Item, int)> playerItems = new();
    /// <summary>
    /// Pool of sell rows filled once by createOffers; resetSellOffers reuses these rows and shows
    /// or hides them rather than creating new ones.
    /// </summary>
    List<SellingOfferManager> sellingOffers = new();
    List<BuyOfferManager> buyOffers = new();
    private InventoryManager inventoryManager;
    /// <summary>
    /// False means the buy list is showing, which is the layout createOffers leaves; the screen
    /// switches act only on an actual change.
    /// </summary>
    private bool sellingMenuOpen;
    private UIOverlapManager uIOverlapManager;

    void Start()
    {
        uIOverlapManager = FindObjectOfType<UIOverlapManager>();
        if (!uIOverlapManager)
        {
            Debug.LogError("uIOverlapManager not found");
        }
        inventoryManager = FindObjectOfType<InventoryManager>();
        if (!inventoryManager)
        {
            Debug.LogError("didnt find ivnentory manager");
        }

        player = FindObjectOfType<Player>();
        if (!player)
        {
            Debug.LogError("didnt find player");
        }
        changeMoneyValue();
        scriptableObjectsConstants = FindObjectOfType<ScriptableObjectsConstants>();
        if (!scriptableObjectsConstants)
        {
            Debug.LogError("didnt find scriptableObjectsConstants");
        }
        // The coroutine checks once right away and then every 2 seconds, so rows are created only
        // after the constants are ready.
        StartCoroutine(WaitForInit());
        buyButton.onClick.AddListener(ChangeScreenToBuy);
        sellButton.onClick.AddListener(ChangeScreenToSell);
        TradingMenuObject.SetActive(false);
        inventoryManager.ChangeMoneyValue(player.money);

    }

    public void resupply()
    {
        for (int i = 0; i < buyOffers.Count; i++)
        {
            // Integer Random.Range excludes its upper bound, so each buy offer gets 10 to 39.
            buyOffers[i].count = Random.Range(10, 40);
        }
    }

    public void changeVisibility()
    {
        // The overlap manager toggles its own flag on every call, so it must be told on each open
        // and each close to stay in step.
        uIOverlapManager.shiftUI(UI.TradingMenu, null);
        if (TradingMenuObject.activeSelf)
        {
            TradingMenuObject.SetActive(false);
        }
        else
        {
            changeMoneyValue();
            TradingMenuObject.SetActive(true);
        }
    }

    void ChangeScreenToSell()
    {
        if (!sellingMenuOpen)
        {
            emptyBuyOffersHolder.SetActive(false);
            emptySellOffersHolder.SetActive(true);
            // The scroll view is pointed at the visible holder so it scrolls the sell list rather
            // than the hidden buy list.
            scrollRect.content = emptySellOffersHolder.GetComponent<RectTransform>();
            sellingMenuOpen = true;
            resetSellOffers();
        }

    }
    void ChangeScreenToBuy()
    {
        if (sellingMenuOpen)
        {
            emptySellOffersHolder.SetActive(false);
            emptyBuyOffersHolder.SetActive(true);
            scrollRect.content = emptyBuyOffersHolder.GetComponent<RectTransform>();
            sellingMenuOpen = false;
        }
    }

    IEnumerator WaitForInit()
    {
        while (!scriptableObjectsConstants.initiated)
        {
            yield return new WaitForSeconds(2);
        }
        createOffers();
    }

    private void createOffers()
    {
        foreach (var itemPrice in scriptableObjectsConstants.ItemPrices)
        {
            var buyOffer = Instantiate(buyOfferGameObject, emptyBuyOffersHolder.transform).GetComponent<BuyOfferManager>();
            if (buyOffer)
            {
                buyOffers.Add(buyOffer);
                buyOffer.itemName.text = itemPrice.Key.name;
                // Buy price is the base price plus 20 percent, truncated: 10 becomes 12, 7 becomes
                // 8.
                buyOffer.baseItemPrice = itemPrice.Value + (int)(itemPrice.Value * 0.2f);
                buyOffer.tradingMenuManager = this;
                buyOffer.item = itemPrice.Key;
                buyOffer.count = Random.Range(10, 40);
            }
        }
        playerItems = inventoryManager.GetItems(false);
        // Only 20 sell rows exist, so inventory entries past the twentieth never get a row.
        int holderCount = 20;

        for (int i = 0; i < holderCount; i++)
        {
            var offer = Instantiate(sellingOfferGameObject, emptySellOffersHolder.transform);
            var sellOffer = offer.GetComponent<SellingOfferManager>();
            if (sellOffer)
            {
                sellingOffers.Add(sellOffer);
                if (i < playerItems.Count)
                {
                    sellOffer.itemName.text = playerItems[i].Item1.name;
                    // Items without a price keep the prefab's baseItemPrice here; resetSellOffers
                    // hides such rows later.
                    if (scriptableObjectsConstants.ItemPrices.ContainsKey(playerItems[i].Item1))
                    {
                        sellOffer.baseItemPrice = scriptableObjectsConstants.ItemPrices[playerItems[i].Item1];
                    }
                    sellOffer.tradingMenuManager = this;
                    sellOffer.item = playerItems[i].Item1;
                }
                else
                {
                    offer.SetActive(false);
                }
            }
        }

        // The sell holder is hidden so the window opens on the buy list.
        emptySellOffersHolder.SetActive(false);
    }

    public void changeMoneyValue()
    {
        playerMoneyCountText.text = player.money.ToString();
        inventoryManager.ChangeMoneyValue(player.money);
    }

    public void resetSellOffers()
    {
        playerItems = inventoryManager.GetItems(false);
        for (int i = 0; i < sellingOffers.Count; i++)
        {
            // Row i shows only inventory entry i, and only when that entry is priced and not named
            // Ship; a skipped entry hides its row instead of shifting later entries up.
            if (i < playerItems.Count && playerItems[i].Item1.name != "Ship" && scriptableObjectsConstants.ItemPrices.ContainsKey(playerItems[i].Item1))
            {
                if (!sellingOffers[i].gameObject.activeSelf)
                {
                    sellingOffers[i].gameObject.SetActive(true);
                }
                // Compared before the item is overwritten, so it tells whether this row now offers
                // a different item.
                bool refilled = sellingOffers[i].item != playerItems[i].Item1;
                sellingOffers[i].itemName.text = playerItems[i].Item1.name;
                sellingOffers[i].baseItemPrice = scriptableObjectsConstants.ItemPrices[playerItems[i].Item1];
                sellingOffers[i].tradingMenuManager = this;
                sellingOffers[i].item = playerItems[i].Item1;
                if (refilled) // a row that offers another item now starts again at 1 of it, at its price
                {
                    // Clearing first makes the following "1" a real change, so the field's
                    // value-changed listener reruns ChangePrice even when the field already read
                    // 1.
                    sellingOffers[i].amountInputField.text = "";
                    sellingOffers[i].amountInputField.text = "1";
                }
            }
            else
            {
                sellingOffers[i].gameObject.SetActive(false);
            }

        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
