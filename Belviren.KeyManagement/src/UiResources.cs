using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

/// <summary>
/// Strongly typed access to the texts and images of the user interface
/// </summary>
[DebuggerNonUserCode]
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
internal sealed class UiResources
{
    #region Attributes
    private static ResourceManager _resourceManager;
    private static CultureInfo _culture;
    #endregion

    #region Construction
    internal UiResources()
    {
    }
    #endregion

    #region Methods
    internal static ResourceManager GetResourceManager()
    {
        if (_resourceManager == null)
        {
            _resourceManager = new ResourceManager(StringResolver.GetString(249591966), typeof(UiResources).Assembly);
        }
        return _resourceManager;
    }

    internal static CultureInfo GetCulture()
    {
        return _culture;
    }

    internal static void SetCulture(CultureInfo culture)
    {
        _culture = culture;
    }

    internal static string ResourceText1()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249591953), _culture);
    }

    internal static string ResourceText2()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249591995), _culture);
    }

    internal static string SuccessCaption()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249591969), _culture);
    }

    internal static string ResourceText4()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249592011), _culture);
    }

    internal static string ResourceText5()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249592051), _culture);
    }

    internal static string ResourceText6()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249591831), _culture);
    }

    internal static string ResourceText7()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249591871), _culture);
    }

    internal static string ResourceText8()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249591891), _culture);
    }

    internal static string ResourceText9()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249591927), _culture);
    }

    internal static string ResourceText10()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249563035), _culture);
    }

    internal static Bitmap ResourceImage1()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249563071), _culture);
    }

    internal static Bitmap ResourceImage2()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249563041), _culture);
    }

    internal static Bitmap ResourceImage3()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249563072), _culture);
    }

    internal static Bitmap ResourceImage4()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249563114), _culture);
    }

    internal static Bitmap ResourceImage5()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562893), _culture);
    }

    internal static Bitmap ResourceImage6()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562935), _culture);
    }

    internal static Bitmap ResourceImage7()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562968), _culture);
    }

    internal static Bitmap ResourceImage8()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249563004), _culture);
    }

    internal static Bitmap ResourceImage9()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562987), _culture);
    }

    internal static Bitmap ResourceImage10()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562767), _culture);
    }

    internal static Bitmap ResourceImage11()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562805), _culture);
    }

    internal static Bitmap ResourceImage12()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562840), _culture);
    }

    internal static Bitmap ResourceImage13()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562879), _culture);
    }

    internal static Bitmap ResourceImage14()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562652), _culture);
    }

    internal static Bitmap ResourceImage15()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562631), _culture);
    }

    internal static Bitmap ResourceImage16()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562660), _culture);
    }

    internal static Bitmap ResourceImage17()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562692), _culture);
    }

    internal static Bitmap ResourceImage18()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562730), _culture);
    }

    internal static Bitmap ResourceImage19()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562510), _culture);
    }

    internal static Bitmap ResourceImage20()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562540), _culture);
    }

    internal static Bitmap ResourceImage21()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562584), _culture);
    }

    internal static Bitmap ResourceImage22()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562560), _culture);
    }

    internal static Bitmap ResourceImage23()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562596), _culture);
    }

    internal static Bitmap ResourceImage24()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562381), _culture);
    }

    internal static Bitmap ResourceImage25()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562423), _culture);
    }

    internal static Bitmap ResourceImage26()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562463), _culture);
    }

    internal static Bitmap ResourceImage27()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562443), _culture);
    }

    internal static Bitmap ResourceImage28()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562478), _culture);
    }

    internal static Bitmap ResourceImage29()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562266), _culture);
    }

    internal static Bitmap ResourceImage30()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562240), _culture);
    }

    internal static Bitmap ResourceImage31()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562278), _culture);
    }

    internal static Bitmap ResourceImage32()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562319), _culture);
    }

    internal static Bitmap ResourceImage33()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562352), _culture);
    }

    internal static Bitmap ResourceImage34()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562136), _culture);
    }

    internal static Bitmap ResourceImage35()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562169), _culture);
    }

    internal static Bitmap ResourceImage36()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562205), _culture);
    }

    internal static Bitmap ResourceImage37()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562185), _culture);
    }

    internal static Bitmap ResourceImage38()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562227), _culture);
    }

    internal static Bitmap ResourceImage39()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562004), _culture);
    }

    internal static Bitmap ResourceImage40()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249561990), _culture);
    }

    internal static Bitmap ResourceImage41()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249562028), _culture);
    }

    internal static string ResourceText11()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249562075), _culture);
    }

    internal static string ResourceText12()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249562104), _culture);
    }

    internal static string ResourceText13()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249561879), _culture);
    }

    internal static string ResourceText14()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249561902), _culture);
    }

    internal static string ResourceText15()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249561925), _culture);
    }

    internal static string ResourceText16()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249561959), _culture);
    }

    internal static string ResourceText17()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249561731), _culture);
    }

    internal static string ResourceText18()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249561822), _culture);
    }

    internal static string ResourceText19()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249561850), _culture);
    }

    internal static string ResourceText20()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249561608), _culture);
    }

    internal static string ResourceText21()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249561693), _culture);
    }

    internal static string ResourceText22()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249561720), _culture);
    }

    internal static string ResourceText23()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249561492), _culture);
    }

    internal static string ResourceText24()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249561524), _culture);
    }

    internal static string ResourceText25()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249561567), _culture);
    }

    internal static string ResourceText26()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249561542), _culture);
    }

    internal static string ResourceText27()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249561364), _culture);
    }

    internal static string ResourceText28()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249561401), _culture);
    }

    internal static string ResourceText29()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249561435), _culture);
    }

    internal static string ResourceText30()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249561471), _culture);
    }

    internal static string ResourceText31()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249561443), _culture);
    }

    internal static string ResourceText32()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249561216), _culture);
    }

    internal static string ResourceText33()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249561254), _culture);
    }

    internal static string ResourceText34()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249561290), _culture);
    }

    internal static string ResourceText35()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249561325), _culture);
    }

    internal static string ResourceText36()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249561105), _culture);
    }

    internal static string ResourceText37()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249561142), _culture);
    }

    internal static string ResourceText38()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249561167), _culture);
    }

    internal static string ResourceText39()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249561193), _culture);
    }

    internal static string ResourceText40()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249565065), _culture);
    }

    internal static string ResourceText41()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249565098), _culture);
    }

    internal static string ResourceText42()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249565139), _culture);
    }

    internal static string ResourceText43()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249565172), _culture);
    }

    internal static string InvalidEmailConfirmMessage()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249564938), _culture);
    }

    internal static string NoEmailConfirmMessage()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249565023), _culture);
    }

    internal static string ResourceText46()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249565047), _culture);
    }

    internal static string ResourceText47()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249564810), _culture);
    }

    internal static string ResourceText48()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249564886), _culture);
    }

    internal static string ResourceText49()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249564925), _culture);
    }

    internal static string ResourceText50()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249564703), _culture);
    }

    internal static string ResourceText51()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249564726), _culture);
    }

    internal static string ResourceText52()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249564759), _culture);
    }

    internal static string ResourceText53()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249564784), _culture);
    }

    internal static string ResourceText54()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249564564), _culture);
    }

    internal static string ResourceText55()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249564599), _culture);
    }

    internal static string ResourceText56()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249564620), _culture);
    }

    internal static string ResourceText57()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249564652), _culture);
    }

    internal static string ResourceText58()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249564426), _culture);
    }

    internal static string ResourceText59()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249564449), _culture);
    }

    internal static string ResourceText60()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249564483), _culture);
    }

    internal static string ResourceText61()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249564315), _culture);
    }

    internal static string ResourceText62()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249564344), _culture);
    }

    internal static string ResourceText63()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249564373), _culture);
    }

    internal static string ResourceText64()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249564407), _culture);
    }

    internal static string IdentityAddedMessage()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249564185), _culture);
    }

    internal static string DigitStartMessage()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249564212), _culture);
    }

    internal static string TooShortMessage()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249564235), _culture);
    }

    internal static string InvalidCharactersMessage()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249564057), _culture);
    }

    internal static string ResourceText69()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249564073), _culture);
    }

    internal static string ResourceText70()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249564108), _culture);
    }

    internal static string ResourceText71()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249564144), _culture);
    }

    internal static string ResourceText72()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249563923), _culture);
    }

    internal static string ResourceText73()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249563940), _culture);
    }

    internal static string ResourceText74()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249564029), _culture);
    }

    internal static string ResourceText75()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249563792), _culture);
    }

    internal static string ResourceText76()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249563819), _culture);
    }

    internal static string ResourceText77()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249563900), _culture);
    }

    internal static string ResourceText78()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249563661), _culture);
    }

    internal static string ResourceText79()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249563698), _culture);
    }

    internal static string ResourceText80()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249563731), _culture);
    }

    internal static string ResourceText81()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249563761), _culture);
    }

    internal static string ResourceText82()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249563531), _culture);
    }

    internal static string ResourceText83()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249563605), _culture);
    }

    internal static string ResourceText84()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249563634), _culture);
    }

    internal static string ResourceText85()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249563409), _culture);
    }

    internal static string ResourceText86()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249563441), _culture);
    }

    internal static string ResourceText87()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249563466), _culture);
    }

    internal static string ResourceText88()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249563497), _culture);
    }

    internal static string ResourceText89()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249563272), _culture);
    }

    internal static string ResourceText90()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249563310), _culture);
    }

    internal static string ResourceText91()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249563329), _culture);
    }

    internal static string ResourceText92()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249563161), _culture);
    }

    internal static string ResourceText93()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249563193), _culture);
    }

    internal static string PassphraseErrorMessage()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249563171), _culture);
    }

    internal static string ResourceText95()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249563200), _culture);
    }

    internal static string WarningCaption()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249563233), _culture);
    }

    internal static Bitmap ResourceImage42()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249567112), _culture);
    }

    internal static Bitmap ResourceImage43()
    {
        return (Bitmap)GetResourceManager().GetObject(StringResolver.GetString(249567163), _culture);
    }

    internal static string ResourceText97()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249567142), _culture);
    }

    internal static string ResourceText98()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249567170), _culture);
    }

    internal static string ResourceText99()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566996), _culture);
    }

    internal static string ResourceText100()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249567016), _culture);
    }

    internal static string ResourceText101()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249567044), _culture);
    }

    internal static string ResourceText102()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249567091), _culture);
    }

    internal static string ResourceText103()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566873), _culture);
    }

    internal static string ResourceText104()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566893), _culture);
    }

    internal static string ResourceText105()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566937), _culture);
    }

    internal static string ResourceText106()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566972), _culture);
    }

    internal static string ResourceText107()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566949), _culture);
    }

    internal static string ResourceText108()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566729), _culture);
    }

    internal static string ResourceText109()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566757), _culture);
    }

    internal static string ResourceText110()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566797), _culture);
    }

    internal static string ResourceText111()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566831), _culture);
    }

    internal static string ResourceText112()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566650), _culture);
    }

    internal static string ResourceText113()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566627), _culture);
    }

    internal static string ErrorCaption()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566665), _culture);
    }

    internal static string ResourceText115()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566713), _culture);
    }

    internal static string ResourceText116()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566484), _culture);
    }

    internal static string ResourceText117()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566527), _culture);
    }

    internal static string ResourceText118()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566499), _culture);
    }

    internal static string ResourceText119()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566582), _culture);
    }

    internal static string ResourceText120()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566357), _culture);
    }

    internal static string ResourceText121()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566395), _culture);
    }

    internal static string ResourceText122()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566425), _culture);
    }

    internal static string ResourceText123()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566458), _culture);
    }

    internal static string ResourceText124()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566235), _culture);
    }

    internal static string ResourceText125()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566265), _culture);
    }

    internal static string ResourceText126()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566246), _culture);
    }

    internal static string ResourceText127()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566272), _culture);
    }

    internal static string ResourceText128()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566309), _culture);
    }

    internal static string ResourceText129()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566086), _culture);
    }

    internal static string ResourceText130()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566134), _culture);
    }

    internal static string ResourceText131()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566116), _culture);
    }

    internal static string ResourceText132()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566204), _culture);
    }

    internal static string ResourceText133()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566178), _culture);
    }

    internal static string ResourceText134()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566000), _culture);
    }

    internal static string ResourceText135()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566038), _culture);
    }

    internal static string ResourceText136()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566018), _culture);
    }

    internal static string ResourceText137()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249566055), _culture);
    }

    internal static string ResourceText138()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249565834), _culture);
    }

    internal static string ResourceText139()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249565865), _culture);
    }

    internal static string UnexpectedErrorMessage()
    {
        return GetResourceManager().GetString(StringResolver.GetString(249565913), _culture);
    }
    #endregion
}
