/// <summary>
/// Serializable enumeration of product versions: paid, free iOS and four Android lite builds.
/// </summary>
[System.Serializable]
public enum VersionType {
    Paid,
    FreeiOS,
    LiteAndroidGoogleMarket,
    LiteAndroidAppZil,
    LiteAndroidTStore,
    LiteAndroidPopUp,
}
