/*
 * Runs the garage car-selection screen. It spawns the chosen car model under a container and shows
 * its stat and upgrade bars. It builds the colour, tire and decal pickers the first time their tab
 * opens for that car. Picking an unowned paid item, or browsing to an unowned car, only previews
 * it and opens a purchase bar; the last owned choices are kept in fields so cancelling or closing
 * the bar can restore them, while buying commits them and deducts coins through DataController.
 * Every car switch goes through displaySelectedCar, which raises carChanged; opening and closing
 * tabs raises bottomMenuExpanded.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using GarnodorTools;
using UnityEngine.Events;
using I2.Loc;
using ArabicSupport;
/// <summary>
/// Scene component that owns the garage UI references and the preview state. Most public methods
/// are wired to UI buttons and tabs, and other menus reach it through the static instance property.
/// </summary>
public class GarageController: MonoBehaviour{
    #region events
    //bottomMenuExpanded event
    public delegate void bottomMenuExpandedHandler(bool isExpanded);
    /// <summary>
    /// Raised with true when openTab runs and with false when closeTab closes an open tab while the
    /// garage container is visible.
    /// </summary>
    public static event bottomMenuExpandedHandler bottomMenuExpanded;

    //carChanged event
    public delegate void carChangedHandler(string carModel);
    /// <summary>
    /// Raised at the end of displaySelectedCar with the model string of the newly spawned car,
    /// after its customisation and purchase bar are set up.
    /// </summary>
    public static event carChangedHandler carChanged;
    #endregion
    #region properties
    //singleton
    private static GarageController _instance;
    /// <summary>
    /// Lazy singleton accessor. The first read searches the scene with FindObjectOfType and caches
    /// the result; if no GarageController exists yet, it returns null and searches again on the
    /// next read.
    /// </summary>
    public static GarageController instance{
        get
        {
            if (_instance == null)
            {//Assign to the manager object if none exists
                _instance=FindObjectOfType<GarageController>();
            }     
            return _instance;
        }
    }

    /// <summary>
    /// Signature shared by the carData increase methods, so buttonUpgradeClicked can pick the
    /// method for a stat in its switch and call it only after the coins are taken.
    /// </summary>
    private delegate void IncreaseUpgradeLevelDelegate();
    /// <summary>
    /// The scroller and tire drag callbacks all write the same static flag, so the flag is true
    /// while either kind of drag is in progress and false after whichever one finishes last.
    /// </summary>
    public void scrollerDragStarted()
    {
        isScrollerDragging = true;
    }
    public void scrollerDragFinished()
    {
        isScrollerDragging = false;
    }
    public void tireDragStarted()
    {
        isScrollerDragging = true;
    }
    public void tireDragFinished()
    {
        isScrollerDragging = false;
    }
    //canvas gameobjects
    public GameObject containerGO;
    /// <summary>
    /// Cubemap pushed to every shader as the global _ReflectionTex property in Start.
    /// </summary>
    public Cubemap garageReflection;
    public GameObject pickerBGGO;
    public GameObject nextCarGO;
    public GameObject previousCarGO;
    /// <summary>
    /// The spawned car instance. displaySelectedCar destroys it and replaces it on every car
    /// change.
    /// </summary>
    public GameObject currentCarGO;
    public GameObject purchasePriceContainerGO;
    public GameObject levelLockContainerGO;
    /// <summary>
    /// Set from the item price with the N0 format, so 15000 shows with group separators, for
    /// example "15,000" under an English culture.
    /// </summary>
    public Text purchasePrice;
    public Text levelLockLabel;
    /// <summary>
    /// Fully opaque when the car has an extra life. Otherwise its alpha drops to 0.2 to show it
    /// dimmed.
    /// </summary>
    public Image extraLifeSprite;
    public GameObject testDriveGO;
    public Text testDriveText;
    public GameObject nextButtonGO;
    public GameObject backButtonGO;
    public GameObject buyButtonGO;
    public GameObject cancelButtonGO;
    public GameObject upgradesButtonGO;
    public GameObject rimsButtonGO;
    /// <summary>
    /// CarController of currentCarGO. Its carData holds the owned and last selected items, the
    /// upgrade levels and the prices that every method here reads.
    /// </summary>
    public CarController currentCar;
    public Transform carContainer;

    /// <summary>
    /// The running highlight coroutine, if any. startUpgradeAnimation stops it before starting a
    /// new one, and the coroutine clears the field itself when it finishes.
    /// </summary>
    private IEnumerator lastUpgradeAnimationEnumerator;

    public RectTransform highlightMaxSpeed;
    public RectTransform highlightAcceleration;
    public RectTransform highlightHandling;
    public RectTransform highlightBraking;
    public RectTransform highlightNitro;
    public RectTransform barMaxSpeed;
    public RectTransform barAcceleration;
    public RectTransform barHandling;
    public RectTransform barBraking;
    public RectTransform barNitro;

    /// <summary>
    /// Upgrade bars use the same scale as the base bars but show the upgraded value, so the part
    /// that extends past the base bar is the upgrade gain.
    /// </summary>
    public RectTransform barMaxSpeedUpgrade;
    public RectTransform barAccelerationUpgrade;
    public RectTransform barHandlingUpgrade;
    public RectTransform barBrakingUpgrade;
    public RectTransform barNitroUpgrade;

    /// <summary>
    /// Index into ApplicationController.instance.cars of the car being shown. The next and previous
    /// buttons wrap it around the list.
    /// </summary>
    public int currentCarIndex;
    public GameObject carColorPrefab;
    public GameObject carDecalPrefab;
    public GameObject carTirePrefab;

    /// <summary>
    /// The unowned item being previewed with the purchase bar open, or null when no item purchase
    /// is pending. Setting an unowned car does not set this field.
    /// </summary>
    private GarageItem currentGarageItem;
    /// <summary>
    /// Last owned colour, decal and tire the player committed. Previews of unowned items restore
    /// these when cancelled or when the purchase bar closes.
    /// </summary>
    private CarColor lastSelectedUsableColor;
    private CarDecal lastSelectedUsableDecal;
    private CarTire lastSelectedUsableTires;
    /// <summary>
    /// Last owned car index shown. Cancelling on an unowned car jumps back here.
    /// </summary>
    private int lastSelectedUsableCarIndex;

    public Color selectedTabColor;
    public Color normalTabColor;

    public ScrollRect decalDragScrollView;
    public ScrollRect tireDragScrollView;
    public GarageTab colorsTab;
    public GarageTab tiresTab;
    public GarageTab decalsTab;

    /// <summary>
    /// Static so other components can check it without a reference. The four drag callbacks above
    /// set and clear it.
    /// </summary>
    public static bool isScrollerDragging;

    /// <summary>
    /// Swapped onto each item's isselected marker image by setCarColor, setCarTire and setCarDecal
    /// to show which entry is active.
    /// </summary>
    public Sprite itemUnselectedSprite;
    public Sprite itemSelectedSprite;
    public static TouchScreenKeyboard keyboard;

    //coins needed UI
    public GarageTab upgradesTab;
    public Text upgradeMaxSpeedCoinLabel;
    public Text upgradeAccelerationCoinLabel;
    public Text upgradeHandlingCoinLabel;
    public Text upgradeBrakingCoinLabel;
    public Text upgradeNitroCoinLabel;
    public GameObject upgradeMaxSpeedCoinSprite;
    public GameObject upgradeAccelerationCoinSprite;
    public GameObject upgradeHandlingCoinSprite;
    public GameObject upgradeBrakingCoinSprite;
    public GameObject upgradeNitroCoinSprite;
    public GameObject upgradeMaxSpeedPercent;
    public GameObject upgradeAccelerationPercent;
    public GameObject upgradeHandlingPercent;
    public GameObject upgradeBrakingPercent;
    public GameObject upgradeNitroPercent;

    public GameObject shareIconGO;
    public Image shareIcon;
    #endregion
    /// <summary>
    /// Resolves the saved model name to a list index before the first displaySelectedCar, so the
    /// garage opens on the last car used.
    /// </summary>
    void Start()
    {
        currentCarIndex=ApplicationController.getCarWithModel(DataController.instance.lastSelectedCarModel).index;
        // Global shader property, so every material reading _ReflectionTex picks up the garage
        // cubemap without any per-material setup.
        Shader.SetGlobalTexture("_ReflectionTex",garageReflection);
        displaySelectedCar();
    }
    void OnEnable()
    {
    }
    void OnDisable()
    {
    }
    //coroutine for highlights
    IEnumerator animateUpgradeHighlight(RectTransform sectionWidget)
    {
        var start = Time.time;
        highlightAcceleration.gameObject.SetActive(false);
        highlightBraking.gameObject.SetActive(false);
        highlightHandling.gameObject.SetActive(false);
        highlightMaxSpeed.gameObject.SetActive(false);
        highlightNitro.gameObject.SetActive(false);
        sectionWidget.gameObject.SetActive(true);
        while(Time.time<start+0.5f)
        {
            sectionWidget.anchorMin=new Vector2((Time.time-start)/0.4f,0.5f);
            sectionWidget.anchorMax=new Vector2((Time.time-start)/0.4f,0.5f);
            // Advances once per frame. The x anchor follows real elapsed time, so the speed does
            // not depend on frame rate.
            yield return new WaitForEndOfFrame();
        }
        lastUpgradeAnimationEnumerator=null;
        sectionWidget.gameObject.SetActive(false);
    }
    //cleanup decals,tires,colors
    private void cleanDecalsTiresColors()
    {
        Transform container=decalsTab.container.transform.GetChild(0);
        // Walks backwards so removing children never shifts the indices still to be visited.
        for (int i=container.childCount-1;i>=0;i--)
        {
            Destroy(container.GetChild(i).gameObject);
        }
        for (int i=colorsTab.container.transform.childCount-1;i>=0;i--)
        {
            Destroy(colorsTab.container.transform.GetChild(i).gameObject);
        }
        Transform containerTires=tiresTab.container.transform.GetChild(0);
        for (int i=containerTires.childCount-1;i>=0;i--)
        {
            Destroy(containerTires.GetChild(i).gameObject);
        }
    }
    //get car GO
    private void displaySelectedCar()
    {
        if (currentCarGO!=null)
        {
            Destroy(currentCarGO);
        }
        // Loads the prefab from Resources at "Cars/<model>" by the car's model string and
        // instantiates it.
        currentCarGO=Instantiate(Resources.Load("Cars/"+ApplicationController.instance.cars[currentCarIndex].model) as GameObject) as GameObject;
        currentCar=currentCarGO.GetComponent<CarController>();
        // Removing the collider and rigidbody leaves a static display model that physics will not
        // move inside the garage.
        Destroy(currentCarGO.GetComponent<BoxCollider>());
        Destroy(currentCarGO.GetComponent<Rigidbody>());
        // Parented under carContainer with zeroed local position and rotation, so every car sits
        // on the same spot and faces the same way.
        currentCarGO.transform.parent=carContainer;
        currentCarGO.transform.localPosition=Vector3.zero;
        currentCarGO.transform.localEulerAngles=Vector3.zero;

        // Captures the saved selections as the fallback for later previews before anything is
        // applied.
        this.lastSelectedUsableColor=currentCar.carData.lastSelectedColor;
        this.lastSelectedUsableDecal=currentCar.carData.lastSelectedDecal;
        this.lastSelectedUsableTires=currentCar.carData.lastSelectedTire;
        currentCar.turnStopsOn();
        updateCarStats();
        // Old picker entries are cleared before the selections are applied. setCar* only marks an
        // entry whose isselected image is set.
        cleanDecalsTiresColors();
        updateCarUpgrades();
        setCarDecal(currentCar,lastSelectedUsableDecal);
        setCarTire(currentCar,lastSelectedUsableTires);
        setCarColor(currentCar,lastSelectedUsableColor);
        if (ApplicationController.getCarWithModel(currentCar.model).hasExtraLife)
        {
            extraLifeSprite.color=Color.white;
        }
        else
        {
            extraLifeSprite.color=new Color(1f,1f,1f,0.2f);
       
        }
        shareIcon.gameObject.SetActive(ApplicationController.getCarWithModel(currentCar.model).isPurchased);
        // Shows the test-drive banner only while free hours remain, and writes that hour count
        // into the %1 slot of the localized text.
        if ((DataController.instance.hoursLeftForFreeCar(currentCar.model))>0){
            testDriveGO.SetActive(true);
            testDriveText.text=ScriptLocalization.freecardescription.Replace("%1",DataController.instance.hoursLeftForFreeCar(currentCar.model).ToString());
        }
        else
        {
            testDriveGO.SetActive(false);
        }
        // An owned car becomes the new fallback car and is persisted as the last selected model.
        // An unowned car closes the tabs and opens the purchase bar for the car itself.
        if (currentCar.carData.isPurchased)
        {
            lastSelectedUsableCarIndex=currentCarIndex;
            DataController.instance.lastSelectedCarModel=currentCar.carData.model;
            disablePurchaseBar();
        }
        else
        {
            deactivateAllTabs();
            activatePurchaseBar(currentCar);
        }

        if (carChanged!=null){
            carChanged(currentCar.model);
        }
    
    }
    //activate purchase bar for given generic object
    private void activatePurchaseBar(object item)
    {
        purchasePriceContainerGO.SetActive(true);
        // The level-lock logic runs only when versionCode is 1. It first resets to an unlocked
        // state, and the car branch below may lock it again.
        if (DataController.instance.versionCode==1){ 
            buyButtonGO.GetComponent<Button>().interactable=true;
            levelLockContainerGO.SetActive(false);
        }
        // For a garage item, the item is stored as currentGarageItem so buy and cancel know what
        // is pending. The level-lock label text is updated, but the lock container stays hidden.
        if (item is GarageItem)
        {
            purchasePrice.text=((GarageItem)item).price.ToString("N0");
            if (DataController.instance.versionCode==1){
                levelLockLabel.text=((GarageItem)item).levelLock.ToString("N0");
            }
            currentGarageItem=(GarageItem)item;
        }
        else if (item is CarController)
        {
            purchasePrice.text=((CarController)item).carData.price.ToString("N0");
            if (DataController.instance.versionCode==1){
                if (DataController.instance.playerLevel<((CarController)item).carData.levelLock){
                    this.levelLockContainerGO.SetActive(true);
                    this.buyButtonGO.GetComponent<Button>().interactable=false;
                    levelLockLabel.text=((CarController)item).carData.levelLock.ToString("N0");
                }
            }
        }
        colorsTab.button.SetActive(false);
        decalsTab.button.SetActive(false);
        tiresTab.button.SetActive(false);
        upgradesTab.button.SetActive(false);
        backButtonGO.SetActive(false);
        nextButtonGO.SetActive(false);
        buyButtonGO.SetActive(true);
        cancelButtonGO.SetActive(true);
    }
    //disable purchase bar
    private void disablePurchaseBar()
    {
        levelLockContainerGO.SetActive(false);
        purchasePriceContainerGO.SetActive(false);
        colorsTab.button.SetActive(true);
        decalsTab.button.SetActive(true);
        tiresTab.button.SetActive(true);
        upgradesTab.button.SetActive(true);
        backButtonGO.SetActive(true);
        nextButtonGO.SetActive(true);
        buyButtonGO.SetActive(false);
        cancelButtonGO.SetActive(false);
        if (this.currentGarageItem is CarColor){
            setCarColor(currentCar,lastSelectedUsableColor);
        }
        if (this.currentGarageItem is CarDecal){
            setCarDecal(currentCar,lastSelectedUsableDecal);
        }
        if (this.currentGarageItem is CarTire){
            setCarTire(currentCar,lastSelectedUsableTires);
        }
        currentGarageItem=null;
    }
    #region buttons functions
    //get car color by game object
    private CarColor getCarColorByGameObject(GameObject go)
    {
        for (int i=0;i<currentCar.carData.availableColors.Length;i++)
        {
            if (currentCar.carData.availableColors[i].relatedGameObject==go){
                return currentCar.carData.availableColors[i];
            }
        }
        return null;
    }
    //get car tire by game object
    private CarTire getCarTireByGameObject(GameObject go){
        for (int i=0;i<currentCar.carData.availableTires.Length;i++){
            if (currentCar.carData.availableTires[i].relatedGameObject==go){
                return currentCar.carData.availableTires[i];
            }
        }
        return null;
    }
    //get car decal by game object
    private CarDecal getCarDecalByGameObject(GameObject go)
    {
        for (int i=0;i<currentCar.carData.availableDecals.Length;i++)
        {
            if (currentCar.carData.availableDecals[i].relatedGameObject==go){
                return currentCar.carData.availableDecals[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Colour picker handler. It ignores a click on the colour already being previewed, or on the
    /// saved colour when no preview is pending. A paid colour that is not owned is only previewed
    /// behind the purchase bar. Any other colour is committed as both the fallback and the saved
    /// selection.
    /// </summary>
    public void buttonColorClicked(CarColor color)
    {
        if (currentGarageItem==color || (currentCar.carData.lastSelectedColor==color && currentGarageItem==null))
        {
            return;
        }
        MenuSoundController.instance.playFromPool(AudioType.UI_SPRAY);
        if (color.price>0 && !DataController.instance.isGarageItemPurchased(currentCar.model,color))
        {
            activatePurchaseBar(color);
        }
        else
        {
            // The fallback is updated before disablePurchaseBar, so a pending colour preview is
            // replaced by the new colour and not by the old fallback.
            lastSelectedUsableColor=color;
            currentCar.carData.lastSelectedColor=color;
            disablePurchaseBar();
        }
        // Applied in both branches, so the car always shows the clicked colour whether it was
        // previewed or committed.
        setCarColor(currentCar,color);
        
    }
    /// <summary>
    /// Same flow as buttonColorClicked, but for tires and with the wrench sound.
    /// </summary>
    public void buttonTireClicked(CarTire tire)
    {
        if (currentGarageItem==tire || (currentCar.carData.lastSelectedTire==tire && currentGarageItem==null))
        {
            return;
        }
        MenuSoundController.instance.playFromPool(AudioType.UI_WRENCH);
        if (tire.price>0 && !DataController.instance.isGarageItemPurchased(currentCar.model,tire))
        {
            activatePurchaseBar(tire);
        }
        else
        {
            
            lastSelectedUsableTires=tire;
            currentCar.carData.lastSelectedTire=tire;
            disablePurchaseBar();
        }
        setCarTire(currentCar,tire);
    }
    /// <summary>
    /// Same flow as buttonColorClicked, but for decals and with the sticker sound.
    /// </summary>
    public void buttonDecalClicked(CarDecal decal)
    {
        if (currentGarageItem==decal || (currentCar.carData.lastSelectedDecal==decal && currentGarageItem==null))
        {
            return;
        }
        MenuSoundController.instance.playFromPool(AudioType.UI_STICKER);
        if (decal.price>0 && !DataController.instance.isGarageItemPurchased(currentCar.model,decal))
        {
            activatePurchaseBar(decal);
        }
        else
        {
            lastSelectedUsableDecal=decal;
            currentCar.carData.lastSelectedDecal=decal;
            disablePurchaseBar();
        }
        setCarDecal(currentCar,decal);
    }
    //car buttons
    public void buttonNextCarClicked()
    {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        // Wraps to the first car after the last one. With 5 cars, index 4 becomes (4+1)%5 = 0.
        currentCarIndex=(currentCarIndex+1)%ApplicationController.instance.cars.Count;
        displaySelectedCar();
    }

    /// <summary>
    /// Applies the decal to the car, resets every decal marker to the unselected sprite and marks
    /// only the chosen one. Markers exist only after the decal list is built, so the null checks
    /// skip items without one.
    /// </summary>
    private void setCarDecal(CarController car,CarDecal decal){
        car.setDecal(decal);
        foreach (CarDecal cDecal in car.carData.availableDecals)
        {
            if (cDecal.isselected!=null)
            {
                cDecal.isselected.sprite=itemUnselectedSprite;
            }
        }
        if (decal.isselected!=null)
        {
            decal.isselected.sprite=itemSelectedSprite;
        }
    }
    
    /// <summary>
    /// Tire version of setCarDecal: applies the tire, then moves the selected marker.
    /// </summary>
    private void setCarTire(CarController car,CarTire tire){
        car.setTires(tire);
        foreach (CarTire cTire in car.carData.availableTires)
        {
            if (cTire.isselected!=null)
            {
                cTire.isselected.sprite=itemUnselectedSprite;
            }
        }
        if (tire.isselected!=null)
        {
            tire.isselected.sprite=itemSelectedSprite;
        }
    }
    /// <summary>
    /// Colour version of setCarDecal: applies the colour, then moves the selected marker.
    /// </summary>
    private void setCarColor(CarController car,CarColor col){
        car.setColor(col);
        foreach (CarColor cCol in car.carData.availableColors)
        {
            if (cCol.isselected!=null)
            {
                cCol.isselected.sprite=itemUnselectedSprite;
            }
        }
        if (col.isselected!=null)
        {
            col.isselected.sprite=itemSelectedSprite;
        }
    }
    /// <summary>
    /// Continue button. It stores the chosen model in ApplicationController.selectedCar. In
    /// missions mode it opens the missions UI. Otherwise it packs the car setup into
    /// MultiplayerConnection.CarData, hides the garage and opens either the multiplayer rooms or
    /// the level menu depending on the game type.
    /// </summary>
    public void buttonNextClicked()
    {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        ApplicationController.selectedCar=currentCar.model;
        if (ApplicationController.gameType==GameType.MISSIONS)
        {
            MissionsUIController.display();
        }
        else
        {
            // Sends the saved selection indexes and the upgraded stat values. Those indexes are
            // the ones assigned when the picker lists were built.
            MultiplayerConnection.CarData=new MultiPlayerCarData(
                currentCar.model,
                currentCar.carData.lastSelectedColor.index,
                currentCar.carData.lastSelectedDecal.index,
                currentCar.carData.lastSelectedTire.index,
                currentCar.carData.upgradedMaxSpeed,
                currentCar.carData.upgradedBraking,
                currentCar.carData.upgradedHandling,
                currentCar.carData.upgradedAcceleration,
                currentCar.carData.upgradedNitro
            );
            GarageController.instance.hide();
            if (ApplicationController.gameType==GameType.MULTIPLAYER){
                MultiPlayerRoomsController.instance.Display();
            }
            else
            {
                LevelMenuController.instance.display();
            }
        }
    }
    /// <summary>
    /// Shows a car by model string. The loop does not stop at the first match, so the last matching
    /// index wins; if nothing matches, index 0 is shown.
    /// </summary>
    public void displayCarModel(string model)
    {
        currentCarIndex=0;
        for (int i=0;i<ApplicationController.instance.cars.Count;i++)
        {
            if(ApplicationController.instance.cars[i].model==model)
            {
                currentCarIndex=i;
            }
        }
        displaySelectedCar();
    }
    /// <summary>
    /// Buy button for both cars and items. An unowned car is bought when coins cover its price. For
    /// an owned car, the pending garage item is bought instead, its purchase badge is hidden and it
    /// becomes the new fallback and saved selection. In every other case a popup offers the store.
    /// </summary>
    public void buttonBuyClicked()
    {
        int coinNeeded=0;
        if (!currentCar.carData.isPurchased && DataController.instance.coins>=currentCar.carData.price)
        {
            currentCar.carData.isPurchased=true;
            lastSelectedUsableCarIndex=currentCarIndex;
            DataController.instance.lastSelectedCarModel=currentCar.carData.model;
            DataController.instance.removeCoins(currentCar.carData.price,DataController.CoinTransactionType.CARPURCHASE);
            disablePurchaseBar();
            MenuSoundController.instance.playFromPool(AudioType.UI_PURCHASE);
            Analytics.LogEvent("Garage","Car Purchased",currentCar.model);
        }
        else if(currentCar.carData.isPurchased && DataController.instance.coins>=currentGarageItem.price)
        {
            DataController.instance.setGarageItemPurchased(currentCar.model,currentGarageItem);
            DataController.instance.removeCoins(currentGarageItem.price,DataController.CoinTransactionType.GARAGEITEM);
            // Hides the "purchase" badge the picker builders turned on for paid items the player
            // does not own.
            currentGarageItem.relatedGameObject.transform.FindChild("purchase").gameObject.SetActive(false);
            if (currentGarageItem is CarColor)
            {
                Analytics.LogEvent("Garage","Color Purchased",currentGarageItem.index.ToString());
                if(PGS.IsSignedIn){
                    // Counts the purchase as a PGS event only when the player is signed in.
                    PGS.IncrementEvent("YOUR_COLOR_PURCHASE_EVENT_ID",1);
                }
                lastSelectedUsableColor=(CarColor)currentGarageItem;
                currentCar.carData.lastSelectedColor=(CarColor)currentGarageItem;
            }
            else if (currentGarageItem is CarDecal)
            {
                Analytics.LogEvent("Garage","Decal Purchased",currentGarageItem.index.ToString());
                if(PGS.IsSignedIn){
                    PGS.IncrementEvent("YOUR_DECAL_PURCHASE_EVENT_ID",1);
                }
                lastSelectedUsableDecal=(CarDecal)currentGarageItem;
                currentCar.carData.lastSelectedDecal=(CarDecal)currentGarageItem;
            }
            else if (currentGarageItem is CarTire)
            {
                Analytics.LogEvent("Garage","Tire Purchased",currentGarageItem.index.ToString());
                if(PGS.IsSignedIn){
                    PGS.IncrementEvent("YOUR_TIRE_PURCHASE_EVENT_ID",1);
                }
                lastSelectedUsableTires=(CarTire)currentGarageItem;
                currentCar.carData.lastSelectedTire=(CarTire)currentGarageItem;
            }
            disablePurchaseBar();
            MenuSoundController.instance.playFromPool(AudioType.UI_PURCHASE);
        }
        else
        {
            if (currentCar.carData.isPurchased)
            {
                // Shortfall in coins. For example, a 25000 price with 3000 coins gives 22000. That
                // is at least 20000, so the store opens directly on its paid tab.
                coinNeeded=currentGarageItem.price-DataController.instance.coins;
            }
            else
            {
                coinNeeded=currentCar.carData.price-DataController.instance.coins;
            }
            PopupController.display(ScriptLocalization.warning,ScriptLocalization.notenoughcoinsforitem);

            PopupController.addButton(ScriptLocalization.no,null,PopupButtonColor.GRAY);
            // The lambda captures coinNeeded, so the store tab choice uses the shortfall computed
            // at click time.
            PopupController.addButton(ScriptLocalization.yes,()=>{
                StoreController.instance.display();
                if (coinNeeded>=20000)
                {
                    StoreController.instance.tabPaidClicked();
                }
            },PopupButtonColor.YELLOW);
        }
    }
    /// <summary>
    /// Cancel button for the purchase bar. For an unowned car it goes back to the last owned car
    /// and rebuilds the view. Otherwise it restores the fallback of the previewed item's type
    /// before closing the bar.
    /// </summary>
    public void buttonCancelClicked()
    {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        if (!currentCar.carData.isPurchased)
        {
            this.currentCarIndex=this.lastSelectedUsableCarIndex;
            this.displaySelectedCar();
        }
        else if (currentGarageItem is CarColor)
        {
            this.setCarColor(currentCar,this.lastSelectedUsableColor);
        }
        else if (currentGarageItem is CarTire)
        {
            this.setCarTire(currentCar,this.lastSelectedUsableTires);
        }
        else if (currentGarageItem is CarDecal)
        {
            this.setCarDecal(currentCar,this.lastSelectedUsableDecal);
        }
        this.disablePurchaseBar();
    }
    public void buttonPreviousCarClicked()
    {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        // Adding Count before the modulo keeps the index non-negative. C# % keeps the sign of the
        // left operand, so with 5 cars index 0 becomes (0-1+5)%5 = 4.
        currentCarIndex=(currentCarIndex-1+ApplicationController.instance.cars.Count)%ApplicationController.instance.cars.Count;
        displaySelectedCar();
    }
    /// <summary>
    /// Restarts the highlight animation. Stopping the previous enumerator first means only one
    /// highlight slides at a time when upgrades are clicked quickly.
    /// </summary>
    private void startUpgradeAnimation(RectTransform rect)
    {
        if (this.lastUpgradeAnimationEnumerator!=null)
        {
            StopCoroutine(this.lastUpgradeAnimationEnumerator);
        }
        this.lastUpgradeAnimationEnumerator=animateUpgradeHighlight(rect);
        StartCoroutine(this.lastUpgradeAnimationEnumerator);
    }
    /// <summary>
    /// Upgrade button handler keyed by a stat string. Any string other than maxSpeed, acceleration,
    /// handling or braking is treated as nitro. At max level it returns with nothing changed.
    /// Otherwise it picks the price and the increase method for that stat and starts the highlight,
    /// whether or not the coins cover the price.
    /// </summary>
    public void buttonUpgradeClicked(string upgradeType)
    {
        IncreaseUpgradeLevelDelegate deleg;
        int upgradePrice;
        switch (upgradeType)
        {
                case "maxSpeed":
                    if (currentCar.carData.maxSpeedUpgradeLevel>=currentCar.carData.maxSpeedMaxUpgrades)
                    {
                        return;
                    }
                    upgradePrice=currentCar.carData.upgradeMaxSpeedPrice;
                    deleg=currentCar.carData.increaseMaxSpeedUpgradeLevel;
                    startUpgradeAnimation(highlightMaxSpeed);
                    break;
                case "acceleration":
                    if (currentCar.carData.accelerationUpgradeLevel>=currentCar.carData.accelerationMaxUpgrades)
                    {
                        return;
                    }
                    upgradePrice=currentCar.carData.upgradeAccelerationPrice;
                    deleg=currentCar.carData.increaseAccelerationUpgradeLevel;
                    startUpgradeAnimation(highlightAcceleration);
                    break;
                case "handling":
                    if (currentCar.carData.handlingUpgradeLevel>=currentCar.carData.handlingMaxUpgrades)
                    {
                        return;
                    }
                    upgradePrice=currentCar.carData.upgradeHandlingPrice;
                    deleg=currentCar.carData.increaseHandlingUpgradeLevel;
                    startUpgradeAnimation(highlightHandling);
                    break;
                case "braking":
                    if (currentCar.carData.brakingUpgradeLevel>=currentCar.carData.brakingMaxUpgrades)
                    {
                        return;
                    }
                    upgradePrice=currentCar.carData.upgradeBrakingPrice;
                    deleg=currentCar.carData.increaseBrakingUpgradeLevel;
                    startUpgradeAnimation(highlightBraking);
                    break;
                default:    //nitro
                    if (currentCar.carData.nitroUpgradeLevel>=currentCar.carData.nitroMaxUpgrades)
                    {
                        return;
                    }
                    upgradePrice=currentCar.carData.upgradeNitroPrice;
                    deleg=currentCar.carData.increaseNitroUpgradeLevel;
                    startUpgradeAnimation(highlightNitro);
                    break;
        }
        // The coins are removed before the level increases. The bars and price labels are then
        // redrawn, because the next level can have a different price or be maxed out.
        if (DataController.instance.coins>=upgradePrice)
        {
            DataController.instance.removeCoins(upgradePrice,DataController.CoinTransactionType.CARUPGRADE);
            deleg();
            updateCarStats();
            updateCarUpgrades();
            MenuSoundController.instance.playFromPool(AudioType.UI_PURCHASE);
        }
        else
        {
            
            // Passes the shortfall, so a large gap sends the player to the paid tab of the store.
            this.displayInsufficentCreditsForUpgradeMessage(upgradePrice-DataController.instance.coins);
        }
    }
    /// <summary>
    /// Shows the not-enough-coins popup for upgrades. Yes opens the store, switching to the paid
    /// tab when at least 20000 coins are missing; No only closes.
    /// </summary>
    private void displayInsufficentCreditsForUpgradeMessage(int coinsNeeded)
    {
        PopupController.display(ScriptLocalization.warning,ScriptLocalization.notenoughcoinsforupgrade);
        PopupController.addButton(ScriptLocalization.no,null,PopupButtonColor.GRAY);
        PopupController.addButton(ScriptLocalization.yes,()=>{
            StoreController.instance.display();
            if (coinsNeeded>=20000)
            {
                StoreController.instance.tabPaidClicked();
            }
        },PopupButtonColor.YELLOW);
    }
    #endregion
    /// <summary>
    /// Redraws the five upgrade price rows. A maxed stat hides its coin icon and percent and shows
    /// the grey "max reached" text. Any other stat shows its next price in gold with N0 grouping.
    /// </summary>
    private void updateCarUpgrades()
    {
        //maxSpeed
        if (currentCar.carData.maxSpeedUpgradeLevel>=currentCar.carData.maxSpeedMaxUpgrades)
        {
            upgradeMaxSpeedCoinSprite.SetActive(false);
            upgradeMaxSpeedPercent.SetActive(false);
            upgradeMaxSpeedCoinLabel.text=ScriptLocalization.maxreached;
            upgradeMaxSpeedCoinLabel.color=new Color(0.54f,0.54f,0.54f);
        }
        else{
            upgradeMaxSpeedCoinSprite.SetActive(true);
            upgradeMaxSpeedPercent.SetActive(true);
            upgradeMaxSpeedCoinLabel.text=currentCar.carData.upgradeMaxSpeedPrice.ToString("N0");
            upgradeMaxSpeedCoinLabel.color=new Color(1f,0.76f,0f);
        }
        //acceleration
        if (currentCar.carData.accelerationUpgradeLevel>=currentCar.carData.accelerationMaxUpgrades)
        {
            upgradeAccelerationCoinSprite.SetActive(false);
            upgradeAccelerationPercent.SetActive(false);
            upgradeAccelerationCoinLabel.text=ScriptLocalization.maxreached;
            upgradeAccelerationCoinLabel.color=new Color(0.54f,0.54f,0.54f);
        }
        else{
            upgradeAccelerationCoinSprite.SetActive(true);
            upgradeAccelerationPercent.SetActive(true);
            upgradeAccelerationCoinLabel.text=currentCar.carData.upgradeAccelerationPrice.ToString("N0");
            upgradeAccelerationCoinLabel.color=new Color(1f,0.76f,0f);
        }
        //handling
        if (currentCar.carData.handlingUpgradeLevel>=currentCar.carData.handlingMaxUpgrades)
        {
            upgradeHandlingCoinSprite.SetActive(false);
            upgradeHandlingPercent.SetActive(false);
            upgradeHandlingCoinLabel.text=ScriptLocalization.maxreached;
            upgradeHandlingCoinLabel.color=new Color(0.54f,0.54f,0.54f);
        }
        else{
            upgradeHandlingCoinSprite.SetActive(true);
            upgradeHandlingPercent.SetActive(true);
            upgradeHandlingCoinLabel.text=currentCar.carData.upgradeHandlingPrice.ToString("N0");
            upgradeHandlingCoinLabel.color=new Color(1f,0.76f,0f);
        }
        //braking
        if (currentCar.carData.brakingUpgradeLevel>=currentCar.carData.brakingMaxUpgrades)
        {
            upgradeBrakingCoinSprite.SetActive(false);
            upgradeBrakingPercent.SetActive(false);
            upgradeBrakingCoinLabel.text=ScriptLocalization.maxreached;
            upgradeBrakingCoinLabel.color=new Color(0.54f,0.54f,0.54f);
        }
        else{
            upgradeBrakingCoinSprite.SetActive(true);
            upgradeBrakingPercent.SetActive(true);
            upgradeBrakingCoinLabel.text=currentCar.carData.upgradeBrakingPrice.ToString("N0");
            upgradeBrakingCoinLabel.color=new Color(1f,0.76f,0f);
        }
        //nitro
        if (currentCar.carData.nitroUpgradeLevel>=currentCar.carData.nitroMaxUpgrades)
        {
            upgradeNitroCoinSprite.SetActive(false);
            upgradeNitroPercent.SetActive(false);
            upgradeNitroCoinLabel.text=ScriptLocalization.maxreached;
            upgradeNitroCoinLabel.color=new Color(0.54f,0.54f,0.54f);
        }
        else{
            upgradeNitroCoinSprite.SetActive(true);
            upgradeNitroPercent.SetActive(true);
            upgradeNitroCoinLabel.text=currentCar.carData.upgradeNitroPrice.ToString("N0");
            upgradeNitroCoinLabel.color=new Color(1f,0.76f,0f);
        }
    }
    /// <summary>
    /// Builds the colour picker once per car. If the container already has children, it returns at
    /// once. Entries are removed in displaySelectedCar, so switching cars rebuilds the list the
    /// next time the tab opens.
    /// </summary>
    private void updateCarColors()
    {
        if (colorsTab.container.transform.childCount>0){
            return;
        }
        // Indexes are assigned to every colour before any button is made. The index is what
        // buttonNextClicked sends and what analytics logs.
        for (int i=0;i<currentCar.carData.availableColors.Length;i++)
        {
            CarColor col=currentCar.carData.availableColors[i];
            col.index=i;
        }
        for (int i=0;i<currentCar.carData.availableColors.Length;i++)
        {
            CarColor color=currentCar.carData.availableColors[i];
            color.index=i;
            GameObject go=Utilities.AddChild(colorsTab.container,carColorPrefab);
            // The color variable is declared inside the loop body, so each lambda captures its own
            // item and every button reports the colour it was built for.
            go.GetComponent<Button>().onClick.AddListener(()=>{this.buttonColorClicked(color);});
            color.relatedGameObject=go;
            Image image=go.GetComponent<Image>();
            image.color=color.color;
            if (color.price>0 && !DataController.instance.isGarageItemPurchased(currentCar.model,color))
            {
                // The purchase badge marks paid colours the player does not own. buttonBuyClicked
                // hides it again after a purchase.
                go.transform.FindChild("purchase").gameObject.SetActive(true);
            }
            // Stores the marker image on the item so setCarColor can switch its sprite.
            color.isselected=go.transform.FindChild("isselected").GetComponent<Image>();
        }
    }
    /// <summary>
    /// Builds the tire list under the tab container's first child the same way colours are built,
    /// once per car. Each button is tinted with the tire's colour value.
    /// </summary>
    private void updateCarTires()
    {
        Transform tireChild=tiresTab.container.transform.GetChild(0);
        if (tireChild.childCount>0){
            return;
        }
        for (int i=0;i<currentCar.carData.availableTires.Length;i++)
        {
            CarTire tire=currentCar.carData.availableTires[i];
            tire.index=i;
        }
        for (int i=0;i<currentCar.carData.availableTires.Length;i++)
        {
            CarTire tire=currentCar.carData.availableTires[i];
            tire.index=i;
            GameObject go=Utilities.AddChild(tireChild.gameObject,carColorPrefab);
            go.GetComponent<Button>().onClick.AddListener(()=>{this.buttonTireClicked(tire);});
            tire.relatedGameObject=go;
            Image image=go.GetComponent<Image>();
            image.color=tire.color;
            if (tire.price>0 && !DataController.instance.isGarageItemPurchased(currentCar.model,tire))
            {
                go.transform.FindChild("purchase").gameObject.SetActive(true);
            }
            tire.isselected=go.transform.FindChild("isselected").GetComponent<Image>();
        }
    }
    /// <summary>
    /// Builds the decal list under the tab container's first child. Each button shows a texture
    /// loaded from Resources at "Decals/&lt;folder&gt;/icon".
    /// </summary>
    private void updateCarDecals()
    {
        Transform decalChild=decalsTab.container.transform.GetChild(0);
        if (decalChild.childCount>0){
            return;
        }
        for (int i=0;i<currentCar.carData.availableDecals.Length;i++)
        {
            CarDecal decal=currentCar.carData.availableDecals[i];
            decal.index=i;
        }
        for (int i=0;i<currentCar.carData.availableDecals.Length;i++)
        {

            CarDecal decal=currentCar.carData.availableDecals[i];
            decal.index=i;
            GameObject go=Utilities.AddChild(decalChild.gameObject,carDecalPrefab);
            go.GetComponent<Button>().onClick.AddListener(()=>{buttonDecalClicked(decal);});
            decal.relatedGameObject=go;
            RawImage image=go.GetComponent<RawImage>();
            image.texture=(Resources.Load("Decals/"+decal.folder+"/icon") as Texture2D);
            if (decal.price>0 && !DataController.instance.isGarageItemPurchased(currentCar.model,decal))
            {
                go.transform.FindChild("purchase").gameObject.SetActive(true);
            }
            decal.isselected=go.transform.FindChild("isselected").GetComponent<Image>();
        }
    }
    /// <summary>
    /// Bars are scaled against the top values in Constants: speed 400, acceleration 100, handling
    /// and braking 250, nitro 8. For example, a maxSpeed of 200 fills half the bar. The upgrade bars use the
    /// same scale, so their extra length shows the gain.
    /// </summary>
    private void updateCarStats()
    {
        barMaxSpeed.anchorMax=new Vector2(currentCar.carData.maxSpeed/Constants.topMaxSpeed,1);
        barAcceleration.anchorMax=new Vector2(currentCar.carData.acceleration/Constants.topAcceleration,1);
        barHandling.anchorMax=new Vector2(currentCar.carData.handling/Constants.topHandling,1);
        barBraking.anchorMax=new Vector2(currentCar.carData.braking/Constants.topBraking,1);
        barNitro.anchorMax=new Vector2(currentCar.carData.nitro/Constants.topNitro,1);

        //uprgrades
        barMaxSpeedUpgrade.anchorMax=new Vector2(currentCar.carData.upgradedMaxSpeed/Constants.topMaxSpeed,1);
        barAccelerationUpgrade.anchorMax=new Vector2(currentCar.carData.upgradedAcceleration/Constants.topAcceleration,1);
        barHandlingUpgrade.anchorMax=new Vector2(currentCar.carData.upgradedHandling/Constants.topHandling,1);
        barBrakingUpgrade.anchorMax=new Vector2(currentCar.carData.upgradedBraking/Constants.topBraking,1);
        barNitroUpgrade.anchorMax=new Vector2(currentCar.carData.upgradedNitro/Constants.topNitro,1);
    }

    void Update(){
    }
    //menu callbacks
    public void display()
    {

        MenuController.menuState=MenuState.CARSELECT;
        SharedMenusController.instance.signInActive=false;
        SharedMenusController.instance.levelActive=false;
        containerGO.SetActive(true);
        nextCarGO.SetActive(true);
        previousCarGO.SetActive(true);
        if (!currentCar.carData.isPurchased)
        {
            activatePurchaseBar(currentCar);
        }
        shareIconGO.SetActive(true);
        checkHighlights();
        Analytics.LogScreen("Car Selection");
    }
    /// <summary>
    /// Shows the car-share highlight from the second launch on, at most once per 60 days. 86400*60
    /// is 5,184,000 seconds, and the timestamp is saved before showing so the window restarts.
    /// </summary>
    private void checkHighlights()
    {

        //car share highlight
        if (DataController.instance.launchCount>1 && DataController.instance.featureUsageShareCar<Utilities.currentTimestamp-86400*60)
        {
            DataController.instance.featureUsageShareCar=Utilities.currentTimestamp;
            HighlightController.show(shareIcon,50,ScriptLocalization.featureCarShareTitle,ScriptLocalization.featureCarShareDescription);
        }
    }
    /// <summary>
    /// Hides the garage. The container is turned off first, so the tab closes in deactivateAllTabs
    /// do not raise bottomMenuExpanded(false). disablePurchaseBar also puts back the owned fallback
    /// of any previewed item.
    /// </summary>
    public void hide()
    {
        containerGO.SetActive(false);
        deactivateAllTabs();
        disablePurchaseBar();
        nextCarGO.SetActive(false);
        previousCarGO.SetActive(false);
    }
    #region tabs
    /// <summary>
    /// Coroutine that opens a tab. Everything up to the yield runs inside the StartCoroutine call,
    /// and the single yield only lets it finish on the next frame. The picker list for the tab type
    /// is built lazily here.
    /// </summary>
    public IEnumerator openTab(GarageTab tab)
    {
        if (bottomMenuExpanded!=null){
            bottomMenuExpanded(true);
        }
        switch (tab.type)
        {
            case GarageTabType.Color:
                updateCarColors();
                break;
            case GarageTabType.Decal:
                updateCarDecals();
                // The decal and tire lists are scrolled to the same fixed content position each
                // time they open.
                decalDragScrollView.content.anchoredPosition=new Vector2(1500,-51);
                break;
            case GarageTabType.Tires:
                updateCarTires();
                // The tire tab also switches the garage camera to its TIRE view.
                GarageCameraController.instance.setCameraType(CameraType.TIRE);
                tireDragScrollView.content.anchoredPosition=new Vector2(1500,-51);
                break;
        }
        tab.container.SetActive(true);
        tab.highlight.SetActive(true);
        pickerBGGO.SetActive(true);
        tab.icon.color=selectedTabColor;
        yield return false;

    }
    /// <summary>
    /// Closes a tab only if its container is showing. This lets deactivateAllTabs call it for every
    /// tab while only the open ones change state and raise the event.
    /// </summary>
    public void closeTab(GarageTab tab)
    {
        if (!tab.container.activeSelf){
            return;
        }
        tab.container.SetActive(false);
        tab.highlight.SetActive(false);
        pickerBGGO.SetActive(false);
        tab.icon.color=normalTabColor;
        if (containerGO.activeSelf && bottomMenuExpanded!=null){
            bottomMenuExpanded(false);
        }
    }
    /// <summary>
    /// Toggles the clicked tab. An open tab closes. Otherwise every tab is closed first so only one
    /// is ever open, then the clicked one opens.
    /// </summary>
    public void tabClicked(GameObject go)
    {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        GarageTab tab=getTabByGameobject(go);
        if (tab.container.activeSelf)
        {
            closeTab(tab);
        }
        else
        {
            deactivateAllTabs();
            StartCoroutine(openTab(tab));
        }
    }
    #endregion
    #region helper functions
    /// <summary>
    /// Maps a tab button object to its GarageTab by reference comparison. Returns null for any
    /// other object.
    /// </summary>
    public GarageTab getTabByGameobject(GameObject go)
    {
        if(colorsTab.button==go)
        {
            return colorsTab;
        }
        if(decalsTab.button==go)
        {
            return decalsTab;
        }
        if(upgradesTab.button==go)
        {
            return upgradesTab;
        }
        if(tiresTab.button==go)
        {
            return tiresTab;
        }
        return null;
    }
    /// <summary>
    /// Closes all four tabs. Those already closed return early in closeTab.
    /// </summary>
    public void deactivateAllTabs()
    {
        closeTab(colorsTab);
        closeTab(decalsTab);
        closeTab(upgradesTab);
        closeTab(tiresTab);
    }
    #endregion
    
}
