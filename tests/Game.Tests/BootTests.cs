/*
 * Checks start-up and saving against a fresh save folder per test: the first start writes a save
 * with the new-player defaults, a restart reads changed values back into a new GameManager, and a
 * file that isn't a save gives a new player. It also checks that coin changes feed the analytics
 * totals, that saved mute settings reach the audio mixer, how SingletonBase copies registered at
 * level load settle, and localization lookups. AddOnEachLoad hooks Player.SceneBuilder, so its
 * probes are added during every scene build that follows the call.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Boot and save.</summary>
public class BootTests : GameTest
{
    [Fact]
    public void FirstStartMakesASaveAndTheNextStartReadsItBack()
    {
        Start("Menu");
        GameManager gm = GameManager.Instance;
        Assert.True(File.Exists(Path.Combine(SaveFolder, GameManager.SaveFileName)));
        // A new player owns cars 1 and 2, in that order, and no coins.
        Assert.Equal(new[] { 1, 2 }, gm.PlayerData.openCarIds);
        Assert.Equal(0, gm.PlayerData.coins);
        Assert.Equal(LocalizationManager.Languages.English, LocalizationManager.Instance.GetCurrentLanguage());
        Assert.NotEmpty(StaticDataObjects.Cars);

        // These changes are made only in memory and no save call follows, so the asserts after
        // Restart require quitting to write the save.
        gm.PlayerData.coins += 300;
        gm.PlayerData.statistics.IncreasePlayTimesToCar(2);
        Restart("Menu");

        // Restart builds a new GameManager, so the values below come through the save file and not
        // from the old object.
        Assert.NotSame(gm, GameManager.Instance);
        Assert.Equal(300, GameManager.Instance.PlayerData.coins);
        // One play with car 2 shows as a count of 1 under key 2 of favoriteCarDict.
        Assert.Equal(1, GameManager.Instance.PlayerData.statistics.favoriteCarDict[2]);
    }

    [Fact]
    public void AnUnreadableSaveGivesANewPlayer()
    {
        Directory.CreateDirectory(SaveFolder);
        // Any text that can't be read as a save must give the defaults instead of stopping the
        // start.
        File.WriteAllText(Path.Combine(SaveFolder, GameManager.SaveFileName), "not a save");
        Start("Menu");
        Assert.Equal(0, GameManager.Instance.PlayerData.coins);
        Assert.Contains(1, GameManager.Instance.PlayerData.openCarIds);
    }

    [Fact]
    public void CoinChangesAreBookedAsIncomeOrSpending()
    {
        Start("Menu");
        GameManager gm = GameManager.Instance;
        // Income and spending are summed apart: +100 then -30 books 100 as income and 30 as
        // spending, not a net 70.
        gm.PlayerData.coins += 100;
        gm.PlayerData.coins -= 30;
        Assert.Equal(100, gm.analyticsIncome);
        Assert.Equal(30, gm.analyticsSpending);
    }

    [Fact]
    public void SavedMuteSettingsReachTheMixer()
    {
        Start("Menu");
        float volume;
        // -80 dB is the mixer's lowest attenuation, so the saved mute arrives as full silence on
        // the ambient volume parameter.
        AudioManager.Instance.audioMixer.GetFloat("ambientVol", out volume);
        Assert.Equal(-80f, volume);
    }

    /// <summary>
    /// Two empty probe types, so each singleton test has its own static Instance that no other test
    /// shares.
    /// </summary>
    class LevelProbe : SingletonBase<LevelProbe> { }
    class InLevelProbe : SingletonBase<InLevelProbe> { }

    /// <summary>Each load of a scene adds copies of a singleton that registers when its level is loaded.</summary>
    static T[] AddOnEachLoad<T>(int copies, SingletonBase<T>.CreationMethod method) where T : SingletonBase<T>
    {
        var added = new T[copies];
        // Added after GameTest's BuildScene, this handler runs once its prefabs exist, on every
        // later scene load; each load overwrites the array slots with that load's copies.
        Player.SceneBuilder += scene =>
        {
            for (int i = 0; i < copies; i++)
            {
                var go = new GameObject("Probe");
                // The object stays inactive while creation method and time are set, so the
                // component's activation code only runs once both are in place.
                go.SetActive(false);
                added[i] = go.AddComponent<T>();
                added[i].SetCreationMethod(method);
                added[i].SetCreationTime(SingletonBase<T>.CreationTime.LoadLevel);
                go.SetActive(true);
            }
        };
        return added;
    }

    [Fact]
    public void ASingletonTakenAtLevelLoadKeepsItselfAndDropsItsTwin()
    {
        LevelProbe[] copies = AddOnEachLoad<LevelProbe>(2, LevelProbe.CreationMethod.Singleton);
        Start("Menu");
        // Unity's == reports a destroyed object as null: the first copy survives and the second
        // was destroyed.
        Assert.True(copies[0] != null);
        Assert.True(copies[1] == null);
        Assert.Same(copies[0], LevelProbe.Instance);
    }

    [Fact]
    public void AnInLevelSingletonIsTakenAgainWhenItsSceneLoadsAgain()
    {
        InLevelProbe[] copies = AddOnEachLoad<InLevelProbe>(1, InLevelProbe.CreationMethod.InLevel);
        Start("Menu");
        InLevelProbe first = copies[0];
        Assert.Same(first, InLevelProbe.Instance);
        Start("Menu");
        // Loading Menu again destroys the old InLevel copy, and the copy added by this load
        // becomes Instance.
        Assert.True(first == null);
        Assert.True(copies[0] != null);
        Assert.Same(copies[0], InLevelProbe.Instance);
    }

    [Fact]
    public void LocalizationReadsKeysFormatsAndFallsBackToEnglish()
    {
        Start("Menu");
        LocalizationManager lm = LocalizationManager.Instance;
        Assert.Equal("YOU WIN", lm.GetString("you_win"));
        Assert.Equal("Score 5 goals", lm.GetFormattedString("score_x_goals", "5"));
        // An unknown key comes back as the key itself.
        Assert.Equal("no_such_key", lm.GetString("no_such_key"));

        // An unknown language name leaves English in place.
        lm.LoadLanguage("Klingon");
        Assert.Equal(LocalizationManager.Languages.English, lm.GetCurrentLanguage());
    }
}
