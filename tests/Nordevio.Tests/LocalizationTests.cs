using ApiClient;
using App.Multimedia;
using Resources;
using Xunit;

namespace Nordevio.Tests;

public class LocalizationTests
{
    [Fact]
    public void Language_switches_to_Persian_and_back()
    {
        var changes = 0;
        Action counter = () => changes++;
        Localizer.Changed += counter;
        try
        {
            Localizer.SetLanguage(StringTable.TextAt10919());
            Assert.False(Localizer.IsPersian);
            Assert.Equal("Something went wrong. Please try again.", Localizer.TranslateText(StringTable.fg()));

            Localizer.ChangeLanguage("FA");
            Assert.True(Localizer.IsPersian);
            Assert.Equal("fa", Localizer.Language);
            Assert.Equal(1, changes);
            Assert.Equal("  مشکلی پیش آمد. لطفاً دوباره امتحان کنید. ", Localizer.TranslateText("  " + StringTable.fg() + " "));
            Assert.Equal("در حال آزمایش Frankfurt…", Localizer.TranslateText("Testing Frankfurt…"));
            Assert.Equal("انقضا: 5 ژانویه 2026", Localizer.TranslateText("Expires on January 5, 2026"));
            Assert.Equal("کوچک کردن", Localizer.Translate("Minimize"));
            Assert.Equal("حساب کاربری ندارید؟ ثبت\u200cنام کنید", Localizer.TranslateText("Don't have an account? Sign up"));
            Assert.Equal("No such text", Localizer.TranslateText("No such text"));

            Localizer.ChangeLanguage("en");
            Assert.False(Localizer.IsPersian);
            Assert.Equal(2, changes);
            Assert.Equal("Testing Frankfurt…", Localizer.TranslateText("Testing Frankfurt…"));
        }
        finally
        {
            Localizer.Changed -= counter;
            Localizer.SetLanguage("en");
        }
    }

    [Fact]
    public void Account_card_texts_follow_the_language()
    {
        try
        {
            Localizer.SetLanguage("en");
            Assert.Equal("Connected (status 200)", Nordevio.Client.Loc.T("connected.verify.status", 200));
            Localizer.SetLanguage("fa");
            Assert.Equal("متصل (وضعیت 200)", Nordevio.Client.Loc.T("connected.verify.status", 200));
            Assert.Equal("حساب کاربری", Nordevio.Client.Loc.T("account.custom.title"));
        }
        finally
        {
            Localizer.SetLanguage("en");
        }
    }

    [Fact]
    public void Program_Persian_texts_read_in_English_while_English_is_on()
    {
        Assert.True(PersianTextConverter.IsConvertible(StringTable.Oi()));
        Assert.False(PersianTextConverter.IsConvertible("Riot ID"));
        Assert.Equal("Invalid Riot ID. Enter it as Name#TAG.", PersianTextConverter.Convert(StringTable.Oi()));
        Assert.Equal("OK", PersianTextConverter.Convert(StringTable.TextAt7330()));
        Assert.Equal("Something went wrong. Please try again.", PersianTextConverter.Convert("مشکلی پیش آمد. لطفاً دوباره امتحان کنید."));
        Assert.Equal("متن ناشناخته", PersianTextConverter.Convert("متن ناشناخته"));
    }

    [Fact]
    public void Search_matches_English_and_Persian_queries()
    {
        Assert.True(TextMatcher.IsMatch("count", "Counter-Strike 2", "cs2"));
        Assert.True(TextMatcher.IsMatch("cs2", "Counter-Strike 2", "cs2"));
        Assert.False(TextMatcher.IsMatch("valorant", "Counter-Strike 2", "cs2"));

        Assert.True(TextMatcher.IsMatch("کانتر استرایک", "Counter-Strike 2"));
        Assert.True(TextMatcher.IsMatch("كانتر", "Counter-Strike 2"));
        Assert.True(TextMatcher.IsMatch("اسکایریم", "The Elder Scrolls V: Skyrim"));
        Assert.False(TextMatcher.IsMatch("اسکایریم", "Counter-Strike 2"));
    }
}
