// Stand-in for the AdMob plug-in, which can't be had here: it serves no ads and only keeps whether
// the banner shows and how many interstitials were asked for.
public class AdmobAd
{
    static AdmobAd instance = new AdmobAd();
    public bool bannerShown;
    public int interstitialsAsked;

    public static AdmobAd Instance()
    {
        return instance;
    }

    public void ShowBannerAd()
    {
        bannerShown = true;
    }

    public void HideBannerAd()
    {
        bannerShown = false;
    }

    public void ShowInterstitialAd()
    {
        interstitialsAsked++;
    }
}
