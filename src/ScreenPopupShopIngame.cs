/*
 * Shows the in-game shop popup. It copies the locked or open state and the price labels of the
 * ScreenShop in the scene, and turns taps into purchase or coin-collect signals. ShowMenu reads
 * ScreenShop to choose between a locked look and live prices. OnItemClicked sends each buy button
 * through BuyButtonClicked, which shows the waiting indicator and dispatches a ShopBuy. Listen
 * receives the purchase or reward-video outcome, hides the indicator and closes the popup. The
 * waiting indicator is cleared in Awake, in HideMenu, on any unrecognised tap and on each outcome
 * message.
 */
using UnityEngine;
using RENROREX.Signals;

public class ScreenPopupShopIngame : MenuBase, IChainListener
{
    public GameObject coinPrefab;
    public GameObject _buyWaiting;
    public GameObject _buyDisabledButton;
    public tk2dSpriteAnimator _buyItem1Animator;
    public tk2dSpriteAnimator _buyItem2Animator;

    public TextMesh _buyItem1Text;
    public TextMesh _buyItem2Text;
    public tk2dSpriteAnimator _buyItem3Animator;
    public tk2dSpriteAnimator _buyItem4Animator;

    public TextMesh _buyItem3Text;
    public TextMesh _buyItem4Text;
    public tk2dSpriteAnimator _buyItem5Animator;
    public tk2dSpriteAnimator _buyItem6Animator;

    public TextMesh _buyItem5Text;
    public TextMesh _buyItem6Text;
	
	public GameObject _collectCoinsButton;
	public GameObject _disabledCollider;
	public TextMesh m_etaTimerText;
	public TextMesh _regenMainText;
	public tk2dSpriteAnimator _regenAnimator;
	public TextMesh nextAdAvailableText;
	public GameObject adCoinAmountText;
    /// <summary>
    /// Built on this transform in Awake; it carries ShopBuy and CoinsRegeneratedCollect messages
    /// out of the popup.
    /// </summary>
    private BubbleSignal _shopSignal;
	
	/// <summary>
	/// Cached on the first ShowMenu. It stays null when no ScreenShop exists, which forces the
	/// locked look.
	/// </summary>
	private ScreenShop _shop;
	
	public override void Awake()
	{
        _shopSignal = new BubbleSignal(transform);

	    ourState = UIController.MenuState.PopupShopIngame;
		_buyWaiting.SetActive(false);
		base.Awake();
	}
	
	public override void ShowMenu()
	{
		base.ShowMenu();
        // Looks up the shop only while no reference is cached, so later openings reuse it.
        if (_shop == null && FindObjectOfType<ScreenShop>() != null)
        {
            _shop = FindObjectOfType<ScreenShop>();
        }

        // The locked look applies when there is no shop or the shop's own disabled-button collider
        // is on: frame 2 on every item and hidden labels. Otherwise items show frame 0, and the
        // six prices are copied from the shop's labels at the moment of opening.
        if (_shop == null || _shop._buyDisabledButton.collider.enabled)
        {
            _buyItem1Animator.SetFrame(2);
            _buyItem2Animator.SetFrame(2);
            _buyItem3Animator.SetFrame(2);
            _buyItem4Animator.SetFrame(2);
            _buyItem5Animator.SetFrame(2);
            _buyItem6Animator.SetFrame(2);

            _buyItem1Text.renderer.enabled = false;
            _buyItem2Text.renderer.enabled = false;
            _buyItem3Text.renderer.enabled = false;
            _buyItem4Text.renderer.enabled = false;
            _buyItem5Text.renderer.enabled = false;
            _buyItem6Text.renderer.enabled = false;

            // Copies the shop's disabled state onto this popup's own disabled-button collider.
            _buyDisabledButton.collider.enabled = true;
        }
        else
        {
            _buyItem1Animator.SetFrame(0);
            _buyItem2Animator.SetFrame(0);
            _buyItem3Animator.SetFrame(0);
            _buyItem4Animator.SetFrame(0);
            _buyItem5Animator.SetFrame(0);
            _buyItem6Animator.SetFrame(0);
            _buyDisabledButton.collider.enabled = false;
            _buyItem1Text.text = _shop._buyItem1Text.text;
            _buyItem2Text.text = _shop._buyItem2Text.text;
            _buyItem1Text.renderer.enabled = true;
            _buyItem2Text.renderer.enabled = true;

            _buyItem3Text.text = _shop._buyItem3Text.text;
            _buyItem4Text.text = _shop._buyItem4Text.text;
            _buyItem3Text.renderer.enabled = true;
            _buyItem4Text.renderer.enabled = true;

            _buyItem5Text.text = _shop._buyItem5Text.text;
            _buyItem6Text.text = _shop._buyItem6Text.text;
            _buyItem5Text.renderer.enabled = true;
            _buyItem6Text.renderer.enabled = true;
        }

		Buttons.Hide();
	}
	
	public override void HideMenu()
	{
	    _buyWaiting.SetActive(false);
		base.HideMenu();
	}
	
	public override bool OnItemClicked(tk2dUIItem menuItem)
	{
		switch (menuItem.name)
		{
            // Shows the popup only when SkynestPayment.IsEnabled() returns true; the tap is
            // reported as handled either way.
            case "buttonBuyDisabled":
                if (SkynestPayment.IsEnabled())
                {
                    Controller.ShowPopUp("STR_SRC4", new object[0]);
                }
                return true;
            case "buttonBuy1":
                BuyButtonClicked(ShopBuy.SHOP_ITEM.coins1);
			    return true;
            case "buttonBuy2":
                BuyButtonClicked(ShopBuy.SHOP_ITEM.coins2);
			    return true;
            case "buttonBuy3":
                BuyButtonClicked(ShopBuy.SHOP_ITEM.bolts1);
			    return true;
            case "buttonBuy4":
                BuyButtonClicked(ShopBuy.SHOP_ITEM.bolts2);
			    return true;
            case "buttonBuy5":
                BuyButtonClicked(ShopBuy.SHOP_ITEM.bundle1);
			    return true;
            case "buttonBuy6":
                BuyButtonClicked(ShopBuy.SHOP_ITEM.bundle2);
			    return true;
			case "buttonCollectGainedCoins":
				_shopSignal.Dispatch(new CoinsRegeneratedCollect());
				return true;
			// Breaks instead of returning, so after the popup is shown this case ends with false.
			case "buttonCollectGainedCoinsDisabled":
				Controller.ShowPopUp("STR_SRC5", new object[0]);
                break;
            // Any other tapped item clears the waiting indicator and closes the popup.
            default:
                _buyWaiting.SetActive(false);
                Controller.PopState();
                return true;
		}
		return false;
	}

    private void BuyButtonClicked(ShopBuy.SHOP_ITEM item)
    {
        // With no network the purchase is not attempted, and the same popup as the locked button
        // is shown. Otherwise the indicator stays on until Listen gets an outcome message.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Controller.ShowPopUp("STR_SRC4", new object[0]);
        }
        else
        {
            _buyWaiting.SetActive(true);
            _shopSignal.Dispatch(new ShopBuy(item));
        }
    }

    public void Listen<T>(T message)
    {
        if (message is ShopBuySuccess || message is ShopBuyEnded || message is RewardVideoEnded)
        {
            _buyWaiting.SetActive(false);
            // Pops only while this popup is the current state, so an outcome that arrives after
            // the user left does not close a different screen.
            if (Controller.GetCurrentState() == UIController.MenuState.PopupShopIngame)
            {
                Controller.PopState();
            }
        }
    }
}
