/*
 * A purchasable item entry whose ownership is stored as a PlayerPrefs integer under "VirtualItem:"
 * plus ProductKey. Start shows either the owned view or the cost. Update cycles sticker frames
 * when animated. ValidatePurchase invokes OnPurchase, records ownership and replaces the button
 * with the owned view.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;

public class VirtualProductItem : MonoBehaviour
{
    /// <summary>
    /// Seconds per sticker frame. Time left over is dropped on each advance because the timer
    /// resets to zero.
    /// </summary>
    private const float FrameTime = 0.0771010f;

    public string ProductKey = string.Empty;
    public string ProductTitle = string.Empty;
    public int ProductCost = 0;
    public TextMeshProUGUI CostText;
    public Selectable PurchaseButton;
    public GameObject OwnedContainer;

    public Image StickerIcon;

    /// <summary>
    /// Event to execute when the product is purchased,
    /// this event will be invoked one and only time.
    /// </summary>
    public UnityEvent OnPurchase;

    public bool IsAnimated = false;

    public Sprite[] Frames;

    private int _FrameCounter = 0;
    private float _FrameTimer = 0;

    public bool Owned
    {
        get { return PlayerPrefs.HasKey("VirtualItem:" + ProductKey) && PlayerPrefs.GetInt("VirtualItem:" + ProductKey) > 0; }
    }

    // Use this for initialization
    void Start()
    {
        // If the key exists with a value of zero or less, nothing changes here, and the cost text
        // is not set.
        if (PlayerPrefs.HasKey("VirtualItem:" + ProductKey))
        {
            if (PlayerPrefs.GetInt("VirtualItem:" + ProductKey) > 0)
            {
                PurchaseButton.gameObject.SetActive(false);
                OwnedContainer.SetActive(true);
            }
        }
        else
        {
            OwnedContainer.SetActive(false);
            CostText.text = ProductCost.ToString();
        }
    }

    void Update()
    {
        if (IsAnimated)
        {
            StickerIcon.sprite = Frames[_FrameCounter];
            _FrameTimer += Time.deltaTime;
            if (_FrameTimer >= FrameTime)
            {
                _FrameTimer = 0;
                // The modulo wraps the index back to the first frame after the last one.
                _FrameCounter = (_FrameCounter + 1) % Frames.Length;
            }
        }
    }

    public void ValidatePurchase()
    {
        if (OnPurchase != null)
        {
            OnPurchase.Invoke();
        }

        // Ownership is written after the event runs, so listeners still see Owned as false.
        PlayerPrefs.SetInt("VirtualItem:" + ProductKey, 1);

        PurchaseButton.gameObject.SetActive(false);
        OwnedContainer.SetActive(true);
    }
}
