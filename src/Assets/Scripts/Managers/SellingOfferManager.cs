/*
 * One sell row of the trading menu: it holds an item, a unit price and an amount, shows amount
 * times price, and colors and enables its sell button by whether the amount is positive and no
 * more than the player holds. Typed amounts and the plus and minus buttons both go through
 * ChangePrice, and Update re-checks the button every frame. A sale credits money, removes the
 * items and has TradingMenuManager refresh the money text and rebuild every sell row.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SellingOfferManager : MonoBehaviour
{
    public TMP_Text itemName;
    public TMP_Text itemPrice;
    public TMP_InputField amountInputField;
    [SerializeField] private Button sellButton;
    [SerializeField] private Button increaseButton;
    [SerializeField] private Button decreaseButton;
    public int baseItemPrice;
    /// <summary>
    /// Total shown for the current amount, kept as amount times baseItemPrice by both ChangePrice
    /// overloads.
    /// </summary>
    private int price;

    public TradingMenuManager tradingMenuManager;
    private InventoryManager inventoryManager;
    private Player player;
    private Image buttonImage;
    public Item item;
    private int amount;

    void Start()
    {
 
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
        buttonImage = sellButton.gameObject.GetComponent<Image>();
        if (!buttonImage)
        {
            Debug.LogError("didnt find buttonImage");
        }
        // Binds the string overload, so every edit of the field reparses the amount, including
        // text set by the int overload.
        amountInputField.onValueChanged.AddListener(ChangePrice);
        itemPrice.text = baseItemPrice.ToString();
        sellButton.onClick.AddListener(SellItem);
        decreaseButton.onClick.AddListener(DecreaseAmount);
        increaseButton.onClick.AddListener(IncreaseAmount);
        // The starting color compares the unit price with the player's money, but the first Update
        // replaces it with the inventory-count check.
        if (baseItemPrice > player.money)
        {
            sellButton.enabled = false;
            buttonImage.color = Color.red;

        }
        else
        {
            sellButton.enabled = true;
            buttonImage.color = Color.green;
        }
        price = baseItemPrice;
        amount = 1;
    }

    void DecreaseAmount()
    {
        ChangePrice(amount - 1);
    }

    void IncreaseAmount()
    {
        ChangePrice(amount + 1);
    }

    void SellItem()
    {
        if (amount > 0)
        {
            // Credit is amount times unit price: 3 items at 10 gives 30.
            player.money += amount * baseItemPrice;
            tradingMenuManager.changeMoneyValue();
            inventoryManager.RemoveItemRecursive(item, amount, 0);
            resetButtonEnable();
            tradingMenuManager.resetSellOffers();
        }
    }

    void resetButtonEnable()
    {
        // Example: holding 2, an amount of 3 turns the button red and disables it, and so does an
        // amount of 0 from bad input.
        if (amount > inventoryManager.GetItemTotalCount(item) || amount <= 0)
        {
            sellButton.enabled = false;
            buttonImage.color = Color.red;
        }
        else
        {
            sellButton.enabled = true;
            buttonImage.color = Color.green;
        }
    }



    void ChangePrice(string arg0)
    {
        if (int.TryParse(arg0, out int intValue) && intValue >= 1)
        {
            price = intValue * baseItemPrice;
            itemPrice.text = price.ToString();
            amount = intValue;
            resetButtonEnable();
        }
        else
        {
            // Empty, non-numeric, zero or negative text sets amount to 0, which keeps the sell
            // button disabled.
            itemPrice.text = "Incorrect amount";
            amount = 0;
            resetButtonEnable();
        }
    }

    void ChangePrice(int intValue)
    {
        if (intValue >= 1)
        {
            price = intValue * baseItemPrice;
            itemPrice.text = price.ToString();
            amount = intValue;
            amountInputField.text = amount.ToString();
            resetButtonEnable();
        }
        else
        {
            itemPrice.text = "Incorrect amount";
            amount = 0;
            amountInputField.text = amount.ToString();
            resetButtonEnable();
        }
    }

    void Update()
    {
        resetButtonEnable();
    }


}
