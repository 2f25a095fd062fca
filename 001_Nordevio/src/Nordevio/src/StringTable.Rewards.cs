namespace Resources
{
  partial class StringTable
  {
    public static string FlowDirectionResourceKey()
    {
      return ("AppFlowDirection");
    }

    public static string CacheFolderName()
    {
      return ("Cache");
    }

    public static string IconsFolderName()
    {
      return ("Icons");
    }

    public static string IconFileExtension()
    {
      return (".png");
    }

    public static string DefaultLolPlatform()
    {
      return ("EUW1");
    }

    public static string AssetsFolderName()
    {
      return ("Assets");
    }

    public static string LolDefaultAccountName()
    {
      return ("حساب League of Legends");
    }

    public static string LolChallengeActiveText()
    {
      return ("در انتظار تأیید آیکون پروفایل");
    }

    public static string LolNotLinkedText()
    {
      return ("متصل نیست");
    }

    public static string LolErrorKey1()
    {
      return ("invalid_riot_id");
    }

    public static string LolErrorText1()
    {
      return ("Riot ID نامعتبر است. آن را به شکل Name#TAG وارد کنید.");
    }

    public static string LolErrorKey5()
    {
      return ("invalid_platform");
    }

    public static string LolErrorText5()
    {
      return ("سرور انتخاب\u200cشده پشتیبانی نمی\u200cشود. سرور دیگری انتخاب کنید.");
    }

    public static string SharedErrorKey1()
    {
      return ("account_not_found");
    }

    public static string LolErrorText6()
    {
      return ("حسابی با این Riot ID در سرور انتخاب\u200cشده پیدا نشد.");
    }

    public static string LolErrorKey2()
    {
      return ("challenge_not_found");
    }

    public static string LolErrorText2()
    {
      return ("درخواست تأیید فعالی وجود ندارد. ابتدا «شروع» را بزنید.");
    }

    public static string LolErrorKey3()
    {
      return ("challenge_expired");
    }

    public static string LolErrorText3()
    {
      return ("مهلت تأیید تمام شد. دوباره «شروع» را بزنید.");
    }

    public static string LolErrorKey4()
    {
      return ("icon_mismatch");
    }

    public static string LolErrorText4()
    {
      return ("آیکون پروفایل هنوز تغییر نکرده است. آیکون نشان\u200cداده\u200cشده را در بازی انتخاب کنید و دوباره تأیید کنید.");
    }

    public static string SharedErrorKey2()
    {
      return ("account_already_linked");
    }

    public static string LolErrorText7()
    {
      return ("این حساب قبلاً به کاربر دیگری متصل شده است.");
    }

    public static string SharedErrorKey3()
    {
      return ("provider_unavailable");
    }

    public static string LolErrorText8()
    {
      return ("سرویس Riot فعلاً در دسترس نیست. کمی بعد دوباره امتحان کنید.");
    }

    public static string SharedErrorKey4()
    {
      return ("rate_limited");
    }

    public static string LolErrorText9()
    {
      return ("تعداد درخواست\u200cها زیاد است. چند دقیقه بعد دوباره امتحان کنید.");
    }

    public static string LolErrorFallback()
    {
      return ("اتصال حساب League of Legends انجام نشد. دوباره امتحان کنید.");
    }

    public static string WowChallengeActiveText()
    {
      return ("در انتظار تأیید شخصیت");
    }

    public static string WowCharactersSavedSuffix()
    {
      return (" شخصیت ذخیره\u200cشده");
    }

    public static string NotLinkedText()
    {
      return ("متصل نیست");
    }

    public static string ItemLevelPrefix()
    {
      return ("سطح آیتم ");
    }

    public static string MythicScorePrefix()
    {
      return ("M+ ");
    }

    public static string RefreshCharacterText()
    {
      return ("به\u200cروزرسانی");
    }

    public static string RefreshCharacterColor()
    {
      return ("#7FD8C4");
    }

    public static string OpenProfileToolTip()
    {
      return ("باز کردن پروفایل Raider.IO");
    }

    public static string WowErrorKey1()
    {
      return ("invalid_character");
    }

    public static string WowErrorText1()
    {
      return ("نام شخصیت یا ریلم نامعتبر است.");
    }

    public static string WowErrorText9()
    {
      return ("سرویس Blizzard فعلاً پاسخ نمی\u200cدهد. چند دقیقه بعد دوباره امتحان کنید.");
    }

    public static string WowErrorKey2()
    {
      return ("invalid_region");
    }

    public static string WowErrorText2()
    {
      return ("منطقه انتخاب\u200cشده پشتیبانی نمی\u200cشود.");
    }

    public static string WowErrorKey5()
    {
      return ("character_limit_reached");
    }

    public static string WowErrorText5()
    {
      return ("حداکثر ۵ شخصیت می\u200cتوانید ذخیره کنید.");
    }

    public static string WowErrorKey6()
    {
      return ("character_already_saved");
    }

    public static string WowErrorText6()
    {
      return ("این شخصیت قبلاً در حساب شما ذخیره شده است.");
    }

    public static string WowErrorText7()
    {
      return ("شخصیتی با این نام در این ریلم پیدا نشد.");
    }

    public static string WowErrorKey3()
    {
      return ("wow_challenge_expired");
    }

    public static string WowErrorText3()
    {
      return ("مهلت چالش تمام شد. دوباره «شروع» را بزنید.");
    }

    public static string WowErrorKey4()
    {
      return ("wow_challenge_incomplete");
    }

    public static string WowErrorText4()
    {
      return ("تغییر خواسته\u200cشده هنوز روی شخصیت دیده نمی\u200cشود. از بازی خارج شوید، چند دقیقه صبر کنید و دوباره تأیید کنید.");
    }

    public static string WowErrorText8()
    {
      return ("این شخصیت قبلاً به حساب دیگری متصل شده است.");
    }

    public static string WowErrorFallback()
    {
      return ("اتصال شخصیت World of Warcraft انجام نشد. دوباره امتحان کنید.");
    }

    public static string ProfileUrlPrefix()
    {
      return ("https://raider.io/characters/");
    }

    public static string WowLogSource()
    {
      return ("account");
    }

    public static string OpenProfileFailedText()
    {
      return ("account.wow_open_profile_failed");
    }

    public static string CaptionColor()
    {
      return ("#FF94A3B8");
    }

    public static string SteamDefaultAccountName()
    {
      return ("حساب Steam");
    }

    public static string SteamRelinkText()
    {
      return ("اتصال دوباره");
    }

    public static string SteamLinkingText()
    {
      return ("در حال اتصال…");
    }

    public static string SteamLinkText()
    {
      return ("اتصال Steam");
    }

    public static string MI()
    {
      return ("top10");
    }

    public static string MO()
    {
      return ("Top 10");
    }

    public static string MJ()
    {
      return ("top25");
    }

    public static string Mo()
    {
      return ("Top 25");
    }

    public static string Mj()
    {
      return ("top50");
    }

    public static string MP()
    {
      return ("Top 50");
    }

    public static string MK()
    {
      return ("top100");
    }

    public static string Mp()
    {
      return ("Top 100");
    }

    public static string Mk()
    {
      return ("top500");
    }

    public static string MQ()
    {
      return ("Top 500");
    }

    public static string ML()
    {
      return ("top3");
    }

    public static string lt()
    {
      return ("Top 3");
    }

    public static string MM()
    {
      return ("top1");
    }

    public static string lU()
    {
      return ("1st place");
    }

    public static string Mi()
    {
      return ("bronze");
    }

    public static string Mq()
    {
      return ("Bronze");
    }

    public static string Mm()
    {
      return ("silver");
    }

    public static string MR()
    {
      return ("Silver");
    }

    public static string MN()
    {
      return ("gold");
    }

    public static string Mr()
    {
      return ("Gold");
    }

    public static string Mn()
    {
      return ("platinum");
    }

    public static string MS()
    {
      return ("Platinum");
    }

    public static string Ml()
    {
      return ("diamond");
    }

    public static string Ms()
    {
      return ("Diamond");
    }

    public static string MT()
    {
      return ("Unnamed item");
    }

    public static string Mt()
    {
      return ("pvp_bronze");
    }

    public static string MU()
    {
      return ("pvp_silver");
    }

    public static string Mu()
    {
      return ("pvp_gold");
    }

    public static string MV()
    {
      return ("pvp_platinum");
    }

    public static string Mv()
    {
      return ("pvp_diamond");
    }

    public static string MW()
    {
      return ("delivered");
    }

    public static string My()
    {
      return ("Delivered");
    }

    public static string MZ()
    {
      return ("Pending");
    }

    public static string MX()
    {
      return ("processing");
    }

    public static string Mz()
    {
      return ("Processing");
    }

    public static string mA()
    {
      return ("Cancelled");
    }

    public static string MY()
    {
      return ("rejected");
    }

    public static string ma()
    {
      return ("Rejected");
    }

    public static string mB()
    {
      return ("Unknown");
    }

    public static string mb()
    {
      return ("Transaction");
    }

    public static string fs()
    {
      return ("daily");
    }

    public static string mC()
    {
      return ("Daily reward");
    }

    public static string mc()
    {
      return ("quest");
    }

    public static string mD()
    {
      return ("Quest reward");
    }

    public static string md()
    {
      return ("achievement");
    }

    public static string mE()
    {
      return ("Achievement reward");
    }

    public static string mF()
    {
      return ("Claim ");
    }

    public static string mf()
    {
      return ("PvP reward");
    }

    public static string Ld()
    {
      return ("checkin");
    }

    public static string mg()
    {
      return ("referral");
    }

    public static string mk()
    {
      return ("Referral bonus");
    }

    public static string mH()
    {
      return ("purchase");
    }

    public static string mN()
    {
      return ("Shop purchase");
    }

    public static string mh()
    {
      return ("refund");
    }

    public static string mn()
    {
      return ("Refund");
    }

    public static string mI()
    {
      return ("admin_grant");
    }

    public static string mO()
    {
      return ("Gift from support");
    }

    public static string mG()
    {
      return ("badge");
    }

    public static string mi()
    {
      return ("mission");
    }

    public static string mJ()
    {
      return ("connection");
    }

    public static string mL()
    {
      return ("Connection time");
    }

    public static string mj()
    {
      return ("chest");
    }

    public static string ml()
    {
      return ("Weekly chest");
    }

    public static string mK()
    {
      return ("combo");
    }

    public static string mM()
    {
      return ("Daily combo");
    }

    public static string LoadCachedString1084()
    {
      return ("boost");
    }

    public static string mm()
    {
      return ("PC Boost reward");
    }

    public static string mo()
    {
      return ("Other");
    }

    public static string mP()
    {
      return ("weekly");
    }

    public static string mp()
    {
      return ("monthly");
    }

    public static string Ky()
    {
      return ("event");
    }

    public static string mq()
    {
      return ("#1E4A46");
    }

    public static string mQ()
    {
      return ("#0F1D2B");
    }

    public static string mR()
    {
      return ("#253A49");
    }

    public static string mr()
    {
      return ("#D58A61");
    }

    public static string mS()
    {
      return ("#2A1C15");
    }

    public static string ms()
    {
      return ("●");
    }

    public static string mT()
    {
      return ("#D9E1E0");
    }

    public static string mt()
    {
      return ("#1F2629");
    }

    public static string mU()
    {
      return ("◆");
    }

    public static string mu()
    {
      return ("#F1C46C");
    }

    public static string mV()
    {
      return ("#2B2415");
    }

    public static string mv()
    {
      return ("★");
    }

    public static string mW()
    {
      return ("#A9D6E5");
    }

    public static string mw()
    {
      return ("#15262C");
    }

    public static string mX()
    {
      return ("✦");
    }

    public static string mx()
    {
      return ("#8FD3FF");
    }

    public static string mY()
    {
      return ("#12233A");
    }

    public static string my()
    {
      return ("♦");
    }

    public static string mZ()
    {
      return ("#7FD8C4");
    }

    public static string mz()
    {
      return ("#132A31");
    }

    public static string NA()
    {
      return ("✪");
    }

    public static string Na()
    {
      return ("yyyy/MM/dd");
    }

    public static string NB()
    {
      return ("#132A31");
    }

    public static string Nb()
    {
      return ("#2C4A4F");
    }

    public static string NC()
    {
      return ("#0F1D2B");
    }

    public static string Nc()
    {
      return ("#253A49");
    }

    public static string LoadCachedString1081()
    {
      return ("calendar");
    }

    public static string LoadCachedString1038()
    {
      return ("#F1C46C");
    }

    public static string Kx()
    {
      return ("upgrade");
    }

    public static string kB()
    {
      return ("inventory");
    }

    public static string ND()
    {
      return ("#A8DF7F");
    }

    public static string lJ()
    {
      return ("#8FB8FF");
    }

    public static string Nd()
    {
      return ("#C79BFF");
    }

    public static string lj()
    {
      return ("#A4BABB");
    }

    public static string Ne()
    {
      return ("+");
    }

    public static string NF()
    {
      return (" coins per ");
    }

    public static string NE()
    {
      return ("Varies per ");
    }

    public static string Nf()
    {
      return ("#10212C");
    }

    public static string NG()
    {
      return ("#24404A");
    }

    public static string LoadCachedString986()
    {
      return ("RewardsInlineStatusText");
    }

    public static string LoadCachedString987()
    {
      return ("RewardsStatusText");
    }

    public static string LoadCachedString996()
    {
      return ("N0");
    }

    public static string LoadCachedString1024()
    {
      return ("equipped");
    }

    public static string LoadCachedString1023()
    {
      return ("locked");
    }

    public static string Ly()
    {
      return ("riot");
    }

    public static string LZ()
    {
      return ("league_of_legends");
    }

    public static string Ng()
    {
      return ("daily_claim");
    }

    public static string NI()
    {
      return ("connected_minutes");
    }

    public static string NV()
    {
      return ("Minutes connected");
    }

    public static string Nj()
    {
      return ("connections");
    }

    public static string Nv()
    {
      return ("Connections");
    }

    public static string NW()
    {
      return ("Sessions");
    }

    public static string NN()
    {
      return ("server_tests");
    }

    public static string Nw()
    {
      return ("Server tests");
    }

    public static string NO()
    {
      return ("speed_tests");
    }

    public static string NX()
    {
      return ("Speed tests");
    }

    public static string Np()
    {
      return ("pc_boosts");
    }

    public static string Nx()
    {
      return ("PC boosts");
    }

    public static string NQ()
    {
      return ("ranked_wins");
    }

    public static string NY()
    {
      return ("Ranked wins");
    }

    public static string No()
    {
      return ("matches_played");
    }

    public static string Ny()
    {
      return ("Matches played");
    }

    public static string NH()
    {
      return ("wins");
    }

    public static string NZ()
    {
      return ("Wins");
    }

    public static string Nh()
    {
      return ("kills");
    }

    public static string Nz()
    {
      return ("Kills");
    }

    public static string Nq()
    {
      return ("assists");
    }

    public static string nA()
    {
      return ("Assists");
    }

    public static string NP()
    {
      return ("kda");
    }

    public static string na()
    {
      return ("KDA");
    }

    public static string NL()
    {
      return ("headshots");
    }

    public static string nB()
    {
      return ("Headshots");
    }

    public static string Ni()
    {
      return ("mvps");
    }

    public static string nb()
    {
      return ("MVPs");
    }

    public static string NR()
    {
      return ("damage");
    }

    public static string nC()
    {
      return ("Damage");
    }

    public static string NS()
    {
      return ("playtime_minutes");
    }

    public static string nc()
    {
      return ("Minutes played");
    }

    public static string Nr()
    {
      return ("first_bloods");
    }

    public static string nD()
    {
      return ("First bloods");
    }

    public static string NJ()
    {
      return ("ram_cleans");
    }

    public static string nd()
    {
      return ("RAM cleans");
    }

    public static string Nt()
    {
      return ("dns_tests");
    }

    public static string nE()
    {
      return ("DNS tests");
    }

    public static string NU()
    {
      return ("analyzer_runs");
    }

    public static string ne()
    {
      return ("Network analyses");
    }

    public static string Nl()
    {
      return ("lobbies_joined");
    }

    public static string nF()
    {
      return ("Lobbies joined");
    }

    public static string Ns()
    {
      return ("lobbies_created");
    }

    public static string nf()
    {
      return ("Lobbies created");
    }

    public static string NT()
    {
      return ("referrals");
    }

    public static string nG()
    {
      return ("Friends invited");
    }

    public static string NK()
    {
      return ("quests_claimed");
    }

    public static string ng()
    {
      return ("Quests claimed");
    }

    public static string Nn()
    {
      return ("achievements_claimed");
    }

    public static string nH()
    {
      return ("Achievements claimed");
    }

    public static string NM()
    {
      return ("coins_earned");
    }

    public static string nh()
    {
      return ("Coins earned");
    }

    public static string Nm()
    {
      return ("shop_purchases");
    }

    public static string nI()
    {
      return ("Shop purchases");
    }

    public static string Nu()
    {
      return ("active_days");
    }

    public static string ni()
    {
      return ("Active days");
    }

    public static string nJ()
    {
      return (" in ");
    }

    public static string nj()
    {
      return (" • Done");
    }

    public static string LoadCachedString927()
    {
      return ("lol");
    }

    public static string nL()
    {
      return ("League of Legends");
    }

    public static string nl()
    {
      return ("VALORANT");
    }

    public static string LoadCachedString852()
    {
      return ("cs2");
    }

    public static string nM()
    {
      return ("Counter-Strike 2");
    }

    public static string nK()
    {
      return ("dota2");
    }

    public static string nk()
    {
      return ("dota");
    }

    public static string nm()
    {
      return ("Dota 2");
    }

    public static string LoadCachedString888()
    {
      return ("wow");
    }

    public static string nN()
    {
      return ("World of Warcraft");
    }

    public static string nn()
    {
      return ("gte");
    }

    public static string nQ()
    {
      return ("at least");
    }

    public static string nO()
    {
      return ("lte");
    }

    public static string nq()
    {
      return ("at most");
    }

    public static string no()
    {
      return ("eq");
    }

    public static string nR()
    {
      return ("exactly");
    }

    public static string nP()
    {
      return ("gt");
    }

    public static string nr()
    {
      return ("more than");
    }

    public static string np()
    {
      return ("lt");
    }

    public static string nS()
    {
      return ("less than");
    }

    public static string nT()
    {
      return ("provider");
    }

    public static string Lz()
    {
      return ("valve");
    }

    public static string LT()
    {
      return ("steamcommunity");
    }

    public static string lA()
    {
      return ("steam_openid");
    }

    public static string la()
    {
      return ("discord");
    }

    public static string LY()
    {
      return ("Steam");
    }

    public static string nt()
    {
      return ("Riot");
    }

    public static string nU()
    {
      return ("Discord");
    }

    public static string nv()
    {
      return ("Your Steam game details are private, so Counter-Strike 2 progress can't be read. Make them public in your Steam privacy settings.");
    }

    public static string nu()
    {
      return ("Link your ");
    }

    public static string nV()
    {
      return (" account to unlock this quest.");
    }

    public static string Ff()
    {
      return ("Segoe Fluent Icons, Segoe MDL2 Assets");
    }

    public static string nX()
    {
      return ("Privacy settings");
    }

    public static string nw()
    {
      return ("Link Steam");
    }

    public static string nW()
    {
      return ("Link on About page");
    }

    public static string nx()
    {
      return ("#F20F1D2B");
    }

    public static string nY()
    {
      return ("All games");
    }

    public static string ny()
    {
      return ("Pick your main game to see its quests.");
    }

    public static string nZ()
    {
      return ("cooldown");
    }

    public static string OA()
    {
      return ("You changed your game recently. Try again when the cooldown ends.");
    }

    public static string nz()
    {
      return ("active_quests");
    }

    public static string Oa()
    {
      return ("You can't change games while this game's quests are still open.");
    }

    public static string OB()
    {
      return ("Changing games isn't available right now.");
    }

    public static string Ob()
    {
      return ("Main game");
    }

    public static string OC()
    {
      return ("#8FA4A6");
    }

    public static string Oc()
    {
      return ("#0F2230");
    }

    public static string OE()
    {
      return ("حساب Riot");
    }

    public static string Od()
    {
      return ("در انتظار تأیید");
    }

    public static string OD()
    {
      return ("متصل نیست");
    }

    public static string Oe()
    {
      return ("invalid_riot_id");
    }

    public static string Oi()
    {
      return ("Riot ID نامعتبر است. آن را به شکل Name#TAG وارد کنید.");
    }

    public static string Of()
    {
      return ("account_not_found");
    }

    public static string OJ()
    {
      return ("حسابی با این Riot ID پیدا نشد.");
    }

    public static string OG()
    {
      return ("account_already_linked");
    }

    public static string Oj()
    {
      return ("این حساب Riot قبلاً به کاربر دیگری متصل شده است.");
    }

    public static string Og()
    {
      return ("challenge_not_found");
    }

    public static string OK()
    {
      return ("درخواست اتصال فعالی وجود ندارد. دوباره «شروع» را بزنید.");
    }

    public static string OF()
    {
      return ("challenge_expired");
    }

    public static string Ok()
    {
      return ("مهلت تأیید تمام شد. دوباره «شروع» را بزنید.");
    }

    public static string OH()
    {
      return ("verification_failed");
    }

    public static string OL()
    {
      return ("تأیید انجام نشد. مراحل را کامل کنید و دوباره امتحان کنید.");
    }

    public static string Oh()
    {
      return ("provider_unavailable");
    }

    public static string OI()
    {
      return ("rate_limited");
    }

    public static string Ol()
    {
      return ("سرویس Riot فعلاً پاسخ نمی\u200cدهد. کمی بعد دوباره امتحان کنید.");
    }

    public static string OM()
    {
      return ("اتصال حساب Riot انجام نشد. دوباره امتحان کنید.");
    }

    public static string BhA()
    {
      return (" days");
    }

    public static string BhB()
    {
      return (" pending");
    }

    public static string Bha()
    {
      return ("Your code: ");
    }

    public static string ahS()
    {
      return ("Could not load referral info.");
    }

    public static string LoadCachedString1022()
    {
      return ("#7FD8C4");
    }

    public static string LoadCachedString992()
    {
      return ("AccentButtonStyle");
    }

    public static string LoadCachedString991()
    {
      return ("SecondaryButtonStyle");
    }

    public static string KZ()
    {
      return ("period");
    }

    public static string LoadCachedString1035()
    {
      return (" • ");
    }

    public static string LoadCachedString1000()
    {
      return (" coins");
    }

    public static string Bhb()
    {
      return ("Loading rewards…");
    }

    public static string BhC()
    {
      return ("rewards.refresh");
    }

    public static string Bhc()
    {
      return ("Balance: ");
    }

    public static string BhD()
    {
      return (" unlocked • ");
    }

    public static string Bhd()
    {
      return (" claimed of ");
    }

    public static string BhE()
    {
      return (" achievements");
    }

    public static string BhF()
    {
      return ("You can afford everything in the shop!");
    }

    public static string Bhe()
    {
      return ("The shop is empty for now.");
    }

    public static string Bhf()
    {
      return (" coins to go for ");
    }

    public static string BhG()
    {
      return (" coins ready to claim");
    }

    public static string sd()
    {
      return ("Daily reward claimed. Come back tomorrow!");
    }

    public static string se()
    {
      return ("Claim daily reward");
    }

    public static string BhH()
    {
      return ("Claim daily + ");
    }

    public static string Bhg()
    {
      return (" quests");
    }

    public static string Bhh()
    {
      return ("-day streak");
    }

    public static string sG()
    {
      return ("No streak yet");
    }

    public static string BhI()
    {
      return ("No daily quests right now.");
    }

    public static string Bhi()
    {
      return ("No weekly quests right now.");
    }

    public static string GetString6206()
    {
      return ("No monthly quests right now.");
    }

    public static string sK()
    {
      return ("No active events right now.");
    }

    public static string GetString6207()
    {
      return ("No game quests yet. Link a game account on the About page.");
    }

    public static string GetString6208()
    {
      return ("No achievements yet.");
    }

    public static string rT()
    {
      return ("all");
    }

    public static string GetString6209()
    {
      return ("yyyy-MM-dd HH:mm");
    }

    public static string sN()
    {
      return ("No transactions yet.");
    }

    public static string GetString6210()
    {
      return (" • Code: ");
    }

    public static string GetString6211()
    {
      return (" • To: ");
    }

    public static string GetString6212()
    {
      return (" • Shipping details received");
    }

    public static string GetString6213()
    {
      return ("No redemptions yet.");
    }

    public static string GetString6214()
    {
      return ("Lifetime: ");
    }

    public static string GetString6215()
    {
      return (" earned • ");
    }

    public static string LoadCachedString1033()
    {
      return (" spent");
    }

    public static string GetString6216()
    {
      return ("rewards.refresh_failed");
    }

    public static string GetString6218()
    {
      return ("Could not load rewards. Try again.");
    }

    public static string InvalidIdKey()
    {
      return ("invalid_riot_id");
    }

    public static string SessionExpiryPrefix()
    {
      return ("مهلت تا ");
    }

    public static string SessionExpiryFormat()
    {
      return ("HH:mm");
    }

    public static string LogCategory()
    {
      return ("account");
    }

    public static string LolStartFailedLog()
    {
      return ("account.lol_start_failed");
    }

    public static string LolVerifiedText()
    {
      return ("حساب League of Legends با موفقیت متصل شد.");
    }

    public static string ResetLinkErrorCode()
    {
      return ("challenge_not_found");
    }

    public static string ResetLinkErrorCode2()
    {
      return ("challenge_expired");
    }

    public static string LolVerifyFailedLog()
    {
      return ("account.lol_verify_failed");
    }

    public static string RiotDisconnectConfirmKey()
    {
      return ("اتصال حساب Riot قطع شود؟");
    }

    public static string AccountsTitleKey()
    {
      return ("حساب\u200cهای بازی");
    }

    public static string RiotDisconnectedKey()
    {
      return ("اتصال حساب Riot قطع شد.");
    }

    public static string RiotDisconnectFailedLog()
    {
      return ("account.riot_disconnect_failed");
    }

    public static string DisconnectFailedKey()
    {
      return ("قطع اتصال انجام نشد. دوباره امتحان کنید.");
    }

    public static string RiotLinkStartedPrefix()
    {
      return ("حساب ");
    }

    public static string RiotLinkStartedSuffix()
    {
      return (" پیدا شد. مراحل تأیید را انجام دهید و سپس «تأیید» را بزنید.");
    }

    public static string RiotStartFailedLog()
    {
      return ("account.riot_start_failed");
    }

    public static string RiotVerifiedKey()
    {
      return ("حساب Riot با موفقیت متصل شد.");
    }

    public static string RiotVerifyFailedLog()
    {
      return ("account.riot_verify_failed");
    }

    public static string SteamDisconnectConfirmKey()
    {
      return ("اتصال حساب Steam قطع شود؟");
    }

    public static string SteamDisconnectFailedLog()
    {
      return ("account.steam_disconnect_failed");
    }

    public static string CheckingUpdatesText()
    {
      return ("در حال بررسی به\u200cروزرسانی…");
    }
  }
}
