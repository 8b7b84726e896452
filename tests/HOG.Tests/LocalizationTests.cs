// A localized text comes back in the set language with its parameter filled. Loca files come from asset
// bundles (HOGLocaExtensionFile), which do not build yet: the text is put in the table as a file puts it.
using System.Collections.Generic;
using Xunit;
using Zenlevel.Loca;

public class LocalizationTests
{
    [Fact]
    public void TextComesBackWithItsParameterFilled()
    {
        Localization.Initialize(".pl", string.Empty);
        Localization.SetLanguage(Locale.Language.English_American, false, true);
        LocaIdItem title = Localization.GetReference("storymap.chapter.title");
        Assert.Equal("storymap.chapter.title", Localization.GetLocaText("storymap.chapter.title"));

        title.Value = "Chapter %name%";

        Assert.Equal("en", Localization.LanguageCode);
        Assert.Equal("Chapter 3", Localization.GetLocaText("storymap.chapter.title", new KeyValuePair<string, string>("%name%", "3")));
    }
}
