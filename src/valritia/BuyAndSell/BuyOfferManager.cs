/*
 * Runs one buy row of the trading menu. The player picks an amount by typing or with the plus and
 * minus buttons, and the row shows that amount times baseItemPrice. The buy button is enabled and
 * colored according to whether the amount is valid, affordable and in stock. Buying takes the
 * money, refreshes the menu's money display, adds the items to the inventory and notifies the
 * player. Update re-checks the button every frame, so it follows money changes made elsewhere.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BuyOfferManager : MonoBehaviour
{
    public TMP_Text itemName;
    public TMP_Text itemPrice;
    public TMP_InputField amountInputField;
    [SerializeField]
    Button buyButton;
    [SerializeField]
    Button increaseButton;
    [SerializeField]
    Button decreaseButton;
    public int baseItemPrice;
    int price ;
    public TradingMenuManager tradingMenuManager;
    InventoryManager inventoryManager;
    Player player;
    Image buttonImage;
    public Item item;
    /// <summary>
    /// The chosen quantity; 0 marks an entry that could not be parsed or was below 1.
    /// </summary>
    int amount;
    /// <summary>
    /// Remaining stock of this offer. BuyItem lowers it, and an amount above it is refused.
    /// </summary>
    public int count;
    Notificationmanager notificationmanager;
    // Start is called before the first frame update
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
        buttonImage = buyButton.gameObject.GetComponent<Image>();
        if (!buttonImage)
        {
            Debug.LogError("didnt find buttonImage");
        }
        notificationmanager = FindObjectOfType<Notificationmanager>();
        if (!notificationmanager)
        {
            Debug.LogError("didnt find notificationmanager");
        }
       
        amountInputField.onValueChanged.AddListener(ChangePrice);
        itemPrice.text = baseItemPrice.ToString();
        buyButton.onClick.AddListener(BuyItem);
        decreaseButton.onClick.AddListener(DecreaseAmount);
        increaseButton.onClick.AddListener(IncreaseAmount);
        // Start colors the button pure green, but resetButtonEnable, which runs from the first
        // Update on, replaces that with half-white green or with red.
        if(baseItemPrice > player.money)
        {
            buyButton.enabled = false;
            buttonImage.color = Color.red;
            
        }
        else
        {
            buyButton.enabled = true;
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
    void BuyItem()
    {
        // Money is not checked here. resetButtonEnable disables the button whenever price exceeds
        // the player's money.
        if(amount > 0 && count >= amount)
        {
            
            player.money -= price;
            tradingMenuManager.changeMoneyValue();
            inventoryManager.AddItem(item,amount, 0, -1);
            count -= amount;
            resetButtonEnable();
            notificationmanager.Notify("bought " + amount + " of " + item.name);
        }
    }
    void resetButtonEnable()
    {
        // Being over budget, being out of stock, asking for more than the stock or having no valid
        // amount each disables the button and turns it red.
        if (price > player.money || count <= 0 || amount > count || amount <= 0)
        {
            buyButton.enabled = false;
            buttonImage.color = Color.red;
    
        }
        else
        {
            buyButton.enabled = true;
            buttonImage.color = Color.Lerp(Color.green,Color.white,0.5f);
        }
    }
    void ChangePrice(string arg0)
    {
        if(int.TryParse(arg0,out int intValue) && intValue >= 1)
        {
            // With a baseItemPrice of 12, an input of 3 gives a price of 36.
            price = intValue * baseItemPrice;
            itemPrice.text = price.ToString();
            amount = intValue;
            resetButtonEnable();
        }
        else
        {
            // On bad input, price keeps its last value, but amount 0 keeps the button disabled.
            itemPrice.text = "Incorrect amount";
            amount = 0;
            resetButtonEnable();
        }
    }
    void ChangePrice(int intValue)
    {
        if(intValue >= 1)
        {
            price = intValue * baseItemPrice;
            itemPrice.text = price.ToString();
            amount = intValue;
            // Writing the number back keeps the input field in step with button presses. From
            // amount 1, pressing minus gives 0 and shows the invalid state, and further presses
            // stay at 0.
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
    // Update is called once per frame
    void Update()
    {
        resetButtonEnable();
    }
}
