namespace Resources
{
  partial class StringTable
  {
    static StringTable()
    {
      Utf8Data = (
        "                                 "u8 + // TextAt0
        "                            "u8 + // TextAt33
        "                                    "u8 + // TextAt61
        "                        "u8 + // TextAt97
        "                        "u8 + // TextAt121
        "                                                                                                                                                    "u8 + // TextAt145
        "                          "u8 + // TextAt293
        "                                                                                                                     "u8 + // TextAt319
        "                                                                                             "u8 + // TextAt436
        "Nordevio - lower ping for online games "u8 + // TextAt529
        "                                                        "u8 + // TextAt568
        "Nordevi"u8 + // TextAt624
        "configs"u8 + // TextAt631
        "                                            "u8 + // TextAt638
        "               "u8 + // TextAt682
        "             "u8 + // TextAt697
        "                         "u8 + // TextAt710
        "                        "u8 + // TextAt735
        "                          "u8 + // TextAt759
        "        "u8 + // TextAt785
        "                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                    "u8 + // TextAt793
        "-"u8 + // TextAt7069
        " "u8 + // TextAt7070
        "  "u8 + // TextAt7071
        "                  "u8 + // TextAt7073
        "               "u8 + // TextAt7091
        "logs"u8 + // TextAt7106
        "           "u8 + // TextAt7110
        " "u8 + // TextAt7121
        "                       "u8 + // TextAt7122
        "] "u8 + // TextAt7145
        "failed"u8 + // TextAt7147
        "     "u8 + // TextAt7153
        "       "u8 + // TextAt7158
        "       "u8 + // TextAt7165
        "         "u8 + // TextAt7172
        "                  "u8 + // TextAt7181
        "startup"u8 + // TextAt7199
        "               "u8 + // TextAt7206
        "             "u8 + // TextAt7221
        "0.00"u8 + // TextAt7234
        " GB"u8 + // TextAt7238
        "0.0"u8 + // TextAt7241
        " MB"u8 + // TextAt7244
        " KB"u8 + // TextAt7247
        " B"u8 + // TextAt7250
        "      "u8 + // TextAt7252
        "                                    "u8 + // TextAt7258
        "'"u8 + // TextAt7294
        "''"u8 + // TextAt7295
        "پیغام جدید "u8 + // TextAt7297
        "ThemeBodyFont"u8 + // TextAt7317
        "باشه"u8 + // TextAt7330
        "انصراف"u8 + // TextAt7338
        "بله"u8 + // TextAt7350
        "خیر"u8 + // TextAt7356
        "Something went wrong"u8 + // TextAt7362
        "Attention required"u8 + // TextAt7382
        "Please confirm"u8 + // TextAt7400
        "مشکلی پیش آمد"u8 + // TextAt7414
        "توجه"u8 + // TextAt7438
        "لطفا\u064B تأیید کنید"u8 + // TextAt7446
        "!"u8 + // TextAt7476
        "ThemeDangerBrush"u8 + // TextAt7477
        "ThemeWarningBrush"u8 + // TextAt7493
        "?"u8 + // TextAt7510
        "ThemeAccentBrightBrush"u8 + // TextAt7511
        "i"u8 + // TextAt7533
        "جزئیات کامل خطا "u8 + // TextAt7534
        "یک خطای غیرمنتظره رخ داد     "u8 + // TextAt7563
        "متن خطا:    \n\n"u8 + // TextAt7612
        "\n\nاین متن را کپی کنید و برای پشتیبانی نوردویو بفرستید تا مشکل سریع\u200Cتر بررسی شود. "u8 + // TextAt7632
        "\U0001F4CB کپی"u8 + // TextAt7777
        "تأییدیه"u8 + // TextAt7788
        "<ControlTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" TargetType=\"{x:Type Button}\"                             >\n <Border Background=\"{TemplateBinding Background}\" BorderBrush=\"{TemplateBinding BorderBrush}\" BorderThickness=\"1\" CornerRadius=\"9\" Padding=\"16,7\">\n  <ContentPresenter HorizontalAlignment=\"Center\" VerticalAlignment=\"Center\"/>\n </Border>\n <ControlTemplate.Triggers>\n  <Trigger Property=\"IsMouseOver\" Value=\"True\"><Setter Property=\"Opacity\" Value=\"0.85\"/></Trigger>\n </ControlTemplate.Triggers>\n</ControlTemplate>"u8 + // TextAt7802
        "اعلان  "u8 + // TextAt8410
        "OK"u8 + // TextAt8422
        "Cancel"u8 + // TextAt8424
        "No"u8 + // TextAt8430
        "Yes"u8 + // TextAt8432
        "✓ کپی شد"u8 + // TextAt8435
        "کپی نشد"u8 + // TextAt8450
        "                                                "u8 + // TextAt8463
        "ThemePanelBrush"u8 + // TextAt8511
        "ThemeBorderSoftBrush"u8 + // TextAt8526
        "ThemeElevatedBrush"u8 + // TextAt8546
        "pack://application:,,,/Nordevio;component/logo24.png"u8 + // TextAt8564
        "MTU setting"u8 + // TextAt8616
        "تنظیم MTU"u8 + // TextAt8627
        "ThemeTextBrush"u8 + // TextAt8641
        "×"u8 + // TextAt8655
        "ThemeMutedBrush"u8 + // TextAt8657
        "Choose MTU"u8 + // TextAt8672
        "MTU را انتخاب کنید"u8 + // TextAt8682
        "A smaller MTU can fix stalls, lost packets or games that will not connect on some networks. Keep the server default unless support asks you to change it.                           "u8 + // TextAt8712
        "کوچک\u200Cتر کردن MTU در بعضی شبکه\u200Cها قطع و وصل شدن، از دست رفتن بسته\u200Cها یا وصل نشدن بازی را برطرف می\u200Cکند. تا وقتی پشتیبانی از شما نخواسته، همان پیش\u200Cفرض سرور را نگه دارید.         "u8 + // TextAt8892
        "ThemeTextSecondaryBrush"u8 + // TextAt9201
        "ThemeAccentSoftBrush"u8 + // TextAt9224
        "ThemeAccentBorderBrush"u8 + // TextAt9244
        "Server default"u8 + // TextAt9266
        "پیش\u200Cفرض سرور"u8 + // TextAt9280
        "Chosen automatically."u8 + // TextAt9304
        "به\u200Cطور خودکار انتخاب می\u200Cشود"u8 + // TextAt9325
        "MTU "u8 + // TextAt9378
        ""u8 + // EmptyTextAt9382
        "Confirm"u8 + // TextAt9382
        "تایید"u8 + // TextAt9389
        "Cancel"u8 + // TextAt9399
        "Not selected"u8 + // TextAt9405
        " paths"u8 + // TextAt9417
        "1 path"u8 + // TextAt9423
        "Now active via "u8 + // TextAt9429
        "  ·  "u8 + // TextAt9444
        "Exit unavailable, please choose another: "u8 + // TextAt9450
        "                  "u8 + // TextAt9491
        " { "u8 + // TextAt9509
        "      "u8 + // TextAt9512
        "                "u8 + // TextAt9518
        "             "u8 + // TextAt9534
        "               "u8 + // TextAt9547
        "                "u8 + // TextAt9562
        "Intro"u8 + // TextAt9578
        "     "u8 + // TextAt9583
        "          "u8 + // TextAt9588
        "             "u8 + // TextAt9598
        "      "u8 + // TextAt9611
        "    "u8 + // TextAt9617
        "              "u8 + // TextAt9621
        "             "u8 + // TextAt9635
        "                  "u8 + // TextAt9648
        "          "u8 + // TextAt9666
        "✓"u8 + // TextAt9676
        "✕"u8 + // TextAt9679
        "   "u8 + // TextAt9682
        "..."u8 + // TextAt9685
        "  "u8 + // TextAt9688
        "                       "u8 + // TextAt9690
        "نصب برنامه و فایل\u200Cها "u8 + // TextAt9713
        "فایل\u200Cهای درایور تونل و امضای دیجیتال  "u8 + // TextAt9752
        "وضعیت نصب و نسخه\u0654 WireSock    "u8 + // TextAt9822
        "کارت شبکه\u0654 مجازی تونل   "u8 + // TextAt9866
        "اتصال به سرور بازی "u8 + // TextAt9908
        "سرورها  "u8 + // TextAt9942
        "NRPT"u8 + // TextAt9956
        "\n"u8 + // TextAt9960
        "سروری برای آزمایش پیدا نشد. پس از ورود دوباره امتحان کنید. "u8 + // TextAt9961
        "نتیجه\u0654 آزمایش سرورها:             \n"u8 + // TextAt10066
        " مورد نیاز به بررسی دارد."u8 + // TextAt10119
        "همه\u0654 موارد سالم است.  "u8 + // TextAt10163
        "                                                  "u8 + // TextAt10201
        "Plexa"u8 + // TextAt10251
        "WireSock"u8 + // TextAt10256
        "pack://application:,,,/Nordevio;component/N.ico"u8 + // TextAt10264
        "Before you connect"u8 + // TextAt10311
        "Choose your connection mode"u8 + // TextAt10329
        "You can switch engines any time in Settings.  "u8 + // TextAt10356
        "Close (keeps the current engine)"u8 + // TextAt10402
        "\uE946"u8 + // TextAt10434
        "Not sure? Keep WireSock. It works with every game and needs no extra setup."u8 + // TextAt10437
        "Continue"u8 + // TextAt10512
        "ThemePrimaryButtonStyle"u8 + // TextAt10520
        "\uE73E"u8 + // TextAt10543
        "Segoe Fluent Icons, Segoe MDL2 Assets"u8 + // TextAt10546
        "Proven VPN tunnel"u8 + // TextAt10583
        "\uE71B"u8 + // TextAt10600
        "Best for all games"u8 + // TextAt10603
        "Tunnels the whole game, end to end."u8 + // TextAt10621
        "\uE774"u8 + // TextAt10656
        "Private DNS while connected, nothing leaks  "u8 + // TextAt10659
        "\uE713"u8 + // TextAt10703
        "Installs a network adapter"u8 + // TextAt10706
        "Relay mesh"u8 + // TextAt10732
        "\uE945"u8 + // TextAt10742
        "Best for lag spikes"u8 + // TextAt10745
        "Sends packets over up to 3 relays at once.  "u8 + // TextAt10764
        "Routes only the games you choose."u8 + // TextAt10808
        "Uses a packet capture driver instead."u8 + // TextAt10841
        "\uE7BA"u8 + // TextAt10878
        "Some anti-cheat systems may block it"u8 + // TextAt10881
        "fa"u8 + // TextAt10917
        "en"u8 + // TextAt10919
        "client"u8 + // TextAt10921
        "                "u8 + // TextAt10927
        "         "u8 + // TextAt10943
        "       "u8 + // TextAt10952
        "  "u8 + // TextAt10959
        "                 "u8 + // TextAt10961
        "                                                 "u8 + // TextAt10978
        "                                                                                    "u8 + // TextAt11027
        "   "u8 + // TextAt11111
        "pubg"u8 + // TextAt11114
        "      "u8 + // TextAt11118
        "                   "u8 + // TextAt11124
        "                                                                        "u8 + // TextAt11143
        "                 "u8 + // TextAt11215
        "                                                                                "u8 + // TextAt11232
        "                     "u8 + // TextAt11312
        "                                                               "u8 + // TextAt11333
        "                   "u8 + // TextAt11396
        "                                                     "u8 + // TextAt11415
        "1.1.1.1"u8 + // TextAt11468
        "console"u8 + // TextAt11475
        "               "u8 + // TextAt11482
        "method="u8 + // TextAt11497
        "relayed"u8 + // TextAt11504
        "wireguard-nt"u8 + // TextAt11511
        " testing="u8 + // TextAt11523
        "      "u8 + // TextAt11532
        "                                                                                                                              "u8 + // TextAt11538
        "                                                                            "u8 + // TextAt11664
        "                                                                                "u8 + // TextAt11740
        "                                                                                               "u8 + // TextAt11820
        "                                                                                                                "u8 + // TextAt11915
        "                                                     "u8 + // TextAt12027
        "                                                                                                           "u8 + // TextAt12080
        "                                                                                                              "u8 + // TextAt12187
        "  "u8 + // TextAt12297
        "    "u8 + // TextAt12299
        "gateway"u8 + // TextAt12303
        "api"u8 + // TextAt12310
        "--"u8 + // TextAt12313
        "                        "u8 + // TextAt12315
        "exception="u8 + // TextAt12339
        "auto"u8 + // TextAt12349
        "                                 "u8 + // TextAt12353
        "                            "u8 + // TextAt12386
        "Any"u8 + // TextAt12414
        "                                                            "u8 + // TextAt12417
        "             "u8 + // TextAt12477
        "    "u8 + // TextAt12490
        "               "u8 + // TextAt12494
        "             "u8 + // TextAt12509
        "                       "u8 + // TextAt12522
        " / "u8 + // TextAt12545
        "                          "u8 + // TextAt12548
        "                      "u8 + // TextAt12574
        "                        "u8 + // TextAt12596
        "                                             "u8 + // TextAt12620
        "0"u8 + // TextAt12665
        " ms"u8 + // TextAt12666
        "%"u8 + // TextAt12669
        "0.00 Mbps"u8 + // TextAt12670
        "0 B"u8 + // TextAt12679
        "00:00:00"u8 + // TextAt12682
        "                            "u8 + // TextAt12690
        "              "u8 + // TextAt12718
        "                                       "u8 + // TextAt12732
        "  "u8 + // TextAt12771
        ":"u8 + // TextAt12773
        "default"u8 + // TextAt12774
        "Disconnect"u8 + // TextAt12781
        "Connected"u8 + // TextAt12791
        "Connect"u8 + // TextAt12800
        "             "u8 + // TextAt12807
        "DNS fix inactive"u8 + // TextAt12820
        "DNS fix applied"u8 + // TextAt12836
        "ThemeBorderBrush"u8 + // TextAt12851
        "Apply the DNS fix to send game lookups via Nordevio. "u8 + // TextAt12867
        "Game lookups now go through the selected DNS region. Turn it off if a site or launcher stops loading."u8 + // TextAt12920
        "relay"u8 + // TextAt13021
        " exits"u8 + // TextAt13026
        "route"u8 + // TextAt13032
        " (multi)"u8 + // TextAt13037
        "game"u8 + // TextAt13045
        "Paths: "u8 + // TextAt13049
        " ("u8 + // TextAt13056
        ")"u8 + // TextAt13058
        "Poor"u8 + // TextAt13059
        "Fair"u8 + // TextAt13063
        "Good"u8 + // TextAt13067
        "Excellent"u8 + // TextAt13071
        "ThemeModernScrollBarStyle"u8 + // TextAt13080
        "plexa.init_fail"u8 + // TextAt13105
        "hub"u8 + // TextAt13120
        "plexa.show_fail"u8 + // TextAt13123
        ": "u8 + // TextAt13138
        " | "u8 + // TextAt13140
        "<Style xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" TargetType=\"{x:Type Button}\"                                                                  >\n <Setter Property=\"Background\" Value=\"#FF7C5CFA\"/>\n <Setter Property=\"Foreground\" Value=\"#FFFFFFFF\"/>\n <Setter Property=\"BorderBrush\" Value=\"#FF9D85FF\"/>\n <Setter Property=\"BorderThickness\" Value=\"1\"/>\n <Setter Property=\"FontSize\" Value=\"13\"/>\n <Setter Property=\"FontWeight\" Value=\"SemiBold\"/>\n <Setter Property=\"Padding\" Value=\"18,0\"/>\n <Setter Property=\"Cursor\" Value=\"Hand\"/>\n <Setter Property=\"FocusVisualStyle\" Value=\"{x:Null}\"/>\n <Setter Property=\"SnapsToDevicePixels\" Value=\"True\"/>\n <Setter Property=\"Template\">\n  <Setter.Value>\n   <ControlTemplate TargetType=\"{x:Type Button}\">\n    <Border x:Name=\"Chrome\" Background=\"{TemplateBinding Background}\" BorderBrush=\"{TemplateBinding BorderBrush}\" BorderThickness=\"{TemplateBinding BorderThickness}\" CornerRadius=\"10\" SnapsToDevicePixels=\"True\">\n     <ContentPresenter Margin=\"{TemplateBinding Padding}\" HorizontalAlignment=\"Center\" VerticalAlignment=\"Center\" RecognizesAccessKey=\"True\"/>\n    </Border>\n    <ControlTemplate.Triggers>\n     <Trigger Property=\"IsMouseOver\" Value=\"True\">\n      <Setter TargetName=\"Chrome\" Property=\"Background\" Value=\"#FF8F74FF\"/>\n     </Trigger>\n     <Trigger Property=\"IsPressed\" Value=\"True\">\n      <Setter TargetName=\"Chrome\" Property=\"Background\" Value=\"#FF6A4BE8\"/>\n     </Trigger>\n     <Trigger Property=\"IsKeyboardFocused\" Value=\"True\">\n      <Setter TargetName=\"Chrome\" Property=\"BorderBrush\" Value=\"#FFC4B5FD\"/>\n     </Trigger>\n     <Trigger Property=\"IsEnabled\" Value=\"False\">\n      <Setter TargetName=\"Chrome\" Property=\"Opacity\" Value=\"0.45\"/>\n     </Trigger>\n    </ControlTemplate.Triggers>\n   </ControlTemplate>\n  </Setter.Value>\n </Setter>\n</Style>"u8 + // TextAt13143
        "<Style xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" TargetType=\"{x:Type Button}\"                                                >\n <Setter Property=\"Background\" Value=\"#FF1E293B\"/>\n <Setter Property=\"Foreground\" Value=\"#FFE2E8F0\"/>\n <Setter Property=\"BorderBrush\" Value=\"#FF334155\"/>\n <Setter Property=\"BorderThickness\" Value=\"1\"/>\n <Setter Property=\"FontSize\" Value=\"13\"/>\n <Setter Property=\"FontWeight\" Value=\"SemiBold\"/>\n <Setter Property=\"Padding\" Value=\"18,0\"/>\n <Setter Property=\"Cursor\" Value=\"Hand\"/>\n <Setter Property=\"FocusVisualStyle\" Value=\"{x:Null}\"/>\n <Setter Property=\"SnapsToDevicePixels\" Value=\"True\"/>\n <Setter Property=\"HorizontalContentAlignment\" Value=\"Center\"/>\n <Setter Property=\"VerticalContentAlignment\" Value=\"Center\"/>\n <Setter Property=\"Template\">\n  <Setter.Value>\n   <ControlTemplate TargetType=\"{x:Type Button}\">\n    <Border x:Name=\"Chrome\" Background=\"{TemplateBinding Background}\" BorderBrush=\"{TemplateBinding BorderBrush}\" BorderThickness=\"{TemplateBinding BorderThickness}\" CornerRadius=\"10\" SnapsToDevicePixels=\"True\">\n     <ContentPresenter Margin=\"{TemplateBinding Padding}\" HorizontalAlignment=\"Center\" VerticalAlignment=\"Center\" RecognizesAccessKey=\"True\"/>\n    </Border>\n    <ControlTemplate.Triggers>\n     <Trigger Property=\"IsMouseOver\" Value=\"True\">\n      <Setter TargetName=\"Chrome\" Property=\"Background\" Value=\"#FF273449\"/>\n     </Trigger>\n     <Trigger Property=\"IsPressed\" Value=\"True\">\n      <Setter TargetName=\"Chrome\" Property=\"Background\" Value=\"#FF162032\"/>\n     </Trigger>\n     <Trigger Property=\"IsKeyboardFocused\" Value=\"True\">\n      <Setter TargetName=\"Chrome\" Property=\"BorderBrush\" Value=\"#FF94A3B8\"/>\n     </Trigger>\n     <Trigger Property=\"IsEnabled\" Value=\"False\">\n      <Setter TargetName=\"Chrome\" Property=\"Opacity\" Value=\"0.45\"/>\n     </Trigger>\n    </ControlTemplate.Triggers>\n   </ControlTemplate>\n  </Setter.Value>\n </Setter>\n</Style>"u8 + // TextAt15013
        "ThemeDropDownBoxStyle"u8 + // TextAt16991
        "ThemeDropDownBoxItemStyle"u8 + // TextAt17012
        "ThemeProgressTrackStyle"u8 + // TextAt17037
        "No reply"u8 + // TextAt17060
        "CheckedMark"u8 + // TextAt17068
        "←"u8 + // TextAt17079
        "Back"u8 + // TextAt17082
        "M4 4 H20 A1 1 0 0 1 21 5 V15 A1 1 0 0 1 20 16 H4 A1 1 0 0 1 3 15 V5 A1 1 0 0 1 4 4 Z M8 20 H16 M12 16 V20     "u8 + // TextAt17086
        "M12 3 A2 2 0 1 0 12 7 A2 2 0 1 0 12 3 Z M12 7 V11 M12 11 L6 16 M12 11 L18 16 M4 18 H8 M16 18 H20             "u8 + // TextAt17196
        "M12 3 A9 9 0 1 0 12 21 A9 9 0 1 0 12 3 Z M3 12 H21 M12 3 C14.5 5.5 15.8 8.5 15.8 12 C15.8 15.5 14.5 18.5 12 21 M12 3 C9.5 5.5 8.2 8.5 8.2 12 C8.2 15.5 9.5 18.5 12 21 M4.6 7.5 H19.4 M4.6 16.5 H19.4                                                             "u8 + // TextAt17305
        "M7 8 H17 A4 4 0 0 1 20.9 11.1 L21.8 15.3 A2.5 2.5 0 0 1 17.5 17.5 L15 15 H9 L6.5 17.5 A2.5 2.5 0 0 1 2.2 15.3 L3.1 11.1 A4 4 0 0 1 7 8 Z M8 10.5 V13.5 M6.5 12 H9.5 M15.5 11.5 H15.51 M17.5 13 H17.51                                                                                                                                                     "u8 + // TextAt17562
        "game:"u8 + // TextAt17908
        "         "u8 + // TextAt17913
        "   "u8 + // TextAt17922
        "              "u8 + // TextAt17925
        "                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                   "u8 + // TextAt17939
        "    "u8 + // TextAt18806
        "                      "u8 + // TextAt18810
        "   "u8 + // TextAt18832
        "                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                     "u8 + // TextAt18835
        "                 "u8 + // TextAt19944
        "                     "u8 + // TextAt19961
        "            "u8 + // TextAt19982
        "                                                                                   "u8 + // TextAt19994
        "          "u8 + // TextAt20077
        "             "u8 + // TextAt20087
        "                  "u8 + // TextAt20100
        "             "u8 + // TextAt20118
        "Your saved routes"u8 + // TextAt20131
        "M12 3 A9 9 0 1 0 12 21 A9 9 0 1 0 12 3 Z M9 9 H15 V15 H9 Z                                                                                                                                                                        "u8 + // TextAt20148
        "Games"u8 + // TextAt20374
        "Search games…"u8 + // TextAt20379
        "Apps & tools"u8 + // TextAt20394
        "              "u8 + // TextAt20406
        "games"u8 + // TextAt20420
        "apps"u8 + // TextAt20425
        "list"u8 + // TextAt20429
        "routes"u8 + // TextAt20433
        "toggle"u8 + // TextAt20439
        "help"u8 + // TextAt20445
        "Route for this game"u8 + // TextAt20449
        "Route for this app"u8 + // TextAt20468
        "setup"u8 + // TextAt20486
        "Current route"u8 + // TextAt20491
        ", "u8 + // TextAt20504
        "Remove route"u8 + // TextAt20506
        "M4 7 H20 M9 7 V4 H15 V7 M6 7 L7 20 H17 L18 7 M10 11 V17 M14 11 V17           "u8 + // TextAt20518
        "current"u8 + // TextAt20595
        "Your PC"u8 + // TextAt20602
        "Relay"u8 + // TextAt20609
        "Exit server"u8 + // TextAt20614
        "Game servers"u8 + // TextAt20625
        "connect"u8 + // TextAt20637
        "Find the best route for me"u8 + // TextAt20644
        "We test every relay and exit, then pick the fastest for you. "u8 + // TextAt20670
        "Find best route"u8 + // TextAt20731
        "M13 2 L4 14 H11 L10 22 L19 10 H12 Z                                                                                                                    "u8 + // TextAt20746
        "Build your route"u8 + // TextAt20897
        "Choose the exit server and up to three relays yourself.   "u8 + // TextAt20913
        "Choose manually"u8 + // TextAt20971
        "M4 6 H14 M18 6 H20 M16 4 V8 M4 12 H6 M10 12 H20 M8 10 V14 M4 18 H12 M16 18 H20 M14 16 V20                              "u8 + // TextAt20986
        "auto"u8 + // TextAt21105
        "manual"u8 + // TextAt21109
        "Other"u8 + // TextAt21115
        "M5 12 L19 12 M13 6 L19 12 L13 18                         "u8 + // TextAt21120
        "Route test results"u8 + // TextAt21177
        "results"u8 + // TextAt21195
        "No route answered"u8 + // TextAt21202
        "None of the relays replied in time. Check your connection.    "u8 + // TextAt21219
        "Test again"u8 + // TextAt21281
        "M20 11 A8 8 0 0 0 5.4 6.5 M4 4 V8 H8 M4 13 A8 8 0 0 0 18.6 17.5 M20 20 V16 H16                                                                                                                            "u8 + // TextAt21291
        "Best two routes"u8 + // TextAt21493
        "Best route"u8 + // TextAt21508
        "Best route for "u8 + // TextAt21518
        "fastest"u8 + // TextAt21533
        "Backup relay to the exit: "u8 + // TextAt21540
        "Use both routes"u8 + // TextAt21566
        "M5 12.5 L9.5 17 L19 7.5                          "u8 + // TextAt21581
        "Use only the best"u8 + // TextAt21630
        "Use this route"u8 + // TextAt21647
        "best"u8 + // TextAt21661
        "Or pick up to "u8 + // TextAt21665
        " relays yourself"u8 + // TextAt21679
        "Tick the relays you want and start them together. Each one gets its own route to the exit.                        "u8 // TextAt21695
      ).ToArray();
      CachedStrings = new string[363];
    }
  }
}
