// A localized text comes back in the set language with its parameter filled, its file loaded from a bundle as the game loads its own.
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Zenlevel.Loca;

public class LocalizationTests
{
    const string Key = "storymap.chapter.title";

    [Fact]
    public void TextComesBackWithItsParameterFilled()
    {
        Game.Boot(bundle: $$"""{ "assets": { "lang_test_en": { "type": "Zenlevel.Loca.HOGLocaAsset", "fields": { "ids": ["{{Key}}"], "texts": ["Chapter %name%"] } } } }""");
        Assert.Equal(Key, Localization.GetLocaText(Key));

        Localization.LoadFile<HOGLocaExtensionFile>("lang_test_" + Localization.LanguageCode);
        Assert.True(EngineLoop.Run(() => Localization.HasKey(Key), maxFrames: 600));

        Assert.Equal("Chapter 3", Localization.GetLocaText(Key, new KeyValuePair<string, string>("%name%", "3")));
    }
}
