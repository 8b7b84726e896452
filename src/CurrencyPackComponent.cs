using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Component for awarding a currency type, used mostly for testing.
/// </summary>
public class CurrencyPackComponent : MonoBehaviour
{
    /// <summary>
    /// The consume button.
    /// </summary>
    [SerializeField]
    private Button consumeButton;

    /// <summary>
    /// The qtty label.
    /// </summary>
    [SerializeField]
    private Text qttyLabel;

    /// <summary>
    /// The content label.
    /// </summary>
    [SerializeField]
    private Text contentLabel;

    /// <summary>
    /// The current pack.
    /// </summary>
    private Zenlevel.HOG.Inventory.Items.CurrencyPack currentPack;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        // The listener lives for the whole life of the object and is removed in OnDestroy, so the
        // pack refreshes after any successful transaction, not only its own.
        Zenlevel.HOG.Messaging.Signals.Get<Zenlevel.HOG.Transactions.TransactionSuccesfulSignal>().AddListener(this.OnTransactionSuccesful);
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    private void OnDestroy()
    {
        Zenlevel.HOG.Messaging.Signals.Get<Zenlevel.HOG.Transactions.TransactionSuccesfulSignal>().RemoveListener(this.OnTransactionSuccesful);
    }

    /// <summary>
    /// Callback for a successful transaction.
    /// </summary>
    /// <param name="transaction">Transaction.</param>
    private void OnTransactionSuccesful(Zenlevel.HOG.Transactions.Transaction transaction)
    {
        this.Refresh();
    }

    /// <summary>
    /// Sets the currency pack.
    /// </summary>
    /// <param name="pack">Pack.</param>
    public void SetCurrencyPack(Zenlevel.HOG.Inventory.Items.CurrencyPack pack)
    {
        this.currentPack = pack;
        this.Refresh();
    }

    /// <summary>
    /// Consumes the current pack when the consume button is clicked.
    /// </summary>
    public void UI_ConsumeClick()
    {
        // currentPack must be set through SetCurrencyPack before a click, or this throws.
        this.currentPack.Consume();
    }

    /// <summary>
    /// Refreshes the component.
    /// </summary>
    public void Refresh()
    {
        Zenlevel.HOG.Inventory.Items.CurrencyPack playerPack;
        // The catalog pack is replaced by the player's own copy when there is one, so Quantity
        // reflects what the player owns; otherwise the catalog entry's quantity is shown.
        if (Zenlevel.HOG.Model.ModelManager.Instance.Player.TryGetItem(this.currentPack.Id, out playerPack, Zenlevel.HOG.Profile.PlayerInventoryType.Inventory))
        {
            this.currentPack = playerPack;
        }
        
        long value = this.currentPack.Quantity;
        // A negative quantity is shown as 0, and the button below is disabled for it.
        if (value < 0)
        {
            value = 0;
        }

        this.qttyLabel.text = value.ToString();
        // The text reads, for example, "+5 Energy" for a pack quantity of 5.
        this.contentLabel.text = string.Format("+{0} {1}", this.currentPack.PackQuantity, this.currentPack.CurrencyType);
        this.consumeButton.interactable = this.currentPack.Quantity > 0;
    }
}
