/*
 * Shop slot for a timed chest that moves through the states CLOSE, WAITING, OPENABLE and EMPTY.
 * setElement copies the server chest record and its content into fields and picks a localization
 * key for the name from the type. UpdateTimer shows or hides the background, image, progress bar,
 * info text, price group and buttons to match the state. In WAITING it also fills the bar from the
 * time since openedTime and shows the time left and a hard-currency skip price. Update only
 * advances the clock behind the bar's colour pulse, so the display changes only when UpdateTimer
 * is called. Accelerate and BeginTimer only ask ShopMenuManager to rebuild the shop.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PrefabShopChest : PrefabShopItem
{
    /// <summary>
    /// References to the slot's child UI elements, assigned in the Inspector through the
    /// serializable struct.
    /// </summary>
    public PrefabComponents components;
    [Serializable]
    public struct PrefabComponents
    {
        public Image backgroundChest;
        public Image imageChest;
        public Image progressBar;
        public GameObject progressBarGroup;
        public GameObject hardCurrencyGroup;
        public Text hardCurrencyPrice;

        public Text infoText;
        public GameObject btnOpen;
        public GameObject btnCollect;

        public GameObject btnSkip;
    }

    [Serializable]
    public struct ColorPulse
    {
        public Color firstProgressBarColor;
        public Color secondProgressBarColor;
        public float pulseFrequency;
    } 
    
    public ColorPulse colorPulse;

    /// <summary>
    /// Seconds summed from Time.deltaTime and never reset; this value only feeds the sine of the
    /// colour pulse.
    /// </summary>
    private float timeSinceStart = 0;
    
    /// <summary>
    /// Cast from the record's integer state in setElement: 0 is CLOSE, 1 WAITING, 2 OPENABLE and 3
    /// EMPTY. Any other number matches no branch in UpdateTimer, so the display is left unchanged.
    /// </summary>
    public State state;
    
    public enum State
    {
        CLOSE,
        WAITING,
        OPENABLE,
        EMPTY
    }

    public Type type;

    /// <summary>
    /// These numbers match the integer type of ShopChest.
    /// </summary>
    public enum Type
    {
        TRAVELER = 6,
        ADVENTURER = 7,
        EXPLORER =8
    }
    
    public int idShopChest;
    public DateTime openedTime;
    /// <summary>
    /// Waiting time in hours, copied from the content; UpdateTimer and UpdateHardCurrency multiply
    /// it by 3600 to get seconds.
    /// </summary>
    public float hourToUnlock;
    public int shopChestLocation;
    public ShopChestContent content;
    public ShopChest chestInfo;

    public void setElement(ShopChest shopChestData, ShopChestContent pContent)
    {
        chestInfo = shopChestData;
        idShopChest = shopChestData.idShopChest;
        shopChestLocation = shopChestData.shopLocation;
        content = pContent;
        state = (State)(shopChestData.state);
        type = (Type) shopChestData.type;
        hourToUnlock = content.hourToUnlock;
        openedTime = shopChestData.openedTime;
        // There is no default case, so a type outside 6 to 8 keeps the previous elementName.
        switch (type)
        {
            case Type.TRAVELER:
                elementName = "LABEL_CHEST_TRAVELER";
                break;
            case Type.ADVENTURER:
                elementName = "LABEL_CHEST_ADVENTURER";
                break;
            case Type.EXPLORER:
                elementName = "LABEL_CHEST_EXPLORER";
                break;
            
        }
    }

    public void Accelerate()
    {
        // Does no chest work itself; it only triggers a shop rebuild.
        ShopMenuManager.instance.RebuildShop(true);
    }

    public void OpenChest()
    {
    }

    public void BeginTimer()
    {
        
        ShopMenuManager.instance.RebuildShop(true);
    }

    void Update()
    {
        timeSinceStart += Time.deltaTime;
    }

    public void UpdateTimer()
    {
        // EMPTY hides every part of the slot and returns. UpdateHardCurrency(false) already hides
        // the price group that is hidden again below.
        if (state == State.EMPTY)
        {
            UpdateHardCurrency(false);
            components.backgroundChest.gameObject.SetActive(false);
            components.progressBarGroup.SetActive(false);
            components.infoText.gameObject.SetActive(false);
            components.imageChest.gameObject.SetActive(false);
            components.hardCurrencyGroup.SetActive(false);
            components.btnCollect.SetActive(false);
            components.btnOpen.SetActive(false);
            return;
        }
        else if (state == State.WAITING)
        {
            // Seconds since openedTime, measured with local DateTime.Now. For example,
            // hourToUnlock 3 gives a slot time of 10800 s, and 5400 s elapsed fills the bar to
            // 0.5.
            float timeElapsed = (float)((DateTime.Now) - openedTime).TotalSeconds;
            // The int cast drops any fraction of a second before the value is stored as a float;
            // for example, 1.5 h gives 5400.
            float slottime = (int)(hourToUnlock * 3600);
            components.backgroundChest.gameObject.SetActive(true);
            components.imageChest.sprite = Resources.Load<Sprite>(string.Concat("Ui/shop/", content.name));
            components.imageChest.gameObject.SetActive(true);
            components.progressBarGroup.SetActive(true);

            components.btnCollect.SetActive(false);
            components.btnOpen.SetActive(false);
            // Unity clamps Image.fillAmount to 0..1, so the bar stays full once the time has
            // passed.
            components.progressBar.fillAmount = timeElapsed / slottime;

            // 0.5 + sin × 0.5 maps the sine into 0..1 for Lerp, and pulseFrequency is in radians
            // per second. For example, a frequency of π gives one full colour cycle every 2
            // seconds.
            components.progressBar.color = Color.Lerp(colorPulse.firstProgressBarColor, colorPulse.secondProgressBarColor, 0.5f + Mathf.Sin(timeSinceStart * colorPulse.pulseFrequency) * 0.5f);
            
            // Once no time is left, the info text and price keep their last written values; the
            // state is not changed here.
            if (slottime - timeElapsed > 0)
            {
                components.infoText.text =
                    ShopMenuManager.instance.ConvertTime(slottime - timeElapsed);
                UpdateHardCurrency();
            }
        }
        else if (state == State.CLOSE)
        {
            // CLOSE shows the chest with only the open button.
            UpdateHardCurrency(false);
            components.backgroundChest.gameObject.SetActive(true);
            components.hardCurrencyGroup.SetActive(false);
            components.progressBarGroup.SetActive(false);
            components.infoText.gameObject.SetActive(false);
            components.btnCollect.SetActive(false);
            components.btnOpen.SetActive(true);
            components.imageChest.sprite = Resources.Load<Sprite>(string.Concat("Ui/shop/", content.name));
            components.imageChest.gameObject.SetActive(true);
        }
        else if (state == State.OPENABLE)
        {
            // OPENABLE shows the chest with only the collect button.
            UpdateHardCurrency(false);

            components.backgroundChest.gameObject.SetActive(true);
            components.hardCurrencyGroup.SetActive(false);
            components.progressBarGroup.SetActive(false);
            components.infoText.gameObject.SetActive(false);
            components.btnCollect.SetActive(true);
            components.btnOpen.SetActive(false);
            components.imageChest.sprite = Resources.Load<Sprite>(string.Concat("Ui/shop/", content.name));

            components.imageChest.gameObject.SetActive(true);

        }
    }

    /// <summary>
    /// The skip price is one hard-currency unit per started 600 s left, rounded up. For example,
    /// 3600 s left gives 6 and 3601 s gives 7. When active is false, the method only hides the
    /// price group.
    /// </summary>
    private void UpdateHardCurrency(bool active = true)
    {
        if (active)
        {
            int timeElapsed = (int)((DateTime.Now) - openedTime).TotalSeconds;
            int slottime = (int)(hourToUnlock * 3600);
            components.hardCurrencyPrice.text =
                DisplayTools.ConvertNumberFormat(Mathf.CeilToInt((slottime - timeElapsed)/600f));
        }
        
        components.hardCurrencyGroup.SetActive(active);
    }
}
