/*
 * Builds the settings list and keeps each toggle in PlayerPrefs as 1 for on and -1 for off. Awake
 * stores missing toggle values as off, makes one prefab row per toggle plus a restore-purchases
 * row, and picks each row's sprites from the stored value. A click flips the sign through
 * ToggleSetting, re-skins the row found by its position in _settingsButtons, and then passes the
 * new value to audio or replay recording. OnEnable refreshes the version and player id texts each
 * time the menu is shown, and the info button shows or hides them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SettingsMenu : MenuScreenBase {
    /// <summary>
    /// One row's data: the PlayerPrefs key, the localization key for its label, and the stored
    /// value read when Awake builds the list.
    /// </summary>
    private struct SettingsOption {
        public string PLAYER_PREFS_KEY;
        public string LOCALIZED_KEY;
        public int SETTING_VALUE;

        public SettingsOption(string key, string localizedKey, int defaultValue) {
            this.PLAYER_PREFS_KEY = key;
            this.LOCALIZED_KEY = localizedKey;
            this.SETTING_VALUE = defaultValue;
        }
    }

    public RectTransform scrollViewContent;
    public GameObject settingItemPrefab;
    public GameObject versionText;
    public GameObject playfabIDText;

    [SerializeField]
    private Sprite _enabledUP;

    [SerializeField]
    private Sprite _enabledDown;

    [SerializeField]
    private Sprite _restoreUp;

    [SerializeField]
    private Sprite _restoreDown;

    [SerializeField]
    private Sprite _disabledUp;

    [SerializeField]
    private Sprite _disabledDown;

    private bool _showingInfoTexts;

    private List<GameObject> _settingsButtons = new List<GameObject>();

    protected override void Awake() {
        base.Awake();

        // A setting never stored reads 0, which ToggleSetting cannot flip; it is stored as off,
        // the state the game already gives it.
        foreach (string key in new[] { "MusicEnabled", "SoundFXEnabled", "EveryplayEnabled" }) {
            if (PlayerPrefs.GetInt(key) == 0) {
                this.SetDefaultToggleValue(key, -1);
            }
        }

        // These values are read after the defaults above, so a key that held 0 now gives -1 and
        // its row starts with the disabled sprites.
        var settingOptions = new List<SettingsOption>(4);
        settingOptions.Add(new SettingsOption("MusicEnabled", "music", PlayerPrefs.GetInt("MusicEnabled")));
        settingOptions.Add(new SettingsOption("SoundFXEnabled", "sounds", PlayerPrefs.GetInt("SoundFXEnabled")));
        settingOptions.Add(new SettingsOption("EveryplayEnabled", "replays", PlayerPrefs.GetInt("EveryplayEnabled")));

        // The loop index is both the button id and the row's position in _settingsButtons, so ids
        // 0 to 2 match OnButtonClick's cases and ToggleSetting's lookup.
        for (int i = 0; i < settingOptions.Count; i++) {
            if (settingOptions[i].SETTING_VALUE == 1) {
                this.MakeButton(i, settingOptions[i].LOCALIZED_KEY, this._enabledUP, this._enabledDown);
            } else {
                this.MakeButton(i, settingOptions[i].LOCALIZED_KEY, this._disabledUp, this._disabledDown);
            }
        }

        // Restoring purchases is a button, not a toggle, so its place in the list does not matter.
        this.MakeButton(4, "restore_purchases", this._restoreUp, this._restoreDown);
    }

    protected override void OnEnable() {
        base.OnEnable();

        this.versionText.GetComponent<Text>().text = "v " + CurrentBundleVersion.version;
        this.playfabIDText.GetComponent<Text>().text = "id: " + SingletonBase<GameManager>.Instance.PlayerData.playfabID;
    }

    public override void DidEnterMenu() {
        base.DidEnterMenu();

        AnalyticsController.Event("Enter Settings", new[] { "Menu" }, null);
    }

    /// <summary>
    /// Instantiates a row, records it in _settingsButtons in call order, skins it, wires its click
    /// to OnButtonClick with the given id, and sets its localized label and font.
    /// </summary>
    private void MakeButton(int buttonID, string description, Sprite normalSprite, Sprite pressedSprite) {
        var btnObj = GameObject.Instantiate(this.settingItemPrefab);

        this._settingsButtons.Add(btnObj);

        this.SetButtonSprites(btnObj, normalSprite, pressedSprite);

        var btn = btnObj.transform.FindChild("Button").GetComponent<Button>();
        // buttonID is a parameter, so each row's closure keeps its own id.
        btn.onClick.AddListener(() => { this.OnButtonClick(buttonID); });

        // set title
        btnObj.transform.FindChild("Text").GetComponent<Text>().text = SingletonBase<LocalizationManager>.Instance.GetString(description);
        btnObj.transform.FindChild("Text").GetComponent<Text>().font = SingletonBase<LocalizationManager>.Instance.GetCurrentFontFamily();

        // With worldPositionStays false, the row keeps the prefab's local layout inside the scroll
        // content.
        btnObj.GetComponent<RectTransform>().SetParent(this.scrollViewContent, false);
    }

    /// <summary>
    /// The Button only gets the pressed sprite, and the resting look comes from the child named
    /// Image, so both must be set for a row to change state.
    /// </summary>
    private void SetButtonSprites(GameObject btnObj, Sprite normalSprite, Sprite pressedSprite) {
        var btn = btnObj.transform.FindChild("Button").GetComponent<Button>();
        // spriteState is a struct, so it is copied, changed and written back; changing the copy
        // alone would not reach the Button.
        var spriteState = btn.spriteState;
        spriteState.pressedSprite = pressedSprite;
        btn.spriteState = spriteState;
        btn.transform.FindChild("Image").GetComponent<Image>().sprite = normalSprite;
    }

    /// <summary>
    /// The button id selects both the PlayerPrefs key and the side effect; id 3 has no row made in
    /// Awake.
    /// </summary>
    public void OnButtonClick(int buttonID) {
        Debug.Log("Clicked " + buttonID);

        switch (buttonID) {
            case 0:
                this.ToggleSetting("MusicEnabled", buttonID);
                // The value is read back after the toggle, so the audio call follows the new
                // state: 1 unmutes and -1 mutes.
                var musicEnabled = PlayerPrefs.GetInt("MusicEnabled");
                if (musicEnabled == 1) {
                    SingletonBase<AudioManager>.Instance.UnMuteMusic();
                } else {
                    SingletonBase<AudioManager>.Instance.MuteMusic();
                }

                break;
            case 1:
                this.ToggleSetting("SoundFXEnabled", buttonID);
                var soundFxEnabled = PlayerPrefs.GetInt("SoundFXEnabled");
                if (soundFxEnabled == 1) {
                    SingletonBase<AudioManager>.Instance.UnMuteFX();
                } else {
                    SingletonBase<AudioManager>.Instance.MuteFX();
                }

                break;
            case 2:
                this.ToggleSetting("EveryplayEnabled", buttonID);
                this._gman.EveryplayManager.IsEnabled = PlayerPrefs.GetInt("EveryplayEnabled") == 1;
                break;
            case 3:
                this.ToggleSetting("RandomObjectsEnabled", buttonID);
                break;
            case 4:
                // Restore has no stored state and no sprite change; it only hands off to the
                // purchase manager.
                this._gman.IAPManager.RestoreTransactions();
                break;
            default:
                break;
        }
    }

    private void SetDefaultToggleValue(string key, int defaultValue) {
        PlayerPrefs.SetInt(key, defaultValue);
    }

    /// <summary>
    /// Flips a stored toggle by negating it, so 1 becomes -1 and -1 becomes 1. A stored 0 would
    /// stay 0, which is why Awake writes -1 first. The row is looked up by buttonID as an index, so
    /// the id must equal the row's creation position.
    /// </summary>
    private void ToggleSetting(string key, int buttonID) {
        // get and cache bool setting value
        var settingValue = PlayerPrefs.GetInt(key);

        // switch the setting
        settingValue *= -1;
        PlayerPrefs.SetInt(key, settingValue);

        // switch the sprite on the button
        if (settingValue == 1) {
            // Any value other than 1 gets the disabled sprites.
            this.SetButtonSprites(this._settingsButtons[buttonID], this._enabledUP, this._enabledDown);
        } else {
            this.SetButtonSprites(this._settingsButtons[buttonID], this._disabledUp, this._disabledDown);
        }
    }

    /// <summary>
    /// The flag starts false, so the first click shows the texts whatever their active state in the
    /// scene.
    /// </summary>
    public void OnClickInfoButton() {
        if (this._showingInfoTexts) {
            this.versionText.SetActive(false);
            this.playfabIDText.SetActive(false);
            this._showingInfoTexts = false;
        } else {
            this.versionText.SetActive(true);
            this.playfabIDText.SetActive(true);
            this._showingInfoTexts = true;
        }
    }
}
