namespace Resources
{
  partial class StringTable
  {
    public static string Boj()
    {
      return ("presence.no_application_id");
    }

    public static string BoK()
    {
      return ("discord-ipc-");
    }

    public static string Bok()
    {
      return ("v");
    }

    public static string BoL()
    {
      return ("client_id");
    }

    public static string Bol()
    {
      return ("READY");
    }

    public static string BoM()
    {
      return ("Discord rejected the RPC handshake.");
    }

    public static string Bom()
    {
      return ("presence.connected");
    }

    public static string BoN()
    {
      return ("pipe=");
    }

    public static string Bon()
    {
      return (" cycle=");
    }

    public static string BoO()
    {
      return (" elapsed_ms=");
    }

    public static string Boo()
    {
      return ("presence.unavailable");
    }

    public static string BoP()
    {
      return ("timeouts=");
    }

    public static string Bop()
    {
      return (" cancelled=");
    }

    public static string BoQ()
    {
      return (" errors=");
    }

    public static string Boq()
    {
      return (" last_error=");
    }

    public static string BCX()
    {
      return (" total_ms=");
    }

    public static string BoR()
    {
      return ("presence.discord_not_running");
    }

    public static string Bog()
    {
      return ("cmd");
    }

    public static string BoH()
    {
      return ("SET_ACTIVITY");
    }

    public static string Boh()
    {
      return ("args");
    }

    public static string BoI()
    {
      return ("pid");
    }

    public static string Boi()
    {
      return ("activity");
    }

    public static string BoJ()
    {
      return ("nonce");
    }

    public static string LoadCachedString788()
    {
      return ("Connected");
    }

    public static string Bor()
    {
      return ("state");
    }

    public static string BoS()
    {
      return ("Optimizing connection");
    }

    public static string Bos()
    {
      return ("details");
    }

    public static string gc()
    {
      return (" • ");
    }

    public static string BoT()
    {
      return ("timestamps");
    }

    public static string BNk()
    {
      return ("start");
    }

    public static string Bot()
    {
      return ("buttons");
    }

    public static string aSN()
    {
      return ("label");
    }

    public static string aHn()
    {
      return ("Get Nordevio");
    }

    public static string BoU()
    {
      return ("url");
    }

    public static string Bou()
    {
      return ("https://nordevio.example");
    }

    public static string aHV()
    {
      return ("Join our Discord");
    }

    public static string kt()
    {
      return ("https://nordevio.example/discord");
    }

    public static string BoV()
    {
      return ("assets");
    }

    public static string Bov()
    {
      return ("large_image");
    }

    public static string BoW()
    {
      return ("large_text");
    }

    public static string Bow()
    {
      return ("discord.presence_send");
    }

    public static string BoX()
    {
      return ("presence.send_failed");
    }

    public static string GetString6217()
    {
      return ("suppressed=");
    }

    public static string BoZ()
    {
      return ("presence.reconnect_started");
    }

    public static string Boz()
    {
      return ("presence.reconnected");
    }

    public static string BPA()
    {
      return ("presence.reconnect_failed");
    }

    public static string BPa()
    {
      return ("presence.reconnect_stopped");
    }

    public static string BoY()
    {
      return ("Discord pipe is not connected.");
    }

    public static string Boy()
    {
      return ("Discord frame has an invalid length.");
    }

    public static string Box()
    {
      return ("Discord pipe was closed.");
    }

    public static string LoadCachedString735()
    {
      return ("Very good");
    }

    public static string UnstableTunnel()
    {
      return ("tunnel_unstable");
    }

    public static string UnstableConnection()
    {
      return ("connection_unstable");
    }

    public static string QualityUnavailable()
    {
      return ("unknown");
    }

    public static string TheQualityOfConnectionWasBadDuringTesting()
    {
      return ("gateway_slow");
    }

    public static string ConnectionIsOverloaded()
    {
      return ("connection_overloaded");
    }

    public static string TheTunnelStoppedResponding()
    {
      return ("tunnel_unresponsive");
    }

    public static string TheConnectionBecameUnstableWhileUsingIt()
    {
      return ("entry_unstable");
    }

    public static string SomePackagesAreLost()
    {
      return ("entry_udp_loss");
    }

    public static string VeryHighJitter()
    {
      return ("high_jitter");
    }

    public static string UnstableNetwork()
    {
      return ("network_unstable");
    }

    public static string LoadString5388()
    {
      return ("local_network");
    }

    public static string CaptionText()
    {
      return ("نوردویو");
    }

    public static string Mw()
    {
      return ("pending");
    }

    public static string Mx()
    {
      return ("cancelled");
    }

    public static string aSM()
    {
      return (" selected=");
    }

    public static string LoadCachedString761()
    {
      return ("diagnostics");
    }

    public static string aTA()
    {
      return ("discord");
    }

    public static string ApplyingFixText()
    {
      return ("در حال اعمال اصلاح…");
    }

    public static string HostGroupsFailedLog()
    {
      return ("diagnostics.host_groups_failed");
    }

    public static string HostGroupsFailedText()
    {
      return ("دریافت فهرست سرویس‌ها از سرور ممکن نشد.");
    }

    public static string NoHostGroupsText()
    {
      return ("سرویسی برای بررسی وجود ندارد.");
    }

    public static string HostProbePrefix()
    {
      return ("در حال پینگ سرویس‌ها در ");
    }

    public static string HostProbeSuffix()
    {
      return (" دور…");
    }

    public static string LoadString5225()
    {
      return ("پینگ سرویس‌ها: دور ");
    }

    public static string ProgressSeparator()
    {
      return (" از ");
    }

    public static string LoadString5199()
    {
      return ("…\n");
    }

    public static string GroupNamePrefix()
    {
      return ("«");
    }

    public static string GroupNameSuffix()
    {
      return ("» بسته از دست می‌دهد.");
    }

    public static string ReceivedSuffix()
    {
      return (" پاسخ");
    }

    public static string LossPrefix()
    {
      return ("، اتلاف ");
    }

    public static string AveragePrefix()
    {
      return ("، میانگین ");
    }

    public static string MillisecondsSuffix()
    {
      return (" میلی‌ثانیه");
    }

    public static string LinePrefix()
    {
      return ("• ");
    }

    public static string LineSuffix()
    {
      // right-to-left mark: keeps the digits and units at the end of a Persian line in order
      return ("\u200F");
    }

    public static string ServerLabelPrefix()
    {
      return ("سرور «");
    }

    public static string ServerLabelSuffix()
    {
      return ("»");
    }

    public static string UnreachableText()
    {
      return ("پاسخی دریافت نشد");
    }

    public static string ServersFailedLog()
    {
      return ("diagnostics.servers_failed");
    }

    public static string ServerProbeText()
    {
      return ("در حال آماده‌سازی بررسی سرورها…");
    }

    public static string ServerProgressPrefix()
    {
      return ("ارسال بسته‌های آزمایشی UDP به سرورها…\n");
    }

    public static string ConnectedReason()
    {
      return ("اتصال فعال است");
    }

    public static string InstallationWarningReason()
    {
      return ("نصب WireSock کامل نیست");
    }

    public static string RouteCheckText()
    {
      return ("\nدر حال آزمایش اتصال تونل به سرورها…");
    }

    public static string RouteTimeoutLog()
    {
      return ("diagnostics.route_timeout");
    }

    public static string ReachableOutcomeText()
    {
      return ("اتصال آزمایشی تونل به سرورها موفق بود.");
    }

    public static string RestrictedOutcomeText()
    {
      return ("اتصال برقرار شد، اما شبکهٔ شما بخشی از ترافیک را محدود می‌کند.");
    }

    public static string BlockedOutcomeText()
    {
      return ("اتصال تونل به سرورها مسدود است.");
    }

    public static string DegradedOutcomeText()
    {
      return ("اتصال برقرار شد، اما کیفیت آن پایین است.");
    }

    public static string TimedOutOutcomeText()
    {
      return ("آزمایش اتصال تونل بیش از حد طول کشید.");
    }

    public static string SkippedOutcomePrefix()
    {
      return ("آزمایش اتصال تونل انجام نشد: ");
    }

    public static string ReachableLossNote()
    {
      return ("سرورها در دسترس‌اند، اما بخشی از بسته‌ها از دست می‌رود؛ مودم یا اینترنت خود را بررسی کنید.");
    }

    public static string RestrictedNoResponseNote()
    {
      return ("هیچ سروری به بسته‌های UDP پاسخ نداد؛ احتمالاً اینترنت شما UDP را محدود کرده است.");
    }

    public static string RestrictedLossNote()
    {
      return ("شبکهٔ شما محدودیت دارد و بخشی از بسته‌ها از دست می‌رود.");
    }

    public static string RestrictedNote()
    {
      return ("شبکهٔ شما محدودیت دارد؛ اگر اتصال برقرار نشد، اینترنت دیگری را امتحان کنید.");
    }

    public static string LossNote()
    {
      return ("بخشی از بسته‌ها از دست می‌رود؛ کیفیت اینترنت خود را بررسی کنید.");
    }

    public static string NoPendingEntriesText()
    {
      return ("فایل hosts مشکلی ندارد.");
    }

    public static string PendingEntriesText()
    {
      return ("فایل hosts ورودی‌هایی دارد که دسترسی به سرورهای نوردویو را مختل می‌کند.");
    }

    public static string EntriesCheckFailedLog()
    {
      return ("diagnostics.hosts_check_failed");
    }

    public static string EntriesCheckFailedText()
    {
      return ("بررسی فایل hosts ممکن نشد.");
    }

    public static string DiagnosticsVersion()
    {
      return ("3.4.8.1");
    }

    public static string CheckingText()
    {
      return ("در حال بررسی…");
    }

    public static string CheckErrorLog()
    {
      return ("diagnostics.check_failed");
    }

    public static string CheckErrorText()
    {
      return ("این بررسی با خطا متوقف شد.");
    }

    public static string FixBlockedText()
    {
      return ("برای نصب دوبارهٔ WireSock ابتدا اتصال را قطع کنید.");
    }

    public static string ConfirmFixText()
    {
      return ("WireSock دوباره دانلود و نصب می‌شود. ادامه می‌دهید؟");
    }

    public static string FixingText()
    {
      return ("در حال دانلود و نصب WireSock…");
    }

    public static string FixFailedNote()
    {
      return ("اصلاح انجام نشد؛ برنامه را با دسترسی Administrator اجرا کنید و دوباره امتحان کنید.");
    }

    public static string FixErrorLog()
    {
      return ("diagnostics.fix_failed");
    }

    public static string FixErrorNote()
    {
      return ("هنگام اصلاح خطایی رخ داد.");
    }

    public static string ns()
    {
      return ("nordevio");
    }

    public static string aXj()
    {
      return ("Program Files");
    }

    public static string aXK()
    {
      return ("Program Files (x86)");
    }

    public static string aXk()
    {
      return ("ProgramData");
    }

    public static string aXL()
    {
      return ("Games");
    }

    public static string rs()
    {
      return ("common");
    }

    public static string aXf()
    {
      return ("steamapps");
    }

    public static string aXl()
    {
      return ("Epic Games");
    }

    public static string aXM()
    {
      return ("Riot Games");
    }

    public static string aXm()
    {
      return ("GOG Galaxy");
    }

    public static string aXN()
    {
      return ("Origin Games");
    }

    public static string aXn()
    {
      return ("EA Games");
    }

    public static string aXO()
    {
      return ("Ubisoft Game Launcher");
    }

    public static string aXo()
    {
      return ("Battle.net");
    }

    public static string aXP()
    {
      return ("XboxGames");
    }

    public static string aXp()
    {
      return ("WindowsApps");
    }

    public static string aXQ()
    {
      return ("SteamLibrary");
    }

    public static string aXq()
    {
      return ("Desktop");
    }

    public static string aXR()
    {
      return ("Downloads");
    }

    public static string aXr()
    {
      return ("Documents");
    }

    public static string aXS()
    {
      return ("AppData");
    }

    public static string aXs()
    {
      return ("Local");
    }

    public static string aXT()
    {
      return ("repos");
    }

    public static string aXt()
    {
      return (".gitignore");
    }

    public static string aXU()
    {
      return (".gitattributes");
    }

    public static string aXu()
    {
      return ("package.json");
    }

    public static string aXV()
    {
      return ("Cargo.toml");
    }

    public static string aXv()
    {
      return ("CMakeLists.txt");
    }

    public static string aXW()
    {
      return ("Makefile");
    }

    public static string aXw()
    {
      return ("go.mod");
    }

    public static string aXX()
    {
      return ("pom.xml");
    }

    public static string aXx()
    {
      return ("build.gradle");
    }

    public static string aXY()
    {
      return ("requirements.txt");
    }

    public static string aXy()
    {
      return ("pyproject.toml");
    }

    public static string aXZ()
    {
      return (".editorconfig");
    }

    public static string aXz()
    {
      return ("steam.exe");
    }

    public static string axA()
    {
      return ("steamwebhelper.exe");
    }

    public static string axa()
    {
      return ("EpicGamesLauncher.exe");
    }

    public static string axB()
    {
      return ("Battle.net.exe");
    }

    public static string axb()
    {
      return ("RiotClientServices.exe");
    }

    public static string axC()
    {
      return ("EADesktop.exe");
    }

    public static string axc()
    {
      return ("Origin.exe");
    }

    public static string axD()
    {
      return ("GalaxyClient.exe");
    }

    public static string axd()
    {
      return ("upc.exe");
    }

    public static string axE()
    {
      return ("explorer.exe");
    }

    public static string axe()
    {
      return ("cmd.exe");
    }

    public static string axF()
    {
      return ("conhost.exe");
    }

    public static string axf()
    {
      return ("Discord.exe");
    }

    public static string axG()
    {
      return ("_CommonRedist");
    }

    public static string axg()
    {
      return ("DirectX");
    }

    public static string axH()
    {
      return ("vcredist");
    }

    public static string axh()
    {
      return ("EasyAntiCheat");
    }

    public static string axI()
    {
      return ("BattlEye");
    }

    public static string axi()
    {
      return ("CrashReport");
    }

    public static string axJ()
    {
      return ("__Installer");
    }

    public static string axj()
    {
      return ("unins");
    }

    public static string axK()
    {
      return ("setup");
    }

    public static string axk()
    {
      return ("crash");
    }

    public static string axL()
    {
      return ("updater");
    }

    public static string axl()
    {
      return ("installer");
    }

    public static string axM()
    {
      return ("UnityCrashHandler");
    }

    public static string axm()
    {
      return ("UE4Prereq");
    }

    public static string axN()
    {
      return ("dotNetFx");
    }

    public static string axn()
    {
      return ("DXSETUP");
    }

    public static string axO()
    {
      return ("chrome.exe");
    }

    public static string axo()
    {
      return ("msedge.exe");
    }

    public static string axP()
    {
      return ("firefox.exe");
    }

    public static string axp()
    {
      return ("opera.exe");
    }

    public static string axQ()
    {
      return ("brave.exe");
    }

    public static string axq()
    {
      return ("vivaldi.exe");
    }

    public static string axR()
    {
      return ("iexplore.exe");
    }

    public static string axr()
    {
      return ("browser.exe");
    }

    public static string axS()
    {
      return ("chromium.exe");
    }

    public static string axs()
    {
      return ("waterfox.exe");
    }

    public static string axT()
    {
      return ("librewolf.exe");
    }

    public static string axt()
    {
      return ("palemoon.exe");
    }

    public static string axU()
    {
      return ("seamonkey.exe");
    }

    public static string axu()
    {
      return ("maxthon.exe");
    }

    public static string axV()
    {
      return ("thorium.exe");
    }

    public static string awW()
    {
      return ("*");
    }

    public static string aww()
    {
      return ("apps");
    }

    public static string awX()
    {
      return ("finder.excluded");
    }

    public static string awx()
    {
      return ("exe=");
    }

    public static string awY()
    {
      return (" excluded=");
    }

    public static string awy()
    {
      return ("finder.result");
    }

    public static string awZ()
    {
      return (" seeds=");
    }

    public static string awz()
    {
      return (";");
    }

    public static string aXA()
    {
      return (" found=");
    }

    public static string aXa()
    {
      return (" ms=");
    }

    public static string aXB()
    {
      return (" index=");
    }

    public static string aXb()
    {
      return ("ready");
    }

    public static string aXC()
    {
      return (".exe");
    }

    public static string aXh()
    {
      return ("\\");
    }

    public static string aXc()
    {
      return ("finder.index_built");
    }

    public static string aXD()
    {
      return ("roots=");
    }

    public static string aXd()
    {
      return ("finder.index_failed");
    }

    public static string aXE()
    {
      return ("*.exe");
    }

    public static string aXe()
    {
      return ("Software\\Valve\\Steam");
    }

    public static string aXF()
    {
      return ("SteamPath");
    }

    public static string aXG()
    {
      return ("libraryfolders.vdf");
    }

    public static string aXg()
    {
      return ("\"path\"\\s+\"([^\"]+)\"");
    }

    public static string aXH()
    {
      return ("\\\\");
    }

    public static string aXI()
    {
      return ("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
    }

    public static string aXi()
    {
      return ("SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
    }

    public static string aXJ()
    {
      return ("InstallLocation");
    }

    public static string NotMeasuredText()
    {
      return ("Not tested");
    }

    public static string atc()
    {
      return ("\"");
    }

    public static string aWi()
    {
      return ("WireSock نصب نشده است.");
    }

    public static string aWJ()
    {
      return ("آداپتور شبکهٔ WireSock پیدا نشد.");
    }

    public static string aWj()
    {
      return ("1.4.7.1");
    }

    public static string aWK()
    {
      return ("نامشخص");
    }

    public static string aWk()
    {
      return ("نسخهٔ نصب‌شدهٔ WireSock (");
    }

    public static string aWL()
    {
      return (") با نسخهٔ مورد نیاز (");
    }

    public static string aWl()
    {
      return (") یکسان نیست.");
    }

    public static string aWM()
    {
      return ("WireSock نسخهٔ ");
    }

    public static string aWm()
    {
      return (" نصب و آماده است.");
    }

    public static string BOY()
    {
      return ("فایل‌های درایور پیدا نشد.");
    }

    public static string BOy()
    {
      return ("امضای فایل‌های درایور معتبر نیست.");
    }

    public static string BOZ()
    {
      return ("فایل‌های درایور سالم و امضاشده هستند.");
    }

    public static string BOz()
    {
      return ("بررسی فایل‌های درایور ناموفق بود: ");
    }

    public static string BOX()
    {
      return ("درایور تونل نصب یا تأیید نشده است.");
    }

    public static string BOx()
    {
      return ("آماده است.");
    }

    public static string BoA()
    {
      return ("درایور WireGuard آماده نیست.");
    }

    public static string BHf()
    {
      return ("NDV-ECHO:");
    }

    public static string BoE()
    {
      return ("route.candidates");
    }

    public static string Boe()
    {
      return ("profiles=");
    }

    public static string BoF()
    {
      return (" eligible=");
    }

    public static string Bof()
    {
      return ("route.probe_failed");
    }

    public static string Boc()
    {
      return ("-NoProfile -NonInteractive -ExecutionPolicy Bypass -Command \"");
    }

    public static string BoD()
    {
      // the command goes inside -Command "..." so its own double quotes are escaped
      return ("\\\"");
    }

    public static string Bod()
    {
      return ("PowerShell could not be started.");
    }

    public static string BoC()
    {
      return ("$h = Join-Path $env:SystemRoot 'System32\\drivers\\etc\\hosts'; if (Test-Path -LiteralPath $h) { Get-Content -LiteralPath $h | Where-Object { $_ -match '^\\s*[^#\\s]' -and $_ -match 'nordevio' } }");
    }

    public static string Boa()
    {
      return ("$h = Join-Path $env:SystemRoot 'System32\\drivers\\etc\\hosts'; $l = '");
    }

    public static string BoB()
    {
      return ("'; $c = @(Get-Content -LiteralPath $h | Where-Object { $_.Trim() -ne $l }); Set-Content -LiteralPath $h -Value $c -Encoding Default");
    }

    public static string Bob()
    {
      return ("hosts.entries_removed");
    }
  }
}
