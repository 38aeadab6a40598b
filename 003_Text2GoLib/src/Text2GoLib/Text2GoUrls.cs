/*
 * Holds the product's web pages, mail addresses and credit links as constants, and turns a link
 * into the shorter text shown to users. The two helpers are independent of each other. Each one
 * only strips a known prefix or query part, and neither checks its input for null.
 */
using System;

namespace Text2GoLib
{
    public class Text2GoUrls
    {
        public const String HomePage = "http://www.vendor.example";
        public const String BuyNowPage = "http://www.vendor.example/Purchasing/tabid/63/Default.aspx";
        public const String PIPELINE_PURCHASE_TEXT2GO = BuyNowPage;
        public const String BuyNowPageWithDiscount = "http://www.vendor.example/Purchasing/tabid/63/Default.aspx?c17=XtPv5";
        public const String VoicesPage = "http://www.vendor.example/Purchasing/tabid/63/Default.aspx";
        public const String FeaturesPage = "http://www.vendor.example/Features/tabid/54/Default.aspx";
        public const String JustInstalledPage = "http://www.vendor.example/tabid/110/Default.aspx";
        public const String GettingStartedPage = "http://www.vendor.example/gettingstarted.aspx";
        public const String NotHappyEmail = "mailto:nothappy@vendor.example?subject=I've%20tried%20Text2Go%20but%20am%20not%20happy%20because...";
        public const String SupportEmail = "support@vendor.example";
        public const String FamFamFam = "http://www.famfamfam.com/lab/icons/silk/";
        public const String Lame = "http://lame.sourceforge.net/index.php";
        public const String IdSharp = "http://www.idsharp.com";
        public const String SourceGridDevAge = "http://www.devage.com";
        public const String Google = "http://www.google.com";

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static String getFriendlyUrl(String url)
        {
            String HTTP = "http://";
            if (!url.StartsWith(HTTP))
            {
                return url;
            }
            else
            {
                return url.Substring(HTTP.Length);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static String getFriendlyEmail(String emailUrl)
        {
            String MAILTO = "mailto:";
            String email = emailUrl.StartsWith(MAILTO) ? emailUrl.Substring(MAILTO.Length) : emailUrl;
            int questionMarkIndex = email.IndexOf('?');
            if (questionMarkIndex != -1)
            {
                return email.Substring(0, questionMarkIndex);
            }
            else
            {
                return email;                
            }
        }
        
    }
}
