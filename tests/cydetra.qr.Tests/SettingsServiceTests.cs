/*
 * Tests of SettingsService: the first run, saving and loading, and a settings file that can't be
 * read.
 */
using cydetra.qr.Models;
using cydetra.qr.Services;
using Xunit;

namespace cydetra.qr.Tests;

public class SettingsServiceTests : IDisposable
{
    private readonly DirectoryInfo _folder = Directory.CreateTempSubdirectory();

    public void Dispose() => _folder.Delete(true);

    [Fact]
    public void FirstRunEndsWithSave_AndLoadReturnsSavedValues()
    {
        var service = new SettingsService(_folder.FullName);
        Assert.True(service.IsFirstRun());

        var settings = service.Load();
        settings.LanguageCode = "fr";
        settings.ForegroundHex = "#80112233";
        settings.EccLevel = "H";
        settings.PixelsPerModule = 7;
        settings.CustomColors = ["#AABBCC"];
        service.Save(settings);

        var loaded = new SettingsService(_folder.FullName).Load();
        Assert.False(service.IsFirstRun());
        Assert.Equal(("fr", "#80112233", "#FFFFFF", "H", 7), (loaded.LanguageCode, loaded.ForegroundHex, loaded.BackgroundHex, loaded.EccLevel, loaded.PixelsPerModule));
        Assert.Equal(["#AABBCC"], loaded.CustomColors);
    }

    [Fact]
    public void UnreadableFile_GivesDefaults()
    {
        File.WriteAllText(Path.Combine(_folder.FullName, "settings.json"), "{ not json");

        var settings = new SettingsService(_folder.FullName).Load();

        Assert.Equal(("de", "#000000", "M"), (settings.LanguageCode, settings.ForegroundHex, settings.EccLevel));
    }
}
