namespace Resources
{
  partial class StringTable
  {
    public static string ShortKey1()
    {
      return ("Minimize");
    }

    public static string ShortValue1()
    {
      return ("کوچک کردن");
    }

    public static string ShortKey2()
    {
      return ("Maximize");
    }

    public static string ShortValue2()
    {
      return ("بزرگ کردن");
    }

    public static string ShortKey3()
    {
      return ("Close");
    }

    public static string ShortValue3()
    {
      return ("بستن");
    }

    public static string TranslatedName1()
    {
      return ("ژانویه");
    }

    public static string TranslatedName2()
    {
      return ("فوریه");
    }

    public static string TranslatedName3()
    {
      return ("مارس");
    }

    public static string TranslatedName4()
    {
      return ("آوریل");
    }

    public static string TranslatedName5()
    {
      return ("مه");
    }

    public static string TranslatedName6()
    {
      return ("ژوئن");
    }

    public static string TranslatedName7()
    {
      return ("ژوئیه");
    }

    public static string TranslatedName8()
    {
      return ("اوت");
    }

    public static string TranslatedName9()
    {
      return ("سپتامبر");
    }

    public static string TranslatedName10()
    {
      return ("اکتبر");
    }

    public static string TranslatedName11()
    {
      return ("نوامبر");
    }

    public static string TranslatedName12()
    {
      return ("دسامبر");
    }

    public static string SourceName1()
    {
      return ("January");
    }

    public static string SourceName2()
    {
      return ("February");
    }

    public static string SourceName3()
    {
      return ("March");
    }

    public static string SourceName4()
    {
      return ("April");
    }

    public static string SourceName5()
    {
      return ("May");
    }

    public static string SourceName6()
    {
      return ("June");
    }

    public static string SourceName7()
    {
      return ("July");
    }

    public static string SourceName8()
    {
      return ("August");
    }

    public static string SourceName9()
    {
      return ("September");
    }

    public static string SourceName10()
    {
      return ("October");
    }

    public static string SourceName11()
    {
      return ("November");
    }

    public static string SourceName12()
    {
      return ("December");
    }

    public static string NamePattern()
    {
      return ("^(January|February|March|April|May|June|July|August|September|October|November|December) (\\d{1,2}), (\\d{4})$");
    }

    public static string VariantKey1()
    {
      return ("Don'thaveanaccount?Signup");
    }

    public static string VariantForm1A()
    {
      return ("حساب کاربری ندارید؟");
    }

    public static string VariantForm1B()
    {
      return ("ثبت\u200Cنام کنید");
    }

    public static string VariantKey2()
    {
      return ("Alreadyhaveanaccount?Signin");
    }

    public static string VariantForm2A()
    {
      return ("حساب کاربری دارید؟");
    }

    public static string VariantForm2B()
    {
      return ("وارد شوید");
    }

    public static string VariantExtra2()
    {
      return (" ");
    }

    public static string PlaceholderOpen()
    {
      // template placeholders are {1}, {2}... (replaced by Localizer.TranslateText, not string.Format)
      return ("{");
    }

    public static string PlaceholderClose()
    {
      return ("}");
    }

    public static string LoadString5389()
    {
      return ("Nordevio.Session.v1");
    }

    public static string LegacyAppFolderName()
    {
      return ("Nordevio");
    }

    public static string LoadString5390()
    {
      return ("session.dat");
    }

    public static string TempFileSuffix()
    {
      return (".tmp");
    }

    public static string oy()
    {
      return ("default");
    }

    public static string asW()
    {
      return ("api");
    }

    public static string asX()
    {
      return ("helper");
    }

    public static string gl()
    {
      return ("servers");
    }

    public static string asY()
    {
      return ("update");
    }

    public static string asy()
    {
      return ("settings");
    }

    public static string asZ()
    {
      return ("dns");
    }

    public static string asz()
    {
      return ("auth");
    }

    public static string fX()
    {
      return ("rewards");
    }

    public static string aTa()
    {
      return ("security");
    }

    public static string aTB()
    {
      return ("(?i)(\"(?:password|passwd|pwd|secret|token|access_?token|refresh_?token|id_?token|api_?key|private_?key|client_?secret|otp|code)\"\\s*:\\s*\")[^\"]*");
    }

    public static string aTb()
    {
      return ("(?i)\\bbearer\\s+[A-Za-z0-9\\-._~+/]+=*");
    }

    public static string aTC()
    {
      return ("\\beyJ[A-Za-z0-9_-]{5,}\\.[A-Za-z0-9_-]{5,}\\.[A-Za-z0-9_-]*");
    }

    public static string aTc()
    {
      return ("(?i)\\b((?:password|passwd|secret|token|cookie|set-cookie|api-key|x-api-key|private key|preshared key)\\s*:\\s*)[^\\s,;]+");
    }

    public static string aTD()
    {
      return ("(?<=\\b[a-z]:\\\\users\\\\)(?:[^\\\\/\\s\"']+(?: [^\\\\/\\s\"']+)*(?=\\\\)|[^\\\\/\\s\"']+)");
    }

    public static string aTd()
    {
      return ("\\b(?![0-9A-Fa-f]{8}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-)(?=[A-Za-z0-9_-]*\\d)(?=[A-Za-z0-9_-]*[A-Za-z])[A-Za-z0-9_-]{32,}\\b");
    }

    public static string aTE()
    {
      return ("\\b(?:(?:25[0-5]|2[0-4]\\d|1\\d\\d|[1-9]?\\d)\\.){3}(?:25[0-5]|2[0-4]\\d|1\\d\\d|[1-9]?\\d)\\b");
    }

    public static string aTe()
    {
      return ("(?<![0-9A-Fa-f:])(?=[0-9A-Fa-f:]*[0-9A-Fa-f])(?:[0-9A-Fa-f]{0,4}:){2,7}[0-9A-Fa-f]{0,4}(?![0-9A-Fa-f:])");
    }

    public static string aTF()
    {
      return ("(?<![A-Za-z0-9+/])[A-Za-z0-9+/]{43}=(?![A-Za-z0-9+/=])");
    }

    public static string aTf()
    {
      return ("-----BEGIN [A-Z ]*PRIVATE KEY-----[\\s\\S]*?-----END [A-Z ]*PRIVATE KEY-----");
    }

    public static string aTG()
    {
      return ("\\b[A-Za-z0-9._%+-]+@[A-Za-z0-9.-]+\\.[A-Za-z]{2,}\\b");
    }

    public static string aTg()
    {
      return ("(?i)\\b((?:password|passwd|pwd|secret|token|access_token|refresh_token|id_token|api_key|apikey|key|code|signature|sig|otp)=)[^&\\s]+");
    }

    public static string aTH()
    {
      return ("\\b(?:[0-9A-Fa-f]{8}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{12}|[0-9A-Fa-f]{24,})\\b");
    }

    public static string eH()
    {
      return ("users");
    }

    public static string aTh()
    {
      return ("accounts");
    }

    public static string aTI()
    {
      return ("devices");
    }

    public static string aTi()
    {
      return ("lobbies");
    }

    public static string aSy()
    {
      return ("quests");
    }

    public static string aTJ()
    {
      return ("notifications");
    }

    public static string aTj()
    {
      return ("exits");
    }

    public static string Nk()
    {
      return ("sessions");
    }

    public static string aTK()
    {
      return ("relays");
    }

    public static string aTk()
    {
      return ("regions");
    }

    public static string aTL()
    {
      return ("items");
    }

    public static string aTl()
    {
      return ("achievements");
    }

    public static string fO()
    {
      return ("campaigns");
    }

    public static string aTM()
    {
      return ("invites");
    }

    public static string aTm()
    {
      return ("members");
    }

    public static string aTN()
    {
      return ("requests");
    }

    public static string aTn()
    {
      return ("characters");
    }

    public static string aTO()
    {
      return ("links");
    }

    public static string aTo()
    {
      return ("orders");
    }

    public static string aTP()
    {
      return ("me");
    }

    public static string aTp()
    {
      return ("current");
    }

    public static string aTQ()
    {
      return ("find");
    }

    public static string aTq()
    {
      return ("create");
    }

    public static string aTR()
    {
      return ("edit");
    }

    public static string aTr()
    {
      return ("visibility");
    }

    public static string aTS()
    {
      return ("lookup");
    }

    public static string aTs()
    {
      return ("join");
    }

    public static string aTT()
    {
      return ("settings");
    }

    public static string aTt()
    {
      return ("leave");
    }

    public static string aTU()
    {
      return ("claim");
    }

    public static string aTu()
    {
      return ("purchase");
    }

    public static string aTV()
    {
      return ("status");
    }

    public static string aTv()
    {
      return ("summary");
    }

    public static string aTW()
    {
      return ("history");
    }

    public static string aTw()
    {
      return ("link");
    }

    public static string aTX()
    {
      return ("unlink");
    }

    public static string aTx()
    {
      return ("verify");
    }

    public static string aTY()
    {
      return ("start");
    }

    public static string aTy()
    {
      return ("end");
    }

    public static string aTZ()
    {
      return ("refresh");
    }

    public static string aTz()
    {
      return ("profile");
    }

    public static string me()
    {
      return ("pvp");
    }

    public static string asB()
    {
      return ("logger.session_start");
    }

    public static string asb()
    {
      return ("version=");
    }

    public static string asC()
    {
      return (" session=");
    }

    public static string asc()
    {
      return (" os=");
    }

    public static string asD()
    {
      return (" arch=");
    }

    public static string asE()
    {
      return ("x64");
    }

    public static string asd()
    {
      return ("x86");
    }

    public static string ase()
    {
      return ("INFO");
    }

    public static string asF()
    {
      return ("WARN");
    }

    public static string asf()
    {
      return ("ERROR");
    }

    public static string asG()
    {
      return ("EVENT");
    }

    public static string asg()
    {
      return ("ALERT");
    }

    public static string asH()
    {
      return (".log");
    }

    public static string ash()
    {
      return ("nordevio.log");
    }

    public static string asI()
    {
      return (" [");
    }

    public static string asi()
    {
      return ("] [");
    }

    public static string asJ()
    {
      return (" correlation=");
    }

    public static string asj()
    {
      return (" [PROBE] [analyzer] ");
    }

    public static string asK()
    {
      return ("probe.log");
    }

    public static string SZ()
    {
      return ("\n");
    }

    public static string ask()
    {
      return ("\r");
    }

    public static string asL()
    {
      return ("Bearer [redacted]");
    }

    public static string asl()
    {
      return ("[jwt]");
    }

    public static string BlY()
    {
      return ("[redacted]");
    }

    public static string asM()
    {
      return ("[email]");
    }

    public static string asm()
    {
      return ("[key]");
    }

    public static string asN()
    {
      return ("[token]");
    }

    public static string asn()
    {
      return ("[user]");
    }

    public static string asO()
    {
      return ("[ip]");
    }

    public static string Bly()
    {
      return ("[ipv6]");
    }

    public static string aso()
    {
      return ("[id]");
    }

    public static string asp()
    {
      return (":id");
    }

    public static string Fh()
    {
      return ("/");
    }

    public static string asQ()
    {
      return (":token");
    }

    public static string asq()
    {
      return ("hresult=0x");
    }

    public static string asR()
    {
      return ("X8");
    }

    public static string asr()
    {
      return ("status=");
    }

    public static string asS()
    {
      return ("code=");
    }

    public static string ass()
    {
      return ("inner=");
    }

    public static string asT()
    {
      return ("Nordevio.FileLogger");
    }

    public static string ast()
    {
      return (" [WARN] [logger] entries dropped by the log queue: ");
    }

    public static string BlZ()
    {
      return ("*.log");
    }

    public static string asu()
    {
      return (".1");
    }

    public static string asU()
    {
      return (".");
    }

    public static string asV()
    {
      return ("2.0.0");
    }

    public static string LoadCachedString859()
    {
      return ("valorant");
    }

    public static string LoadCachedString811()
    {
      return ("dota");
    }

    public static string LoadCachedString851()
    {
      return ("counter");
    }

    public static string LoadCachedString900()
    {
      return ("warzone");
    }

    public static string LoadCachedString901()
    {
      return ("call of duty");
    }

    public static string LoadCachedString913()
    {
      return ("fortnite");
    }

    public static string LoadCachedString922()
    {
      return ("apex");
    }

    public static string LoadCachedString924()
    {
      return ("overwatch");
    }

    public static string LoadCachedString926()
    {
      return ("league");
    }

    public static string ary()
    {
      return ("^(?:F[01])?\\s*(?:M[\\s\\d.,;-]+(?:L[\\s\\d.,;-]+)+)+[zZ]?$");
    }

    public static string arg()
    {
      return ("Segoe UI, Tahoma");
    }

    public static string GetString6499()
    {
      return ("application/json");
    }

    public static string oZ()
    {
      return ("node");
    }

    public static string oz()
    {
      return ("dark");
    }

    public static string LoadString5337()
    {
      return ("لیگ آف لجندز");
    }

    public static string LoadString5338()
    {
      return ("league of legends");
    }

    public static string LoadString5339()
    {
      return ("لیگ اف لجندز");
    }

    public static string LoadString5340()
    {
      return ("اورواچ");
    }

    public static string LoadString5341()
    {
      return ("اوورواچ");
    }

    public static string LoadString5342()
    {
      return ("ماینکرفت");
    }

    public static string LoadString5343()
    {
      return ("minecraft");
    }

    public static string LoadString5344()
    {
      return ("ماین کرافت");
    }

    public static string LoadString5345()
    {
      return ("والورانت");
    }

    public static string LoadString5346()
    {
      return ("ولورانت");
    }

    public static string LoadString5347()
    {
      return ("دوتا");
    }

    public static string LoadString5348()
    {
      return ("کانتر استرایک");
    }

    public static string LoadString5349()
    {
      return ("counter strike");
    }

    public static string LoadString5350()
    {
      return ("کانتر");
    }

    public static string LoadString5351()
    {
      return ("کال آف دیوتی");
    }

    public static string LoadString5352()
    {
      return ("کالاف دیوتی");
    }

    public static string LoadString5353()
    {
      return ("وارزون");
    }

    public static string LoadString5354()
    {
      return ("اپکس");
    }

    public static string LoadString5355()
    {
      return ("جی تی ای");
    }

    public static string LoadString5356()
    {
      return ("gta");
    }

    public static string LoadString5357()
    {
      return ("جیتیای");
    }

    public static string LoadString5358()
    {
      return ("فیفا");
    }

    public static string LoadString5359()
    {
      return ("fifa");
    }

    public static string LoadString5360()
    {
      return ("بتلفیلد");
    }

    public static string LoadString5361()
    {
      return ("battlefield");
    }

    public static string TransliterationSource20()
    {
      return ("لیگ");
    }

    public static string LoadString5362()
    {
      return ("رینبو سیکس");
    }

    public static string LoadString5363()
    {
      return ("rainbow six");
    }

    public static string TransliterationSource22()
    {
      return ("راکت لیگ");
    }

    public static string TransliterationTarget22()
    {
      return ("rocket league");
    }

    public static string LoadString5364()
    {
      return ("دستینی");
    }

    public static string TransliterationTarget23()
    {
      return ("destiny");
    }

    public static string TransliterationSource24()
    {
      return ("تارکوف");
    }

    public static string LoadString5365()
    {
      return ("tarkov");
    }

    public static string LoadString5366()
    {
      return ("وارکرفت");
    }

    public static string LoadString5367()
    {
      return ("warcraft");
    }

    public static string LoadString5368()
    {
      return ("وار کرافت");
    }

    public static string TransliterationSource27()
    {
      return ("لجندز");
    }

    public static string LoadString5369()
    {
      return ("legends");
    }

    public static string LoadString5370()
    {
      return ("استرایک");
    }

    public static string LoadString5371()
    {
      return ("strike");
    }

    public static string LoadString5372()
    {
      return ("هارتستون");
    }

    public static string LoadString5373()
    {
      return ("hearthstone");
    }

    public static string LoadString5374()
    {
      return ("دیابلو");
    }

    public static string LoadString5375()
    {
      return ("diablo");
    }

    public static string LoadString5376()
    {
      return ("استیم");
    }

    public static string LoadString5377()
    {
      return ("steam");
    }

    public static string LoadString5378()
    {
      return ("اپیک");
    }

    public static string LoadString5379()
    {
      return ("epic");
    }

    public static string LoadString5380()
    {
      return ("پابجی");
    }

    public static string LoadString5381()
    {
      return ("فورزا");
    }

    public static string LoadString5382()
    {
      return ("forza");
    }

    public static string LoadString5383()
    {
      return ("فورتنایت");
    }

    public static string LoadString5384()
    {
      return ("فورت نایت");
    }

    public static string LoadString5385()
    {
      return ("روبلاکس");
    }

    public static string LoadCachedString1073()
    {
      return ("roblox");
    }

    public static string TransliterationSource38()
    {
      return ("الدن رینگ");
    }

    public static string TransliterationTarget38()
    {
      return ("elden ring");
    }

    public static string LoadString5386()
    {
      return ("دیسکورد");
    }

    public static string LoadString5387()
    {
      return ("discord");
    }

    public static string ata()
    {
      return ("interval");
    }

    public static string ot()
    {
      return ("yyyy-MM-dd HH:mm:ss.fff zzz");
    }

    public static string asx()
    {
      return ("account");
    }

    public static string LoadString5419()
    {
      return ("firmware");
    }

    public static string LoadString5420()
    {
      return ("install");
    }

    public static string LoadString5421()
    {
      return ("device");
    }

    public static string LoadString5422()
    {
      return ("D");
    }

    public static string LoadString5423()
    {
      return ("DeviceGuid");
    }

    public static string BqS()
    {
      return ("device.id");
    }

    public static string LoadString5424()
    {
      return ("Software\\Nordevio");
    }

    public static string LoadString5425()
    {
      return ("smbios-uuid");
    }

    public static string LoadString5426()
    {
      return ("board-serial");
    }

    public static string LoadString5427()
    {
      return ("to be filled by o.e.m.");
    }

    public static string LoadString5428()
    {
      return ("default string");
    }

    public static string LoadString5429()
    {
      return ("system serial number");
    }

    public static string LoadString5430()
    {
      return ("base board serial number");
    }

    public static string LoadString5431()
    {
      return ("not applicable");
    }

    public static string pg()
    {
      return ("none");
    }

    public static string LoadString5432()
    {
      return ("not specified");
    }

    public static string LoadString5433()
    {
      return ("not available");
    }

    public static string LoadString5434()
    {
      return ("invalid");
    }

    public static string LoadString5435()
    {
      return ("chassis serial number");
    }

    public static string LoadString5436()
    {
      return ("0123456789");
    }

    public static string LoadString5437()
    {
      return ("empty");
    }

    public static string asP()
    {
      return ("unknown");
    }

    public static string LoadString5438()
    {
      return ("n/a");
    }

    public static string LoadString5439()
    {
      return ("install.id");
    }

    public static string LoadString5440()
    {
      return ("Programs");
    }

    public static string LoadString5441()
    {
      return ("NordevioClient");
    }

    public static string atA()
    {
      return ("N");
    }

    public static string BAR()
    {
      return ("InstallId");
    }

    public static string LoadString5443()
    {
      return ("nordevio-id|");
    }

    public static string dq()
    {
      return ("|");
    }
  }
}
