/// <summary>
/// Static bundle identifier and version; AppsFlyerManager uses bundleid as its app ID.
/// </summary>
public static class BundleVersion{

    public static string bundleid = "com.dorteria.TheWonderStone";
    public static string bundleversion = "2.0.18";
}
