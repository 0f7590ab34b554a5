/*
 * Shows the player's statistics as a scrolling list and can render them into a PNG image.
 * GetStatisticValues is the single source of rows: it turns PlayerData counts into localized title
 * and value pairs, pads them to an even count and stores that count in entriesCount. Awake builds
 * one scroll tile per row, and OnEnable rewrites each tile's value text from a fresh call, leaving
 * the titles as first set. ScreenShotRoutine builds a separate two-column canvas with a header and
 * footer away from the scene, renders it with its own camera, encodes it, optionally writes it to
 * disk, and then destroys everything it made.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System.IO;

public class StatisticsMenu : MenuScreenBase {
    /// <summary>
    /// One displayed row: a localized title and its preformatted value text. An empty pair is used
    /// as padding.
    /// </summary>
    private struct StatisticsMenuEntry {
        public string FieldTitle;
        public string FieldValue;

        public StatisticsMenuEntry(string fieldTitle, string fieldValue) {
            this.FieldTitle = fieldTitle;
            this.FieldValue = fieldValue;
        }
    }

    /// <summary>
    /// Localization keys passed to GetString for the row titles; the displayed titles come from
    /// that lookup, not from these strings.
    /// </summary>
    private const string CARS_UNLOCKED = "cars_unlocked";
    private const string MISSIONS_COMPLETED = "missions_completed";
    private const string ARENAS_UNLOCKED = "arenas_unlocked";
    private const string KILLED_BY_METEOR = "killed_by_meteor";
    private const string HELMETS_UNLOCKED = "helmets_unlocked";
    private const string KILLED_BY_WATER = "killed_by_water";
    private const string PLAYED_SINGLE_PLAYER_MATCHES = "singleplayer_matches_played";
    private const string FLAWLESS_VICTORIES = "flawless_victories";
    private const string HEADSHOTS = "headshots";
    private const string MULTIPLAYER_MATCHES_PLAYED = "multiplayer_matches_played";
    private const string UNICORNS_KILLED = "unicorns_killed";
    private const string SINGLEPLAYER_MATCHES_WON = "singleplayer_matches_won";
    private const string TOTAL_PLAYTIME = "total_playtime";
    private const string KOTH_PLAYED = "koth_played";
    private const string FAVORITE_CAR = "favorite_car";
    private const string KOTH_AVERAGE_SCORE = "koth_average_score";
    private const string DEADLIEST_NEMESIS = "deadliest_nemesis";
    private const string HELMETS_SMASHED = "helmets_smashed";

    /// <summary>
    /// Row count including padding, set by each GetStatisticValues call that finds statistics;
    /// ScreenShotRoutine uses it for its row count and image height.
    /// </summary>
    private int entriesCount;
    /// <summary>
    /// Tiles made in Awake, indexed like the rows of GetStatisticValues so that later refreshes can
    /// write by position.
    /// </summary>
    private GameObject[] _scrollTileReferences;

    /// <summary>
    /// When true, the screenshot PNG is also written to disk.
    /// </summary>
    public bool saveScreenShot;

    public RectTransform contentGameObject;

    public GameObject scrollTilePrefab;
    public GameObject screenshotCamPrefab;
    public GameObject screenshotCanvasPrefab;

    public GameObject headerTilePrefab;
    public GameObject leftTilePrefab;
    public GameObject rightTilePrefab;
    public GameObject footerTilePrefab;
    public GameObject shareButton;

    protected override void Awake() {
        base.Awake();

        this.InstantiateScrollTiles();
    }

    protected override void Start() {
        base.Start();
    }

    protected override void OnEnable() {
        base.OnEnable();
        // The tiles are made once in Awake; each showing brings their values up to date.
        this.UpdateStatisticsValues();
    }

    public override void DidEnterMenu() {
        base.DidEnterMenu();

        AnalyticsController.Event("Enter Statistics", new[] { "Menu" }, null);
    }

    public void ShareButtonOnClick() {
        // do nothing
    }

    /// <summary>
    /// Builds the rows in a fixed order: three unlock rows, then match and mode counts, event
    /// counts, play time, and finally the favorite and nemesis cars. This order fixes each row's
    /// tile in the list and its column in the screenshot. With no statistics object it logs and
    /// returns an empty array, leaving entriesCount unchanged.
    /// </summary>
    private StatisticsMenuEntry[] GetStatisticValues() {
        var manager = LocalizationManager.Instance;
        var stats = this._gman.PlayerData.statistics;
        var statsList = new List<StatisticsMenuEntry>();

        if (stats != null) {
            var unlockedCarsCount = this._gman.PlayerData.openCarIds.Count;
            // The available total sums the cars unlockable by achievement, slot machine and
            // purchase; items with any other unlock route are not counted.
            var availableCarsCount = this._gman.GetAllUnlockableItems(Utils.ItemType.Car, Utils.UnlockedBy.Achievement).Count +
                                     this._gman.GetAllUnlockableItems(Utils.ItemType.Car, Utils.UnlockedBy.SlotMachine).Count +
                                     this._gman.GetAllUnlockableItems(Utils.ItemType.Car, Utils.UnlockedBy.IAP).Count;
            // Float division: 7 of 20 cars gives 35, shown as 35.0%. With no available items the
            // result is NaN or infinity rather than an exception.
            var carsPercentage = (((float)unlockedCarsCount / (float)availableCarsCount) * 100);
            Debug.Log("unlocked cars: " + unlockedCarsCount + " available cars: " + availableCarsCount + " percentage " + carsPercentage);

            var unlockedHelmetsCount = this._gman.PlayerData.openHelmetIds.Count;
            var availableHelmetsCount = this._gman.GetAllUnlockableItems(Utils.ItemType.Helmet, Utils.UnlockedBy.Achievement).Count +
                                        this._gman.GetAllUnlockableItems(Utils.ItemType.Helmet, Utils.UnlockedBy.SlotMachine).Count +
                                        this._gman.GetAllUnlockableItems(Utils.ItemType.Helmet, Utils.UnlockedBy.IAP).Count;
            var helmetsPercentage = (((float)unlockedHelmetsCount / (float)availableHelmetsCount) * 100);
            Debug.Log("unlocked helmets: " + unlockedHelmetsCount + " available helmets: " + availableHelmetsCount + " percentage " + helmetsPercentage);

            var unlockedLevelsCount = this._gman.PlayerData.openLevelIds.Count;
            var availableLevelsCount = this._gman.GetAllUnlockableItems(Utils.ItemType.Level, Utils.UnlockedBy.Achievement).Count +
                                       this._gman.GetAllUnlockableItems(Utils.ItemType.Level, Utils.UnlockedBy.SlotMachine).Count +
                                       this._gman.GetAllUnlockableItems(Utils.ItemType.Level, Utils.UnlockedBy.IAP).Count;
            var levelsPercentage = (((float)unlockedLevelsCount / (float)availableLevelsCount) * 100);
            Debug.Log("unlocked levels: " + unlockedLevelsCount + " available levels: " + availableLevelsCount + " percentage " + levelsPercentage);

            StringBuilder tileString = new StringBuilder();
            tileString.Append(unlockedCarsCount);
            tileString.Append("/");
            tileString.Append(availableCarsCount);
            tileString.Append("    ");
            // The finished value reads like "7/20    35.0%", and the 0.0 format keeps one decimal.
            tileString.Append(carsPercentage.ToString("0.0"));
            tileString.Append("%");
            statsList.Add(new StatisticsMenuEntry(manager.GetString(CARS_UNLOCKED), tileString.ToString()));

            tileString = new StringBuilder();
            tileString.Append(unlockedHelmetsCount);
            tileString.Append("/");
            tileString.Append(availableHelmetsCount);
            tileString.Append("    ");
            tileString.Append(helmetsPercentage.ToString("0.0"));
            tileString.Append("%");
            statsList.Add(new StatisticsMenuEntry(manager.GetString(HELMETS_UNLOCKED), tileString.ToString()));

            tileString = new StringBuilder();
            tileString.Append(unlockedLevelsCount);
            tileString.Append("/");
            tileString.Append(availableLevelsCount);
            tileString.Append("    ");
            tileString.Append(levelsPercentage.ToString("0.0"));
            tileString.Append("%");
            statsList.Add(new StatisticsMenuEntry(manager.GetString(ARENAS_UNLOCKED), tileString.ToString()));

            statsList.Add(new StatisticsMenuEntry(manager.GetString(PLAYED_SINGLE_PLAYER_MATCHES), stats.GamesPlayed1PScore.ToString()));
            statsList.Add(new StatisticsMenuEntry(manager.GetString(MULTIPLAYER_MATCHES_PLAYED), stats.GamesPlayed2PScore.ToString()));
            statsList.Add(new StatisticsMenuEntry(manager.GetString(SINGLEPLAYER_MATCHES_WON), stats.GamesWon1PScore.ToString()));
            statsList.Add(new StatisticsMenuEntry(manager.GetString(KOTH_PLAYED), stats.GamesPlayed1PKot.ToString()));
            // Averages and hours keep two decimals; the counters print as whole numbers.
            statsList.Add(new StatisticsMenuEntry(manager.GetString(KOTH_AVERAGE_SCORE), stats.KotAverageScore.ToString("0.00")));

            statsList.Add(new StatisticsMenuEntry(manager.GetString(HELMETS_SMASHED), stats.HelmetSmashed.ToString()));

            statsList.Add(new StatisticsMenuEntry(manager.GetString(MISSIONS_COMPLETED), stats.MissionCompleted.ToString()));
            statsList.Add(new StatisticsMenuEntry(manager.GetString(KILLED_BY_METEOR), stats.KilledByMeteor.ToString()));
            statsList.Add(new StatisticsMenuEntry(manager.GetString(KILLED_BY_WATER), stats.KilledByWater.ToString()));

            statsList.Add(new StatisticsMenuEntry(manager.GetString(FLAWLESS_VICTORIES), stats.FlawlessVictories.ToString()));
            statsList.Add(new StatisticsMenuEntry(manager.GetString(HEADSHOTS), stats.Headshots.ToString()));
            statsList.Add(new StatisticsMenuEntry(manager.GetString(UNICORNS_KILLED), stats.UnicornsKilled.ToString()));

            statsList.Add(new StatisticsMenuEntry(manager.GetString(TOTAL_PLAYTIME), stats.TotalPlayTimeHours.ToString("0.00")));

            // The favorite and nemesis results are themselves looked up as localization keys, so
            // the value shows a translated car name.
            statsList.Add(new StatisticsMenuEntry(manager.GetString(FAVORITE_CAR), manager.GetString(stats.FavoriteCar())));
            statsList.Add(new StatisticsMenuEntry(manager.GetString(DEADLIEST_NEMESIS), manager.GetString(stats.NemesisCar())));

            // Padding keeps the count even so the screenshot's left and right columns pair up; 17
            // rows would get a blank 18th.
            if ((statsList.Count % 2) != 0) {
                statsList.Add(new StatisticsMenuEntry(string.Empty, string.Empty));
            }

            this.entriesCount = statsList.Count;
        } else {
            Debug.Log("stats null");
        }

        return statsList.ToArray();
    }

    /// <summary>
    /// Creates the scroll tiles once. The content area is given 32 units per row, and each tile is
    /// placed 32 units below the previous one, starting half the span above the content's current
    /// position. With 18 rows the span is 576 and tile i sits at startPos.y + 288 - 32i.
    /// </summary>
    private void InstantiateScrollTiles() {
        // number of scroll tiles
        Debug.Log("instantiating scroll tiles");

        StatisticsMenuEntry[] _statsList = this.GetStatisticValues();
        this._scrollTileReferences = new GameObject[_statsList.Length];
        float scrollVertSpan = _statsList.Length * 32;
        this.contentGameObject.sizeDelta = new Vector2(this.contentGameObject.sizeDelta.x, scrollVertSpan);

        Vector2 startPos = this.contentGameObject.anchoredPosition;
        for (int i = 0; i < _statsList.Length; i++) {
            // instantiate
            var newField = Instantiate(this.scrollTilePrefab, new Vector3(0, 0, 0), Quaternion.identity);
            newField.GetComponent<RectTransform>().SetParent(this.contentGameObject);
            newField.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.5f, (startPos.y + (scrollVertSpan / 2)) - (i * 32));
            newField.transform.localScale = new Vector3(1, 1, 1);

            // save instance reference
            this._scrollTileReferences[i] = newField;

            // set individual field values;
            Text[] tileTexts = newField.GetComponentsInChildren<Text>();
            // In each tile the first Text found holds the value and the second holds the title;
            // UpdateStatisticsValues relies on the same order.
            tileTexts[0].text = _statsList[i].FieldValue;
            tileTexts[1].text = _statsList[i].FieldTitle;
            // change fonts
            tileTexts[0].font = LocalizationManager.Instance.GetCurrentFontFamily();
            tileTexts[1].font = LocalizationManager.Instance.GetCurrentFontFamily();
        }
    }

    /// <summary>
    /// Rewrites only the value text of the existing tiles. The loop runs over the tiles from Awake,
    /// so it expects at least that many rows from GetStatisticValues.
    /// </summary>
    private void UpdateStatisticsValues() {
        StatisticsMenuEntry[] statisticsList = this.GetStatisticValues();
        // set values
        for (int i = 0; i < this._scrollTileReferences.Length; i++) {
            Text[] tileTexts = this._scrollTileReferences[i].GetComponentsInChildren<Text>();
            tileTexts[0].text = statisticsList[i].FieldValue;
        }
    }

    /// <summary>
    /// Shows the notify popup with a fixed title and a message about the saved screenshot.
    /// </summary>
    private void ShowScreenshotCapturedPopup() {
        Popup savePhotoPopup = MenuHandlerScript.GetPopup(Utils.Popups.NotifyPopup);
        savePhotoPopup.Init("Snap!", "Screenshot Saved to Gallery!", string.Empty, string.Empty, string.Empty, null, default(Vector2), null, null, 1.5f);
        MenuHandlerScript.ShowPopup(savePhotoPopup, false);
    }

    /// <summary>
    /// Lays out the image on a separate canvas: a 109-unit header, one 36-unit row per pair of
    /// entries, and a 45-unit footer. With 18 entries there are 9 rows, so contentHeight is 324 and
    /// the image is 478 tall. The canvas pivot is set to its top center.
    /// </summary>
    private IEnumerator ScreenShotRoutine() {
        Debug.Log("screenshot routine");

        // setup vars
        float labelTileHeight = 36.0f;
        float footerTileHeight = 45.0f;
        float headerHeight = 109.0f;
        // instantiate each background label tile
        // number of columns is 2
        // number of remaining rows = _gman.statistics.count / 2
        var contentHeight = Mathf.Floor(((float)(this.entriesCount / 2)) * labelTileHeight);
        var imageHeight = contentHeight + headerHeight + footerTileHeight;
        StatisticsMenuEntry[] statisticValues = this.GetStatisticValues();
        Debug.Log("static values count: " + statisticValues.Length);

        // instantiate screenshot prefabs
        GameObject screenShotCamObj = Instantiate(this.screenshotCamPrefab, new Vector3(1000, 0, 0), Quaternion.identity);
        // The camera and canvas are created at x = 1000 so the captured view sits apart from the
        // normal scene.
        Camera screenShotCam = screenShotCamObj.GetComponent<Camera>();

        GameObject canvasObj = Instantiate(this.screenshotCanvasPrefab, new Vector3(1000, 0, 0), Quaternion.identity);
        Canvas canvasComponent = canvasObj.GetComponent<Canvas>();
        RectTransform canvasRTransform = canvasObj.GetComponent<RectTransform>();
        canvasRTransform.pivot = new Vector2(0.5f, 1);

        GameObject header = Instantiate(this.headerTilePrefab, new Vector3(1000, 0, 0), Quaternion.identity);
        header.GetComponent<RectTransform>().SetParent(canvasRTransform, false);
        // With a 478-tall image the header's y is 239, row i's is 130 - 36i and the footer's is
        // -194.
        header.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.5f, imageHeight / 2);

        List<GameObject> tilePrefabReferences = new List<GameObject>();

        StatisticsMenuEntry[] statiscticsValues = this.GetStatisticValues();

        // Row i takes entries 2i and 2i+1 for its left and right tiles, so entriesCount must be
        // even and no larger than the arrays; GetStatisticValues pads it to an even number.
        for (int i = 0; i < (this.entriesCount / 2); i++) {
            // insert left tile
            GameObject leftTile = Instantiate(this.leftTilePrefab, new Vector3(1000, 0, 0), Quaternion.identity);
            leftTile.GetComponent<RectTransform>().SetParent(canvasRTransform, false);
            leftTile.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.5f, imageHeight / 2 - headerHeight - (i * labelTileHeight));
            Text[] leftTiletexts = leftTile.GetComponentsInChildren<Text>();
            // Values come from one fetch and titles from the other; within this routine both are
            // built the same way.
            leftTiletexts[0].text = statiscticsValues[2 * i].FieldValue;
            leftTiletexts[1].text = statisticValues[2 * i].FieldTitle;
            tilePrefabReferences.Add(leftTile);

            Debug.Log("left tile value: " + leftTiletexts[0].text);
            Debug.Log("left tile title: " + leftTiletexts[1].text);

            // change fonts
            leftTiletexts[0].font = LocalizationManager.Instance.GetCurrentFontFamily();
            leftTiletexts[1].font = LocalizationManager.Instance.GetCurrentFontFamily();

            // insert right tile
            GameObject rightTile = Instantiate(this.rightTilePrefab, new Vector3(1000, 0, 0), Quaternion.identity);
            rightTile.GetComponent<RectTransform>().SetParent(canvasRTransform, false);
            rightTile.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.5f, imageHeight / 2 - headerHeight - (i * labelTileHeight));
            Text[] rightTileTexts = rightTile.GetComponentsInChildren<Text>();
            rightTileTexts[0].text = statiscticsValues[(2 * i) + 1].FieldValue;
            rightTileTexts[1].text = statisticValues[(2 * i) + 1].FieldTitle;
            tilePrefabReferences.Add(rightTile);

            Debug.Log("right tile value: " + rightTileTexts[0].text);
            Debug.Log("right tile title: " + rightTileTexts[1].text);

            // change fonts
            rightTileTexts[0].font = LocalizationManager.Instance.GetCurrentFontFamily();
            rightTileTexts[1].font = LocalizationManager.Instance.GetCurrentFontFamily();
        }

        // insert footer
        GameObject footer = Instantiate(this.footerTilePrefab, new Vector3(1000, 0, 0), Quaternion.identity);
        footer.GetComponent<RectTransform>().SetParent(canvasRTransform, false);
        footer.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.5f, imageHeight / 2 - headerHeight - contentHeight);

        // World-space mode with this camera makes the canvas render through the screenshot camera
        // instead of as a screen overlay.
        canvasComponent.renderMode = RenderMode.WorldSpace;
        canvasComponent.worldCamera = screenShotCam;

        // The image is 612 pixels wide and as tall as the layout, with the cast dropping any
        // fraction.
        Texture2D screenShot = new Texture2D(612, (int)imageHeight, TextureFormat.RGB24, false);
        RenderTexture rTex = new RenderTexture(612, (int)imageHeight, 0);
        screenShotCam.targetTexture = rTex;
        rTex.Create();
        // Render runs at once, before the popup is created, so the popup is not part of the
        // captured texture.
        screenShotCam.Render();

        this.ShowScreenshotCapturedPopup();

        // WaitForSeconds uses scaled time, so with a time scale of 0 the routine does not continue
        // past this point.
        yield return new WaitForSeconds(0.5f);

        // ReadPixels copies from the active render texture, so it must be set first and cleared
        // afterwards.
        RenderTexture.active = rTex;
        screenShot.ReadPixels(screenShotCam.pixelRect, 0, 0);
        screenShot.Apply();

        // Reset the active Render Texture
        RenderTexture.active = null;

        // encode it into bytes array
        byte[] bytes = screenShot.EncodeToPNG();

        // free up memory
        Destroy(screenShot);
        // Both textures are destroyed explicitly once the PNG bytes exist, so their memory is
        // released.
        Destroy(rTex);

        // save it as a png file
        if (this.saveScreenShot) {
            // The file goes in the parent folder of persistentDataPath and is named with the local
            // time down to the second, so captures made in different seconds get distinct names.
            File.WriteAllBytes(Application.persistentDataPath + "/../ScreenShot-" + System.DateTime.Now.ToString("dd-MM-yyyy-HH-mm-ss") + ".png", bytes);
        }

        // Everything built for the capture is destroyed, including each tile tracked in
        // tilePrefabReferences.
        Destroy(screenShotCamObj);
        Destroy(canvasObj);

        Destroy(header);
        for (int i = 0; i < tilePrefabReferences.Count; i++) {
            Destroy(tilePrefabReferences[i]);
        }

        Destroy(footer);
    }
}
