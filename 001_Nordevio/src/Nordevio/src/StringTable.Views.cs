namespace Resources
{
  partial class StringTable
  {
    public static string BDY()
    {
      return ("TopContent");
    }

    public static string BDy()
    {
      return ("ServerContent");
    }

    public static string gn()
    {
      return ("Auto fastest best server");
    }

    public static string gO()
    {
      return ("Auto");
    }

    public static string go()
    {
      return (" (");
    }

    public static string gP()
    {
      return ("Fastest");
    }

    public static string gQ()
    {
      return ("Search countries or servers");
    }

    public static string gp()
    {
      return ("Search servers");
    }

    public static string RQ()
    {
      return (" سرور");
    }

    public static string Rp()
    {
      return ("1 server");
    }

    public static string RP()
    {
      return (" servers");
    }

    public static string Bqw()
    {
      return ("No trusted update signing keys are configured.");
    }

    public static string BRC()
    {
      return ("Update manifest is signed by a revoked key.");
    }

    public static string BRD()
    {
      return ("Update manifest signature is not valid base64.");
    }

    public static string BRE()
    {
      return ("Update manifest or installed version has an invalid version number.");
    }

    public static string BRe()
    {
      return ("Update package is not newer than this installation (package ");
    }

    public static string BRF()
    {
      return (", installed ");
    }

    public static string BRf()
    {
      return ("Update package version does not match the announced version.");
    }

    public static string BLv()
    {
      return ("package");
    }

    public static string BRG()
    {
      return ("Update manifest is missing its package block.");
    }

    public static string BRg()
    {
      return ("Update manifest has a malformed package block.");
    }

    public static string Bdv()
    {
      return ("NordevioSetup.exe");
    }

    public static string BRH()
    {
      return ("Update manifest package block names an unexpected file.");
    }

    public static string BRh()
    {
      return ("Update package must not contain its own package file.");
    }

    public static string BRJ()
    {
      return ("deleteFiles");
    }

    public static string BRj()
    {
      return ("Update manifest delete list is not an array.");
    }

    public static string BRK()
    {
      return ("Update manifest delete list contains an untrusted path.");
    }

    public static string BRk()
    {
      return ("Update manifest delete list contains a duplicate path: ");
    }

    public static string BqT()
    {
      return ("Update manifest lists a file twice: ");
    }

    public static string Bqt()
    {
      return ("Update manifest has no SHA-256 for ");
    }

    public static string BqU()
    {
      return ("Update manifest has a malformed SHA-256 for ");
    }

    public static string BqV()
    {
      return ("Update manifest has no valid size for ");
    }

    public static string Bqv()
    {
      return ("Update package file size does not match the manifest for ");
    }

    public static string BqW()
    {
      return ("Update package file hash does not match the manifest for ");
    }

    public static string PersianWelcomeText()
    {
      return ("به نوردویو خوش آمدید");
    }

    public static string BlO()
    {
      return ("file-hashes.json");
    }

    public static string Blo()
    {
      return ("file-hashes.sig");
    }

    public static string BlP()
    {
      return ("The integrity files are missing. Please reinstall Nordevio.");
    }

    public static string Blp()
    {
      return ("keyId");
    }

    public static string BlQ()
    {
      return ("The file hash list has no signing key id.");
    }

    public static string Blq()
    {
      return ("The file hash list has a malformed signing key id.");
    }

    public static string BlR()
    {
      return ("The file hash list is signed by a revoked key.");
    }

    public static string Blr()
    {
      return ("No trusted signing keys are configured.");
    }

    public static string BlS()
    {
      return ("The file hash list is signed by an unknown key.");
    }

    public static string Bls()
    {
      return ("The file hash list signature is not valid.");
    }

    public static string BlT()
    {
      return ("files");
    }

    public static string Blt()
    {
      return ("The file hash list has no file table.");
    }

    public static string BlU()
    {
      return ("..");
    }

    public static string Blu()
    {
      return ("The file hash list contains an untrusted path.");
    }

    public static string BlV()
    {
      return ("A program file is missing: ");
    }

    public static string Blv()
    {
      return ("A program file has been modified: ");
    }

    public static string BlW()
    {
      return ("The integrity check failed: ");
    }

    public static string HoverSurfaceKey()
    {
      return ("HoverSurfaceBrush");
    }

    public static string PrimaryFillKey()
    {
      return ("PrimaryFillBrush");
    }

    public static string LoadCachedString1085()
    {
      return ("physical");
    }

    public static string Rw()
    {
      return ("Send as a gift");
    }

    public static string RX()
    {
      return ("Who should receive this gift?");
    }

    public static string Rx()
    {
      return (" days of subscription will be added to the recipient's account.");
    }

    public static string lg()
    {
      return ("Physical reward");
    }

    public static string RY()
    {
      return ("We will contact you for delivery");
    }

    public static string Ry()
    {
      return ("You are buying ");
    }

    public static string RZ()
    {
      return (" for ");
    }

    public static string Rz()
    {
      return (" coins. After confirming, send us your delivery details on Telegram.");
    }

    public static string rA()
    {
      return ("Confirm purchase");
    }

    public static string ra()
    {
      return ("Enter the recipient's username (at least 2 characters).");
    }

    public static string rB()
    {
      return ("https://nordevio.example/telegram");
    }

    public static string rb()
    {
      return ("purchase.telegram_open_failed");
    }

    public static string LoadCachedString756()
    {
      return ("BackgroundBrush");
    }

    public static string FI()
    {
      return ("CardBrush");
    }

    public static string RV()
    {
      return ("SuccessBrush");
    }

    public static string Rv()
    {
      return ("InfoBrush");
    }
  }
}
