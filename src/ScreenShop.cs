/*
 * Runs the in-game store screen. Awake hooks the screen to the payment and identity events and
 * starts payment setup once a user is logged in. On success it loads the catalog into the static
 * _products, shows prices and fetches the wallet. A buy click shows a waiting overlay for up to 30
 * seconds and dispatches a ShopBuy signal; when Listen gets one, it asks the payment API to buy
 * the prefixed product id. Succeeded purchases go onto the static _purchases stack and trigger a
 * wallet fetch, whose callback grants the item and consumes a voucher. Errors and unfinished
 * purchases send ShopBuyEnded, which hides the overlay.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using RENROREX;
using RENROREX.Signals;
public class ScreenShop : MenuBase, IChainListener
{
    public GameObject _collectCoinsButton;
    public GameObject _adDisabledButton;
    public GameObject _buyDisabledButton;
    /// <summary>
    /// Overlay shown while a purchase is under way. It is hidden either by the countdown in Update
    /// or by a ShopBuyEnded or ShopBuySuccess reaching Listen.
    /// </summary>
    public GameObject _buyWaiting;
    public TextMesh m_etaTimerText;
    public TextMesh _regenMainText;
    public tk2dSpriteAnimator _regenAnimator;
    /// <summary>
    /// The six buy slots map to buttonBuy1..buttonBuy6 and to coins1, coins2, bolts1, bolts2,
    /// bundle1 and bundle2 in that order. Each slot has a collider, a price text and an animator
    /// set to frame 0 while buying is possible and frame 2 while it is not.
    /// </summary>
    public GameObject _buyItem1;
    public GameObject _buyItem2;
    public TextMesh _buyItem1Text;
    public TextMesh _buyItem2Text;
    public tk2dSpriteAnimator _buyItem1Animator;
    public tk2dSpriteAnimator _buyItem2Animator;

    public GameObject _buyItem3;
    public GameObject _buyItem4;
    public TextMesh _buyItem3Text;
    public TextMesh _buyItem4Text;
    public tk2dSpriteAnimator _buyItem3Animator;
    public tk2dSpriteAnimator _buyItem4Animator;

    public GameObject _buyItem5;
    public GameObject _buyItem6;
    public TextMesh _buyItem5Text;
    public TextMesh _buyItem6Text;
    public tk2dSpriteAnimator _buyItem5Animator;
    public tk2dSpriteAnimator _buyItem6Animator;
    /// <summary>
    /// Every outgoing message of this screen is dispatched through this signal, rooted at the
    /// screen's own transform.
    /// </summary>
    private BubbleSignal _shopSignal;
    public GameObject debugCoinsButton;
    public TextMesh adTimerText;
    public GameObject adButtonText;
    /// <summary>
    /// Holds the last login error code; a successful login resets it to NoError.
    /// </summary>
    protected SkynestIdentity.ErrorCode _errorCode = SkynestIdentity.ErrorCode.NoError;
    protected SkynestIdentity.Credentials _userCredentials;
    /// <summary>
    /// Static, so every instance shares it. It stays null until the first initialize success, and
    /// HasPrice and Listen treat null as having no catalog.
    /// </summary>
    protected static List<SkynestPayment.Product> _products = null;
    /// <summary>
    /// Keeps Initialize from being called again across login events and instances. Only an
    /// initialize error clears it, so after one success later logins do not initialize again.
    /// </summary>
    static bool isConnecting = false;
    /// <summary>
    /// Last in, first out: each succeeded purchase pushes one entry, and each wallet success or
    /// error pops at most one.
    /// </summary>
    static Stack<SkynestPayment.Purchase> _purchases = new Stack<SkynestPayment.Purchase>();
    static string _currentProvider = "Simulator";
    /// <summary>
    /// Prepended to an item name to form the id that is purchased. The wallet callback strips the
    /// same number of leading characters from voucher product ids.
    /// </summary>
    private static string _productPrefix = "com.cytavik.retry.";
    
    public override void Awake()
    {
        ourState = UIController.MenuState.Shop;
        base.Awake();
        // isDebug is a fixed false, so the debug coins button is always hidden.
        bool isDebug = false;
        debugCoinsButton.SetActive(isDebug);
        _shopSignal = new BubbleSignal(transform);

     
        // Buy colliders and price texts start off; Start turns the colliders back on, and prices
        // appear only through SetPrizes or the Update poll.
        _buyItem1.collider.enabled = false;
        _buyItem2.collider.enabled = false;

        _buyItem1Text.renderer.enabled = false;
        _buyItem2Text.renderer.enabled = false;
        
        _buyItem3.collider.enabled = false;
        _buyItem4.collider.enabled = false;
        
        _buyItem3Text.renderer.enabled = false;
        _buyItem4Text.renderer.enabled = false;
        
        _buyItem5.collider.enabled = false;
        _buyItem6.collider.enabled = false;

        _buyItem5Text.renderer.enabled = false;
        _buyItem6Text.renderer.enabled = false;
       

        _buyWaiting.SetActive(false);

        // buy product
        SkynestPayment.ProcessInitializeSuccess += onInitializeSuccess;
        SkynestPayment.ProcessInitializeProgress += onInitializeProgress;
        SkynestPayment.ProcessInitializeError += onInitializeError;
        // A succeeded purchase reaches the wallet callbacks below only through this progress
        // handler, which starts the wallet fetch.
        SkynestPayment.ProcessPurchaseProgress += OnPurchaseProgress;
        SkynestPayment.ProcessFetchWalletSuccess += onFetchWalletSuccess;
        SkynestPayment.ProcessFetchWalletError += onFetchWalletError;

        // A finished restore also fetches the wallet, so restored vouchers are consumed there.
        SkynestPayment.ProcessRestoreProgress += OnRestorePurchaseProgress;
        SkynestPayment.ProcessRestoreSuccess += OnRestorePurchaseComplete;


        // If a user was already logged in before this handler is subscribed, the LoggedIn event
        // will not arrive for that login, so payment setup is started here directly.
        if (SkynestIdentity.getStatus() != SkynestIdentity.UserType.UserNotAvailable)
        {
            Utils.DebugLog("[ScreenShop] awake:: Skynest user is available");
            OnSkynestLogin();
        }

        // OnSkynestLogin can run both from the check above and from a later event; isConnecting
        // keeps Initialize to a single call.
        SkynestIdentity.LoggedIn += OnSkynestLogin;
        SkynestIdentity.LoginError += OnSkynestLoginError;

        gameObject.SetActive(true);
    }
    void Start()
    {
        gameObject.SetActive(true);
        // Frame 2 shows the slots as disabled. The first Update poll runs at once, because
        // checkTime starts at 0, and sets the real state.
        _buyItem1Animator.SetFrame(2);
        _buyItem2Animator.SetFrame(2);
        _buyItem1.collider.enabled = true;
        _buyItem2.collider.enabled = true;
        
        _buyItem3Animator.SetFrame(2);
        _buyItem4Animator.SetFrame(2);
        _buyItem3.collider.enabled = true;
        _buyItem4.collider.enabled = true;
        
        _buyItem5Animator.SetFrame(2);
        _buyItem6Animator.SetFrame(2);
        _buyItem5.collider.enabled = true;
        _buyItem6.collider.enabled = true;
        // The coin regenerator counts the time away once the shop is there to show it.
        _shopSignal.Dispatch(new CoinsRegenerateCheckReady());
    }
    

    /// <summary>
    /// Removes every handler Awake added. The events are static, so without this they would keep
    /// calling into a destroyed screen.
    /// </summary>
    public void OnDestroy()
    {
        SkynestIdentity.LoggedIn -= OnSkynestLogin;
        SkynestIdentity.LoginError -= OnSkynestLoginError;
        SkynestPayment.ProcessInitializeSuccess -= onInitializeSuccess;
        SkynestPayment.ProcessInitializeProgress -= onInitializeProgress;
        SkynestPayment.ProcessInitializeError -= onInitializeError;
        SkynestPayment.ProcessPurchaseProgress -= OnPurchaseProgress;
        SkynestPayment.ProcessFetchWalletSuccess -= onFetchWalletSuccess;
        SkynestPayment.ProcessFetchWalletError -= onFetchWalletError;
        SkynestPayment.ProcessRestoreProgress -= OnRestorePurchaseProgress;
        SkynestPayment.ProcessRestoreSuccess -= OnRestorePurchaseComplete;
    }
    /// <summary>
    /// Needs _products to be set; it is called right after GetCatalog. A product is matched by
    /// whether its id contains an item name, and the first matching branch wins. Products that
    /// match no item are only logged.
    /// </summary>
    void SetPrizes()
    {
        foreach(SkynestPayment.Product p in _products)
        {
            Utils.DebugLog("[ScreenShop] SetPrizes, productId: " + p.productId + " providerId: " + p.providerId + " type: " + p.type + " price: " + p.price);
            if (p.productId.Contains(ShopBuy.SHOP_ITEM_NAME[(int)ShopBuy.SHOP_ITEM.coins1]))
            {
                _buyItem1Text.text = p.price;
                _buyItem1Text.renderer.enabled = true;
            }
            else if (p.productId.Contains(ShopBuy.SHOP_ITEM_NAME[(int)ShopBuy.SHOP_ITEM.coins2]))
            {
                _buyItem2Text.text = p.price;
                _buyItem2Text.renderer.enabled = true;
            }
            else if (p.productId.Contains(ShopBuy.SHOP_ITEM_NAME[(int)ShopBuy.SHOP_ITEM.bolts1]))
            {
                _buyItem3Text.text = p.price;
                _buyItem3Text.renderer.enabled = true;
            }
            else if (p.productId.Contains(ShopBuy.SHOP_ITEM_NAME[(int)ShopBuy.SHOP_ITEM.bolts2]))
            {
                _buyItem4Text.text = p.price;
                _buyItem4Text.renderer.enabled = true;
            }
            else if (p.productId.Contains(ShopBuy.SHOP_ITEM_NAME[(int)ShopBuy.SHOP_ITEM.bundle1]))
            {
                _buyItem5Text.text = p.price;
                _buyItem5Text.renderer.enabled = true;
            }
            else if (p.productId.Contains(ShopBuy.SHOP_ITEM_NAME[(int)ShopBuy.SHOP_ITEM.bundle2]))
            {
                _buyItem6Text.text = p.price;
                _buyItem6Text.renderer.enabled = true;
            }
            
            
            // Runs once per product, so with an empty catalog the animators keep their current
            // frames.
            _buyItem1Animator.SetFrame(0);
            _buyItem2Animator.SetFrame(0);
            
            _buyItem3Animator.SetFrame(0);
            _buyItem4Animator.SetFrame(0);
            
            _buyItem5Animator.SetFrame(0);
            _buyItem6Animator.SetFrame(0);
        }
    }
    private float checkTime = 0;
    private bool cheats = false;
    public override void Update()
    {
        // Polls every 2 seconds of real time, so a paused timeScale does not stop it. Buttons are
        // enabled only when payments are enabled and the network is reachable, and a price shows
        // only once the catalog holds its product.
        if (checkTime < Time.realtimeSinceStartup)
        {
            checkTime = Time.realtimeSinceStartup + 2f;
            // The ad reward countdown text is refreshed on the same 2-second poll.
            adTimerText.text = Singleton<Advertisement>.Instance.NextRewardAvailableCounter;
            bool isEnabled = SkynestPayment.IsEnabled() && Application.internetReachability != NetworkReachability.NotReachable;
            // This collider is the inverse of isEnabled, so it is on only while buying is
            // unavailable.
            _buyDisabledButton.collider.enabled = !isEnabled;
            _buyItem1Animator.SetFrame(isEnabled ? 0 : 2);
            _buyItem2Animator.SetFrame(isEnabled ? 0 : 2);
            
            _buyItem3Animator.SetFrame(isEnabled ? 0 : 2);
            _buyItem4Animator.SetFrame(isEnabled ? 0 : 2);
            
            _buyItem5Animator.SetFrame(isEnabled ? 0 : 2);
            _buyItem6Animator.SetFrame(isEnabled ? 0 : 2);
            
            _buyItem1Text.renderer.enabled = isEnabled && HasPrice(ShopBuy.SHOP_ITEM.coins1);
            _buyItem2Text.renderer.enabled = isEnabled && HasPrice(ShopBuy.SHOP_ITEM.coins2);
            
            _buyItem3Text.renderer.enabled = isEnabled && HasPrice(ShopBuy.SHOP_ITEM.bolts1);
            _buyItem4Text.renderer.enabled = isEnabled && HasPrice(ShopBuy.SHOP_ITEM.bolts2);
            
            _buyItem5Text.renderer.enabled = isEnabled && HasPrice(ShopBuy.SHOP_ITEM.bundle1);
            _buyItem6Text.renderer.enabled = isEnabled && HasPrice(ShopBuy.SHOP_ITEM.bundle2);
        }


        // The countdown runs only while this menu is on top, using tk2dUITime.deltaTime. With the
        // 30 seconds set by BuyButtonClicked, the overlay hides by itself if no end message comes.
        if (IsOnTop && _buyWaitingTimer > 0)
        {
            _buyWaitingTimer -= tk2dUITime.deltaTime;
            if (_buyWaitingTimer <= 0)
            {
                _buyWaiting.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Whether the loaded catalog holds the item's product, whose price SetPrizes has set.
    /// </summary>
    bool HasPrice(ShopBuy.SHOP_ITEM item)
    {
        // Uses the same substring match as SetPrizes, so a null catalog or a missing product gives
        // false and hides that price.
        return _products != null && _products.Exists(p => p.productId.Contains(ShopBuy.SHOP_ITEM_NAME[(int)item]));
    }

    public void UpdateRegen(string timer)
    {
    }
    public MeshRenderer adPositioning = null;
    private bool adsInitialized = false;



    public override void ShowMenu()
    {
        base.ShowMenu();
        // Marks the store button as selected in the shared button bar, shows the bar, then hides
        // the store button itself.
        Buttons.SetButtonSelected("store",true);
        Buttons.Show();
        Buttons.HideButton("store");
        // A restore is attempted each time the shop is shown.
        RecoverPurchases();
    }

    public override void HideMenu()
    {
        Buttons.SetButtonSelected("store",false);
        Buttons.Hide();
        base.HideMenu();
        // Leaves the GameObject active after base.HideMenu, so the Update polling keeps running
        // while the shop is hidden.
        gameObject.SetActive(true);
    }
    
    private float _buyWaitingTimer = 0;
    
    
    /// <summary>
    /// Returns true when the click is handled here, false to let it pass on.
    /// </summary>
    public override bool OnItemClicked(tk2dUIItem menuItem)
    {
        
        switch (menuItem.name)
        {
            case "buttonClose":
                Controller.SwitchState(UIController.MenuState.Mainmenu);
                return true;
            
            case "buttonAdDisabled":
                Controller.ShowPopUp("STR_SRC5");
                return true;

            case "buttonBuyDisabled":
                // When payments are disabled, no popup is shown but the click still counts as
                // handled; with payments enabled, this button is active only because the network
                // is unreachable.
                if (SkynestPayment.IsEnabled())
                {
                    Controller.ShowPopUp("STR_SRC4");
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
            
            case "buttonDebugCoins":
                // cheats is never set to true in this class, so this case falls through to return
                // false.
                if (cheats)
                {
                    _shopSignal.Dispatch(new CoinsRegeneratedSave(100));
                    return true;
                }
                break ;
        }

        return false;
    }

    private void BuyButtonClicked(ShopBuy.SHOP_ITEM item)
    {
        // An offline tap shows the same STR_SRC4 popup as the disabled-buy button and starts
        // nothing.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Controller.ShowPopUp("STR_SRC4");
        }
        else
        {
            // 30 seconds of overlay time, counted down in Update while the menu is on top.
            _buyWaitingTimer = 30;
            _buyWaiting.SetActive(true);
            _shopSignal.Dispatch(new ShopBuy(item));
        }
    }

    public void Listen<T>(T message)
    {
        if (message is MenuVisible)
        {
        }
        else if (message is ShopBuy)
        {
            // With no catalog loaded, or an empty one, the request is dropped and the overlay
            // stays until its timer runs out.
            if (_products != null && _products.Count > 0)
            {
                ShopBuy p = message as ShopBuy;
                SkynestPayment.PurchaseProduct(_productPrefix + p.GetItemName());
            }
        }
        else if (message is ShopBuyEnded || message is ShopBuySuccess )
        {
            // Both end messages hide the overlay and zero its timer; the sound plays only on
            // success and only when sound effects are on.
            _buyWaiting.SetActive(false);
            _buyWaitingTimer = 0;
            if (message is ShopBuySuccess && Settings.Instance() != null && Settings.Instance().SfxEnabled)
            {
                audio.Play();
            }
        }
    }


    void RecoverPurchases()
    {
        SkynestPayment.PaymentCapabilities l_capabilities = SkynestPayment.getCapabilities();
        
        // RestorePurchases is called only when the CAPABILITY_FLAG_RESTORE_INTERACTIVE bit is
        // absent from the reported capabilities.
        if ((l_capabilities & SkynestPayment.PaymentCapabilities.CAPABILITY_FLAG_RESTORE_INTERACTIVE) !=
            SkynestPayment.PaymentCapabilities.CAPABILITY_FLAG_RESTORE_INTERACTIVE)
        {
            SkynestPayment.RestorePurchases();
        }
    }

    private void OnSkynestLogin()
    {
        Utils.DebugLog("[ScreenShop] OnSkynestLogin() called ");
        _errorCode = SkynestIdentity.ErrorCode.NoError;
        // If Initialize returns false, isConnecting stays false, so the next login event tries
        // again.
        if (!isConnecting)
        {
            if (SkynestPayment.Initialize(SkynestManager.CustomCredentials.ClientID))
            {
                isConnecting = true;
                Utils.DebugLog("[ScreenShop] initialization connecting ");
            }
            else
            {
                Utils.DebugLog("[ScreenShop] initialization failed ");
            }
        }
    }

    private void OnSkynestLoginError(SkynestIdentity.ErrorCode errorCode, string message)
    {
        Utils.DebugLog("[ScreenShop] OnSkynestLoginError() called ");
        _errorCode = errorCode;
        Utils.DebugLog("OnSkynestLoginError: Login Error " + errorCode + " : " + message);
    }

    private void OnSkynestLogout()
    {
        Utils.DebugLog("[ScreenShop] OnSkynestLogout() called ");
        _errorCode = SkynestIdentity.ErrorCode.NoError;
    }
    
    private void onInitializeSuccess(string status)
    {
        Utils.DebugLog("[ScreenShop] onInitializeSuccess() called " + status);
        Utils.DebugLog("[ScreenShop] onInitializeSuccess() Payments enabled = " + SkynestPayment.IsEnabled());
        Utils.DebugLog("[ScreenShop] onInitializeSuccess() Current provider: " + SkynestPayment.GetCurrentProvider());
        Utils.DebugLog("[ScreenShop] onInitializeSuccess() .. start fetching wallet");

        List<string> l_providers = SkynestPayment.GetProviders();
        // Takes the first provider whose name differs from the stored one, compared ordinally.
        // With stored "A" and providers ["A","B"], it becomes "B"; if every entry equals the
        // stored name, the name is unchanged.
        foreach (string provider in l_providers)
        {
            if (!_currentProvider.Equals(provider, StringComparison.Ordinal))
            {
                _currentProvider = provider;
                break;
            }
        }


        Utils.DebugLog("[ScreenShop] onInitializeSuccess --> products in catalog:");
        // The catalog must be stored before SetPrizes reads it. The restore and wallet fetch that
        // follow can then grant anything left over.
        _products = SkynestPayment.GetCatalog();
        SetPrizes();
        RecoverPurchases();
        SkynestPayment.FetchWallet();
    }
    
    private void onInitializeProgress(SkynestPayment.Purchase info)
    {
        Utils.DebugLog("[ScreenShop] onInitializeProgress() called " + info.productID);
    }
    
    private void onInitializeError(SkynestPayment.ErrorStatus status, string error)
    {
        Utils.DebugLog("[ScreenShop] onInitializeError() called " + status.ToString() + " " + error);
        // Clearing the flag lets the next login start initialization again.
        isConnecting = false;
    }

    private void OnRestorePurchaseComplete(string result)
    {
        Utils.DebugLog("[ScreenShop] OnRestorePurchaseComplete() called with result " + result);
        SkynestPayment.FetchWallet();
    }
    private void OnRestorePurchaseProgress(SkynestPayment.Purchase info)
    {
        Utils.DebugLog("[ScreenShop] OnRestorePurchaseProgress() called ");
    }
    
    void onFetchWalletSuccess(string status)
    {
        Utils.DebugLog("[ScreenShop] onFetchWalletSuccess() called " + status);
        Utils.DebugLog("[ScreenShop] onFetchWalletSuccess() _purchases.Count " + _purchases.Count);

        // A pending purchase takes priority: only the most recently pushed one is handled per
        // wallet fetch, and any older entries wait for later fetches.
        if (_purchases.Count > 0)
        {
            SkynestPayment.Purchase l_purchase = _purchases.Pop();
            Utils.DebugLog("[ScreenShop] onFetchWalletSuccess() current productID: " + l_purchase.productID);

            // The first name in SHOP_ITEM_NAME order contained in the product id decides the
            // granted item.
            foreach ( string l_productType in ShopBuy.SHOP_ITEM_NAME)
            {
                if (l_purchase.productID.Contains(l_productType))
                {
                    Utils.DebugLog("[ScreenShop] onFetchWalletSuccess() GetVouchers..");
                    List<SkynestPayment.Voucher> l_vouchers = SkynestPayment.GetVouchers();
                    Utils.DebugLog("[ScreenShop] onFetchWalletSuccess() Voucher count: " + l_vouchers.Count);
                    // Stays empty when the wallet holds no consumable voucher; ShopBuySuccess is
                    // still sent with the item and receipt.
                    string l_voucherId = String.Empty;
                    // Consumes the first consumable voucher found, whatever its product, and stops
                    // there.
                    foreach (SkynestPayment.Voucher v in l_vouchers)
                    {
                       if (v.isConsumable)
                       {
                            Utils.DebugLog("[ScreenShop] onFetchWalletSuccess() consume voucherId: " + v.voucherId);
                            SkynestPayment.ConsumeVoucher(v.voucherId);
                            l_voucherId = v.voucherId;
                            break;
                       }
                    }
                    _shopSignal.Dispatch(new ShopBuySuccess(l_productType, l_voucherId, l_purchase.receiptID));
                    return;
                }
            }
            
            // When no item name matches, the popped purchase is only logged and no ShopBuyEnded is
            // sent, so the overlay waits for its timer.
            Debug.LogError("[ScreenShop] onFetchWalletSuccess() item type not found : " + l_purchase.productID);
        }
        else
        {
            Utils.DebugLog("[ScreenShop] onFetchWalletSuccess() SkynestPayment.GetVouchers()");
            // With nothing pending, every consumable voucher is consumed and granted, for example
            // after a restore or leftovers from an earlier session.
            List<SkynestPayment.Voucher> l_vouchers = SkynestPayment.GetVouchers();
            foreach (SkynestPayment.Voucher v in l_vouchers)
            {
                if (v.isConsumable)
                {
                    Utils.DebugLog("[ScreenShop] onFetchWalletSuccess() consume voucherId: " + v.voucherId + " product id " + v.productId);
                    SkynestPayment.ConsumeVoucher(v.voucherId);
                    // Drops as many leading characters as _productPrefix has, so a prefixed id
                    // turns back into the bare item name. The receipt is empty on this path.
                    _shopSignal.Dispatch(new ShopBuySuccess(v.productId.Substring(_productPrefix.Length), v.voucherId, String.Empty));
                }
            }
                
            Utils.DebugLog("[ScreenShop] onFetchWalletSuccess() ended");
        }
    }
    
    private void onFetchWalletError(SkynestPayment.ErrorStatus status, string error)
    {
        Utils.DebugLog("[ScreenShop] onFetchWalletError() called " + status.ToString() + " " + error);
        // The failed fetch discards one pending purchase without granting it. ShopBuyEnded is
        // always sent so the overlay closes.
        if (_purchases.Count > 0)
        {
            SkynestPayment.Purchase l_purchase = _purchases.Pop();
            Utils.DebugLog("[ScreenShop] onFetchWalletError() item not bought: " + l_purchase.productID);
        }
        _shopSignal.Dispatch( new ShopBuyEnded());
    }
    private void OnPurchaseProgress(SkynestPayment.Purchase info)
    {
        Utils.DebugLog("[ScreenShop] OnPurchaseProgress() called, status: " + info.status);
        switch (info.status)
        {
            case SkynestPayment.PurchaseStatus.PURCHASE_SUCCEEDED:
                Utils.DebugLog("[ScreenShop] OnPurchaseProgress() called, info.productID: " + info.productID);
                // The item is granted later, in onFetchWalletSuccess, which pops this entry after
                // the wallet fetch completes.
                _purchases.Push(info);

                Utils.DebugLog("[ScreenShop] OnPurchaseProgress, start fetching wallet");
                SkynestPayment.FetchWallet();
                break;
            case SkynestPayment.PurchaseStatus.PURCHASE_FAILED:
            case SkynestPayment.PurchaseStatus.PURCHASE_PENDING:
                // Failed or pending purchases trigger a restore attempt, and the overlay closes
                // right away either way.
                RecoverPurchases();
            
                _shopSignal.Dispatch( new ShopBuyEnded());
                break;
            default:
                _shopSignal.Dispatch( new ShopBuyEnded());
                break;
        }
    }
}
