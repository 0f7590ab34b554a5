using System.IO;
using Xunit;

/// <summary>Job 1: boot and save.</summary>
public class BootTests : GameTest
{
    [Fact]
    public void FirstStartMakesASaveAndTheNextStartReadsItBack()
    {
        Start("Menu");
        GameManager gm = GameManager.Instance;
        Assert.True(File.Exists(Path.Combine(SaveFolder, GameManager.SaveFileName)));
        Assert.Equal(new[] { 1, 2 }, gm.PlayerData.openCarIds);
        Assert.Equal(0, gm.PlayerData.coins);
        Assert.Equal(LocalizationManager.Languages.English, LocalizationManager.Instance.GetCurrentLanguage());
        Assert.NotEmpty(StaticDataObjects.Cars);

        gm.PlayerData.coins += 300;
        gm.PlayerData.statistics.IncreasePlayTimesToCar(2);
        Restart("Menu");

        Assert.NotSame(gm, GameManager.Instance);
        Assert.Equal(300, GameManager.Instance.PlayerData.coins);
        Assert.Equal(1, GameManager.Instance.PlayerData.statistics.favoriteCarDict[2]);
    }

    [Fact]
    public void AnUnreadableSaveGivesANewPlayer()
    {
        Directory.CreateDirectory(SaveFolder);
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
        AudioManager.Instance.audioMixer.GetFloat("ambientVol", out volume);
        Assert.Equal(-80f, volume);
    }

    [Fact]
    public void LocalizationReadsKeysFormatsAndFallsBackToEnglish()
    {
        Start("Menu");
        LocalizationManager lm = LocalizationManager.Instance;
        Assert.Equal("YOU WIN", lm.GetString("you_win"));
        Assert.Equal("Score 5 goals", lm.GetFormattedString("score_x_goals", "5"));
        Assert.Equal("no_such_key", lm.GetString("no_such_key"));

        lm.LoadLanguage("Klingon");
        Assert.Equal(LocalizationManager.Languages.English, lm.GetCurrentLanguage());
    }
}
