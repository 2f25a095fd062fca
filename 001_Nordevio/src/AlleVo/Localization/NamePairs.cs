namespace ApiClient;

/// <summary>English interface text and its Persian translation (exact texts, then patterns with {1}, {2}... groups).</summary>
internal static class NamePairs
{
    public static readonly (string, string)[] PrimaryPairs =
    {
        ("Prepare", "آماده\u200cسازی"),
        ("Server", "سرور"),
        ("Boost", "تقویت"),
        ("Finish", "پایان"),
        ("All Locations", "همه مکان\u200cها"),
        ("Best Route", "بهترین مسیر"),
        ("Auto fastest best server", "خودکار: سریع\u200cترین سرور"),
        ("Search countries or servers", "جستجوی کشورها یا سرورها"),
        ("Search servers", "جستجوی سرورها"),
        ("Search games…", "جستجوی بازی\u200cها…"),
        ("Refresh in", "بازخوانی تا"),
        ("Enter a lobby code", "کد لابی را وارد کنید"),
        ("Search lobbies", "جستجوی لابی\u200cها"),
        ("Search banned players", "جستجوی بازیکنان محروم"),
        ("Unban", "رفع محرومیت"),
        ("Remove {0} from the lobby?", "{0} از لابی حذف شود؟"),
        ("Ban {0} from the lobby? They will not be able to join again.", "{0} از لابی محروم شود؟ دیگر نمی\u200cتواند وارد آن شود."),
        ("Make {0} the owner of the lobby?", "{0} مالک لابی شود؟"),
        ("Create a new join code for this lobby? The old code will stop working.", "کد ورود تازه\u200cای برای این لابی ساخته شود؟ کد قبلی دیگر کار نمی\u200cکند."),
        ("Could not start the LAN tunnel. Try again.", "تونل LAN راه\u200cاندازی نشد. دوباره امتحان کنید."),
        ("Choose a region first.", "ابتدا یک منطقه انتخاب کنید."),
        ("Region saved.", "منطقه ذخیره شد."),
        ("Could not save the region. Please try again.", "منطقه ذخیره نشد. لطفاً دوباره امتحان کنید."),
        ("Using optimized DNS...", "در حال استفاده از DNS بهینه..."),
        ("No DNS server is selected yet.", "هنوز هیچ سرور DNS انتخاب نشده است."),
        ("The selected DNS could not be applied.", "DNS انتخاب\u200cشده اعمال نشد."),
        ("DNS fix applied", "اصلاح DNS فعال است"),
        ("DNS fix inactive", "اصلاح DNS غیرفعال است"),
        ("Apply the DNS fix to send game lookups via Nordevio.", "اصلاح DNS را فعال کنید تا نام\u200cهای بازی از راه Nordevio پیدا شوند."),
        ("Game lookups now go through the selected DNS region. Turn it off if a site or launcher stops loading.", "نام\u200cهای بازی اکنون از راه منطقه DNS انتخاب\u200cشده پیدا می\u200cشوند. اگر سایت یا لانچری باز نشد، آن را خاموش کنید."),
    };

    public static readonly (string, string)[] SecondaryPairs =
    {
        (@"^Refresh in (\d+)s$", "بازخوانی تا {1} ثانیه"),
        (@"^Updated (.+)$", "به\u200cروزرسانی: {1}"),
    };
}
